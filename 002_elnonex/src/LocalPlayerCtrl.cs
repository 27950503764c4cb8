/*
 * Holds the local player's server profile and exposes it through properties, while coin, gold and
 * part balances live in their own fields that InternalLoad copies out of the profile. Load has to
 * run before the profile-backed members are used, because they read or write m_profileData, which
 * stays null until then. Some setters send a SetUserProfileData request at once. Others only
 * change memory and wait for a grouped sender such as SendStats, SendTraining, SendChallenge or
 * SendBestScores. Balance changes raise EventManager events so listeners can refresh, and goal
 * names are kept apart from the server profile as JSON in PlayerPrefs.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;

using ELNONEX.RB.Data;

using ELNONEX.HTTPRequests;
using Tools;


public class LocalPlayerCtrl : PlayerCtrl
{
    /// <summary>
    /// Created in Init from the profile data and the XP level table; AddXP throws
    /// NullReferenceException if it is called before Load, because this stays null until Init
    /// assigns it.
    /// </summary>
    private PlayerXP m_playerXP;
    private List<XpLevelDataBase> m_xpLevelData;
    private XpLevelRewardData[] m_xpLevelRewardData;
    /// <summary>
    /// Server profile behind most properties and setters; it stays null until Load stores it.
    /// </summary>
    private GetProfile.ProfileDataRoot m_profileData;
    /// <summary>
    /// Achievement definitions set by UpdateAhievementListData; the lookup methods treat null or an
    /// empty array as having no achievements.
    /// </summary>
    private AchievementListRequest.AchievementListDataRoot m_achievementData;
    private const int m_initialCoin = 750;
    private const int m_initialGold = 50;
    /// <summary>
    /// Coins granted per gold in GoldExchangeCoin, so spending 3 gold yields 300 coins.
    /// </summary>
    private const int m_exchangeRate = 100;
    /// <summary>
    /// Level recorded by UpdateLastLevel. It starts at 0, so IsShowLevelReward reports true for any
    /// profile level above 0 until UpdateLastLevel has run once.
    /// </summary>
    private int m_lastLevel;
    /// <summary>
    /// Deadlines in DateTime ticks set during this session. When non-zero they take precedence over
    /// the profile values in GetNextChangeNameDateTime and GetNextRefreshOfferItemDateTime.
    /// </summary>
    private long local_nextChangeNameDateTime;
    private long local_nextRefreshOfferItemDateTime;
    private int m_part;
    private int m_leaderboardScore;
    private string _avatar;
    /// <summary>
    /// Stored as ObscuredInt and read or written through the int-typed Coin property by implicit
    /// conversion; Gold below works the same way.
    /// </summary>
    protected ObscuredInt m_coin = 0;
    /// <summary>
    /// Created with the object and registered in the constructor, so OnPurchaseFulfilled is wired
    /// up before any profile is loaded.
    /// </summary>
    private EventListener m_listener = new EventListener();
    protected ObscuredInt m_gold = 0;
    protected DateTime m_practicesTimer = default(DateTime);
    /// <summary>
    /// In-memory goal names, mirrored to PlayerPrefs by SaveGoalList and DelletGoalList and
    /// replaced as a whole by LoadGoalList.
    /// </summary>
    private List<string> m_goalList = new List<string>();

    public LocalPlayerCtrl()
    {
        // Registered before Load can run. OnPurchaseFulfilled only touches Coin and Gold, which do
        // not depend on m_profileData, so it does not need a profile.
        m_listener.ListenForEvent(858, OnPurchaseFulfilled);
    }

    //////////////////////////////////////////////////////////////////////
    //                      Money & Coin & Part
    //////////////////////////////////////////////////////////////////////
    public int Coin
    {
        get { return m_coin; }
        // The setter is private, so outside code changes the balance through AddCoin, DoExchange
        // or GoldExchangeCoin, which clamp or check the amount.
        private set { m_coin = value; }
    }

    public int Gold
    {
        get { return m_gold; }
        private set { m_gold = value; }
    }

    public int Part
    {
        get { return m_part; }
        private set { m_part = value; }
    }

	public int m_LeaderboardScore
	{
		get { return m_leaderboardScore; }
		set { m_leaderboardScore = value; }
	}

    public bool AchievementCreateMatchOwner { get; set; }

    //////////////////////////////////////////////////////////////////////
    //                      Profile
    //////////////////////////////////////////////////////////////////////

    private const int PRACTICESTIMER = 10;
    /// <summary>
    /// Soft-currency value seen at the previous profile load. int.MinValue marks that no load has
    /// happened yet, so the first InternalLoad only records a baseline instead of counting a gain.
    /// </summary>
    private int m_LastSoftCurrency = int.MinValue;

    public string ReferralCode
    {
        get { return m_profileData.data.referral_code; }
    }

    public long ReferredBy
    {
        get { return m_profileData.data.referred_by; }
    }

    public int TimesPlayed
    {
        // Total matches is the sum of three counters; for example, won 4, lost 3 and career wins 2
        // give 9.
        get { return m_profileData.data.won + m_profileData.data.lost + m_profileData.data.client__careerWins; }
    }

    /// <summary>
    /// Won and lost counts are not part of SendStats or any other request in this class. Setting
    /// them only changes the local copy until the next Load brings in a new profile.
    /// </summary>
    public int TimesWon
    {
        get { return m_profileData.data.won; }
        set { m_profileData.data.won = value; }
    }

    public int TimesLost
    {
        get { return m_profileData.data.lost; }
        set { m_profileData.data.lost = value; }
    }

    public int TimesCareerWon
    {
        get { return m_profileData.data.client__careerWins; }
        set { m_profileData.data.client__careerWins = value; }
    }

    public string LastArenaName
    {
        get { return m_profileData.data.client__lastArenaName; }
    }

    public int TimesPracticed
    {
        // The practice count is stored as a string. Int32.Parse throws FormatException if the text
        // is not a number, which is why SetPracticesTimes and ResetPracticesTimes write it back
        // through ToString.
        get { return Int32.Parse(m_profileData.data.client__timesPracticed); }
    }

    public int TimesPracticedMax
    {
        get { return m_profileData.data.timesPracticedMax; }
    }

    public DateTime NextPracticeTime
    {
        // The stored string is a count of DateTime ticks, as written from DateTime.Now.Ticks by
        // SetPracticesTimes and ResetPracticesTimes.
        get { return new DateTime(long.Parse(m_profileData.data.client__nextPracticeTime)); }
    }

    public ri.Joystick.JoyStickType JoyStickType
    {
        get 
		{ 
			// The profile keeps the joystick type as the enum's integer in string form, matching
			// what SetJoystickType writes; int.Parse throws on text that is not a number.
			ri.Joystick.JoyStickType type = (ri.Joystick.JoyStickType)int.Parse(m_profileData.data.client__joystickType);

			// Only these four layouts are accepted. Any other stored value is reported as
			// Dpad2Moba, while the stored string itself is left unchanged.
			if (
				type != ri.Joystick.JoyStickType.DpadMoba &&
				type != ri.Joystick.JoyStickType.Dpad2Moba &&
				type != ri.Joystick.JoyStickType.JoyStickMoba && 
				type != ri.Joystick.JoyStickType.AutoDrive
				)
			{
				type = ri.Joystick.JoyStickType.Dpad2Moba;
			}
			
			return type;
		}
    }

    public bool CanShowRateMe
    {
        get { return m_profileData.data.client__canShowRateMe; }
    }

    public bool SeenAchievementFTUE 
    {
        get { return m_profileData.data.client__seenAchieventFTUE; }
    }

    public bool SeenAchievementCmopleteUI
    {
        get { return m_profileData.data.client__seenAchievementCmopleteUI; }
        set { m_profileData.data.client__seenAchievementCmopleteUI = value; }
    }

    /// <summary>
    /// The setters from here through MaxCollectCoins only change the in-memory profile. SendStats
    /// has to be called before the server receives the new values.
    /// </summary>
    public int WinStreakTimes
    {
        get { return m_profileData.data.client__winStreak; }
        set { m_profileData.data.client__winStreak = value; }
    }

    public int MaxWonStreakTimes
    {
        get { return m_profileData.data.client__maxWonStreak; }
        set { m_profileData.data.client__maxWonStreak = value; }
    }

    public int WonCarCount
    {
        get { return m_profileData.data.client__wonCarCount; }
        set { m_profileData.data.client__wonCarCount = value; }
    }

    public int FriendMatchesStartedTimes
    {
        get { return m_profileData.data.client__friendMatchesStarted; }
        set { m_profileData.data.client__friendMatchesStarted = value; }
    }

    public int LastLostTimes
    {
        get { return m_profileData.data.client__lastLost; }
        set { m_profileData.data.client__lastLost = value; }
    }

    public int MaxCarLevel
    {
        get { return m_profileData.data.client__maxCarLevel; }
        set { m_profileData.data.client__maxCarLevel = value; }
    }

    public int Level10CarCount
    {
        get { return m_profileData.data.client__Level10CarCount; }
        set { m_profileData.data.client__Level10CarCount = value; }
    }

    public int TournamentRank
    {
        get { return m_profileData.data.client__tournamentRank; }
        set { m_profileData.data.client__tournamentRank = value; }
    }

    public int TournamentTier
    {
        get { return m_profileData.data.client__tournamentTier; }
        set { m_profileData.data.client__tournamentTier = value; }
    }

    public int CareerModePlayedTimes
    {
        get { return m_profileData.data.client__careerModePlayedTimes; }
        set { m_profileData.data.client__careerModePlayedTimes = value; }
    }

    public int MaxCollectCoins
    {
        get { return m_profileData.data.client__maxCollectCoins; }
        set { m_profileData.data.client__maxCollectCoins = value; }
    }

    /// <summary>
    /// The three analytics flags are persisted by SendAnalytics, not by these setters.
    /// </summary>
    public bool AnalyticsFirstLoad
    {
        get { return m_profileData.data.client__analyticsFirstLoad; }
        set { m_profileData.data.client__analyticsFirstLoad = value; }
    }

    public bool AnalyticsFirstRun
    {
        get { return m_profileData.data.client__analyticsFirstRun; }
        set { m_profileData.data.client__analyticsFirstRun = value; }
    }

    public bool AnalyticsFtue1
    {
        get { return m_profileData.data.client__analyticsFtue1; }
        set { m_profileData.data.client__analyticsFtue1 = value; }
    }

    public bool TournamentUnlock
    {
        get { return m_profileData.data.client__tournamentUnlock; }
    }

    public bool PurchaseStarterPackIap
    {
        get { return m_profileData.data.client__purchaseStarterPackIap; }
    }

    /// <summary>
    /// Like the stat counters above, MaxFriends and FriendMatch reach the server only through
    /// SendStats.
    /// </summary>
    public int MaxFriends
    {
        get { return m_profileData.data.client__maxfriends; }
        set { m_profileData.data.client__maxfriends = value; }
    }

    public int FriendMatch
    {
        get { return m_profileData.data.client__friendMatch; }
        set { m_profileData.data.client__friendMatch = value; }
    }

    /// <summary>
    /// Unlike the stat properties, setting Country sends its own request straight away.
    /// InternalLoad relies on this to push the device region when it differs from the stored one.
    /// </summary>
    public string Country
    {
        get { return m_profileData.data.client__Country; }
        set {
            m_profileData.data.client__Country = value;
            ELNONEX.HTTPRequests.SetUserProfileData.Send(new ELNONEX.HTTPRequests.SetUserProfileData.Country() { client__Country = value });
        }
    }

    public bool MiniFtueT1Finish
    {
        get { return m_profileData.data.client__hasPlayMiniT1; }
        set
        {
            m_profileData.data.client__hasPlayMiniT1 = value;
            ELNONEX.HTTPRequests.SetUserProfileData.Send(new ELNONEX.HTTPRequests.SetUserProfileData.MiniFTUE_T1 { client__hasPlayMiniT1 = value });
        }
    }

    public bool MiniFtueT3Finish
    {
        get { return m_profileData.data.client__hasPlayMiniT3; }
        set
        {
            m_profileData.data.client__hasPlayMiniT3 = value;
            ELNONEX.HTTPRequests.SetUserProfileData.Send(new ELNONEX.HTTPRequests.SetUserProfileData.MiniFTUE_T3 { client__hasPlayMiniT3 = value });
        }
    }

    /// <summary>
    /// Sent immediately on set, like Country and the two mini-FTUE flags above.
    /// </summary>
    public long LatestChestTimestamp
    {
        get { return m_profileData.data.client__latestChestTimestamp; }
        set 
        {
            m_profileData.data.client__latestChestTimestamp = value;
            ELNONEX.HTTPRequests.SetUserProfileData.Send(new ELNONEX.HTTPRequests.SetUserProfileData.LatestChestTimestamp { client__latestChestTimestamp = value });
        }
    }

    /// <summary>
    /// Check-in month and count are only written locally here; SendCalendarCheckinData sends both
    /// together.
    /// </summary>
    public int LatestChickinMonth
    {
        get { return m_profileData.data.client__lastCheckinMonth; }
        set { m_profileData.data.client__lastCheckinMonth = value; }
    }

    public int LatestChickinCount
    {
        get { return m_profileData.data.client__lastCheckinCount; }
        set { m_profileData.data.client__lastCheckinCount = value; }
    }

    public string Avatar
    {
        get { return _avatar; }
    }
	
    //////////////////////////////////////////////////////////////////////
    //                      Method
    //////////////////////////////////////////////////////////////////////
    public bool Load(GetProfile.ProfileDataRoot p_data)
    {
        m_profileData = p_data;

        // A profile without saved settings gets a fresh object, so the IsDebugMode write below and
        // later SendSettings calls do not dereference null.
        if (m_profileData.data.client__gameSettings == null)
        {
            m_profileData.data.client__gameSettings = new GameSettingsService.DataObject();
        }

		ELNONEX.ServiceLocator<GameSettingsService>.Instance.SetTargetFPS(ELNONEX.ServiceLocator<GameSettingsService>.Instance.Data.HighFPS);
        m_profileData.data.client__gameSettings.IsDebugMode = false;

        return Init( p_data );
    }

    public GetProfile.ProfileDataRoot GetProfile()
    {
        return m_profileData;
    }

    /// <summary>
    /// Stores the table reference. Init reads the table back through PlayerManager's local player
    /// when a profile is loaded.
    /// </summary>
    public void UpdateXpLevelData(List<XpLevelDataBase> data)
    {
        m_xpLevelData = data;
    }

    public void UpdateLevelRewardData(XpLevelRewardData[] data)
    {
        m_xpLevelRewardData = data;
    }

    public List<XpLevelDataBase> GetXpLevelData()
    {
        return m_xpLevelData;
    }

    public XpLevelRewardData[] GetXpLevelRewardData()
    {
        return m_xpLevelRewardData;
    }

    public void UpdateAhievementListData(AchievementListRequest.AchievementListDataRoot data)
    {
        m_achievementData = data;
    }

    public AchievementListRequest.AchievementListDataRoot GetAchievementListData()
    {
        return m_achievementData;
    }

    /// <summary>
    /// Looks up the first achievement with this name and returns the number in its hard_currency
    /// change. If there are several hard_currency changes, the last one wins, and a non-numeric one
    /// sets the result to 0. For example, changes of hard_currency "25" and soft "100" give 25, and
    /// an unknown name gives 0.
    /// </summary>
    public int GetAchievementHardCurrencyByName(string achievementName)
    {
        int amount = 0;

        if (m_achievementData == null || m_achievementData.data.Length == 0)
            return amount;

        for (int i = 0; i < m_achievementData.data.Length; i++)
        {
            if (m_achievementData.data[i].name == achievementName)
            {
                for (int j = 0; j < m_achievementData.data[i].changes.Length; j++)
                {
                    if (m_achievementData.data[i].changes[j].target == "hard_currency")
                    {
                        if (!Int32.TryParse(m_achievementData.data[i].changes[j].data, out amount))
                            amount = 0;
                    }
                }

                // Stops at the first name match, so a later achievement with the same name is
                // never read.
                break;
            }
        }

        return amount;
    }

    /// <summary>
    /// Returns the changes array of the first achievement with this name. It returns null when the
    /// list is missing or empty or has no match, so callers have to handle null.
    /// </summary>
    public AchievementListRequest.AchievementChangeData[] GetAchievementChangeDataByName(string achievementName)
    {
        if (m_achievementData == null || m_achievementData.data.Length == 0)
            return null;

        for (int i = 0; i < m_achievementData.data.Length; i++)
        {
            if (m_achievementData.data[i].name == achievementName)
            {
                return m_achievementData.data[i].changes; 
            }
        }

        return null;
    }

    public int GetLastLevel()
    {
        return m_lastLevel;
    }

    /// <summary>
    /// Records the current profile level as already seen, so IsShowLevelReward turns false until
    /// the level rises again.
    /// </summary>
    public void UpdateLastLevel()
    {
        int currentLevel = GetProfile().data.level;
        m_lastLevel = currentLevel;
    }

    /// <summary>
    /// Compares the profile level with the level saved by UpdateLastLevel. A saved level of 4 and a
    /// current level of 5 give true.
    /// </summary>
    public bool IsShowLevelReward()
    {
        int currentLevel = GetProfile().data.level;
        return (m_lastLevel < currentLevel);
    }

    /// <summary>
    /// Adds deltaValue to Coin but clamps at 0 instead of going negative, so Coin 100 with a delta
    /// of -150 gives 0, not -50. When isUpdateUI is true it raises event 226 carrying the new
    /// balance.
    /// </summary>
    public void AddCoin(int deltaValue, string transactionType = "", string itemId = "", bool isUpdateUI = true)
    {
        if ( Coin + deltaValue < 0 )
            Coin = 0;
		else
            Coin = Coin + deltaValue;

        if ( isUpdateUI )
            Services.Get<EventManager>().SendEvent(226, Coin);
    }

    /// <summary>
    /// Applies the same clamping as AddCoin to gold and raises event 227 when isUpdateUI is true.
    /// </summary>
    public void AddGold(int deltaValue, string transactionType = "", string itemId = "", bool isUpdateUI = true)
    {
        if ( Gold + deltaValue < 0 )
            Gold = 0;
		else
            Gold = Gold + deltaValue;

        if ( isUpdateUI )
            Services.Get<EventManager>().SendEvent(227, Gold);
    }

    /// <summary>
    /// Applies the same clamping to parts and raises event 228. Unlike AddCoin and AddGold,
    /// transactionType and itemId have no default values.
    /// </summary>
    public void AddPart(int deltaValue, string transactionType, string itemId, bool isUpdateUI = true)
    {
        if ( Part + deltaValue < 0 )
            Part = 0;
        else
            Part = Part + deltaValue;

        if ( isUpdateUI )
            Services.Get<EventManager>().SendEvent(228, Part);
    }

    /// <summary>
    /// Coin items are credited locally at once. Bills items are not credited here; instead the
    /// product id, an empty second argument, "usd" and the price go to IapFulfillPurchase.Send. A
    /// null setting does nothing.
    /// </summary>
    public void DoPurchase(IAPSettings.Setting setting)
    {
        if ( setting != null )
        {
            switch (setting.purchaseEnumType)
            {
            case IAPSettings.EItemType.Coins:
                AddCoin(setting.amount, "purchase", setting.productId);
                break;

            case IAPSettings.EItemType.Bills:
                IapFulfillPurchase.Send(setting.productId, string.Empty, "usd", setting.price);
                break;
            }
        }
    }

    //Exchange
    public void DoExchange(IAPSettings.Setting setting)
    {
        switch (setting.purchaseEnumType)
        {
        case IAPSettings.EItemType.Coins:
            AddCoin(setting.amount, "exchange", setting.productId);
            break;

        case IAPSettings.EItemType.Bills:
            AddGold(setting.amount, "exchange", setting.productId);
            break;
        }

        switch (setting.costEnumType)
        {
        case IAPSettings.EItemType.Coins:
            AddCoin(-(int)setting.price, "exchange", setting.productId);
            break;

        case IAPSettings.EItemType.Bills:
            AddGold(-(int)setting.price, "exchange", setting.productId);
            break;
        }
    }

    /// <summary>
    /// If _gold is more than the balance, it shows a localized dialog and changes nothing.
    /// Otherwise it moves the gold into coins at m_exchangeRate and raises both balance events; for
    /// example, Gold 10 and _gold 3 leave Gold at 7 and add 300 coins.
    /// </summary>
    public void GoldExchangeCoin(int _gold)
    {
        if (_gold > Gold)
        {
            PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
            {
                // Moving the popup to the end of its parent's children makes it draw above its
                // siblings.
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(89));
                p_popup.SetBodyText(LocalizationManager.Localize(90));

            }, false);
        }
        else
        {
            Gold -= _gold;
            Coin += _gold * m_exchangeRate;

            Services.Get<EventManager>().SendEvent(226, Coin);
            Services.Get<EventManager>().SendEvent(227, Gold);
        }
    }

    /// <summary>
    /// The request is skipped when the value is unchanged, so calling this repeatedly with the same
    /// name sends nothing; the selection setters below follow the same rule.
    /// </summary>
    public void SetLastArenaName(string name)
    {
        if (m_profileData.data.client__lastArenaName != name)
        {
            m_profileData.data.client__lastArenaName = name;
            SetUserProfileData.Send(new SetUserProfileData.lastArena { client__lastArenaName = name });
        }
    }

    /// <summary>
    /// A unit id of 0 is read by GetSelectedCarId as meaning no car is selected.
    /// </summary>
    public void SetSelectedCarUnitId(int carUnitID)
    {
        if (m_profileData.data.client__selectedCarUnitId != carUnitID)
        {
            m_profileData.data.client__selectedCarUnitId = carUnitID;
            SetUserProfileData.Send(new SetUserProfileData.selectedCar { client__selectedCarUnitId = carUnitID });
        }
    }

    public void SetSelectedBoostItemId(int _id)
    {
        if (m_profileData.data.client__selectedBoostItemId != _id)
        {
            m_profileData.data.client__selectedBoostItemId = _id;
            SetUserProfileData.Send(new SetUserProfileData.selectedBoostItem { client__selectedBoostItemId = _id });
        }
    }

    /// <summary>
    /// A null sku is ignored instead of clearing the selection; the wheel, topper and explosion
    /// setters below do the same.
    /// </summary>
    public void SetSelectedTrailSku(string sku)
    {
        if (sku == null)
        {
            return;
        }
        if (m_profileData.data.client__selectedTrailSku != sku)
        {
            m_profileData.data.client__selectedTrailSku = sku;
            SetUserProfileData.Send(new SetUserProfileData.selectedTrail { client__selectedTrailSku = sku });
        }
    }

    public string GetSelectedTrailSku()
    {
        return m_profileData.data.client__selectedTrailSku;
    }

    public void SetSelectedWheelSku(string sku)
    {
        if (sku == null)
        {
            return;
        }
        if (m_profileData.data.client__selectedWheelSku != sku)
        {
            m_profileData.data.client__selectedWheelSku = sku;
            SetUserProfileData.Send(new SetUserProfileData.selectedWheel { client__selectedWheelSku = sku });
        }
    }

    public string GetSelectedWheelSku()
    {
        return m_profileData.data.client__selectedWheelSku;
    }

    public void SetSelectedTopperSku(string sku)
    {
        if (sku == null)
        {
            return;
        }
        if (m_profileData.data.client__selectedTopperSku != sku)
        {
            m_profileData.data.client__selectedTopperSku = sku;
            SetUserProfileData.Send(new SetUserProfileData.selectedTopper { client__selectedTopperSku = sku });
        }
    }

    public string GetSelectedTopperSku()
    {
        return m_profileData.data.client__selectedTopperSku;
    }

    public void SetSelectedExplosionSku(string sku)
    {
        if (sku == null)
        {
            return;
        }
        if (m_profileData.data.client__selectedExplosionSku != sku)
        {
            m_profileData.data.client__selectedExplosionSku = sku;
            SetUserProfileData.Send(new SetUserProfileData.selectedExplosion { client__selectedExplosionSku = sku });
        }
    }

    public string GetSelectedExplosionSku()
    {
        return m_profileData.data.client__selectedExplosionSku;
    }

    /// <summary>
    /// Builds a four-card deck from skus[0] to skus[3] and stores it under the given car model,
    /// creating card_decks and Models on first use. Fewer than four entries throw
    /// IndexOutOfRangeException. A model type outside the five cases leaves the stored decks
    /// unchanged, and nothing is sent to the server.
    /// </summary>
    public void SetCardDecks(SkillCardService.CarModelType type, string[] skus)
    {
        if (m_profileData.data.card_decks == null)
        {
            m_profileData.data.card_decks = new EquippedSkillCardDataRoot();
        }
        if (m_profileData.data.card_decks.Models == null)
        {
            m_profileData.data.card_decks.Models = new EquippedSkillCardData();
        }
        var c = new SingleCardDeckData();
        c.card_0 = skus[0];
        c.card_1 = skus[1];
        c.card_2 = skus[2];
        c.card_3 = skus[3];

        switch (type)
        {
            case SkillCardService.CarModelType.truck_A:
                if (m_profileData.data.card_decks.Models.truck_A == null)
                    m_profileData.data.card_decks.Models.truck_A = new SingleCardDeckData();
                m_profileData.data.card_decks.Models.truck_A = c;
                break;
            case SkillCardService.CarModelType.muscle_A:
                if (m_profileData.data.card_decks.Models.muscle_A == null)
                    m_profileData.data.card_decks.Models.muscle_A = new SingleCardDeckData();
                m_profileData.data.card_decks.Models.muscle_A = c;
                break;
            case SkillCardService.CarModelType.sports_A:
                if (m_profileData.data.card_decks.Models.sports_A == null)
                    m_profileData.data.card_decks.Models.sports_A = new SingleCardDeckData();
                m_profileData.data.card_decks.Models.sports_A = c;
                break;
            case SkillCardService.CarModelType.sports_B:
                if (m_profileData.data.card_decks.Models.sports_B == null)
                    m_profileData.data.card_decks.Models.sports_B = new SingleCardDeckData();
                m_profileData.data.card_decks.Models.sports_B = c;
                break;
            case SkillCardService.CarModelType.van_A:
                if (m_profileData.data.card_decks.Models.van_A == null)
                    m_profileData.data.card_decks.Models.van_A = new SingleCardDeckData();
                m_profileData.data.card_decks.Models.van_A = c;
                break;
        }
    }

    public EquippedSkillCardDataRoot GetCardDecks()
    {
        return m_profileData.data.card_decks;
    }

    /// <summary>
    /// Replaces the whole deck structure in the profile; no request is sent.
    /// </summary>
    public void SetCardDecks(EquippedSkillCardDataRoot data)
    {
        m_profileData.data.card_decks = data;
    }

    /// <summary>
    /// Each training setter sets one flag and then resends the whole training group through
    /// SendTraining, so the server always gets all seven values together.
    /// </summary>
    public void SetFinishedGoalieTraining()
    {
        m_profileData.data.client__finishedGoalTraining = true;
        SendTraining();
    }

    public void SetFinishedShootingTraining()
    {
        m_profileData.data.client__finishedShootingTraining = true;
        SendTraining();
    }

    public void SetStartedTraining()
    {
        m_profileData.data.client__startedTraining = true;
        SendTraining();
    }

    /// <summary>
    /// Sends the three challenge-message flags as one request; each SetSeen method below sets one
    /// of them and then calls this.
    /// </summary>
    private void SendChallenge()
    {
        ELNONEX.HTTPRequests.SetUserProfileData.Send(new SetUserProfileData.updateChallenge() 
        { 
            client__seenChallengesInactiveMsg = m_profileData.data.client__seenChallengesInactiveMsg,
            client__seenChallengesActiveMsg = m_profileData.data.client__seenChallengesActiveMsg,
            client__seenFtueChallengeInfo = m_profileData.data.client__seenFtueChallengeInfo
        });
    }

    public void SetSeenChallengesInactiveMsg()
    {
        m_profileData.data.client__seenChallengesInactiveMsg = true;
        SendChallenge();
    }

    public void SetSeenChallengesActiveMsg()
    {
        m_profileData.data.client__seenChallengesActiveMsg = true;
        SendChallenge();
    }

    public void SetSeenFtueChallengeInfo()
    {
        m_profileData.data.client__seenFtueChallengeInfo = true;
        SendChallenge();
    }

    public void SetSeenTrainingMask()
    {
        m_profileData.data.client__seenTrainingMask = true;
        SendTraining();
    }

    /// <summary>
    /// The tournament unlock flag travels with the training group, so it is also persisted through
    /// SendTraining.
    /// </summary>
    public void SetTournamentUnlolock()
    {
        m_profileData.data.client__tournamentUnlock = true;
        SendTraining();
    }

    /// <summary>
    /// Copies seven flags from the profile into one updateTraining request and passes the optional
    /// callback on to SetUserProfileData.Send.
    /// </summary>
    void SendTraining(SetUserProfileData.SetUserProfileDataCb callback = null)
    {
        SetUserProfileData.Send(new SetUserProfileData.updateTraining() 
        {
            client__finishedGoalTraining = m_profileData.data.client__finishedGoalTraining,
            client__finishedShootingTraining = m_profileData.data.client__finishedShootingTraining,
            client__startedTraining = m_profileData.data.client__startedTraining,
            client__seenTrainingMask = m_profileData.data.client__seenTrainingMask,
            client__canShowRateMe = m_profileData.data.client__canShowRateMe,
            client__seenAchieventFTUE = m_profileData.data.client__seenAchieventFTUE,
            client__tournamentUnlock = m_profileData.data.client__tournamentUnlock
        }, callback);
    }

    /// <summary>
    /// Sets the rate-me flag to false, so CanShowRateMe reads false from then on, and persists it
    /// with the training group.
    /// </summary>
    public void SetCanShowRateMe()
    {
        m_profileData.data.client__canShowRateMe = false;
        SendTraining();
    }

    public void SetSeenAchievementFTUE(SetUserProfileData.SetUserProfileDataCb callback = null)
    {
        m_profileData.data.client__seenAchieventFTUE = true;
        SendTraining(callback);
    }

    /// <summary>
    /// Increments the counter locally and sends the new total.
    /// </summary>
    public void IncrementTimesSeenConnectionBadWarning()
    {
        m_profileData.data.client__timesSeenConnectionBadWarning++;
        SetUserProfileData.Send(new SetUserProfileData.badConnection() 
        { 
            client__timesSeenConnectionBadWarning = m_profileData.data.client__timesSeenConnectionBadWarning 
        });
    }

    /// <summary>
    /// Sends the game-settings object together with the joystick type; SetJoystickType and
    /// SaveGameSettings both go through here.
    /// </summary>
    void SendSettings()
    {
        SetUserProfileData.Send(new SetUserProfileData.settings() 
        {
            client__gameSettings = m_profileData.data.client__gameSettings,
            client__joystickType = m_profileData.data.client__joystickType
        });
    }

    public void SaveGameSettings()
    {
        SendSettings();
    }

    public void AddGarageExtraSlot()
    {
        m_profileData.data.client__garageExtraSlots++;
        SetUserProfileData.Send(new SetUserProfileData.garageSlots() { 
            client__garageExtraSlots = m_profileData.data.client__garageExtraSlots 
        });
    }

    public void DeleteGarageExtraSlot()
    {
        // The decrement is followed by a clamp at 0, so a count of 0 stays at 0, and that 0 is
        // still sent.
        m_profileData.data.client__garageExtraSlots--;
        m_profileData.data.client__garageExtraSlots = Math.Max(0, m_profileData.data.client__garageExtraSlots);
        SetUserProfileData.Send(new SetUserProfileData.garageSlots() { 
            client__garageExtraSlots = m_profileData.data.client__garageExtraSlots 
        });

    }

    public int GetSelectedCarUnitId()
    {
        return m_profileData.data.client__selectedCarUnitId;
    }

    /// <summary>
    /// A stored unit id of 0 means no selection, so GarageService is asked to select its first
    /// owned car and the id is read again. Returns that unit's car id, or 0 when GarageService has
    /// no data for it.
    /// </summary>
    public int GetSelectedCarId()
    {
        int carUnitId = GetSelectedCarUnitId();
        int carId = 0;

        if (carUnitId == 0)
        {
            Services.Get<GarageService>().SelectFirstOwnedCar();
            carUnitId = GetSelectedCarUnitId();
        }

        SingleCarDataRoot car = Services.Get<GarageService>().GetCarDataByUnitId(carUnitId);
        if (car != null && car.data != null)
            carId = car.data.car_id;

        return carId;
    }

    public int GetSelectedBoostItemId()
    {
        return m_profileData.data.client__selectedBoostItemId;    
    }

    /// <summary>
    /// The flag is stored as a string. Boolean.Parse accepts "True" or "False" in any letter case
    /// and throws FormatException on other text.
    /// </summary>
    public bool GetAutoLoginFB()
    {
        return Boolean.Parse(m_profileData.data.client__autoLoginFB);
    }

    public void SetAutoLoginFB(bool value)
    {
        // Compared in lower case because bool.ToString gives "True" or "False" while the stored
        // text may differ in case. The new value is then stored in ToString form.
        if (m_profileData.data.client__autoLoginFB.ToLower() != value.ToString().ToLower())
        {
            m_profileData.data.client__autoLoginFB = value.ToString();
            SetUserProfileData.Send(new SetUserProfileData.fbAutoLogin() { client__autoLoginFB = m_profileData.data.client__autoLoginFB });
        }
    }

    /// <summary>
    /// Sends all six best-score values at once. Each SetBest method below updates one field and
    /// calls this only when the value changed.
    /// </summary>
    void SendBestScores()
    {
        SetUserProfileData.Send(new SetUserProfileData.updateBestScores() 
        { 
            client__bestHitBallTime = m_profileData.data.client__bestHitBallTime,
            client__bestHitBallTimeWithBrake = m_profileData.data.client__bestHitBallTimeWithBrake,
            client__bestHitBallTimeWithBoost = m_profileData.data.client__bestHitBallTimeWithBoost,
            client__bestHitBallTimeWithJump = m_profileData.data.client__bestHitBallTimeWithJump,
            client__bestGoalieScore = m_profileData.data.client__bestGoalieScore,
            client__bestShootingScore = m_profileData.data.client__bestShootingScore,
        });
    }

    public void SetBestHitBallTime(int time)
    {
        if (m_profileData.data.client__bestHitBallTime != time)
        {
            m_profileData.data.client__bestHitBallTime = time;
            SendBestScores();
        }
    }

    public void SetBestHitBallTimeWithBrake(int time)
    {
        if (m_profileData.data.client__bestHitBallTimeWithBrake != time)
        {
            m_profileData.data.client__bestHitBallTimeWithBrake = time;
            SendBestScores();
        }
    }

    public void SetBestHitBallTimeWithBoost(int time)
    {
        if (m_profileData.data.client__bestHitBallTimeWithBoost != time)
        {
            m_profileData.data.client__bestHitBallTimeWithBoost = time;
            SendBestScores();
        }
    }

    public void SetBestHitBallTimeWithJump(int time)
    {
        if (m_profileData.data.client__bestHitBallTimeWithJump != time)
        {
            m_profileData.data.client__bestHitBallTimeWithJump = time;
            SendBestScores();
        }
    }

    public void SetBestGoalieScore(int score)
    {
        if (m_profileData.data.client__bestGoalieScore != score)
        {
            m_profileData.data.client__bestGoalieScore = score;
            SendBestScores();
        }
    }

    public void SetBestShootingScore(int score)
    {
        if (m_profileData.data.client__bestShootingScore != score)
        {
            m_profileData.data.client__bestShootingScore = score;
            SendBestScores();
        }
    }

    /// <summary>
    /// Sets only the inherited Name; no request is sent from here.
    /// </summary>
    public void EditName(string _name)
    {
        Name = _name;
    }

    /// <summary>
    /// The type is stored as its integer in string form, so an enum value of 2 becomes "2".
    /// Settings are sent only when that string changes.
    /// </summary>
    public void SetJoystickType(ri.Joystick.JoyStickType type)
    {
        if (m_profileData.data.client__joystickType != ((int)type).ToString())
        {
            m_profileData.data.client__joystickType = ((int)type).ToString();
            SendSettings();
        }
    }

    /// <summary>
    /// Sends the three flags as last set through the Analytics properties.
    /// </summary>
    public void SendAnalytics(SetUserProfileData.SetUserProfileDataCb callback = null)
    {
        SetUserProfileData.Send(new SetUserProfileData.analytics() 
        {
            client__analyticsFirstLoad = m_profileData.data.client__analyticsFirstLoad,
            client__analyticsFirstRun = m_profileData.data.client__analyticsFirstRun,
            client__analyticsFtue1 = m_profileData.data.client__analyticsFtue1,
        }, callback);
    }

    /// <summary>
    /// Sends the practice counters and the stat fields in one request; the stat property setters
    /// above rely on this call to persist.
    /// </summary>
    public void SendStats(SetUserProfileData.SetUserProfileDataCb callback = null)
    {
        SetUserProfileData.Send(new SetUserProfileData.stats() 
        {
            client__timesPracticed = m_profileData.data.client__timesPracticed,
            client__nextPracticeTime = m_profileData.data.client__nextPracticeTime,
            client__careerWins = m_profileData.data.client__careerWins,
            client__winStreak = m_profileData.data.client__winStreak,
            client__maxWonStreak = m_profileData.data.client__maxWonStreak,
            client__wonCarCount = m_profileData.data.client__wonCarCount,
            client__friendMatchesStarted = m_profileData.data.client__friendMatchesStarted,
            client__lastLost = m_profileData.data.client__lastLost,
            client__maxCarLevel = m_profileData.data.client__maxCarLevel,
            client__Level10CarCount = m_profileData.data.client__Level10CarCount,
            client__tournamentRank = m_profileData.data.client__tournamentRank,
            client__tournamentTier = m_profileData.data.client__tournamentTier,
            client__careerModePlayedTimes = m_profileData.data.client__careerModePlayedTimes,
            client__maxCollectCoins = m_profileData.data.client__maxCollectCoins,
            client__friendMatch = m_profileData.data.client__friendMatch,
            client__maxfriends = m_profileData.data.client__maxfriends,
            client__seenAchievementCmopleteUI = m_profileData.data.client__seenAchievementCmopleteUI,
        }, callback);
    }

    /// <summary>
    /// Sets the next allowed name change to three days from the local clock, in ticks. It stores
    /// the value in the profile and in local_nextChangeNameDateTime, then sends it.
    /// </summary>
    public void SetNextChangeNameDateTime(SetUserProfileData.SetUserProfileDataCb callback = null)
    {
        SetUserProfileData.nextChangeNameDateTime request = new SetUserProfileData.nextChangeNameDateTime();
        m_profileData.data.client__nextChangeNameDateTime = System.DateTime.Now.AddDays(3).Ticks;
        request.client__nextChangeNameDateTime = m_profileData.data.client__nextChangeNameDateTime;
        local_nextChangeNameDateTime = m_profileData.data.client__nextChangeNameDateTime;
        SetUserProfileData.Send(request, callback);
    }

    public void SetNextRefreshOfferItemDateTime(SetUserProfileData.SetUserProfileDataCb callback = null)
    {
        SetUserProfileData.nextRefreshOfferItemDateTime request = new SetUserProfileData.nextRefreshOfferItemDateTime();
        // The deadline is now plus DailyDealService's refresh time in seconds, so a refresh time
        // of 86400 puts it one day ahead.
        m_profileData.data.client__nextRefreshOfferItemDateTime = System.DateTime.Now.AddSeconds(Services.Get<DailyDealService>().DailyDealRefreshTime).Ticks;
        request.client__nextRefreshOfferItemDateTime = m_profileData.data.client__nextRefreshOfferItemDateTime;
        local_nextRefreshOfferItemDateTime = m_profileData.data.client__nextRefreshOfferItemDateTime;
        SetUserProfileData.Send(request, callback);
    }

    /// <summary>
    /// Marks the starter pack as bought and sends the flag; nothing in this class sets it back to
    /// false.
    /// </summary>
    public void SetPurchaseStarterPackIap(SetUserProfileData.SetUserProfileDataCb callback = null)
    {
        SetUserProfileData.purchaseStarterPackIap request = new SetUserProfileData.purchaseStarterPackIap();
        m_profileData.data.client__purchaseStarterPackIap = true;
        request.client__purchaseStarterPackIap = m_profileData.data.client__purchaseStarterPackIap;
        SetUserProfileData.Send(request, callback);
    }

    /// <summary>
    /// Sends whatever the LatestChickinMonth and LatestChickinCount setters left in the profile.
    /// </summary>
    public void SendCalendarCheckinData(SetUserProfileData.SetUserProfileDataCb callback = null)
    {
        SetUserProfileData.Send(new SetUserProfileData.LastCheckinData()
        {
            client__lastCheckinMonth = m_profileData.data.client__lastCheckinMonth,
            client__lastCheckinCount = m_profileData.data.client__lastCheckinCount
        }, callback);
    }

    /// <summary>
    /// A deadline set during this session wins over the profile's copy; 0 in the local field means
    /// none was set.
    /// </summary>
    public long GetNextChangeNameDateTime()
    {
        if (local_nextChangeNameDateTime != 0)
            return local_nextChangeNameDateTime;
        return m_profileData.data.client__nextChangeNameDateTime;
    }

    public long GetNextRefreshOfferItemDateTime()
    {
        if (local_nextRefreshOfferItemDateTime != 0)
            return local_nextRefreshOfferItemDateTime;
        return m_profileData.data.client__nextRefreshOfferItemDateTime;
    }

	/// <summary>
	/// When the count equals PRACTICESTIMER (10), it first stamps the next-practice time with now
	/// and sends stats. Then, if the count is above 0 and FtueStatus.ShouldStart returns false, it
	/// decrements and sends again. For example, 10 becomes 9 with two requests, 1 becomes 0, and at
	/// 0 nothing changes.
	/// </summary>
	public void SetPracticesTimes()
	{
        int practicesTimes = TimesPracticed;

        if (practicesTimes == PRACTICESTIMER)
        {
            m_profileData.data.client__nextPracticeTime = (System.DateTime.Now.Ticks).ToString();
            SendStats();
        }

        if (practicesTimes > 0 && !FtueStatus.ShouldStart())
        {
            m_profileData.data.client__timesPracticed = (practicesTimes - 1).ToString();
            SendStats();
        }
	}

    /// <summary>
    /// Restores the count to 10 and stamps the next-practice time with now, sending both in one
    /// stats request.
    /// </summary>
    public void ResetPracticesTimes()
    {
        m_profileData.data.client__timesPracticed = PRACTICESTIMER.ToString();
        m_profileData.data.client__nextPracticeTime = (System.DateTime.Now.Ticks).ToString();
        SendStats();
    }

    /// <summary>
    /// Reads the XP table from PlayerManager's local player rather than from this instance's field.
    /// Whatever table that player holds at this moment is what PlayerXP receives, so
    /// UpdateXpLevelData has to run first.
    /// </summary>
    bool Init(GetProfile.ProfileDataRoot p_data)
    {
        m_playerXP = new PlayerXP(p_data.data, Services.Get<PlayerManager>().GetLocalPlayer().GetXpLevelData());
        return InternalLoad( p_data );
    }

    bool InternalLoad(GetProfile.ProfileDataRoot p_data)
    {
        // The id also keys the avatar registration at the end of this method.
        m_userId = p_data.userId;

        if (p_data.appDisplayName == null)
            p_data.appDisplayName = string.Empty;

        // On the first load, or when the balance dropped, the baseline resets to the new value.
        // When the balance grew, the difference is added to MaxCollectCoins and sent with
        // SendStats. For example, loads of 500, 650 and then 600 record a baseline, add 150, and
        // then reset the baseline to 600.
        if (m_LastSoftCurrency == int.MinValue ||
            m_LastSoftCurrency > p_data.data.soft_currency)
        {
            m_LastSoftCurrency = p_data.data.soft_currency;
        }
        else
        {
            int softCurrencyAdded = p_data.data.soft_currency - m_LastSoftCurrency;
            
            if (m_LastSoftCurrency != p_data.data.soft_currency &&
                softCurrencyAdded > 0 )
            {
                Services.Get<PlayerManager>().GetLocalPlayer().MaxCollectCoins += softCurrencyAdded;
                Services.Get<PlayerManager>().GetLocalPlayer().SendStats(null);
                m_LastSoftCurrency = p_data.data.soft_currency;
            }
        }

        // Name comes from appDisplayName, blanked above if it was missing, and DefaultName comes
        // from username; HadNameChanged compares the two.
        Name = p_data.appDisplayName;
        DefaultName = p_data.username;

        // Balances are assigned directly rather than through AddCoin, AddGold or AddPart, so a
        // load raises no balance events.
        Coin = p_data.data.soft_currency;
        Gold = p_data.data.hard_currency;
        Part = p_data.data.parts_currency;
        m_leaderboardScore = p_data.data.score;

        TimesWon = p_data.data.won;
        TimesLost = p_data.data.lost;
        TimesCareerWon = p_data.data.client__careerWins;

        _avatar = p_data.avatar;

        WinStreakTimes = p_data.data.client__winStreak;

        WonCarCount = p_data.data.client__wonCarCount;

        FriendMatchesStartedTimes = p_data.data.client__friendMatchesStarted;

        LastLostTimes = p_data.data.client__lastLost;

        SeenAchievementCmopleteUI = p_data.data.client__seenAchievementCmopleteUI;

        AnalyticsFirstLoad = p_data.data.client__analyticsFirstLoad;

        AnalyticsFirstRun = p_data.data.client__analyticsFirstRun;

        AnalyticsFtue1 = p_data.data.client__analyticsFtue1;

        // The region string is compared with the stored country. On a difference, the Country
        // setter on PlayerManager's local player stores it and sends it.
        string countryName = PreciseLocale.GetRegion();
        if (p_data.data.client__Country != countryName)
        {
            Services.Get<PlayerManager>().GetLocalPlayer().Country = countryName;
        }

        // The avatar is registered under this user id only when one is present.
        if (!string.IsNullOrEmpty(_avatar))
        {
            Services.Get<ProfileImageService>().UpdateUserIdToAvatar(m_userId, _avatar);
        }

        return true;
    }

    public void AddXP(int addXP)
    {
        m_playerXP.AddXP(addXP);
    }

    public PlayerXP GetPlayerXP()
    {
        return m_playerXP;
    }

    /// <summary>
    /// Name counts as changed when it is null or empty or differs from DefaultName. Name "Racer"
    /// with DefaultName "user123" gives true, and so does an empty Name.
    /// </summary>
    public bool HadNameChanged()
    {
        return String.IsNullOrEmpty(Name) || Name != DefaultName;
    }

    /// <summary>
    /// Credits the positive gold and coin amounts of a PurchaseFufilled payload, raising the usual
    /// balance events. A null or other payload is ignored, and null is returned in every case.
    /// </summary>
    EventResult OnPurchaseFulfilled(object data)
    {
        if (data == null)
            return null;

        if (data is IapFulfillPurchase.PurchaseFufilled)
        {
            IapFulfillPurchase.PurchaseFufilled receipt = (IapFulfillPurchase.PurchaseFufilled)data;

            if (receipt.gold > 0)
                AddGold(receipt.gold, "purchase", string.Empty);

            if (receipt.coins > 0)
                AddCoin(receipt.coins, "purchase", string.Empty);
        }

        return null;
    }

    public string GetMatchKey()
    {
        return m_profileData.data.client__matchKey;
    }

    public void SetMatchKey(string matchKey)
    {
        m_profileData.data.client__matchKey = string.Empty;
        ELNONEX.HTTPRequests.SetUserProfileData.Send(new SetUserProfileData.challenge() { client__matchKey = matchKey });
    }

    /// <summary>
    /// ToArray returns a new array, so callers cannot change m_goalList through it.
    /// </summary>
    public string[] MGoalList
    {
        get
        {
            return m_goalList.ToArray();
        }
    }

    /// <summary>
    /// A name already in the list is ignored. Otherwise the name is appended, and the whole list is
    /// rewritten as JSON under "client__goalList" in PlayerPrefs.
    /// </summary>
    public void SaveGoalList(string _name)
    {
        if (m_goalList.Contains(_name)) return;
        m_goalList.Add(_name);
        var json = Json.ToJson(m_goalList);
        PlayerPrefs.SetString("client__goalList", json);
        goalListLog();
    }

    /// <summary>
    /// Without the key it logs and keeps the current list. Otherwise it replaces the list with the
    /// stored JSON array.
    /// </summary>
    public void LoadGoalList()
    {
        if (!PlayerPrefs.HasKey("client__goalList")) 
        {
            RiDebug.LogError("Not have goal list");
            return;
        }

        var json = PlayerPrefs.GetString("client__goalList");
        m_goalList.Clear();
        m_goalList.AddRange(Json.FromJson<string[]>(json));
        goalListLog();
    }

    /// <summary>
    /// Removing a name that is not in the list does nothing and leaves PlayerPrefs untouched.
    /// </summary>
    public void DelletGoalList(string _name)
    {
        if (!m_goalList.Contains(_name)) return;
        m_goalList.Remove(_name);
        var json = Json.ToJson(m_goalList);
        PlayerPrefs.SetString("client__goalList", json);
        goalListLog();
    }

    public void SaveGoalInfo()
    {
    }

    public void LoadGoalInfo()
    {
    }

    public void DelletGoalInfo()
    {
    }


    /// <summary>
    /// Joins the names with newlines and logs them through RiDebug.LogError.
    /// </summary>
    void goalListLog()
    {
        string str = string.Empty;
        foreach (var item in m_goalList)
        {
            str += item + "\n";
        }

        RiDebug.LogError(str);
    }

    /// <summary>
    /// Bills are the hard currency, the same balance as Gold.
    /// </summary>
    public int Bill
    {
        get { return Gold; }
    }

    /// <summary>
    /// Forwards to AddGold, so bills share gold's clamping at 0 and its event 227.
    /// </summary>
    public void AddBill(int deltaValue, string transactionType, string itemId = "", bool isUpdateUI = true)
    {
        AddGold(deltaValue, transactionType, itemId, isUpdateUI);
    }
}
