/*
 * Implements a capturable flag as a Bullet ghost trigger. While its team is NONE, a collider
 * tagged "Car" that has a BulletVehicle entering it claims the flag. The flag takes that vehicle's
 * team and becomes the vehicle's child, snapped to its local origin, and then HIT_ENEMY_FLAG is
 * broadcast with the vehicle. Once it has a team, the flag ignores every later trigger.
 */
using UnityEngine;
using ri.MainGame;
using BulletSharp;
using ELNONEX.Event;
using ELNONEX.Utils;
using BulletUnity;

public class GameFlag : BGhostObject
{
    private TeamType m_teamType = TeamType.NONE;
    public TeamType TargetTeamType
    {
        get { return m_teamType; }
        set { m_teamType = value; }
    }

    public override void BOnTriggerEnter(CollisionObject other, AlignedManifoldArray details)
    {
        // A flag that already has a team has been carried off, so it cannot be captured again.
        if (m_teamType != TeamType.NONE)
            return;

        BCollisionObject bco = ((BCollisionObject)other.UserObject);
        if (null == bco)
            return;

        if (bco.gameObject.CompareTag("Car"))
        {
            BulletVehicle v = bco.GetComponent<BulletVehicle>();
            if(v == null)
            {
                RiDebug.LogError("get vehicle obj null");
                return;
            }
            // The team has to be set before the event goes out, so that listeners see the flag as
            // already claimed.
            SetTargetTeam(v);

            Services.Get<EventManager>().SendEvent(EGameEvents.HIT_ENEMY_FLAG, v);
        }
    }

    public void SetTargetTeam(BulletVehicle vehicleObj)
    {
        m_teamType = vehicleObj.TeamType;
        // Parenting makes the flag follow the carrier with no per-frame code; zero local position
        // and rotation place it at the vehicle's pivot.
        gameObject.transform.SetParent(vehicleObj.gameObject.transform);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
    }
}
