using UnityEngine;

public class TournamentUIAnimationControl : MonoBehaviour {
    /// <summary>
    /// Speed curves are tuned in the Unity inspector as public fields.
    /// </summary>
    public AnimationCurve PlayerVerticalMoveSpeed;
    public AnimationCurve ScrollSpeed;
    public AnimationCurve ShiftDownSpeed;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void ShiftEntries()
    {

    }

    public void ScrollEntries()
    {

    }

}
