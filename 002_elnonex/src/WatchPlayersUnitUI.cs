/*
 * Shows one entry of the spectator camera list and raises events on click. A vehicle entry sends
 * the countdown-position flag false and asks to watch that vehicle. A non-None camera-type entry
 * only sends the flag true.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

public class WatchPlayersUnitUI : MonoBehaviour {

    [SerializeField]
    private TMPro.TMP_Text m_text;
    BulletVehicle m_vehicleObj;

    private WatchPlayersBtnUI.WatchPlayerCameraType m_cameraType = WatchPlayersBtnUI.WatchPlayerCameraType.None;


    void OnDestroy()
    {
        m_vehicleObj = null;
    }
  
    public void Setup(WatchPlayersBtnUI.WatchPlayerCameraType type)
    {
        m_cameraType = type;
        // Types other than AudienceView store the type but leave the label as the prefab has it.
        if (m_cameraType == WatchPlayersBtnUI.WatchPlayerCameraType.AudienceView)
        {
            m_text.text = "Audience View";
            m_text.color = Color.black;
        }
    }

	public void Setup(BulletVehicle vehicle)
	{
        m_vehicleObj = vehicle;
        // A null vehicle leaves the label untouched. Blue is shown in blue, and every other team
        // in red, matching the red/blue split in WatchPlayersBtnUI.
        if (vehicle != null)
		{
            m_text.text = vehicle.PlayerNameObj.GetPlayerName;
            if (vehicle.TeamType == ri.MainGame.TeamType.Blue)
            {
                m_text.color = Color.blue;
            }
            else
            {
                m_text.color = Color.red;
            }
        }
        
        
    }
    public void OnClick()
    {
        // The camera type is checked first, so an entry set through both Setup overloads acts as
        // the audience entry.
        if (m_cameraType != WatchPlayersBtnUI.WatchPlayerCameraType.None)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.TeamGame_UI_MoveCountdownPos, true);
            return;
        }

        if (null == m_vehicleObj)
        {
            RiDebug.LogWarning("vehicle is null");
            return;
        }

        Services.Get<EventManager>().SendEvent((int)EGameEvents.TeamGame_UI_MoveCountdownPos, false);
        Services.Get<EventManager>().SendEvent((int)EGameEvents.Watch_Player, m_vehicleObj);
    }
}
