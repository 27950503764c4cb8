/*
 * Runs a ten-round shooting practice as a step machine. Init resets data, Preparing repositions
 * the ball and starts the kick-off countdown, CountDownToStart waits for the countdown-over event,
 * and Playing advances the round timer each frame. A player goal, or remaining time below zero,
 * ends a round and scores one point to one side. After a short delay the flow returns to Preparing
 * until all rounds are used, then GameOver records the best score, unlocks achievements and shows
 * an end or reward popup. Steps change directly through SetCurStep, or through m_nextStep, which
 * Update applies on its next call.
 */
using System;
using System.Collections.Generic;
using ri.MainGame;
using ELNONEX.Event;
using ELNONEX.RB.Data;
using static ELNONEX.RB.Enums;
using ELNONEX.Service;
using ELNONEX.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ELNONEX
{
public class ShootingGameFlowManager : IGameFlowManager
{
    /// <summary>
    /// Delay in seconds after a scored goal before the next round starts; a missed round waits only
    /// 0.25 seconds.
    /// </summary>
    private const float ON_GOAL_NEXT_ROUND_TIME = 3f;
    private GameEventListener m_eventListener;
    private GameStep m_prevStep;
    private GameStep m_curStep;
    /// <summary>
    /// Step that Update switches to on its next call; SetCurStep sets it equal to the current step,
    /// and step handlers or the countdown-over event move it ahead.
    /// </summary>
    private GameStep m_nextStep;
    private TimeRemainingEffect m_timeRemainingEffect;
    private RoundTimeMeter m_roundTimeMeter;
    /// <summary>
    /// Rounds not yet finished, counting down from m_roundCount; RoundOver decrements it and
    /// derives both the round index and the game-over moment from it.
    /// </summary>
    private int m_roundsLeft;
    private const int m_roundCount = 10;
    private const int m_roundDuration = 10;
    /// <summary>
    /// Sum of hard-currency rewards from achievements newly unlocked this game; CheckAchievement
    /// fills it and the end-of-game popups read it.
    /// </summary>
    private int m_achievementRewardAmount;
    /// <summary>
    /// Appended to every end-dialog body.
    /// </summary>
    private string m_bestTimeMsg;

    /// <summary>
    /// Sets the round length to m_roundDuration seconds before creating the meter, so the meter's
    /// total and the score board reset in Init use the same value.
    /// </summary>
    public ShootingGameFlowManager()
    {
        Services.Get<MainGameDataManager>().RoundTimeInSec = m_roundDuration;
        m_roundTimeMeter = new RoundTimeMeter(Services.Get<MainGameDataManager>().RoundTimeInSec);

        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, 9999);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_CountDownOver, OnCountDownOver);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, OnRemainTimeChanged);

        // Entering Init at construction resets the data and queues Preparing for the first Update.
        SetCurStep(GameStep.Init);
    }

    public int TimePassed()
    {
        return m_roundTimeMeter.TimePassed;
    }

    /// <summary>
    /// The null checks make repeated calls harmless, so the finalizer calling it after an explicit
    /// Destroy does nothing more.
    /// </summary>
    public void Destroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }

        if (m_timeRemainingEffect != null)
        {
            m_timeRemainingEffect.Destroy();
            m_timeRemainingEffect = null;
        }
    }

    ~ShootingGameFlowManager()
    {
        Destroy();
    }

    /// <summary>
    /// Re-entering the current step does nothing. A different step runs its entry handler, which
    /// may set m_nextStep, because m_nextStep was just reset to the new step.
    /// </summary>
    public void SetCurStep(GameStep newState)
    {
        m_prevStep = m_curStep;
        m_curStep = newState;
        m_nextStep = m_curStep;

        if (m_prevStep != m_curStep)
        {
            OnCurStateChanged();
        }
    }

    /// <summary>
    /// Init and Preparing chain forward through m_nextStep; CountDownToStart and Playing stay put
    /// until an event or RoundOver moves them. Every entry ends with a step-changed event.
    /// </summary>
    private void OnCurStateChanged()
    {
        RiDebug.Log("OnCurStateChanged m_curStep = " + m_curStep);

        EventManager eventManager = Services.Get<EventManager>();
        switch (m_curStep)
        {
            case GameStep.None:
            {
                break;
            }
            case GameStep.Init:
            {
                Services.Get<MainGameDataManager>().ResetData();
                // Restarts the ten-round count; Init is also reached again from the failed
                // first-time dialog's button.
                m_roundsLeft = m_roundCount;
                var evt = new GameEventTypes.ResetScoreBoard();
                evt.gameTime = Services.Get<MainGameDataManager>().RoundTimeInSec;
                eventManager.SendEvent(EGameEvents.MainGame_ResetScoreBoard, evt);
                    
                m_nextStep = GameStep.Preparing;
                break;
            }

            case GameStep.Preparing:
            {
                ResetGame();

                m_nextStep = GameStep.CountDownToStart;
                break;
            }

            case GameStep.CountDownToStart:
            {
                // Restarts the meter at the full round duration and reports that value before play
                // begins; the step stays here until OnCountDownOver sets Playing.
                m_roundTimeMeter.ResetPassedTime();
                m_roundTimeMeter.SetRemainTime(m_roundDuration);
                m_roundTimeMeter.Update(0);
                break;
            }
            case GameStep.Playing:
            {
                Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_SetGameOver, false);
                break;
            }
            case GameStep.GameOver:
            {
                Services.Get<SocialManager>().OnPracticeModeCompleted(Services.Get<NetworkDataManager>().GameMode);
                // HandleBestTime also runs CheckAchievement, which must happen before the handlers
                // below read m_achievementRewardAmount.
                m_bestTimeMsg = HandleBestTime();

                // Players who already finished the training get the plain result; others go
                // through the pass check of the first-time flow.
                if (IsTrainingFinished())
                    GameOverHandling();
                else
                    GameOverHandlingFTUE();
              
                break;
            }
        }

        eventManager.SendEvent(EGameEvents.MainGame_StepChanged, m_curStep);
    }

    public void Update(float deltaTime)
    {
        // Applies a step queued by a handler or event, one change per call, so going from Init
        // through Preparing to CountDownToStart takes two Update calls.
        if (m_nextStep != m_curStep)
        {
            SetCurStep(m_nextStep);
        }

        switch (m_curStep)
        {
            case GameStep.Playing:
            {
                // Round time advances only while Playing, so it stands still during countdowns and
                // between rounds.
                m_roundTimeMeter.Update(deltaTime);
                break;
            }
        }
    }

    public GameStep GetCurrentStep()
    {
        return m_curStep;
    }

    private string HandleBestTime()
    {
        // This is called once from the GameOver step. The end dialog reuses the returned text,
        // because a later call would see the already updated best score.
        int yourScore = Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE);
        LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
        // A value of -1 means no score recorded yet.
        int prevScore = localPlayer.GetProfile().data.client__bestShootingScore;
        
        CheckAchievement(yourScore);
        // A score that only ties the stored best keeps the old value and produces the comparison
        // message instead.
        if (yourScore > prevScore || prevScore == -1)
        {
            localPlayer.SetBestShootingScore(yourScore);
            return LocalizationManager.Localize(495);
        }
        else
        {
            // Shows the best score and the misses it implies, since every round gives one point to
            // one side; a best of 7 formats as 7 and 3.
            return string.Format(LocalizationManager.Localize(1040),
                prevScore, m_roundCount - prevScore);
        }
    }

    /// <summary>
    /// Checks the bronze, silver and gold thresholds of 5, 8 and 10 points independently, skipping
    /// any whose unlockedTime is already set. A record of 10 with nothing unlocked claims all
    /// three, sums their rewards and reports level 3. A record of 8 with bronze already unlocked
    /// claims only silver, at level 2. A reward string that fails to parse adds 0, but the
    /// achievement is still sent for unlocking.
    /// </summary>
    private void CheckAchievement(int record)
    {
        m_achievementRewardAmount = 0;

        var achievReq = Services.Get<PlayerManager>().GetLocalPlayer().GetAchievementListData();
        var unlockAchievList = new List<string>();
        int achievLevel = 0;

        var bronzeData = achievReq.GetData("Training6_Bronze");
        var silverData = achievReq.GetData("Training6_Silver");
        var goldData = achievReq.GetData("Training6_Gold");

        if (record >= 5 && (string.IsNullOrEmpty(achievReq.GetData("Training6_Bronze").unlockedTime) == true))
        {
            int rewardAmount = 0;
            int.TryParse(bronzeData.changes[0].data, out rewardAmount);
            m_achievementRewardAmount += rewardAmount;
            unlockAchievList.Add("Training6_Bronze");
            achievLevel = 1; // To countly
        }
        if (record >= 8 && (string.IsNullOrEmpty(achievReq.GetData("Training6_Silver").unlockedTime) == true))
        {
            int rewardAmount = 0;
            int.TryParse(silverData.changes[0].data, out rewardAmount);
            m_achievementRewardAmount += rewardAmount;
            unlockAchievList.Add("Training6_Silver");
            achievLevel = 2; // To countly
        }
        if (record >= 10 && (string.IsNullOrEmpty(achievReq.GetData("Training6_Gold").unlockedTime) == true))
        {
            int rewardAmount = 0;
            int.TryParse(goldData.changes[0].data, out rewardAmount);
            m_achievementRewardAmount += rewardAmount;
            unlockAchievList.Add("Training6_Gold");
            achievLevel = 3; // To countly
        }

        // The reported level is the highest tier newly unlocked this game.
        if (achievLevel > 0)
        {
            Services.Get<CountlyService>().SendTrainingShootingComplete(achievLevel);
        }

        if (m_achievementRewardAmount > 0)
        {
            Services.Get<CountlyService>().SendGoldPlayerGot("training", m_achievementRewardAmount);
        }

        if (unlockAchievList.Count > 0)
        {
            ELNONEX.HTTPRequests.AchievementUnlockRequest.Send(unlockAchievList);
        }
    }

    /// <summary>
    /// A goal by the player's team wins the round; a goal for the other team loses it.
    /// </summary>
    private EventResult OnGoal(object data)
    {
        var goalData = data as GameEvents.EventGoalData;
        RoundOver(goalData.GoalTeam == MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE);

        return null;
    }

    private EventResult OnCountDownOver(object eventData)
    {
        m_nextStep = GameStep.Playing;
        return null;
    }

    /// <summary>
    /// Time is stored in the game data on every change, but only a value below zero ends the round,
    /// so a remaining time of exactly 0 does not.
    /// </summary>
    private EventResult OnRemainTimeChanged(object eventData)
    {
        int remainTime = (int)eventData;
        Services.Get<MainGameDataManager>().ChangeGameTime(remainTime);
        if (remainTime < 0)
        {
            RoundOver(false);
        }

        return null;
    }

    /// <summary>
    /// Consumes one round and gives one point to the player on a win, or to the opponent otherwise.
    /// While rounds remain it restarts the meter and schedules Preparing; the last round goes
    /// straight to GameOver.
    /// </summary>
    private void RoundOver(bool won)
    {
        m_roundsLeft--;
        if (m_roundsLeft > 0)
        {
            m_roundTimeMeter.ResetPassedTime();
            m_roundTimeMeter.SetRemainTime(m_roundDuration);
            m_roundTimeMeter.Update(0);
        }

        TeamType team = won ? MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE : MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE;

        Services.Get<MainGameDataManager>().ChangeTeamScore(team, 1);
        var info = new ScoreInfo();
        info.team = team;
        // The index is zero-based: the first finished round leaves 9 rounds and gives 10 - 9 - 1 =
        // 0, and the last gives 9.
        info.round = m_roundCount - m_roundsLeft - 1; // round index

        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_Score, info);

        if (won)
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CHEERING);
        else
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SCC_CROWD_AWW);

        if (m_roundsLeft > 0)
        {
            m_roundTimeMeter.ResetPassedTime();
            m_roundTimeMeter.SetRemainTime(m_roundDuration);
            m_roundTimeMeter.Update(0);

            if (won)
            {
                // 골을 넣었을 때는 3초의 여유를 둔다.
                Services.Get<TimerManager>().Schedule(ON_GOAL_NEXT_ROUND_TIME, delegate(Timer timer) 
                    {
                        SetCurStep(GameStep.Preparing);
                    });
            }
            else
            {
                // 실점했을 때는 바로 다음 라운드
                Services.Get<TimerManager>().Schedule(0.25f, delegate(Timer timer)
                    {
                        SetCurStep(GameStep.Preparing);
                    });
            }
        }
        else
        {
            SetCurStep(GameStep.GameOver);
        }
    }

    private void ResetGame()
    {
        // The ball starts 10 units toward positive or negative z, depending on the player's team,
        // at a random x in -6..6 and a height of 2..10.
        float zPos = 0;

        if (MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE == TeamType.LEFT)
        {
            zPos = 10f;
        }
        else
        {
            zPos = -10f;
        }

        var position = new Vector3(Random.Range(-6f, 6f), Random.Range(2f, 10f), zPos);
        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ReplayGoal_BallReposition, position);
        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_SetGameOver, true);
        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Individual_InitWholePlayer);
        // Sends the one-based number of the upcoming round: 10 rounds left gives 1, and 1 left
        // gives 10.
        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_CountDownToKickOff, 10 - m_roundsLeft + 1);
    }

    private bool IsTrainingFinished()
    {
        LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
        return localPlayer.GetProfile().data.client__finishedShootingTraining;
    }

    /// <summary>
    /// The pass rule is a score of at least 5 out of the 10 rounds.
    /// </summary>
    private bool CheckPassCriterion()
    {
        // REQUIREMENT
        int yourScore = Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE);
        return yourScore >= 5;
    }

    

    private void RecordTrainingPass()
    {
        Services.Get<PlayerManager>().GetLocalPlayer().SetFinishedShootingTraining();
    }

    private string GetFtueEndMsg(bool p_pass)
    {
        return p_pass ? LocalizationManager.Localize(1038) : LocalizationManager.Localize(1039);
    }

    /// <summary>
    /// A positive achievement reward replaces the result dialog with the reward popup; both send
    /// GiveUp_Button_Pressed when confirmed.
    /// </summary>
    private void GameOverHandling()
    {
        if (m_achievementRewardAmount > 0)
            ShowGetRewardUi();
        else
        {
            PopupManager.Instance.LoadDialoguePopup(p_popup =>
            {
                p_popup.transform.SetAsLastSibling();

                p_popup.SetTitleText(LocalizationManager.Localize(51));

                string msg =
                    String.Format(LocalizationManager.Localize(42),
                        Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE),
                        Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE));

                msg += "\n" + m_bestTimeMsg;

                p_popup.SetBodyText(msg);

                p_popup.SetRightButtonCallback(() =>
                {
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GiveUp_Button_Pressed);
                });
            });

            // Level 4 is sent for a completed game without newly earned rewards, alongside levels
            // 1 to 3 from CheckAchievement.
            Services.Get<CountlyService>().SendTrainingShootingComplete(4); // Countly analysis
        }
    }

    private void GameOverHandlingFTUE()
    {
        // Passing stores the finished flag, so later games take GameOverHandling; failing offers a
        // retry instead of leaving.
        if (CheckPassCriterion())
        {
            RecordTrainingPass();

            if (m_achievementRewardAmount > 0)
                ShowGetRewardUi();
            else
            {
                
                PopupManager.Instance.LoadDialoguePopup(p_popup =>
                {
                    p_popup.transform.SetAsLastSibling();

                    p_popup.SetTitleText(LocalizationManager.Localize(43));

                    string msg = GetFtueEndMsg(true);
                     
                    string format = String.Format(LocalizationManager.Localize(42),
                        Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE),
                        Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE));

                    format += "\n" + m_bestTimeMsg;
                    msg += "\n" + format;

                    p_popup.SetBodyText(msg);

                    p_popup.SetRightButtonCallback(() =>
                    {
                        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GiveUp_Button_Pressed);
                    });
                });

                Services.Get<CountlyService>().SendTrainingShootingComplete(4);
            }
        }
        else
        {
            PopupManager.Instance.LoadDialoguePopup(p_popup =>
            {
                p_popup.transform.SetAsLastSibling();

                p_popup.SetTitleText(LocalizationManager.Localize(44));

                string msg = GetFtueEndMsg(false);

                string format = String.Format(LocalizationManager.Localize(42),
                    Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE),
                    Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE));

                format += "\n" + m_bestTimeMsg;
                msg += "\n" + format;

                p_popup.SetBodyText(msg);

                // Retry resets the meter and restarts at Init, which resets the data and the round
                // count.
                p_popup.SetRightButtonCallback(() =>
                {
                    m_roundTimeMeter.ResetPassedTime();
                    SetCurStep(GameStep.Init);
                });
            });

            // Level 0 marks a failed first-time attempt.
            Services.Get<CountlyService>().SendTrainingShootingComplete(0); // Countly analysis
        }
    }

    /// <summary>
    /// Grants m_achievementRewardAmount as hard currency in a single reward entry; confirming
    /// leaves the game through GiveUp_Button_Pressed and closes the window.
    /// </summary>
    private void ShowGetRewardUi()
    {
        var invenRoot = new GameInventoryServices.InventoryDataRoot();
        invenRoot.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
        invenRoot.CurrencyData = new GameInventoryServices.CurrencyData();
        invenRoot.CurrencyData.CurrencyType = "hard_currency";
        invenRoot.CurrencyData.Amount = m_achievementRewardAmount;

        PopupManager.Instance.ShowRewardUI(new List<GameInventoryServices.InventoryDataRoot>() {invenRoot},
            gameObj =>
            {
                Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GiveUp_Button_Pressed);
                PopupManager.Instance.CloseWindow(gameObj);
            });
    }
}
}
