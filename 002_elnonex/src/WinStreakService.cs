using ELNONEX.Utils;
using ELNONEX.RB.Data;
using ELNONEX.Event;

/// <summary>
/// Holds the player's win-streak state taken from the profile, together with the streak table sent
/// by the backend, and answers reward, save and bonus queries. Streak keys run from 1 to the table
/// length.
/// </summary>
public class WinStreakService
{
    #region Member Functions

    // Constructor
    public WinStreakService()
    {
        m_eventListener = new ELNONEX.Event.GameEventListener();
        // The 99 is passed as the priority or order of this listener within the event system.
        m_eventListener.ListenForEvent(EGameEvents.Network_GotProfile, OnGetProfile, 99);
    }

    /// <summary>
    /// Stores the streak data of the received profile, resets the received and shared flags
    /// and then sends the user profile event.
    /// </summary>
    private ELNONEX.Event.EventResult OnGetProfile(object eventData)
    {
        ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot dataRoot = (ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot)eventData;
        // A null profile leaves the stored streak untouched and sends no User_Profile event.
        if (dataRoot == null) return null;

        m_curStreakData = dataRoot.data.streak_data;
        HasBeenReceived = false;
        HasShard = false;
        // User_Profile is sent only after the streak data and flags are updated, so listeners see
        // the new state.
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.User_Profile, null);

        return null;
    }

    public void EndStreak()
    {
        ContinueStreak = false;
        // Needs a local player to exist, because GetLocalPlayer's result is used without a null
        // check.
        ELNONEX.HTTPRequests.EndStreakRequest.Send(ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).GetSelectedCarUnitId());
    }

    /// <summary>
    /// Checks if the user is currently winning or not.
    /// </summary>
    /// <returns>True if they are currently winning, false otherwise</returns>
    public bool IsStateCurrentlyWinning()
    {
        if (m_curStreakData == null || string.IsNullOrEmpty(m_curStreakData.state))
            return false;
        
        // The comparison ignores case, so "WON" also counts as winning.
        return m_curStreakData.state.ToLower() == "won";
    }

    /// <summary>
    /// Returns the number of streaks of the player, returns 0 if there is no streak data.
    /// </summary>
    public int GetCurrentStreak()
    {
        if (m_curStreakData == null)
            return 0;
        
        return m_curStreakData.streaks;
    }
    #endregion

    #region WinStreak Data Functions

    /// <summary>
    /// Takes the winstreak backend data and makes it global for use.
    /// </summary>
    public void SetWinStreakData(WinStreakDataRoot data)
    {
        m_streakBackendData = data;
    }

    public void SetShareRewardData(ShareRewardData data)
    {
        m_shareReplayReward = data;
    }

    /// <summary>
    /// Grabs the number of streak levels that are supported by the API/backend
    /// </summary>
    public int GetStreakLength()
    {
        // Throws if SetWinStreakData has not been called. Every lookup by key depends on this.
        return m_streakBackendData.streaks.Length;
    }

    /// <summary>
    /// Grabs the difference of between the given streak and the streak before it to determine the single
    /// streak reward.
    /// </summary>
    public int GetSingleStreakReward(int streak)
    {
        // Keys outside 1 to the table length give 0.
        if (streak > GetStreakLength() || streak < 1)
            return 0;
        
        // Table rewards are cumulative, so each step is the difference from the previous one. For
        // example, with totals 10, 25, 45, streak 3 gives 45 - 25 = 20, and streak 1 gives 10.
        int streakIndex = streak - 1;
        int reward = m_streakBackendData.streaks[streakIndex].reward_amount;
        if (streakIndex != 0)
        {
            reward -= m_streakBackendData.streaks[streakIndex - 1].reward_amount;
        }

        return reward;
    }

    /// <summary>
    /// Returns the reward_amount that is stored on the JSON data for every single streak key.
    /// </summary>
    public int GetTotalStreakReward(int key)
    {
        if (key > GetStreakLength() || key < 1)
            return 0;
        
        return m_streakBackendData.streaks[key - 1].reward_amount;
    }

    /// <summary>
    /// Returns true if the winstreak reward, whether it be single or total should award hard currency
    /// to the player rather than the cryptoShards.
    /// </summary>
    public bool IsStreakRewardTypeHardCurrency(int key)
    {
        return GetStreakRewardType(key) == "hard_currency";
    }

    /// <summary>
    /// Gets the reward type for the given key.
    /// </summary>
    private string GetStreakRewardType(int key)
    {
        // This checks only the upper bound. A key below 1 makes the index negative and throws.
        if (key > GetStreakLength())
            return string.Empty;

        return m_streakBackendData.streaks[key - 1].reward_type;
    }

    /// <summary>
    /// Gets the amount that it takes to save the streak for the given key
    /// </summary>
    public int GetStreakSaveAmount(int key)
    {
        if (key > GetStreakLength() || key < 1)
            return 0;
        
        return m_streakBackendData.streaks[key - 1].save_amount;
    }

    /// <summary>
    /// Determines if the streak save for the given key is paid with hard currency
    /// </summary>
    public bool IsStreakSaveTypeHardCurrency(int key)
    {
        return GetStreakSaveType(key) == "hard_currency";
    }

    /// <summary>
    /// Gets the type of save that is needed to protect the streak for the given key
    /// </summary>
    public string GetStreakSaveType(int key)
    {
        // As above, only the upper bound is checked. A key of 0 or less throws.
        if (key > GetStreakLength())
            return string.Empty;

        return m_streakBackendData.streaks[key - 1].save_type;
    }

    /// <summary>
    /// Gets the win bonus that the player will be awarded for the current key
    /// </summary>
    public int GetStreakWinBonus(int key)
    {
        // As above, only the upper bound is checked. A key of 0 or less throws.
        if (key > GetStreakLength())
            return 0;
        
        return m_streakBackendData.streaks[key - 1].win_bonus;
    }

    /// <summary>
    /// Gets the crate that will be awarded to the player for the given streak key.
    /// </summary>
    public string GetStreakBonusBoxType(int key)
    {
        // As above, only the upper bound is checked. A key of 0 or less throws.
        if (key > GetStreakLength())
            return string.Empty;
        
        return m_streakBackendData.streaks[key - 1].bonus_box_type;
    }

    /// <summary>
    /// Checks if the player has registered the maximum streaks that are found in the
    /// service data from the server. 
    /// </summary>
    /// <returns>True if the player has max streaks, false otherwise</returns>
    public bool IsMaxStreaks()
    {
        if (m_curStreakData == null || m_streakBackendData == null)
            return false;
        
        // Uses exact equality, so a streak count above the table length is not counted as max.
        return m_curStreakData.streaks == m_streakBackendData.streaks.Length;
    }

    /// <summary>
    /// Checks if the player has reached the maximum saves that are allowed for the player in one single
    /// winstreak
    /// </summary>
    public bool IsMaxSaves()
    {
        if(m_curStreakData == null || m_streakBackendData == null)
            return false;
        
        // Uses exact equality with max_saves. A save count above that returns false.
        return m_curStreakData.saves == m_streakBackendData.max_saves;
    }

    /// <summary>
    /// Determines if the dropPoints of the current streak data is less
    /// than 20. This is used to determine if the player needs to save
    /// their streak. Additionally checks to make sure that the win streak is non zero
    /// and that the state is still at won
    /// </summary>
    /// <returns>True if dropPoints is less than 20, false otherwise</returns>
    public bool IsSaveStreak()
    {
        if (m_curStreakData == null)
            return false;
        
        // All three conditions must hold: dropPoints below 20, a non-zero streak, and a state of
        // won.
        return m_curStreakData.dropPoints < 20 && m_curStreakData.streaks != 0 && IsStateCurrentlyWinning();
    }

    /// <summary>
    /// Gets the stadium ID that corresponds to a few streak levels
    /// </summary>
    public int GetStreakStadiumID(int key)
    {
        // Keys past the end fall back to stadium 1. A key below 1 throws.
        if (key > GetStreakLength())
            return 1;

        return m_streakBackendData.streaks[key - 1].stadium_res_settings_id;
    }

    #endregion

    #region Variables
    private WinStreakDataRoot m_streakBackendData;
    private StreakData m_curStreakData;
    private ShareRewardData m_shareReplayReward;
    #endregion

    #region Member Variables
    private GameEventListener m_eventListener;
    private bool m_continueStreak;
    /// <summary>
    /// Both flags are reset whenever a new profile arrives.
    /// </summary>
    private bool m_hasBeenReceived;
    private bool m_hasShared;
    private bool m_showStreakProgressPopup;
    #endregion

    #region Getters and Setters
    public bool ContinueStreak
    {
        get
        {
            return m_continueStreak;
        }

        set
        {
            m_continueStreak = value;
        }
    }

    public bool HasBeenReceived
    {
        get
        {
            return m_hasBeenReceived;
        }

        set
        {
            m_hasBeenReceived = value;
        }
    }

    /// <summary>
    /// The property is named HasShard but holds the shared flag, m_hasShared.
    /// </summary>
    public bool HasShard
    {
        get
        {
            return m_hasShared;
        }

        set
        {
            m_hasShared = value;
        }
    }

    public bool ShowStreakProgressPopup
    {
        get
        {
            return m_showStreakProgressPopup;
        }

        set
        {
            m_showStreakProgressPopup = value;
        }
    }

    public int GetShareRewardAmount()
    {
        // Throws if SetShareRewardData has not been called.
        return m_shareReplayReward.reward;
    }
    #endregion
}
