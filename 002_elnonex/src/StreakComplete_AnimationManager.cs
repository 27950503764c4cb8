/*
 * Each FillDiamond call activates the next diamond animator in order and fires its "OnFill"
 * trigger.
 */
using UnityEngine;

public class StreakComplete_AnimationManager : MonoBehaviour {

	public Animator[] DiamondAnimators;

	private int diamondCount;

	// Use this for initialization
	void Start () 
	{
		diamondCount = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void FillDiamond()
	{
		if(diamondCount < DiamondAnimators.Length && DiamondAnimators[diamondCount] != null)
		{
			DiamondAnimators[diamondCount].gameObject.SetActive(true);
			DiamondAnimators[diamondCount].SetTrigger("OnFill");
		}
		
		// Advances even when a slot is skipped, so calls past the array's end do nothing.
		diamondCount++;
	}

}
