/*
 * Debug popup for match settings. The player-count toggles and the matchmaking-time field write
 * straight into NetworkDataManager, and Init, which runs on each enable, copies the current values
 * back into the controls. Closing saves PlayerPrefs, closes the popup and raises
 * Lobby_NetworkDebug_Closed.
 */
using ELNONEX.Networking;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NetworkDebugUI : MonoBehaviour
{
    [SerializeField]
    private List<Toggle> m_numPlayersToggles;

    [SerializeField]
    private TMP_InputField m_waitingTime;

    [SerializeField]
    private TMP_InputField m_animTime;

    [SerializeField]
    private Toggle m_toogleShowInfo;

    private Toggle[] m_relayTypeToggles;
    
    private string PLAY_PREFS_PRE_WORD = "NetworkDebugUI";

    private void Awake()
    {
        InitRelayTypes();
    }

    private void Start()
    {
        // Each toggle's name must parse as an integer giving the player count minus one. The local
        // copy gives each lambda its own toggle.
        foreach (var item in m_numPlayersToggles)
        {
            var toggle = item;
            toggle.onValueChanged.AddListener((bool value) =>
            {
                OnNumPlayersToggle(toggle.name);
            });
        }

        NetworkDataManager ndm = ELNONEX.Utils.Services.Get<NetworkDataManager>();
        m_waitingTime.onValueChanged.AddListener((arg0) =>
        {
            // int.Parse throws on any text that is not a whole number, including an empty field.
            ndm.MatchMakingTime = int.Parse(arg0);
        });
    }

    private void OnEnable()
    {
        Init();
    }

    private void OnNumPlayersToggle(string name)
    {
        // A toggle named "3" sets PLAYER_NUM to 4.
        ELNONEX.Utils.Services.Get<NetworkDataManager>().PLAYER_NUM = int.Parse(name) + 1;
    }

    private void Init()
    {
        // Reverses OnNumPlayersToggle: a PLAYER_NUM of 4 selects the toggle named "3". If no name
        // matches, no toggle is changed.
        int num = ELNONEX.Utils.Services.Get<NetworkDataManager>().PLAYER_NUM - 1;
        for (int i = 0; i < m_numPlayersToggles.Count; i++)
        {
            int numPlayers = int.Parse(m_numPlayersToggles[i].name);
            if (numPlayers == num)
            {
                m_numPlayersToggles[i].isOn = true;
                break;
            }
        }

        NetworkDataManager ndm = ELNONEX.Utils.Services.Get<NetworkDataManager>();
        m_waitingTime.text = ndm.MatchMakingTime.ToString();
    }

    public void OnClose()
    {
        PlayerPrefs.Save();
        PopupManager.Instance.CloseCurrentPopup();
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Lobby_NetworkDebug_Closed);
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is reset.
    /// </summary>
    public void Reset()
    {
        NetworkDataManager ndm = ELNONEX.Utils.Services.Get<NetworkDataManager>();
        ndm.MatchMakingTime = 10;
        Init();
    }

    private void InitRelayTypes()
    {
    }
}
