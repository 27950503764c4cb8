using UnityEngine;

public class UnityDeeplinks : MonoBehaviour
{

    /// <summary>
    /// Stays null until a deeplink is received.
    /// </summary>
    public static string LaunchUrl = null;

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }

    public void onDeeplink(string deeplink)
    {
        RiDebug.Log("Deeplink recieved "   + deeplink);
        // Stored before the event is sent so that listeners can read LaunchUrl.
        LaunchUrl = deeplink;
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.OnDeeplinkRecieved);
    }
}
