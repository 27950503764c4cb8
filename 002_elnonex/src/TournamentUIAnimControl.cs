using UnityEngine;

/// <summary>
/// Only holds animation curves assigned in the Inspector; Start and Update do nothing.
/// </summary>
public class TournamentUIAnimControl : MonoBehaviour {

	public AnimationCurve PlayerVerticalMoveSpeed;
	public AnimationCurve ScrollSpeed;
	public AnimationCurve ShiftDownSpeed;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
