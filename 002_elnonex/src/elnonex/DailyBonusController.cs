/*
 * Drives a daily-bonus widget that shows the countdown to the next claim, a fill bar and a
 * periodic bar effect, and sends the claim request when clicked. Update hides the widget when the
 * local player's Bill exceeds the configured limit. Otherwise it refreshes the countdown through
 * UpdateTime, which compares server epoch seconds with the profile's last claim time. Claiming
 * sets m_isClaiming and sends ClaimDailyBonus. The server event then arrives in OnClaimedBonus,
 * which clears both flags and opens the reward popup.
 */
namespace ELNONEX
{

public class DailyBonusController : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    TMPro.TextMeshProUGUI    m_textTime = null;
    [UnityEngine.SerializeField]
	UnityEngine.UI.Image     m_imgFull = null;
    [UnityEngine.SerializeField]
	UnityEngine.GameObject   m_container = null;
	[UnityEngine.SerializeField]
	BarEffect                m_effect = null;

    /// <summary>
    /// Stays true from the moment the wait elapses until the server claim event resets it, and
    /// while true UpdateTime skips all recalculation.
    /// </summary>
    bool                     m_claimable = false;
    /// <summary>
    /// Set when a request is sent so that further clicks only play the not-ready sound until the
    /// server event arrives.
    /// </summary>
    bool                     m_isClaiming = false;
    ELNONEX.Event.EventListener   m_listener = null;
    float                    m_timer = 0f;
    /// <summary>
    /// Holds the last whole-second value drawn; -1 means nothing is cached, so the next UpdateTime
    /// call redraws.
    /// </summary>
    long                     m_previousSecsValue = -1L;
    System.Text.StringBuilder tempStr = new System.Text.StringBuilder();
    public void OnClaimClicked()
    {
        if (!m_claimable || m_isClaiming)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_DAILY_BONUS_TIME_NOT_OVER);
            return;
        }

        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_DAILY_BONUS);
        if (null == m_listener)
        {
            // The listener is created lazily on the first valid click and reused afterwards;
            // OnDestroy releases it.
            m_listener = new ELNONEX.Event.EventListener();
            m_listener.ListenForEvent((int)EGameEvents.SERVER_CLAIM_DAILY_BONUS,
                                        new ELNONEX.Event.EventListener.EventCallback(OnClaimedBonus));
        }

        m_textTime.text = LocalizationManager.Localize(312);
        m_isClaiming = true;
        ELNONEX.HTTPRequests.ClaimDailyBonus.Send();
    }

	/// <summary>
	/// Falls back to 0 and logs an error when the player manager, local player or profile data is
	/// missing.
	/// </summary>
	public static long SecondsSinceLastClaim()
	{
        if (ELNONEX.Utils.Services.Has<PlayerManager>())
        {
            LocalPlayerCtrl localPlayer = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer();
            if (null != localPlayer)
            {
                var profile = localPlayer.GetProfile();
                if (null != profile && null != profile.data)
                {
                    return SecondsSinceLastClaim(profile.data.last_reward_claimed);
                }
                else
                {
                    RiDebug.LogError("Unable to get player profile data");
                }
            }
            else
            {
                RiDebug.LogError("Unable to find player data");
            }
        }
        else
        {
            RiDebug.LogError("Unable to find PlayerManager");
        }
        return 0L;
	}

    public static long SecondsSinceLastClaim(long lastClaimTime)
    {
		long epochTime = ELNONEX.Utils.Services.Get<ELNONEX.Networking.Realtime.RTAService>().GetServerEpocTime();
		// The server epoch is in milliseconds and last_reward_claimed in seconds, e.g.
		// 1,000,500,000 ms gives 1,000,500 s, minus a last claim of 1,000,000 leaves 500 s.
		return (epochTime / 1000L) - lastClaimTime;
    }

    public static long SecsPerClaim()
    {
		if (false == ELNONEX.Utils.Services.Has<MainGameDataManager>())
		{
			// With no game data the wait is effectively endless, so the bonus never becomes
			// claimable.
			return long.MaxValue;
		}
        // duration is multiplied by 60, so it is treated as minutes; e.g. 1440 gives 86400
        // seconds.
        return ELNONEX.Utils.Services.Get<MainGameDataManager>().DailyBonusData.duration * 60L;
    }

    void OnDestroy()
    {
        if (null != m_listener)
        {
            m_listener.Destroy();
            m_listener = null;
        }
    }

	void Update()
	{
		if ((false == ELNONEX.Utils.Services.Has<PlayerManager>())
						    || (false == ELNONEX.Utils.Services.Has<MainGameDataManager>()))
		{
			return;
		}
		
        // Players whose Bill is above bill_limit get no daily bonus widget at all.
        if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().Bill > ELNONEX.Utils.Services.Get<MainGameDataManager>().DailyBonusData.bill_limit)
        {
            m_container.SetActive(false);
            return;
        }
        m_container.SetActive(true);

        UpdateTime();

        if (m_claimable && (false == m_isClaiming))
        {
            m_timer += UnityEngine.Time.deltaTime;
            // The bar effect plays once every 5 seconds of accumulated frame time while the bonus
            // waits to be claimed.
            if (m_timer >= 5f)
            {
                m_timer = 0f;

                if (null != m_effect)
                {
                    m_effect.Show();
                }
            }
        }
	}

    void UpdateTime()
    {
        if (m_claimable)                    // 이미 클레임 가능 상태인 경우면 갱신할 필요가 없다...
        {
            return;
        }

        long lastClaim = ELNONEX.Utils.Services.Get<PlayerManager>()
                                          .GetLocalPlayer()
                                          .GetProfile()
                                          .data
                                          .last_reward_claimed;

        long secsPerClaim = SecsPerClaim();
        long secsSinceLast = SecondsSinceLastClaim(lastClaim);
        // The seconds value changes only once per second, so repeated frames in the same second
        // skip the redraw.
        if (m_previousSecsValue == secsSinceLast)
        {
            return;
        }

        if (secsSinceLast >= secsPerClaim)
        {
            // Clearing the cache makes sure the countdown is redrawn after a claim turns
            // m_claimable back off.
            m_previousSecsValue = -1L;
            if (false == m_claimable)
            {
                m_claimable = true;
            }

            m_imgFull.fillAmount = 1f;
            m_textTime.text = LocalizationManager.Localize(166);
            return;
        }

        m_previousSecsValue = secsSinceLast;
        // The fill grows toward 1 as the wait elapses, e.g. 21600 of 86400 seconds gives 0.25.
        m_imgFull.fillAmount = (float)secsSinceLast / (float)secsPerClaim;

        // 남은 시간을 표시해준다...
        long secs = secsPerClaim - secsSinceLast;

        long minutes = 0L;
        long hours = 0L;
        // Splits the remaining seconds into hours, minutes and seconds, e.g. 3725 becomes 62
        // minutes and 5 seconds, then 1 hour, 2 minutes and 5 seconds.
        if (secs >= 60L)
        {
            minutes = secs / 60L;
            secs %= 60L;
        }

        if (minutes >= 60L)
        {
            hours = minutes / 60L;
            minutes %= 60L;
        }

        m_textTime.text = string.Format(LocalizationManager.Localize(165), hours, minutes, secs);


    }

    ELNONEX.Event.EventResult OnClaimedBonus(object evtData)
    {
        // The flags are cleared before UpdateTime so it recomputes the countdown from the updated
        // profile instead of returning early.
        if (null != evtData)
        {
            m_claimable = false;
            m_isClaiming = false;
            UpdateTime();

            ELNONEX.HTTPRequests.ClaimDailyBonus.BonusData bonusData = (ELNONEX.HTTPRequests.ClaimDailyBonus.BonusData)evtData;
            ManagerComponent<PopupManager>.Instance.ShowRewardUI(string.Empty,
                                                                    ELNONEX.HTTPRequests.AchievementListRequest.TrainingMedal.NONE,
                                                                    bonusData.rewarded_hard_currency,
                                                                    false,
																	LocalizationManager.Localize(167),
                                                                    string.Empty,
                                                                    (obj) => 
																	{
																		obj.name = "DailyBonusRewardWin";
																	});
		}

        // The listener receives null as the event result.
        return null;
    }
}

} // namespace RI
