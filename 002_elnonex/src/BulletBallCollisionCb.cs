/*
 * Relays Bullet physics collision enter and exit events on this object to its required Ball
 * component and ignores stay events.
 */
using BulletSharp;

using BulletUnity;
using UnityEngine;

[RequireComponent(typeof(Ball))]
public class BulletBallCollisionCb : BCollisionCallbacksDefault
{
    private Ball m_ball;

    public override void Start()
    {
        base.Start();
        // Cached once here; both relays below depend on it.
        m_ball = GetComponent<Ball>();
    }

    public override void BOnCollisionEnter(CollisionObject other, PersistentManifoldList manifoldList)
    {
        // The hard cast requires the other object's UserObject to be a BCollisionObject.
        BCollisionObject bCollisionObject = (BCollisionObject)other.UserObject;
        m_ball.OnBallCollisionEnter(bCollisionObject, manifoldList);
    }

    public override void BOnCollisionStay(CollisionObject other, PersistentManifoldList manifoldList)
    {
    }

    public override void BOnCollisionExit(CollisionObject other)
    {
        BCollisionObject bCollisionObject = (BCollisionObject)other.UserObject;
        m_ball.OnBallCollisionExit(bCollisionObject);
    }

}
