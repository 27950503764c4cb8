/*
 * Each physics step, moves this object dist behind the target along world -Z at a fixed world
 * height and aims it at the target; without a target it stays put.
 */
using UnityEngine;

public class BulletVehicleCamera : MonoBehaviour {
    public Transform target;
    private Transform m_cameraTrans;
    public float dist = 5.0f;
    public float height = 30.0f;

    public BulletVehicleCamera()
    {

    }

    void Start()
    {
        m_cameraTrans = gameObject.transform;
    }

    void FixedUpdate()
    {
        if (null == target)
        {
            return;
        }

        m_cameraTrans.position = target.position;
        m_cameraTrans.position -= Vector3.forward * dist;
        // Only Y is overridden: target (10,2,10), dist 5, height 30 gives (10,30,5).
        m_cameraTrans.position = new Vector3(m_cameraTrans.position.x, height, m_cameraTrans.position.z);
        m_cameraTrans.LookAt(target);
    }
}
