/*
 * Offers two kinds of shake. Shake starts a coroutine that rotates the camera transform by a
 * sine-based offset each frame and restores its starting rotation at the end; a call made while
 * one is running is ignored. GarageShake instead sets small random rotations on this object's own
 * transform every 0.03 seconds until its time runs out or StopGarageShake cancels it. Both paths
 * count down the same m_time.
 */
using UnityEngine;
using System.Collections;
using ELNONEX.Service;
using ELNONEX.Utils;

public class GameObjShake : MonoBehaviour {
    /// <summary>
    /// Set for the length of _shake so that overlapping Shake calls are dropped.
    /// </summary>
    private bool m_isShaking;

    private Vector3 m_amount;
    private float m_time;

    [SerializeField]
    private Transform m_camTrans;

    // Use this for initialization
    private void Start() {
        m_isShaking = false;
    }

    public void Shake(Vector3 amount, float time) {
        if (m_isShaking) {
            return;
        }

        m_amount = amount;
        m_time = time;

        StartCoroutine(_shake());
    }

    /// <summary>
    /// The loop applies the angle q once per frame until time runs out, then restores the
    /// rotation the camera had before the shake.
    /// </summary>
    private IEnumerator _shake() {
        m_isShaking = true;
        Quaternion q = Quaternion.identity;

        if (null == m_camTrans) {
            // Falls back to the main camera when no transform was assigned in the inspector.
            m_camTrans = Services.Get<CameraService>().MainCamera.transform;
        }
		var curLocalRotation = m_camTrans.localRotation;

        // Amplitude scale is twice the requested time, capped at 1 and fixed for the whole shake:
        // a 0.3 second shake uses 0.6, and any shake of 0.5 seconds or more uses 1.
        float scale = m_time * 2.0f;
        if (scale > 1.0f) {
            scale = 1.0f;
        }

        do {
            // The phase follows the remaining time, so the three axes oscillate at different rates
            // as m_time counts down, each scaled by its factor, scale and the matching amount
            // component.
            float p = m_time * 1.5f;
            float x = Mathf.Sin(p * 13.0f) * 3.0f * scale * m_amount.x;
            float y = Mathf.Sin(p * 20.0f + 3.1426f) * 4.0f * scale * m_amount.y;
            float z = Mathf.Sin(p * 23.0f) * 4.0f * scale * m_amount.z;
            q = Quaternion.Euler(x, y, z);
            m_camTrans.localRotation = curLocalRotation * q;

            m_time -= Time.deltaTime;
            yield return null;
        }
        while (m_time > 0.0f);

        // The offset is undone by restoring the rotation held before the shake.
        m_camTrans.localRotation = curLocalRotation;
        m_isShaking = false;

        yield return null;
    }

    public void GarageShake(float time) {
        m_time = time;
        InvokeRepeating("_garageShake", 0.0f, 0.03f);
    }

    private void _garageShake() {
        // Each tick replaces the rotation rather than adding to it, so the offset stays within 0.1
        // degrees on x and y.
        transform.localRotation = Quaternion.Euler(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0.0f);
        m_time -= Time.deltaTime;
        if (m_time <= 0.0f) {
            // CancelInvoke with no argument stops every pending Invoke on this component, not only
            // this one.
            CancelInvoke();
        }
    }

    public void StopGarageShake() {
        CancelInvoke();
    }
}
