/*
 * Tracks whether a ball with a BallGlow component is inside this trigger, latching on the first
 * such ball.
 */
using UnityEngine;
using BulletUnity;
using BulletSharp;

public class GoalArea : BGhostObject 
{
    bool _isShotOnGoal = false;

    public override void BOnTriggerEnter(CollisionObject p_other, BulletSharp.AlignedManifoldArray details)
    {
        if (_isShotOnGoal)
        {
            return;
        }

        BCollisionObject bco = (BCollisionObject)p_other.UserObject;
        GameObject collisionGO = bco.gameObject;
        if(collisionGO.CompareTag("Ball"))
        {
            BallGlow ag = bco.GetComponent<BallGlow>();
            if (null != ag)
            {
                _isShotOnGoal = true;
            }
        }
    }

    public override void BOnTriggerExit(CollisionObject p_other)
    {
        // Any object leaving clears the flag, whether or not it is a ball.
        _isShotOnGoal = false;
    }
}
