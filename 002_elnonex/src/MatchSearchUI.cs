/*
 * Matchmaking wait screen. Init starts a timer that Update advances each frame and shows as mm:ss;
 * the Cancel button appears after CAN_CANCEL_TIME seconds. Cancelling sends SendMatchMakingCancel
 * and stops the timer. After 330 seconds of waiting it requests matchmaking stats once and logs
 * them, with the player's id and elo, as an error and a Countly exception.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ri.GameMatch;
using System;
using ri.MainGame;
using ELNONEX.HTTPRequests;

public class MatchSearchUI : MonoBehaviour
{
	private const float CAN_CANCEL_TIME = 5f;

	public Text PassTimeText;
	public Button CancelBtn;
	/// <summary>
	/// -1 means the timer is stopped; Init sets it to 0 to start counting and OnClickCancel sets it
	/// back to -1.
	/// </summary>
	private float m_passTime = -1f;
	public bool m_needSendDebugLog = true;

	public void Init()
	{
		m_passTime = 0f;
		CancelBtn.gameObject.SetActive(false);

		m_needSendDebugLog = true;

	}
		
	public void OnClickCancel()
	{
		new SendMatchMakingCancel().Send(null);

		m_passTime = -1f;					
		MainUiManager.Instance.HideMatchSearchUI();
	}

	void Update()
	{		
		if (m_passTime != -1f)
		{
			m_passTime += Time.deltaTime;
			ShowPassTime();

			// Hidden for the first five seconds, then shown, on every frame the timer runs.
			CancelBtn.gameObject.SetActive(m_passTime > CAN_CANCEL_TIME);
		}

		// The flag is cleared before sending, so the stats report goes out at most once per Init.
		if ((m_passTime > 330f) && m_needSendDebugLog)
		{			
			m_needSendDebugLog = false;
			GetProfile.ProfileDataRoot tempProfile = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile();
			if (tempProfile != null)
			{
				new SendMatchMakingStats().Send(ELNONEX.Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType, (int)ScenarioTeamSizeIndex.NOW_TEAM_SIZE, matchMakingStats =>
				{
					string str = "[MatchFailed Test Log]  PlayerId = " + tempProfile.userId
						+ ", Elo = " + tempProfile.data.elo
						+ ", PassedTime = " + m_passTime + " " + System.Environment.NewLine
						+ "[MatchMakingStats] Type:" + "Quick" + ", PvpServer Location:" + ELNONEX.ServiceLocator<GameSettingsService>.Instance.Data.PvpServer + ", Team Size:" + (int)ScenarioTeamSizeIndex.NOW_TEAM_SIZE + ", Waiting Players:" + matchMakingStats.data.waitingPlayers + ", Avg Wait Time:" + matchMakingStats.data.avgWaitTime
						;

					RiDebug.LogError(str);
					ELNONEX.Countly.CountlyNative.SendException(str);
				});
			}
		}				
	}

	private void ShowPassTime()
	{
		// For example, 125.7 seconds gives minute 2.095 and second 5.7, both truncated, so the
		// text is "02:05". The "00" format pads to two digits but does not cap them.
		float minute = m_passTime / 60;
		float second = m_passTime % 60;

		PassTimeText.text = "" + ((int)minute).ToString("00") + ":" + ((int)second).ToString("00");
	}
}
