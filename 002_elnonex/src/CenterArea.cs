/*
 * Detects a ball entering and leaving a centre region and reports it to the accolade service and
 * to the ball, at most once per visit. A latch flag lets only the first qualifying entry act, and
 * lets exit act only after such an entry. The side flag travels with each report.
 */
using UnityEngine;
using BulletSharp;
using ri.MainGame;
using ELNONEX.Utils;
using BulletUnity;

public class CenterArea : BGhostObject 
{
    bool _isEnter = false;

    [SerializeField]
    private bool m_isOrange = true;

    public override void BOnTriggerEnter(CollisionObject p_other, AlignedManifoldArray details)
    {
        if (_isEnter)
        {
            return;
        }

        BCollisionObject bco = (BCollisionObject)p_other.UserObject;
        GameObject collisionGO = bco.gameObject;
        if(collisionGO.CompareTag("Ball"))
        {
            BallGlow ag = bco.GetComponent<BallGlow>();
            Ball ball = bco.GetComponent<Ball>();

            // Both components are required; a ball lacking either does not set the latch, so
            // nothing is reported for it.
            if (null != ag && null != ball)
            {
                _isEnter = true;

                Services.Get<AccoladeManager>().checkCenter(m_isOrange);
                Services.Get<AccoladeManager>().BallInCenter = true;
                ball.OnBallInCenter_CheckShotOnGaoal(m_isOrange);                
            }
        }
    }

    public override void BOnTriggerExit(CollisionObject p_other)
    {
        if (!_isEnter || null == p_other)
        {
            return;
        }

        BCollisionObject bco = (BCollisionObject)p_other.UserObject;
        if (null == bco)
            return;
        
        GameObject collisionGO = bco.gameObject;
        if (collisionGO.CompareTag("Ball"))
        {
            BallGlow ag = bco.GetComponent<BallGlow>();
            if (null != ag)
            {
                _isEnter = false;

                // Exit guards the lookup with Has, so the latch is cleared even when the accolade
                // service is not registered.
                if (Services.Has<AccoladeManager>())
                {
                    Services.Get<AccoladeManager>().checkClear(m_isOrange);
                    Services.Get<AccoladeManager>().BallInCenter = false;
                }
            }
        }
    }
}
