/*
 * Makes a ball with a BallGlow component shine while it is inside this zone, and stop when it
 * leaves. The colour is the opposite of the zone's side: blue for an orange zone, orange
 * otherwise.
 */
using UnityEngine;
using BulletSharp;
using ri.MainGame;
using BulletUnity;

public class WarningZone : BGhostObject 
{
    [SerializeField]
    private bool m_isOrange = true;
	
	public override void BOnTriggerEnter(CollisionObject other, AlignedManifoldArray details)
    {
        BCollisionObject bco = (BCollisionObject)other.UserObject;
        // Objects whose user object is not a BCollisionObject are ignored, on entry and on exit.
        if(null == bco)
            return;

	    GameObject collisionGO = bco.gameObject;
        if(collisionGO.CompareTag("Ball"))
        {
            BallGlow ballGlow = collisionGO.GetComponent<BallGlow>();
            if (null != ballGlow)
            {
                if(m_isOrange)
                {
                    ballGlow.StartShineBlue();
                }
                else
                {
                    ballGlow.StartShineOrange();
                }
            }
        }
	}
	
	/// <summary>
	/// Exit does not check the side flag; it calls StopShine on any glowing ball that leaves.
	/// </summary>
	public override void BOnTriggerExit(CollisionObject other)
    {
        BCollisionObject bco = (BCollisionObject)other.UserObject;
        if(null == bco)
            return;

        GameObject collisionGO = bco.gameObject;
        if(collisionGO.CompareTag("Ball"))
        {
            BallGlow ballGlow = collisionGO.GetComponent<BallGlow>();
            if (null != ballGlow)
            {
                ballGlow.StopShine();
            }
        }
	}
}
