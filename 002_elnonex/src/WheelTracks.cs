/*
 * While DrawTrack is on, each LateUpdate moves the four wheelTrack transforms to the matching
 * wheel's position plus the offset set by SetScale. Init supplies the wheels, and null wheels are
 * skipped.
 */
using UnityEngine;

public class WheelTracks : MonoBehaviour
{
    public bool m_DrawTrack;
    public bool DrawTrack {
        set {
            m_DrawTrack = value;
        }
    }
    private Transform[] CarWheel = new Transform[4];
    public Transform[] wheelTrack = new Transform[4];

    private Vector3 m_posScale = Vector3.zero;

    void Start ()
    {
        DrawTrack = false;
    } 

    public void Init( Transform[] carWheel ) {
        CarWheel = carWheel;
    }

    public void SetScale( Vector3 scale ) {
        m_posScale = scale;
    }

	void LateUpdate ()
    {
        if(!m_DrawTrack) {
            return;
        }
        // The loop runs a fixed four times, whatever length the arrays passed to Init have.
        for(int i = 0; i < 4; ++i) {
            if(CarWheel[i] == null ) {
                continue;
            }
            wheelTrack[i].position = CarWheel[i].position + m_posScale;
        }
	}
}
