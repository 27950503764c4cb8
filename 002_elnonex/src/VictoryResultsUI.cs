/*
 * Runs the end-of-match results screen. SetVictory stores the scores, updates the local player's
 * leaderboard score and win/loss count, and may post a result announcement to the "Live" chat. It
 * then starts the coin-reward coroutine for paid matches and fills the score texts and per-player
 * stats. Input is blocked from Awake until OnDestroy, which also restores bottom-bar buttons and
 * clears cached team names. The two buttons lead either to a chain of Social, Garage and matches
 * pages or to a rematch that shows a loading window and opens the group match UI through chained
 * timers. Both destroy this object first, so the follow-up work uses only services and timer data.
 */
using ri.MainGame;
using ELNONEX;
using ELNONEX.Networking.Messages;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.UI;

/// <summary>
/// Child objects under "CoinPile" and "WinningCoins" are looked up by path at runtime rather than
/// serialized, so the prefab must keep those names; the Animation component is optional and only
/// ProcessFlyingCoin uses it.
/// </summary>
public class VictoryResultsUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_teamAScoreText;
    [SerializeField]
    private TextMeshProUGUI m_teamBScoreText;
    [SerializeField]
    private VictoryPlayerStatsUi m_playerStatsUi;
    [SerializeField]
    private ReMatchUi m_reMatchUi;
    [SerializeField]
    private UnityEngine.UI.Button m_reMatchBtn;
    [SerializeField]
    private UnityEngine.UI.Button m_continueBtn;
    /// <summary>
    /// While either effect is showing, both click handlers ignore further clicks, so a second click
    /// during an effect does not register another callback.
    /// </summary>
    [SerializeField]
    private ScBtnEffect m_rematchBtnEffect;
    [SerializeField]
    private ScBtnEffect m_continueBtnEffect;

    private List<RiLinearTweener> m_tweeners;
    bool m_lost;
    Coroutine m_blockClickRoutine;
    Coroutine m_flipRoutine;
    private Animation m_animation;
    private int m_orangeScore;
    private int m_blueScore;
    /// <summary>
    /// Refilled with fourteen new entries on every ProcessFlyingCoin call.
    /// </summary>
    private Image[] tempCoinImgs;
    /// <summary>
    /// Boxed into a timer's Data so the match stats and the loading window reach ShowGroupMatch,
    /// which casts it back.
    /// </summary>
    struct RematchData
    {
        public ELNONEX.Networking.Messages.GamePlayerStats.Data gameData;
        public GameObject loadingScreen;
    }
    /// <summary>
    /// These six references stay null until FlyWinnerCoinsNumber resolves them by child path.
    /// </summary>
    private Image CoinsImage;
    private TextMeshProUGUI WinnerText;
    private TextMeshProUGUI WinnerCoinsOne;
    private TextMeshProUGUI WinnerCoinsTwo;
    private Transform WinnerCoinsOneTrans;
    private Transform WinnerCoinsTwoTrans;

    private void Awake()
    {
        m_tweeners = new List<RiLinearTweener>();

        // Paired with the UnblockInput sent in OnDestroy, so input stays blocked for the screen's
        // whole lifetime.
        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.BlockInput, null);

        // Only matchmaking mode changes the rematch button, showing it just for group matches;
        // other modes keep the prefab's setting.
        if (Services.Get<NetworkDataManager>().GameMode == GameMode.MATCHMAKING)
        {
            m_reMatchBtn.gameObject.SetActive(Services.Get<NetworkDataManager>().IsGroupMatch);
        }

        m_animation = GetComponent<Animation>();
    }

    private void OnDestroy()
    {
        // Sent on every destroy, including the ones done by the button callbacks before their
        // follow-up loads run.
        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UnblockInput, null);

        // Force clear the match info so that nothing is cached
        //
        Services.Get<MainGameDataManager>().m_teamBlueNames = null;
        Services.Get<MainGameDataManager>().m_teamRedNames = null;

        // The list is set to null after stopping, so the loop only ever runs once.
        if (m_tweeners != null)
        {
            for (int i = 0; i < m_tweeners.Count; i++)
            {
                m_tweeners[i].Stop();
            }
            m_tweeners = null;
        }

        // The popup manager instance is checked for null before use; the main UI manager below is
        // not.
        if (null != ManagerComponent<PopupManager>.Instance)
        {
            ManagerComponent<PopupManager>.Instance.EnableMotionBlur(false);
        }

        // Restores the buttons hidden when SetVictory called Hide on the bottom bar.
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowCoinBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBillBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowDailyBonusBtn(true);

        if (m_blockClickRoutine != null)
        {
            StopCoroutine(m_blockClickRoutine);
        }
        if (m_flipRoutine != null)
        {
            StopCoroutine(m_flipRoutine);
        }
        m_blockClickRoutine = null;
        m_flipRoutine = null;
    }

    public void SetVictory(int p_orangeScore, int p_blueScore, int p_leaderboardScore)
    {
        // Stored before ShowAnim because OnClickToContinue and ShowPlayerStats read these fields,
        // not the parameters.
        m_orangeScore = p_orangeScore;
        m_blueScore = p_blueScore;
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.Hide();
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowMiniChat(false);

        // Integer math, multiplied before dividing: a reward of 100 with 3 red players gives 300 /
        // 2 = 150; with 1 player, 100 / 2 = 50.
        int rewardCoins = Services.Get<MainGameDataManager>().m_MatchSetting.GetReward() * Services.Get<NetworkDataManager>().GetPlayersOnTeam(TeamType.Red) / 2;

        Services.Get<PlayerManager>().GetLocalPlayer().m_LeaderboardScore = p_leaderboardScore;
        // Each call increments the local player's win or loss count, so this must run once per
        // match result.
        bool isSelfWin = CheckSelfWinOrLose(p_orangeScore, p_blueScore);
        // A tie passes false, which the reward animation treats like an orange win.
        this.ShowAnim(p_blueScore > p_orangeScore, rewardCoins);

        if (isSelfWin)
        {
            // The announcement is only sent on a win and only when both teams have stats and each
            // first entry has a playerId below 10; red stats pair with the orange score, as
            // player1 and score1.
            if (Services.Get<MainGameDataManager>().PlayerStatsResult.redStats.Length > 0 && Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats.Length > 0 && Services.Get<MainGameDataManager>().PlayerStatsResult.redStats[0].playerId < 10 && Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats[0].playerId < 10)
            {
                ELNONEX.RichMsgMatchResultAnnouncement msgInfo = new ELNONEX.RichMsgMatchResultAnnouncement();
                msgInfo.player1_name = Services.Get<MainGameDataManager>().PlayerStatsResult.redStats[0].name;
                msgInfo.player2_name = Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats[0].name;
                msgInfo.score1 = this.m_orangeScore.ToString();
                msgInfo.score2 = this.m_blueScore.ToString();
                msgInfo.player1_ID = Services.Get<MainGameDataManager>().PlayerStatsResult.redStats[0].userID;
                msgInfo.player2_ID = Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats[0].userID;

                // The announcement is serialized to JSON as the message body and sent through the
                // event manager.
                GameEventTypes.ChatMessage msg = new GameEventTypes.ChatMessage()
                {
                    channelName = "Live",
                    playerName = Services.Get<PlayerManager>().GetLocalPlayer().Name,
                    message = Tools.Json.ToJson(msgInfo),
                    createdTime = ELNONEX.Timer.EpocTime()
                };
                Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SendChatMessage, msg);
            }
        }
    }
    public void ShowAnim(bool isBlueWin, int reward)
    {
        // The coroutine is not awaited: OnClickToContinue runs at once, so the scores and stats
        // appear while the coins animate.
        if (Services.Get<MainGameDataManager>().EntryFee > 0)
        {
            StartCoroutine(FlyWinnerCoinsNumber(isBlueWin, reward));
        }
        OnClickToContinue();
    }
    public void OnClickToContinue()
    {
        // Undoes the ShowMiniChat(false) from SetVictory.
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowMiniChat(true);
        m_teamAScoreText.text = m_orangeScore.ToString();
        m_teamBScoreText.text = m_blueScore.ToString();

        MainGameDataManager gameData = Services.Get<MainGameDataManager>();
        // Blue stats go first; red stats fill the orange slot.
        ShowPlayerStats(gameData.PlayerStatsResult.blueStats, gameData.PlayerStatsResult.redStats);
    }
    void ShowPlayerStats(GamePlayerStats.PlayerData[] p_blueTeam, GamePlayerStats.PlayerData[] p_orangeTeam)
    {
        m_playerStatsUi.gameObject.SetActive(true);
        m_playerStatsUi.Setup(p_blueTeam, p_orangeTeam);
        // After a disconnect the winner follows the real player's team, not the scores:
        // SetWinner(true) when that team is Blue.
        if(Services.Get<MainGameDataManager>().IsPlayerDisconnect)
        {
            m_playerStatsUi.SetWinner(Services.Get<MainGameDataManager>().m_RealPlayerTeamType == TeamType.Blue);
        }
        else
        {
            // A tie gives false here, the same side as in ShowAnim.
            m_playerStatsUi.SetWinner(m_blueScore > m_orangeScore);
        }
    }

    bool CheckSelfWinOrLose(int p_orangeScore, int p_blueScore)
    {
        // Read before the disconnect check, though only the score branches use it.
        TeamType localTeam = Services.Get<MainGameDataManager>().MyBulletCar.TeamType;

        // For disconnect, always win
        //
        if (Services.Get<MainGameDataManager>().IsPlayerDisconnect)
        {
            Services.Get<PlayerManager>().GetLocalPlayer().TimesWon++;
            return true;
        }

        // Ties take the else branch, so Red wins a tie and Blue loses it.
        if (p_blueScore > p_orangeScore)
        {
            switch (localTeam)
            {
                case TeamType.Red:
                    Services.Get<PlayerManager>().GetLocalPlayer().TimesLost++;
                    return false;
                case TeamType.Blue:
                    Services.Get<PlayerManager>().GetLocalPlayer().TimesWon++;
                    return true;
            }
        }
        else
        {
            switch (localTeam)
            {
                case TeamType.Red:
                    Services.Get<PlayerManager>().GetLocalPlayer().TimesWon++;
                    return true;
                case TeamType.Blue:
                    Services.Get<PlayerManager>().GetLocalPlayer().TimesLost++;
                    return false;
            }
        }

        // Reached only for a team type other than Red or Blue, with no counter changed.
        return false;
    }

    public void OnOpenMatchScreen()
    {
        // Sound 46 plays and the callback registers only when no button effect is already running.
        if (m_continueBtnEffect.m_IsShowing == false && m_rematchBtnEffect.m_IsShowing == false)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(46, false);
            // The page chain is SocialUI, then GarageUi in OnSocialLoaded, then the matches UI in
            // OnGarageLoaded; the social request flag set to true here is cleared at the end of
            // that chain.
            m_continueBtnEffect.RegisterCb(() => {

                Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.RequestUiSocialByLocalDb, true);
                ManagerComponent<PopupManager>.Instance.CleanCurBasePage();
                ManagerComponent<PopupManager>.Instance.LoadFromResThenShowBasePageAsync<SocialUI>("Assets/Bundles/UIPrefabs/Popup/SocialUI.prefab", "SocialUI", OnSocialLoaded);
                // Destroying here runs OnDestroy, which unblocks input before the pages finish
                // loading.
                Destroy(gameObject);
            });
            m_continueBtnEffect.ShowEffect();
        }
    }

    /// <summary>
    /// Static so the load callbacks do not depend on this destroyed component.
    /// </summary>
    private static void OnSocialLoaded(SocialUI p_popup)
    {
        ManagerComponent<PopupManager>.Instance.LoadFromResThenShowBasePageAsync<GarageUi>("Assets/Bundles/UIPrefabs/Popup/GarageUi.prefab", "GarageUi", OnGarageLoaded);
    }

    private static void OnGarageLoaded(GarageUi p_popup)
    {
        // The matches UI opens only for profiles that finished FTUE; the flag reset and input
        // unblock below happen either way.
        if(Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.IsFinishedFTUE())
        {
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.m_LobbyController.OnMatchesUI();
        }
        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.RequestUiSocialByLocalDb, false);
        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UnblockInput, null);
    }

    public void OnRematchButtonClicked()
    {
        if (m_rematchBtnEffect.m_IsShowing == false && m_continueBtnEffect.m_IsShowing == false)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(2, false);
            m_rematchBtnEffect.RegisterCb(() => {

                // Career mode only destroys the screen and signals a career rematch through the
                // UnblockInput event data; it shows no loading window.
                if (Services.Get<CareerModeService>().IsCareerMode())
                {
                    if (gameObject != null)
                        Destroy(gameObject);

                    GameEventTypes.GroupMatchPlayerData groupMatchData = new GameEventTypes.GroupMatchPlayerData();
                    groupMatchData.isRematchCareerMode = true;
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UnblockInput, groupMatchData);
                }
                else
                {
                    if (gameObject != null)
                        Destroy(gameObject);

                    GameEventTypes.GroupMatchPlayerData groupMatchData = new GameEventTypes.GroupMatchPlayerData();
                    groupMatchData.isRematchCareerMode = false;
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UnblockInput, groupMatchData);

                    // Set before the loading window is requested, so code reacting to that load
                    // can already see the rematch flag.
                    Services.Get<NetworkDataManager>().IsReMatch = true;
                    // The current window name is checked for "LogoLoadingUi" and closed by its
                    // "(Clone)" instance name, so an earlier loading window is replaced rather
                    // than stacked.
                    if (ManagerComponent<PopupManager>.Instance.GetCurrentWindowName().Contains("LogoLoadingUi"))
                    {
                        ManagerComponent<PopupManager>.Instance.CloseWindowByName("LogoLoadingUi(Clone)");
                    }
                    ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<LogoLoadingUi>("Assets/Bundles/UIPrefabs/Popup/LogoLoadingUi.prefab", (LogoLoadingUi p_popup) =>
                    {
                        RematchData rematchData = new RematchData();
                        rematchData.gameData = Services.Get<MainGameDataManager>().PlayerStatsResult;
                        rematchData.loadingScreen = p_popup.gameObject;
                        p_popup.m_showTeamHint = false;
                        // Starts a timer chain of 0.1 s, then 0.4 s in ContinueRematch, then 0.1 s
                        // in ShowGroupMatch, so the loading screen closes about 0.6 s after it
                        // loads; the callbacks read no fields of this component, only timer Data.
                        Services.Get<TimerManager>().Schedule(0.1f, this.ContinueRematch, rematchData, false);
                    }, false);
                }
            });
            m_rematchBtnEffect.ShowEffect();
        }
    }

    void ContinueRematch(ELNONEX.Timer timer)
    {
        // Passes the same boxed RematchData on unchanged.
        Services.Get<TimerManager>().Schedule(0.4f, this.ShowGroupMatch, timer.Data, false);
    }

    void ShowGroupMatch(ELNONEX.Timer timer)
    {
        // Hides the current base page before the bottom bar and group match UI are shown over it.
        ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();
        ManagerComponent<MainUiManager>.Instance.ShowBottomBar();
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowCoinBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBillBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
        RematchData rematchData = (RematchData)timer.Data;

        ManagerComponent<MainUiManager>.Instance.OpenGroupMatchUI();
        // Seeds the group match UI with the finished match's player stats captured when the
        // loading window opened.
        ManagerComponent<MainUiManager>.Instance.GroupMatchUI.SetRematchInfo(rematchData.gameData);
        Services.Get<TimerManager>().Schedule(0.1f, this.CloseLoading, rematchData.loadingScreen, false);
    }

    void CloseLoading(ELNONEX.Timer timer)
    {
        // Data here is the loading window's GameObject put into RematchData in the rematch
        // handler.
        Destroy((GameObject)timer.Data);
    }


    void ProcessFlyingCoin()
    {
        // The sound plays even when there is no Animation component or the match is a tie.
        ManagerComponent<SoundManager>.Instance.PlaySfx(20, false);
        if (m_animation == null)
        {
            return;
        }
        string targetAnimation = string.Empty;
        if (m_blueScore > m_orangeScore)
        {
            targetAnimation = "FlyToCoinBlue";
        }
        else if (m_blueScore < m_orangeScore)
        {
            targetAnimation = "FlyToCoinRed";
        }
        else
        {
            // A tie plays no animation and creates no coin fades.
            return;
        }
        tempCoinImgs = new Image[14];
        // Child names are 1-based ("ImageCoin1" to "ImageCoin14") while the array is 0-based,
        // hence i - 1.
        for (int i = 1; i <= 14; i++)
        {
            tempCoinImgs[i - 1] = GameObjectUtils.FindChildByPath(gameObject, "CoinPile/ImageCoin" + (i)).GetComponent<Image>();
        }
        for (int i = 0; i < tempCoinImgs.Length; i++)
        {
            Color tempColor = tempCoinImgs[i].color;
            Image tempImg = tempCoinImgs[i];
            // Each coin is tweened from 1 to 0 into its alpha, with the fourth argument growing by
            // 0.1 per coin: 0 for the first, 1.3 for the fourteenth.
            RiLinearTweener hotTweener = new RiLinearTweener(1, 0, 1.25f, 0.1f * i, (float p_val) =>
            {
                // The image may be destroyed before its tween finishes, so the callback checks for
                // null.
                if (tempImg != null)
                    tempImg.color = new Color(tempColor.r, tempColor.g, tempColor.b, p_val);
            }, 0.03f);
        }
        m_animation.Play(targetAnimation);
    }

    private IEnumerator FlyWinnerCoinsNumber(bool blueWin, int reward)
    {
        // A missing local player ends the coroutine before any reference is looked up.
        if (Services.Get<PlayerManager>().GetLocalPlayer() == null)
        {
            RiDebug.LogError("Missing LocalPlayer");
            yield break;
        }

        CoinsImage = GameObjectUtils.FindChildByPath(gameObject, "WinningCoins/CoinsImage").GetComponent<Image>();
        WinnerText = GameObjectUtils.FindChildByPath(gameObject, "WinningCoins/WinnerText").GetComponent<TextMeshProUGUI>();
        WinnerCoinsOne = GameObjectUtils.FindChildByPath(gameObject, "WinningCoins/WinnerCoins1").GetComponent<TextMeshProUGUI>();
        WinnerCoinsTwo = GameObjectUtils.FindChildByPath(gameObject, "WinningCoins/WinnerCoins2").GetComponent<TextMeshProUGUI>();
        WinnerCoinsOneTrans = GameObjectUtils.FindChildByPath(gameObject, "WinningCoins/WinnerCoins1").GetComponent<Transform>();
        WinnerCoinsTwoTrans = GameObjectUtils.FindChildByPath(gameObject, "WinningCoins/WinnerCoins2").GetComponent<Transform>();
        // If any part is missing, the coroutine logs and stops, so nothing is shown.
        if (CoinsImage == null || WinnerText == null ||
            WinnerCoinsOne == null || WinnerCoinsTwo == null
            || WinnerCoinsOneTrans == null || WinnerCoinsTwoTrans == null)
        {
            RiDebug.LogError("Missing Reference");
            yield break;
        }

        float endPositionX = 0;

        // Both reward labels slide 1000 units left when blue wins and right otherwise, a tie
        // included.
        if (blueWin)
        {
            endPositionX = -1000;
        }
        else
        {
            endPositionX = 1000;
        }
        WinnerCoinsOne.text = reward.ToString();
        WinnerCoinsTwo.text = reward.ToString();

        // Fades the coin image's alpha from 0 to 1, keeping its color.
        RiLinearTweener hotTweener = new RiLinearTweener(0, 1, 0.5f, 0.1f, (float p_val) =>
        {
            CoinsImage.color = new Color(CoinsImage.color.r, CoinsImage.color.g, CoinsImage.color.b, p_val);
        }, 0.03f);

        WinnerText.gameObject.SetActive(true);
        // Scales the winner text from 4 down to 1, so it shrinks into place.
        RiLinearTweener WingstHotTweener1 = new RiLinearTweener(4, 1, 0.2f, 0.1f, (float p_val) =>
        {
            Vector3 MoveScale = new Vector3(p_val, p_val, 1);
            WinnerText.rectTransform.localScale = MoveScale;
        }, 0.03f);

        // Timeline: the winner text stays 1 s, label one appears 0.2 s later, label two 0.2 s
        // after that, then they hide 0.3 s and 0.2 s later, so each label is visible 0.5 s and the
        // sequence takes 1.9 s.
        yield return new WaitForSeconds(1f);
        WinnerText.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.2f);
        WinnerCoinsOne.gameObject.SetActive(true);
        RiLinearTweener hotTweener1 = new RiLinearTweener(0, endPositionX, 0.5f, 0.1f, (float p_val) =>
        {
            WinnerCoinsOneTrans.localPosition = new Vector3(p_val, WinnerCoinsOneTrans.localPosition.y, WinnerCoinsOneTrans.localPosition.z);

        }, 0.03f);

        yield return new WaitForSeconds(0.2f);
        WinnerCoinsTwo.gameObject.SetActive(true);
        RiLinearTweener hotTweener2 = new RiLinearTweener(0, endPositionX, 0.5f, 0.1f, (float p_val) =>
        {
            WinnerCoinsTwoTrans.localPosition = new Vector3(p_val, WinnerCoinsTwoTrans.localPosition.y, WinnerCoinsTwoTrans.localPosition.z);

        }, 0.03f);

        yield return new WaitForSeconds(0.3f);
        WinnerCoinsOne.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        WinnerCoinsTwo.gameObject.SetActive(false);

        // Fades the coin image back out, from alpha 1 to 0.
        RiLinearTweener hotTweener2333 = new RiLinearTweener(1, 0, 0.2f, 0.1f, (float p_val) =>
        {
            CoinsImage.color = new Color(CoinsImage.color.r, CoinsImage.color.g, CoinsImage.color.b, p_val);
        }, 0.03f);

        yield return null;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Only deactivates the object; OnDestroy does not run, so input stays blocked and the bottom
    /// bar is not restored.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
