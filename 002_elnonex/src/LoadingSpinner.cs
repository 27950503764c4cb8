/*
 * Turns the loading icon about Z in fixed steps, one step per m_animDelay tenths of a second.
 */
using UnityEngine;

public class LoadingSpinner : MonoBehaviour
{
    [SerializeField]
    private Transform m_loadingIcon;
    [SerializeField]
    private float m_animDelay;
    [SerializeField]
    private int m_loadingDivide = 8;

    private float m_divideAngle;

    void Awake()
    {
        // Uses integer division, so 8 gives -45 degrees.
        m_divideAngle = -360 / m_loadingDivide;
    }
    void Update()
    {
        int newIndex = (int)(Time.time / (m_animDelay * 0.1)) % m_loadingDivide;
        m_loadingIcon.localEulerAngles = new Vector3(0f, 0f, newIndex * m_divideAngle);
    }
}
