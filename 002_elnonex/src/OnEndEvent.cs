/*
 * Receives Unity animation events from the podium sequence and relays each one to EventManager as
 * a game event.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;


public class OnEndEvent : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_cameras;

    //this is called from unity animation system.
    public void OnPodiumRisingEnd()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.CAM_BreakingScene_PodiumRiseEnd, null);
    }
    public void OnPodiumCarReady()
    {
        // Every camera in m_cameras is deactivated before the car-ready event goes out.
        for (int i = 0; i < m_cameras.Length; i++)
        {
            m_cameras[i].SetActive(false);
        }
        Services.Get<EventManager>().SendEvent(EGameEvents.CAM_BreakingScene_PodiumCarReady, null);
    }
    public void AnimationEvent_PodiumRotateEnd()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.UISceneLoaded_Breaking_RotateEnd, null);
    }
}
