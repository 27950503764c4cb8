/*
 * Relays Bullet collision enter, stay and exit events to the sibling BulletVehicle, which
 * RequireComponent guarantees exists.
 */
using BulletSharp;
using BulletUnity;
using UnityEngine;

[RequireComponent(typeof(BulletVehicle))]
public class BulletVehicleCollisionCb : BCollisionCallbacksDefault
{
    private BulletVehicle vehicle;

    public override void Start()
    {
        base.Start();
        // Cached once here, so every callback reuses this reference.
        vehicle = GetComponent<BulletVehicle>();
    }

    public override void BOnCollisionEnter(CollisionObject other, BCollisionCallbacksDefault.PersistentManifoldList manifoldList)
    {
        // The direct cast skips null UserObjects but throws for other types.
        BCollisionObject bcollisionObj = (BCollisionObject)other.UserObject;
		if (bcollisionObj != null)
		{
			// Only enter forwards the contact manifolds; stay and exit pass just the object.
			vehicle.OnCollisoinEnter(bcollisionObj, manifoldList);
		}
    }

    public override void BOnCollisionStay(CollisionObject other, PersistentManifoldList manifoldList)
    {
        BCollisionObject bcollisionObj = (BCollisionObject)other.UserObject;
		if (bcollisionObj != null)
		{
			vehicle.OnCollisoinStay(bcollisionObj);
		}
    }

    public override void BOnCollisionExit(CollisionObject other)
    {
        BCollisionObject bcollisionObj = (BCollisionObject)other.UserObject;
		if (bcollisionObj != null)
		{
			vehicle.OnCollisoinExit(bcollisionObj);
		}
	}
}
