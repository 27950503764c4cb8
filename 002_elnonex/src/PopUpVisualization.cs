using UnityEngine;

public class PopUpVisualization : MonoBehaviour {

    public Animator StreakScreen;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    private void PlayGiveUp()
    {
        // The trigger name must exist in the StreakScreen Animator controller.
        StreakScreen.SetTrigger("PlayGiveUp");
    }
}
