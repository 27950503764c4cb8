/*
 * Shows the end-of-match result screen. The constructor loads the prefab and sets up the continue
 * button for the game mode and matchmaking type. In mini-game and wager modes it also prepares the
 * reward amount shown with a soft- or hard-currency icon. Setting Visible to true refreshes chest
 * state and runs SetupTextsAndShowEffect. That method picks the win, lose, disconnect or tie text
 * and highlight, then schedules OnAnnouncePause at 2 s and OnAnnounceFinished at 3 s.
 * OnAnnounceFinished reveals the reward area and the winner's team group, and in currency modes
 * starts a count-down of the reward amount to zero.
 */
using System.Collections;
using ri.MainGame;
using ELNONEX;
using ELNONEX.Chest;
using ELNONEX.Event;
using static ELNONEX.RB.Consts;
using ELNONEX.Service;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class AnnounceWinnerUI : ScreenBase
{
    /// <summary>
    /// Child names under Root; OnAnnounceFinished activates the one that matches m_winTeam, and
    /// neither is activated on a tie outside the tutorial.
    /// </summary>
    private const string RED_TEAM_ROOT = "GroupRed";
    private const string BLUE_TEAM_ROOT = "GroupBlue";

    /// <summary>
    /// All reward paths sit under REWARD_ROOT, so the currency and chest slots can only be seen
    /// once OnAnnounceFinished activates m_rewardRoot.
    /// </summary>
    private const string REWARD_ROOT = "RewardRoot";
    private const string REWARD_ITEM_ROOT = "RewardRoot/Bottom/Group";
    private const string SOFT_CURRENCY_ROOT = "RewardRoot/Bottom/Group/SoftCurrency";
    private const string HARD_CURRENCY_ROOT = "RewardRoot/Bottom/Group/HardCurrency";
    private const string CHEST_ROOT = "RewardRoot/Bottom/Group/Chest";



    /// <summary>
    /// Used twice: as the delay before OnAnnouncePause hides the temporary text and effect, and as
    /// the duration of the reward count-down tween.
    /// </summary>
    private const float CURRENCY_AMOUNT_TIME = 2f;

    /// <summary>
    /// Assigned on every constructor path, but its click handler differs: mini games send a
    /// mini-game request, everything else sends the match result.
    /// </summary>
    private GameObject m_continueButton;

    /// <summary>
    /// Picked by name in SetupTextsAndShowEffect and hidden again by OnAnnouncePause; null until
    /// the screen is first shown.
    /// </summary>
    private GameObject m_tempShow;
    private GameObject m_tempEffect;

    private GameObject m_announceWinnerUIText;
    private Text m_textTitle;
    private Text m_textSubTitle;

    private GameObject m_rewardRoot; // this root to hide/show all text & currency (Temp root) 

    private GameObject m_currencyRoot; // this for individual currency root : this will bring down from temp root 
    /// <summary>
    /// Set only in currency modes; PlayRewardTextAnimation rewrites it on every tween step, so a
    /// null value leaves the label untouched.
    /// </summary>
    private Text m_textRewardAmount;
    private GameObject m_currencyParticle;


    /// <summary>
    /// Defaults to Blue. SetupTextsAndShowEffect sets it for each result, NONE for a tie outside
    /// the tutorial.
    /// </summary>
    private ri.MainGame.TeamType m_winTeam = ri.MainGame.TeamType.Blue;

    //  animate crushing text
    private Animator m_textAnim;

    /// <summary>
    /// True only in the IsClientWin branch; a disconnect or tutorial tie shown as a win still
    /// leaves it false, so SendAnalytics reports coins paid.
    /// </summary>
    private bool m_isWin;
    /// <summary>
    /// Start value of the count-down tween; stays 0 in normal mode and when a wager has no
    /// entry-fee data.
    /// </summary>
    private int m_winAmount;
    /// <summary>
    /// Created only when SetupGotNewChestEvent's conditions hold; Destroy releases it.
    /// </summary>
    private GameEventListener m_eventListener;

    public AnnounceWinnerUI()
    {
        // this line has to be there.
        LoadScreen("Assets/Bundles/UIPrefabs/AnnounceWinnerUI.prefab", CanvasType.Normal, true, "ui_announcewinner");

        // The three coin-game modes take the mini-game setup; they listen for a chest only while
        // FTUE progress is 1.
        if (Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_1 || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_2 || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_3)
        {
            SetupMiniGame();
            if (FtueStatus.GetProgress() == 1)
            {
                SetupGotNewChestEvent();
            }
        }
        else
        {
            if (Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.WAGER)
            {
                SetupWager();
            }
            else
            {
                m_continueButton = GameObjectUtils.FindChildByPath(Root, "ContinueButton");
                UIEventListener.Get(m_continueButton).onClick = OnContinueButtonClicked;
            }
            // SetupGotNewChestEvent applies its own mode and matchmaking check, so this call does
            // not by itself guarantee a listener.
            SetupGotNewChestEvent();
        }

        // Kept hidden so rewards appear only after the announcement finishes.
        m_rewardRoot = GameObjectUtils.FindChildByPath(Root, REWARD_ROOT);
        m_rewardRoot.SetActive(false);

        var cameraText = GameObjectUtils.GetChildComponentByPath<Camera>(Root, "Camera_text");
        // The title text is a separate prefab instance rendered through the screen's Camera_text
        // camera; it is not created under Root, which is why Destroy removes it explicitly.
        var uiObj = Services.Get<ResourceManager>().Load("Assets/Bundles/UIPrefabs/AnnounceWinnerUIText.prefab", "ui_announcewinner");
        m_announceWinnerUIText = UnityEngine.Object.Instantiate(uiObj) as GameObject;
        m_announceWinnerUIText.GetComponent<Canvas>().worldCamera = cameraText;
        m_textTitle = GameObjectUtils.GetChildComponentByPath<Text>(m_announceWinnerUIText, "TextTitle");
        m_textSubTitle = GameObjectUtils.GetChildComponentByPath<Text>(m_announceWinnerUIText, "TextSubTitle");

        //  get Unity animator of prefab
        m_textAnim = m_announceWinnerUIText.GetComponent<Animator>();

        // The setter only starts the announcement for true, so this hides the screen without
        // running it.
        Visible = false;
    }

    public override bool Visible
    {
        get { return base.Visible; }
        // Every assignment of true reruns the whole announcement and schedules a fresh pair of
        // timers; false only hides the screen.
        set
        {
            base.Visible = value;
            // for supporting hide/show when using ShowScreen() in ScreenManager
            if (value)
            {
                Services.Get<ChestService>().UpdateChestState();
                SetupTextsAndShowEffect();
            }
        }
    }

    /// <summary>
    /// Drops the chest listener before the screen goes, so a later Chest_UpdateWinner event no
    /// longer reaches this instance.
    /// </summary>
    public override void Destroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }

        UnityEngine.Object.Destroy(m_announceWinnerUIText);
        base.Destroy();
    }

    private void SetupGotNewChestEvent()
    {
        // Passes for Normal mode with PROGRESSIVE, EVENT or WAGER matchmaking, or whenever FTUE
        // progress is 1. Example: Normal mode with another matchmaking type and progress 0
        // registers nothing, so no chest slot is shown.
        if ((Services.Get<NetworkDataManager>().GameMode == ELNONEX.GameMode.Normal && (Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.PROGRESSIVE || Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.EVENT || Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.WAGER)) || FtueStatus.GetProgress() == 1)
        {
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.Chest_UpdateWinner, OnUpdateCountdownChest);
        }
    }

    /// <summary>
    /// Mini games always use the soft-currency slot, and the amount comes from MiniGameService for
    /// the current mode. "N0" adds group separators with no decimals, e.g. 1500 becomes "1,500"
    /// under a comma-grouping culture.
    /// </summary>
    private void SetupMiniGame()
    {
        m_currencyRoot = GameObjectUtils.FindChildByPath(Root, SOFT_CURRENCY_ROOT);
        m_winAmount = Services.Get<MiniGameService>().GetWinnerCoin(Services.Get<NetworkDataManager>().GameMode);
        m_textRewardAmount = GameObjectUtils.GetChildComponentByPath<Text>(Root, "RewardRoot/Bottom/Group/SoftCurrency/TextRewardAmount");
        m_textRewardAmount.text = Services.Get<MiniGameService>().GetWinnerCoin(Services.Get<NetworkDataManager>().GameMode).ToString("N0");
        m_currencyParticle = GameObjectUtils.FindChildByPath(Root, "RewardRoot/Bottom/Group/SoftCurrency/CurrencyParticleSystem");

        m_continueButton = GameObjectUtils.FindChildByPath(Root, "ContinueButton");
        UIEventListener.Get(m_continueButton).onClick = OnMiniGameContinueButtonClicked;
    }

    private void SetupWager()
    {
        // Looks up the entry fee for the current wager id; with no data it falls back to a plain
        // continue button and no currency root. OnAnnounceFinished then shows no currency slot,
        // and its tween runs from 0 to 0.
        ri.StadiumDataService.EntryFeeData entryFeeData = Services.Get<ri.StadiumDataService>().GetStadiumEntryFee(Services.Get<CreateMatchService>().WagerId);
        if (entryFeeData == null)
        {
            m_continueButton = GameObjectUtils.FindChildByPath(Root, "ContinueButton");
            UIEventListener.Get(m_continueButton).onClick = OnContinueButtonClicked;
            return;
        }

        string path = string.Empty;
        // Selects the slot by currency type; a type other than Soft or Hard leaves the path empty.
        switch (entryFeeData.type)
        {
            case Currency.Soft:
                path = SOFT_CURRENCY_ROOT;
                break;
            case Currency.Hard:
                path = HARD_CURRENCY_ROOT;
                break;
        }

        m_currencyRoot = GameObjectUtils.FindChildByPath(Root, path);
        m_winAmount = entryFeeData.win;
        m_textRewardAmount = GameObjectUtils.GetChildComponentByPath<Text>(Root, path + "/TextRewardAmount");
        m_textRewardAmount.text = m_winAmount.ToString("N0");
        m_currencyParticle = GameObjectUtils.FindChildByPath(Root, path + "/CurrencyParticleSystem");

        m_continueButton = GameObjectUtils.FindChildByPath(Root, "ContinueButton");
        UIEventListener.Get(m_continueButton).onClick = OnContinueButtonClicked;
    }

    /// <summary>
    /// Branch precedence: a player disconnect first, then a client win, then a loss (scores
    /// differ), then a tie during the tutorial, and finally any other tie. Only the last branch
    /// returns early.
    /// </summary>
    private void SetupTextsAndShowEffect()
    {
        // animate text.
        m_textAnim.Play("AnnounceWinnerText");

        //destroy X
        Services.Get<EventManager>().SendEvent(EGameEvents.Particle_DestroyEnemyEffect, null);
        Services.Get<EventManager>().SendEvent(EGameEvents.Particle_DestroyResultEffect, null);

        //default as blue team wins.
        string showEffectName = "blue_win";
        string particleName = "red_highlight";
        SetWinText(ri.MainGame.TeamType.Blue);
        // only case that DC happens : show team result
        if (Services.Get<MainGameDataManager>().IsPlayerDisconnect)
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_VICTORY_STRINGER);
            switch (Services.Get<MainGameDataManager>().m_RealPlayerTeamType)
            {
                case ri.MainGame.TeamType.Red:
                    showEffectName = "red_win";
                    particleName = "red_highlight";
                    SetWinText(ri.MainGame.TeamType.Red);
                    m_winTeam = ri.MainGame.TeamType.Red;
                    break;
                case ri.MainGame.TeamType.Blue:
                    showEffectName = "blue_win";
                    particleName = "blue_highlight";
                    SetWinText(ri.MainGame.TeamType.Blue);
                    m_winTeam = ri.MainGame.TeamType.Blue;
                    break;
            }
        }
        // IF CLIENT does WIN, we just depend on what Server Send to US
        else if (Services.Get<MainGameDataManager>().IsClientWin())
        {
            m_isWin = true;
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_VICTORY_STRINGER);
            SetWinText(Services.Get<MainGameDataManager>().m_RealPlayerTeamType);
            if (Services.Get<MainGameDataManager>().m_RealPlayerTeamType == ri.MainGame.TeamType.Red)
            {
                showEffectName = "red_win";
                particleName = "red_highlight";
                m_winTeam = ri.MainGame.TeamType.Red;
            }
            else
            {
                showEffectName = "blue_win";
                particleName = "blue_highlight";
                m_winTeam = ri.MainGame.TeamType.Blue;
            }
        }
        else
        {
            if (!Services.Get<MainGameDataManager>().IsEqualScores())
            {
                // A loss names the other team: a Red player gets red_lose, blue_highlight and Blue
                // as m_winTeam, and SetLoseText prints the Blue win message.
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_DEFEATED);
                SetLoseText(Services.Get<MainGameDataManager>().m_RealPlayerTeamType);
                if (Services.Get<MainGameDataManager>().m_RealPlayerTeamType == ri.MainGame.TeamType.Red)
                {
                    showEffectName = "red_lose";
                    particleName = "blue_highlight";
                    m_winTeam = ri.MainGame.TeamType.Blue;
                }
                else
                {
                    showEffectName = "blue_lose";
                    particleName = "red_highlight";
                    m_winTeam = ri.MainGame.TeamType.Red;
                }
            }
            // this for tutorial
            else if (FtueStatus.ShouldStart())
            {
                // A tied tutorial match is presented as a win for the player's team.
                SetWinText(Services.Get<MainGameDataManager>().m_RealPlayerTeamType);
                if (Services.Get<MainGameDataManager>().m_RealPlayerTeamType == ri.MainGame.TeamType.Red)
                {
                    showEffectName = "red_win";
                    particleName = "red_highlight";
                    m_winTeam = ri.MainGame.TeamType.Red;
                }
                else
                {
                    showEffectName = "blue_win";
                    particleName = "blue_highlight";
                    m_winTeam = ri.MainGame.TeamType.Blue;
                }
            }
            else
            {
                // A tie outside the tutorial names no winner and shows no team group; it skips the
                // effects, the analytics and both timers, and goes straight to the reward UI.
                m_textSubTitle.text = string.Empty;
                m_winTeam = ri.MainGame.TeamType.NONE;
                OnAnnounceFinished(null);
                return;
            }
        }

        // Reached by every result except a tie outside the tutorial.
        SendAnalytics();


        // Effects are found by name, e.g. a Blue player who loses activates
        // TextEffectRoot/blue_lose and TextEffectRoot/red_highlight.
        m_tempShow = GameObjectUtils.FindChildByPath(Root,"TextEffectRoot/"+showEffectName);
        m_tempEffect = GameObjectUtils.FindChildByPath(Root, "TextEffectRoot/"+particleName);

        //show temp text and effect
        m_tempShow.SetActive(true);
        m_tempEffect.SetActive(true);

        // hide temp text and effect and show announce winner UI
        Services.Get<TimerManager>().Schedule(CURRENCY_AMOUNT_TIME, OnAnnouncePause);
        Services.Get<TimerManager>().Schedule(3f, OnAnnounceFinished);
    }

    /// <summary>
    /// Clears the title and puts the colored win message in the subtitle; a team other than Red or
    /// Blue leaves both texts unchanged.
    /// </summary>
    private void SetWinText(ri.MainGame.TeamType team)
    {
        switch (team)
        {
            case ri.MainGame.TeamType.Red:
                m_textTitle.text = string.Empty;
                m_textSubTitle.text = GetColorText(ri.MainGame.TeamType.Red, LocalizationManager.Localize("ui_red_team_wins"));
                break;
            case ri.MainGame.TeamType.Blue:
                m_textTitle.text = string.Empty;
                m_textSubTitle.text = GetColorText(ri.MainGame.TeamType.Blue, LocalizationManager.Localize("ui_blue_team_wins"));
                break;
        }
    }

    /// <summary>
    /// Takes the losing team and prints the opponent's win message, e.g. Red yields
    /// "ui_blue_team_wins" in the Blue color.
    /// </summary>
    private void SetLoseText(ri.MainGame.TeamType team)
    {
        switch (team)
        {

            case ri.MainGame.TeamType.Red:
                m_textTitle.text = string.Empty;
                m_textSubTitle.text = GetColorText(ri.MainGame.TeamType.Blue, LocalizationManager.Localize("ui_blue_team_wins"));
                break;
            case ri.MainGame.TeamType.Blue:
                m_textTitle.text = string.Empty;
                m_textSubTitle.text = GetColorText(ri.MainGame.TeamType.Red, LocalizationManager.Localize("ui_red_team_wins"));
                break;
        }
    }

    /// <summary>
    /// Wraps value in a Unity rich-text color tag; Red gets the first color and every other team
    /// the second, e.g. Blue with "X" gives "&lt;color=#34D5F6FF&gt;X&lt;/color&gt;".
    /// </summary>
    private string GetColorText(ri.MainGame.TeamType team, string value)
    {
        return string.Format("<color={0}>{1}</color>", team == ri.MainGame.TeamType.Red ? "#FF81FFFF" : "#34D5F6FF", value);
    }

    private void SendAnalytics()
    {
        // CoinGame_1 maps to "mini1" and CoinGame_3 to "mini2"; every other mode, CoinGame_2
        // included, sends an empty type. The amount is always MiniGameService's winner coins for
        // the current mode.
        string minigameType = string.Empty;
        if (Services.Get<NetworkDataManager>().GameMode == ELNONEX.GameMode.CoinGame_1)
        {
            minigameType = "mini1";
        }
        else if (Services.Get<NetworkDataManager>().GameMode == ELNONEX.GameMode.CoinGame_3)
        {
            minigameType = "mini2";
        }

        if (m_isWin)
        {
            Services.Get<CountlyService>().SendCoinPlayerGot(minigameType, Services.Get<MiniGameService>().GetWinnerCoin(Services.Get<NetworkDataManager>().GameMode));
        }
        else
        {
            Services.Get<CountlyService>().SendCoinPlayerPaid(minigameType, Services.Get<MiniGameService>().GetWinnerCoin(Services.Get<NetworkDataManager>().GameMode));
        }
    }

    //  show UI
    private void OnAnnouncePause(ELNONEX.Timer timer)
    {
        // just to quit
        if (this == null)
        {
            return;
        }

        if (m_tempShow != null)
        {
            m_tempShow.SetActive(false);
        }
        if (m_tempEffect != null)
        {
            m_tempEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Reached from the 3 s timer or directly from the tie branch with a null timer. In currency
    /// modes the count-down starts 1 s after this, which is 4 s after showing.
    /// </summary>
    private void OnAnnounceFinished(ELNONEX.Timer timer)
    {
        if (Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_1 || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_2 || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_3 || Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.WAGER)
        {
            if (m_currencyRoot != null)
            {
                // show root.
                m_currencyRoot.SetActive(true);
            }
            Services.Get<TimerManager>().Schedule(1f, PlayRewardTextAnimation);
        }
        // bring the continue button here
        if (m_continueButton != null)
        {
            m_continueButton.SetActive(true);
        }
        // show rewardRoot :  individual soft/hardcurrency root inside
        if (m_rewardRoot != null)
        {
            m_rewardRoot.SetActive(true);
        }

        // show group : team 
        string groupName = string.Empty;
        if (m_winTeam == ri.MainGame.TeamType.Red)
        {
            groupName = RED_TEAM_ROOT;
        }
        else if (m_winTeam == ri.MainGame.TeamType.Blue)
        {
            groupName = BLUE_TEAM_ROOT;
        }

        GameObject teamGroup = GameObjectUtils.FindChildByPath(Root, groupName);
        if (teamGroup != null)
        {
            teamGroup.SetActive(true);
        }
    }

    /// <summary>
    /// Tweens the value from m_winAmount down to 0 over CURRENCY_AMOUNT_TIME and writes each step
    /// as a truncated integer, so the label ends at "0". The tween is attached to Root and is
    /// skipped when Root is null.
    /// </summary>
    private void PlayRewardTextAnimation(ELNONEX.Timer timer)
    {
        if (m_currencyParticle != null)
        {
            m_currencyParticle.SetActive(true);
        }

        Hashtable args = new Hashtable();
        
        args.Add("time", CURRENCY_AMOUNT_TIME);
        args.Add("from", m_winAmount);
        args.Add("to", 0);
        // The continue button is already active from OnAnnounceFinished; this only re-activates it
        // when the tween completes.
        args.Add("oncomplete", new System.Action(() => {
            if (m_continueButton != null)
            {
                m_continueButton.SetActive(true);
            }
        }));

        args.Add("onupdate", new System.Action<float>((float newVal) => {
            if (m_textRewardAmount != null)
            {
                m_textRewardAmount.text = ((int)newVal).ToString("N0");
            }

        }));
        if (Root != null)
            iTween.ValueTo(Root, args);
    }

    private void OnContinueButtonClicked()
    {
        // play sound.
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        // Sends the player stats result along as the event payload.
        Services.Get<EventManager>().SendEvent(EGameEvents.GameData_RequestMatchResult, Services.Get<MainGameDataManager>().PlayerStatsResult);
    }

    private void OnMiniGameContinueButtonClicked()
    {
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
        // The mini-game request carries no payload, unlike the match-result request.
        Services.Get<EventManager>().SendEvent(EGameEvents.GameData_RequestMiniGame);
    }

    /// <summary>
    /// Acts only when the client won; otherwise the event is ignored. With new chest data it shows
    /// that chest's sprite at _ColorLerp 0. With no new chest it sets _ColorLerp to 0.75, shows
    /// SlotFullRoot and uses the "chest_silver" sprite. The image becomes active only inside the
    /// sprite-load callback, and without a countdown data root only the chest slot itself is shown.
    /// </summary>
    private EventResult OnUpdateCountdownChest(object eventData)
    {
        if (!Services.Get<MainGameDataManager>().IsClientWin())
        {
            return null;
        }

        GameObject chestRoot = GameObjectUtils.FindChildByPath(Root, CHEST_ROOT);
        chestRoot.SetActive(true);
        var chestImage = GameObjectUtils.FindChildByPath(Root, "RewardRoot/Bottom/Group/Chest/ChestImage").GetComponent<Image>();
        var slotFullRoot = GameObjectUtils.FindChildByPath(Root, "RewardRoot/Bottom/Group/Chest/SlotFullRoot");
        slotFullRoot.SetActive(false);

        var countdownChestDataRoot = Services.Get<ELNONEX.Chest.ChestService>().GetCountdownChestDataRoot();
        if (countdownChestDataRoot != null)
        {
            var newChestData = countdownChestDataRoot.GetNewChestData();
            if (newChestData != null)
            {
                chestImage.material.SetFloat("_ColorLerp", 0);
                Services.Get<ResourceManager>().LoadSprite(Services.Get<ChestService>().GetChestImageName(newChestData.sku), "ChestAtlas", delegate (Sprite sprite)
                {
                    chestImage.sprite = sprite;
                    chestImage.gameObject.SetActive(true);
                }, "ui_lobby");
            }
            else
            {
                chestImage.material.SetFloat("_ColorLerp", 0.75f);
                slotFullRoot.SetActive(true);
                Services.Get<ResourceManager>().LoadSprite(Services.Get<ChestService>().GetChestImageName("chest_silver"), "ChestAtlas", delegate (Sprite sprite)
                {
                    chestImage.sprite = sprite;
                    chestImage.gameObject.SetActive(true);
                }, "ui_lobby");
            }
        }
        return null;
    }
}
