using UnityEngine;

public class GiveUpVis : MonoBehaviour {

    public Animator StreakScreen;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}


    private void PlayGiveUp()
    {
        // StreakScreen must be assigned, and the trigger name must match its Animator parameter.
        StreakScreen.SetTrigger("PlayGiveUp");
    }
}
