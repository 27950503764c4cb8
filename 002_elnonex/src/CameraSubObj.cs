using UnityEngine;
using ELNONEX;
using ELNONEX.Utils;
using ri.Data;

public class CameraSubObj : MonoBehaviour
{
    Transform m_BallTran = null;
    MatchVariablesDataObject mvdo;
    // Start is called before the first frame update
    void Start()
    {
        mvdo = Services.Get<MatchVariablesDataObject>();
    }

    // Update is called once per frame
    void Update()
    {
        // Idle until SetBall assigns a ball.
        if (m_BallTran == null)
        {
            return;
        }

        Vector3 target = m_BallTran.position;        
        // Aims half the configured height above the ball: a value of 2 looks 1 unit up.
        target.y += mvdo.CameraTargetHeight_1/2;
        transform.LookAt(target);
    }

    public void SetBall(Transform _ballTransform)
    {
        m_BallTran = _ballTransform;
    }

    
}
