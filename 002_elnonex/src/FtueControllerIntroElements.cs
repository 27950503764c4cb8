/*
 * Holds one GameObject for each control intro: gas, steer, boost, jump, camera switch and flip.
 */
using UnityEngine;

public class FtueControllerIntroElements : MonoBehaviour
{
	[Header ("Intros")]
	public GameObject GasIntro;
	public GameObject SteerIntro;
	public GameObject BoostIntro;
	public GameObject JumpIntro;
	public GameObject CameraSwitchIntro;
	public GameObject FlipIntro;
}
