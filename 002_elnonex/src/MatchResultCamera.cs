using UnityEngine;
using System.Collections;
using ELNONEX;
using ELNONEX.Utils;

/// <summary>
/// Update does nothing; all movement comes from iTween and the scheduled timers.
/// </summary>
public class MatchResultCamera : IUpdatable
{
    Transform m_camTrans;                           // Transform of the Camera pawn

    /// <summary>
    /// Function to initialize the result camera
    /// </summary>
    /// <param name="p_cameraTrans"> CameraTransform of the result
    /// </param> 
    public MatchResultCamera(Transform p_cameraTrans)
    {
        m_camTrans = p_cameraTrans;
    }

    /// <summary>
    /// Function to move the camera to a fixed position.
    /// </summary>
    /// <param name="p_pos"> Target local position.
    /// </param> 
    public void MoveToFixedPos(Vector3 p_pos)
    {
        // Rotation is reset too, so Shake and the later RotateTo calls start from identity.
        m_camTrans.localPosition = p_pos;
        m_camTrans.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Function to create a shaking effect at FixedPosition.
    /// </summary>
    public void Shake()
    {
        Hashtable hash = new Hashtable();
        // Shakes by 0.05 local units on each axis for 0.5 seconds.
        hash.Add("amount", new Vector3(0.05f, 0.05f, 0.05f));
        hash.Add("islocal", true);
        hash.Add("time", 0.5f);
        iTween.ShakePosition(m_camTrans.gameObject, hash);
    }

    /// <summary>
    /// Function to start all the camera movement sequences at the ResultLevel.
    /// </summary>
    public void StartMovingSequence()
    {
        // Both delays count from this call. The first leg runs from 4.0 to 4.4 seconds and the
        // second from 5.4 to 6.2 seconds, leaving a 1-second hold between them. Positions are in
        // world space, while the rotation is set on local x only.
        Services.Get<TimerManager>().Schedule(4.0f, delegate(ELNONEX.Timer timer)
        {
            Hashtable hash = new Hashtable();
            hash.Add("position", new Vector3(0.0f, 0.8f, 0.146f));
            hash.Add("time", 0.4f);
            hash.Add("islocal", false);
            iTween.MoveTo(m_camTrans.gameObject, hash);

            Hashtable hash2 = new Hashtable();
            hash2.Add("x", -52.0f);
            hash2.Add("time", 0.4f);
            hash2.Add("islocal", true);
            iTween.RotateTo(m_camTrans.gameObject, hash2);
        });

        Services.Get<TimerManager>().Schedule(5.4f, delegate(ELNONEX.Timer timer)
        {
            Hashtable hash = new Hashtable();
            hash.Add("position", new Vector3(0.0f, 0.041f, -0.866f));
            hash.Add("time", 0.8f);
            hash.Add("islocal", false);
            iTween.MoveTo(m_camTrans.gameObject, hash);

            Hashtable hash2 = new Hashtable();
            hash2.Add("x", 3.3f);
            hash2.Add("time", 0.8f);
            hash2.Add("islocal", true);
            iTween.RotateTo(m_camTrans.gameObject, hash2);
        });
    }

    public void Update(float p_deltaTime) 
    {

    }
}
