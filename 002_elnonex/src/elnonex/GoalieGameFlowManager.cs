/*
 * Runs goalie training as a step machine over GameStep: ten rounds of five seconds each. A round
 * ends on a goal event, or when the round meter reports a negative remaining time. Each finished
 * round gives one point to either the player's default team or the opponent team, so the two
 * scores always add up to the rounds played. Steps change at once through SetCurStep or one Update
 * later through m_nextStep. The round meter only advances during Playing. After the tenth round,
 * GameOver saves a better score on the local profile and unlocks the achievement tiers the score
 * reached. It then shows either a reward UI or a popup, with a different flow depending on whether
 * goalie training was already finished.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNONEX;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using ri.MainGame;

namespace ELNONEX
{
    public class GoalieGameFlowManager : IGameFlowManager
    {
        private const float ON_GOAL_NEXT_ROUND_TIME = 3f;

        /// <summary>
        /// Only destroyed in Destroy, never created in this class, so its null check decides
        /// whether anything happens.
        /// </summary>
        private ELNONEX.Event.GameEventListener m_eventListener;
        private GameStep m_prevStep;
        private GameStep m_curStep;
        /// <summary>
        /// m_nextStep matches m_curStep unless a follow-up step is queued; Update applies the
        /// queued step on its next call.
        /// </summary>
        private GameStep m_nextStep;
        private TimeRemainingEffect m_timeRemainingEffect;
        private RoundTimeMeter m_roundTimeMeter;
        /// <summary>
        /// Counts down from m_roundCount; RoundOver decrements it, and reaching 0 moves the game to
        /// GameOver.
        /// </summary>
        private int m_roundsLeft;
        private const int m_roundCount = 10;
        /// <summary>
        /// Seconds per round; the constructor also writes it to RoundTimeInSec, so the first
        /// scoreboard reset shows 5.
        /// </summary>
        private const int m_roundDuration = 5;
        /// <summary>
        /// Set by CheckAchievement during GameOver and read afterwards by the end-of-game handlers
        /// to choose between the reward UI and a plain popup.
        /// </summary>
        private int m_achievementRewardAmount;

        public GoalieGameFlowManager()
        {
            Services.Get<MainGameDataManager>().RoundTimeInSec = m_roundDuration;
            m_roundTimeMeter = new RoundTimeMeter(Services.Get<MainGameDataManager>().RoundTimeInSec);

            m_eventListener = new ELNONEX.Event.GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, 9999);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_CountDownOver, OnCountDownOver);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, OnRemainTimeChanged);

            // Runs the Init handler at once, unless the default step value is already Init.
            SetCurStep(GameStep.Init);
        }

        public int TimePassed()
        {
            return m_roundTimeMeter.TimePassed;
        }

        /// <summary>
        /// Calling it again does nothing, because each member is nulled after it is destroyed.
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

        ~GoalieGameFlowManager()
        {
            Destroy();
        }

        /// <summary>
        /// m_nextStep is reset before the handler so that a step queued by the handler survives;
        /// setting the current step again skips both the handler and the step-changed event.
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

        private void OnCurStateChanged()
        {
            RiDebug.Log("OnCurStateChanged m_curStep = " + m_curStep);

            ELNONEX.Event.EventManager eventManager = Services.Get<ELNONEX.Event.EventManager>();

            switch (m_curStep)
            {
                case GameStep.None:
                    {
                        break;
                    }

                case GameStep.Init:
                    {
                        Services.Get<MainGameDataManager>().ResetData();
                        // Starting at Init is what makes a restart after a failed run begin a
                        // fresh ten-round game with cleared data.
                        m_roundsLeft = m_roundCount;
                        eventManager.SendEvent(EGameEvents.MainGame_ResetScoreBoard,
                            new GameEventTypes.ResetScoreBoard { gameTime = Services.Get<MainGameDataManager>().RoundTimeInSec });

                        m_nextStep = GameStep.Preparing;
                        break;
                    }

                case GameStep.Preparing:
                    {
                        m_nextStep = GameStep.CountDownToStart;
                        float positionZ = 0f;
                        // The shot origin is placed on one half of the pitch: Z between -11 and 0
                        // if the player's default team is LOCAL_TEAM, otherwise between 0 and 11.
                        // X is between -10 and 10.
                        if (MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE == TeamType.LOCAL_TEAM)
                        {
                            positionZ = UnityEngine.Random.Range(-11f, 0f);
                        }
                        else
                        {
                            positionZ = UnityEngine.Random.Range(0f, 11f);
                        }
                        
                        Vector3 position = new Vector3(UnityEngine.Random.Range(-10f, 10f),0.0f, positionZ);
                        eventManager.SendEvent(EGameEvents.MainGame_StartCountDown, position );

                        eventManager.SendEvent(EGameEvents.MainGame_EnableSwitchPlayer);
                        // The payload is the 1-based number of the round about to start: with 10
                        // rounds left it is 10 - 10 + 1 = 1, and with 7 left it is 4.
                        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_RoundRemainTimeChanged, m_roundCount - m_roundsLeft + 1);
                        break;
                    }

                case GameStep.CountDownToStart:
                    {
                        // Rewinds the meter to a full 5 seconds; Update(0) runs it once without
                        // advancing time.
                        m_roundTimeMeter.ResetPassedTime();
                        m_roundTimeMeter.SetRemainTime(m_roundDuration);
                        m_roundTimeMeter.Update(0);
                        break;
                    }

                case GameStep.Playing:
                    {
                        eventManager.SendEvent(EGameEvents.MainGame_OnGoalieGamePlaying);
                        break;
                    }

                case GameStep.GameOver:
                    {
                        // This order matters: HandleBestTime saves a better score to the profile,
                        // and CheckAchievement must fill m_achievementRewardAmount before either
                        // end handler reads it.
                        Services.Get<SocialManager>().OnPracticeModeCompleted(Services.Get<NetworkDataManager>().GameMode);
                        HandleBestTime();

                        CheckAchievement(Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE));

                        // Players who already finished goalie training get the plain result;
                        // otherwise the run decides whether training is passed or must be
                        // repeated.
                        if (IsTrainingFinished())
                        {
                            GameOverHandling();
                        }
                        else
                        {
                            GameOverHandlingFTUE();
                        }
                        break;
                    }
            }

            eventManager.SendEvent(EGameEvents.MainGame_OnGameStepChanged, m_curStep);
        }

        public void Update(float deltaTime)
        {
            if (m_nextStep != m_curStep)
            {
                SetCurStep(m_nextStep);
            }

            switch (m_curStep)
            {
                case GameStep.None:
                    {
                        break;
                    }
                case GameStep.Init:
                    {
                        break;
                    }
                case GameStep.Preparing:
                    {
                        break;
                    }
                case GameStep.CountDownToStart:
                    {
                        break;
                    }
                case GameStep.Playing:
                    {
                        // The round meter advances only while Playing, so the countdown and step
                        // changes do not use up round time.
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
            // A higher final score, or any final score when the stored best is negative, replaces
            // the stored best and returns the new-best text.
            int finalScore = Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE);

            LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
            int currentTopScore = localPlayer.GetProfile().data.client__bestGoalieScore;

            if (finalScore > currentTopScore || currentTopScore < 0)
            {
                localPlayer.SetBestGoalieScore(finalScore);
                return LocalizationManager.Localize(ConstantString.TXT_GOALIE_NEW_BEST);
            }
            
            // Otherwise the text shows the stored best and the rounds it missed: a best of 9 in 10
            // rounds formats as 9 and 1.
            return string.Format(LocalizationManager.Localize(ConstantString.TXT_GOALIE_TOP_RECORD_N_BLOCKED), currentTopScore, m_roundCount - currentTopScore);
        }

        private void CheckAchievement( int record )
        {
            // Reset first, so only tiers unlocked by this game count toward the reward.
            m_achievementRewardAmount = 0;
            var achievementLists = Services.Get<PlayerManager>().GetLocalPlayer(false).GetAchievementListData();
            var toBeUnlockedList = new List<string>();

            int bestTierUnlocked = 0;

            var bronzeData = achievementLists.GetData("Training5_Bronze");
            var silverData = achievementLists.GetData("Training5_Silver");
            var goldData = achievementLists.GetData("Training5_Gold");

            // Thresholds are 5 for bronze, 8 for silver and m_roundCount (10) for gold; a tier is
            // only added if its unlockedTime is empty, and its gold amount comes from parsing
            // changes[0].data, where a parse failure adds 0.
            if (bronzeData != null && !string.IsNullOrEmpty(bronzeData.changes[0].data) && record >= 5 && string.IsNullOrEmpty(bronzeData.unlockedTime))
            {
                int goldAmount = 0;
                int.TryParse(bronzeData.changes[0].data, out goldAmount);
                m_achievementRewardAmount += goldAmount;
                toBeUnlockedList.Add("Training5_Bronze");

                // bestTierUnlocked ends up as the highest tier unlocked in this call. For example,
                // a record of 10 with bronze already unlocked adds silver and gold, gives tier 3,
                // and sums the two tiers' amounts.
                bestTierUnlocked = 1;
            }

            if (record >= 8 && string.IsNullOrEmpty(achievementLists.GetData("Training5_Silver").unlockedTime))
            {
                int goldAmount = 0;
                int.TryParse(silverData.changes[0].data, out goldAmount);
                m_achievementRewardAmount += goldAmount;
                toBeUnlockedList.Add("Training5_Silver");

                bestTierUnlocked = 2;
            }

            if (record >= m_roundCount && string.IsNullOrEmpty(achievementLists.GetData("Training5_Gold").unlockedTime))
            {
                int goldAmount = 0;
                int.TryParse(goldData.changes[0].data, out goldAmount);
                m_achievementRewardAmount += goldAmount;
                toBeUnlockedList.Add("Training5_Gold");

                bestTierUnlocked = 3;
            }

            if (bestTierUnlocked != 0)
            {
                Services.Get<ELNONEX.Service.CountlyService>().SendTrainingGoalieComplete(bestTierUnlocked);
            }

            if (m_achievementRewardAmount>0)
            {
                Services.Get<ELNONEX.Service.CountlyService>().SendGoldPlayerGot("training", m_achievementRewardAmount);
            }

            if (toBeUnlockedList.Count > 0)
            {
                // Sends a single unlock request holding every tier gained in this game.
                HTTPRequests.AchievementUnlockRequest.Send(toBeUnlockedList);
            }
        }
#region Events

        private Event.EventResult OnGoal(object data)
        {
            var goalData = data as GameEvents.EventGoalData;
            
            // The round counts as won when the scoring team is the player's default team.
            RoundOver(goalData.GoalTeam == MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE);

            // Unlike the other handlers, this one returns a result built with true.
            return new Event.EventResult(true, null);
        }
        
        private void RoundOver(bool won)
        {
            // previous round ends
            --m_roundsLeft;
            // The meter is rewound only when another round follows, so the last round keeps its
            // final time.
            if (m_roundsLeft > 0)
            {
                m_roundTimeMeter.ResetPassedTime();
                m_roundTimeMeter.SetRemainTime(m_roundDuration);
                m_roundTimeMeter.Update(0);
            }

            // receive score
            TeamType whoFiltered = ( won ? MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE : MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE);
            Services.Get<MainGameDataManager>().ChangeTeamScore( whoFiltered , 1 );
            // The reported round is the 0-based index of the round just finished: after the first
            // round m_roundsLeft is 9, so 10 - 9 - 1 = 0.
            Services.Get<Event.EventManager>().SendEvent(EGameEvents.MainGame_GoalRoundReport,
                new ScoreInfo()
                {
                    round = m_roundCount - m_roundsLeft - 1,
                    team = whoFiltered
                }
            );
            
            // Notify player
            if (won)
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CHEERING, false, false, 0.0f, 1.0f, 1.0f); // clap the hand
            }
            else
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SCC_CROWD_AWW, false, false, 0.0f, 1.0f, 1.0f); //say aww
            }

            // new round starts
            if (m_roundsLeft > 0)
            {
                m_roundTimeMeter.ResetPassedTime();
                m_roundTimeMeter.SetRemainTime(m_roundDuration);
                m_roundTimeMeter.Update(0);

                // SetCurStep is called directly, so the Preparing or GameOver handler runs inside
                // this event callback rather than on the next Update.
                SetCurStep(GameStep.Preparing);
            }
            else
            {
                SetCurStep(GameStep.GameOver);
            }
        }

        private Event.EventResult OnCountDownOver(object eventData)
        {
            m_nextStep = GameStep.Playing;
            return null;
        }

        private Event.EventResult OnRemainTimeChanged(object eventData)
        {
            int remainingSeconds = (int)eventData;
            Services.Get<MainGameDataManager>().ChangeGameTime(remainingSeconds);

            // A negative remaining time ends the round as won by the player's team, as if no goal
            // was let in.
            if (remainingSeconds < 0)
            {
                RoundOver(true);
            }
            return null;
        }
#endregion Events

        bool IsTrainingFinished()
        {
            return Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.client__finishedGoalTraining;
        }

        bool CheckPassCriterion()
        {
            //if player scores 5/10 (50%), then count as pass check
            return Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE) >= 5;
        }

        void RecordTrainingPass()
        {
            Services.Get<PlayerManager>().GetLocalPlayer( false ).SetFinishedGoalieTraining();
        }

        string GetFtueEndMsg(bool p_pass)
        {
            return p_pass ? LocalizationManager.Localize(ConstantString.TXT_TRAINING_PASS) : LocalizationManager.Localize(ConstantString.TXT_TRAINING_RESTART);
        }

        /// <summary>
        /// When achievements paid gold, the reward UI replaces the summary popup; its close
        /// callback sends MainGame_RequestOK instead.
        /// </summary>
        void GameOverHandling()
        {
            if (m_achievementRewardAmount>0)
            {
                ShowGetRewardUi();
            }
            else
            {
                // The popup is filled inside the load callback; its right button sends
                // MainGame_RequestOK.
                PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(ConstantString.TXT_GOALIE_COMPLETE));
                    string strContent = string.Format(LocalizationManager.Localize(ConstantString.TXT_GOALIE_WATCHOUT), Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE), Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE));
                    strContent = strContent + "\n" + HandleBestTime();
                    p_popup.SetBodyText(strContent);
                    p_popup.SetRightButtonCallback(delegate
                    {
                        Services.Get<Event.EventManager>().SendEvent(EGameEvents.MainGame_RequestOK);
                    });
                }
                , false);

                // Analytics tier 4 marks a completed game with no achievement gold.
                Services.Get<ELNONEX.Service.CountlyService>().SendTrainingGoalieComplete(4);
            }
        }

        /// <summary>
        /// Failing means the player scored fewer than 5, which is also the bronze threshold, so
        /// m_achievementRewardAmount is always 0 on the fail branch.
        /// </summary>
        void GameOverHandlingFTUE()
        {
            if (CheckPassCriterion())
            {
                // The pass is saved before any UI is shown, so it is stored even if the popup is
                // never confirmed.
                RecordTrainingPass();
                if (m_achievementRewardAmount > 0)
                {
                    ShowGetRewardUi();
                }
                else
                {
                    PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
                    {
                        p_popup.transform.SetAsLastSibling();
                        p_popup.SetTitleText(LocalizationManager.Localize(ConstantString.TXT_TRAINING_COMPLETE));
                        string strContent = GetFtueEndMsg(true);
                        string strFinalScore = string.Format(LocalizationManager.Localize(ConstantString.TXT_GOALIE_WATCHOUT),
                            Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE), 
                            Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE));
                        strFinalScore = strFinalScore + "\n" + HandleBestTime();
                        strContent = strContent + "\n" + strFinalScore;
                        p_popup.SetBodyText(strContent);
                        p_popup.SetRightButtonCallback(delegate
                        {
                            Services.Get<Event.EventManager>().SendEvent(EGameEvents.MainGame_RequestOK);
                        });
                    }
                    , false);

                    Services.Get<ELNONEX.Service.CountlyService>().SendTrainingGoalieComplete(4);
                }
            }
            else
            {
                PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(ConstantString.TXT_TRAINING_FAIL));
                    string strContent = GetFtueEndMsg(false);
                    string strFinalScore = string.Format(LocalizationManager.Localize(ConstantString.TXT_GOALIE_WATCHOUT),
                        Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE),
                        Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE));
                    strFinalScore = strFinalScore + "\n" + HandleBestTime();
                    strContent = strContent + "\n" + strFinalScore;
                    p_popup.SetBodyText(strContent);
                    p_popup.SetRightButtonCallback(delegate
                    {
                        // Confirming the fail popup rewinds the meter and returns to Init, which
                        // resets data and m_roundsLeft and starts a full ten-round run again.
                        m_roundTimeMeter.ResetPassedTime();
                        SetCurStep(GameStep.Init);
                    });
                }
                    , false);
                // Analytics tier 0 marks a failed training run.
                Services.Get<ELNONEX.Service.CountlyService>().SendTrainingGoalieComplete(0);
            }
        }

        private void ShowGetRewardUi()
        {
            // The reward is shown as one currency entry of type "hard_currency" holding the summed
            // achievement gold.
            GameInventoryServices.InventoryDataRoot data = new GameInventoryServices.InventoryDataRoot();
            data.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
            data.CurrencyData = new GameInventoryServices.CurrencyData();
            data.CurrencyData.CurrencyType = "hard_currency";
            data.CurrencyData.Amount = m_achievementRewardAmount;

            PopupManager.Instance.ShowRewardUI( new System.Collections.Generic.List<GameInventoryServices.InventoryDataRoot>() { data } ,
                (GameObject go) =>
                {
                    // Closing the reward window sends MainGame_RequestOK, the same event the
                    // summary popups send, and then closes the window.
                    ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_RequestOK);
                    PopupManager.Instance.CloseWindow(go);
                }
            ,true);
        }
        
    }
}
