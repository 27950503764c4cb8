/*
 * Runs a five-round practice session for the hit-ball training modes as a step machine: Init
 * resets the score board, Preparing lays out the next round or ends the session, CountDownToStart
 * waits for a countdown event, and Playing watches for the ball being hit. The constructor
 * subscribes to game events whose handlers set flags or a pending step, and Update, called by the
 * owner each frame, applies that pending step before doing per-step work. A hit or a timeout ends
 * the round, a one-second timer then scores it, and RoundOver jumps straight back to Preparing.
 * After the last round the session checks achievements, stores the best result and shows a reward,
 * result or fail popup. Destroy must be called to drop the event subscriptions and restore the
 * joystick visuals.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;

using ri.Joystick;
using ri.MainGame;

namespace ELNONEX
{
    /// a state machine to organize all game states during the game time : preparing(both sides positioning), playing, hit ball action movie and
    /// score counting, all balls are back
    public class HitBallGameFlowManager : IGameFlowManager
    {
        private const float ON_GOAL_NEXT_ROUND_TIME = 3f;
        /// <summary>
        /// Previous, current and pending steps. SetCurStep writes all three, while event handlers
        /// and step entry code write only m_nextStep, which Update applies on its next call.
        /// </summary>
        private ELNONEX.RB.Enums.GameStep m_prevStep;
        private ELNONEX.RB.Enums.GameStep m_curStep;
        private ELNONEX.RB.Enums.GameStep m_nextStep;

        /// <summary>
        /// Owns every event subscription made in the constructor; Destroy tears it down and nulls
        /// it, so a later Destroy call skips it.
        /// </summary>
        private GameEventListener m_eventListener;

        /// <summary>
        /// Practice mode read once in the constructor. Most branches test this cached value, but
        /// CheckPassCriterion, GetFtueEndMsg, GameOverHandling and the reward popup read the mode
        /// from NetworkDataManager again at call time.
        /// </summary>
        private GameMode mode = GameMode.Normal;

        /// <summary>
        /// Counts down from m_roundDuration in brake practice and counts up from zero in every
        /// other mode. It is advanced with real time only while the step is Playing, and in
        /// count-up modes it is not reset between rounds, so TimePassed there is the playing time
        /// summed over all rounds.
        /// </summary>
        private RoundTimeMeter m_roundTimeMeter;

        /// how many round left for this game
        private int m_roundsLeft;

        // Round count for playing passing game.
        const int m_roundCount = 5;

        /// <summary>
        /// Time scale set by OnPlayerMoved during the tutorial; OnLeftOrRightArrowClicked puts it
        /// back to 1.
        /// </summary>
        const float SLOW_MOTION_RATIO = 0.5f;

        /// <summary>
        /// Local player's car and the ball, fetched once in the constructor and used later by
        /// EndRound, ResetGame, the tutorial speed check and the jump-mode ball pinning in Update.
        /// </summary>
        private BulletVehicle playersCar;

        private Ball ball;

        /// <summary>
        /// Per-round flags. m_canHitBall turns true one second after the countdown ends, so ball
        /// motion before that is not taken as a hit; m_endRound stops EndRound from running twice
        /// in one round; ResetGame clears both. m_playerMoveCar and m_displayJoystick drive the
        /// tutorial slow motion and are not cleared by ResetGame.
        /// </summary>
        bool m_canHitBall;
        bool m_endRound;
        bool m_playerMoveCar;
        bool m_displayJoystick;

        // Round start duration for playing passing game.
        const int m_roundDuration = 5;
        // Ball position when ball is attached in player vehicle.
        Vector3 location = Vector3.zero;
        // Ball count which is hit by player in passing round.
        int m_greenBall;

        bool m_isFTUEFinished;
        /// <summary>
        /// Sum of the rewards for achievements newly unlocked by this run, set by CheckAchievement.
        /// GameOverHandling shows the reward popup instead of the result popup when it is above
        /// zero, and ShowGetRewardUi pays out this amount.
        /// </summary>
        int m_achievementRewardAmount;

        /// <summary>
        /// True once the ball has been hit in the current round, either from a hit event or from
        /// the ball starting to move. It blocks further hit handling, stops the jump-mode ball
        /// pinning and is one of the winning conditions in EndRound.
        /// </summary>
        bool isHitBall;


        public HitBallGameFlowManager()
        {
            mode = ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode;
            // Brake practice writes a fixed round time of m_roundDuration into MainGameDataManager
            // and builds a countdown meter from it; every other mode builds a meter that counts up
            // from zero.
            if (this.mode == GameMode.Practice_HitBallWithBrake)
            {
                ELNONEX.Utils.Services.Get<MainGameDataManager>().RoundTimeInSec = m_roundDuration;
                m_roundTimeMeter = new RoundTimeMeter(ELNONEX.Utils.Services.Get<MainGameDataManager>().RoundTimeInSec);                
            }
            else
            {
                m_roundTimeMeter = new RoundTimeMeter(0);
                m_roundTimeMeter.m_IsCountUp = true;
            }

            m_eventListener = new GameEventListener();

            // A goal during Playing only hides the ball; rounds are never scored from goals here.
            m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, 99);

            // Both hit events go to the same handler, whose isHitBall guard lets only the first of
            // them count in a round.
            m_eventListener.ListenForEvent(EGameEvents.MainGame_OnHitBall, OnHitBall, 100);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_OnBallBeHitted, OnHitBall, 100);
            // The countdown-over event is what moves CountDownToStart on to Playing; without it
            // the machine stays in the countdown step.
            m_eventListener.ListenForEvent(EGameEvents.MainGame_CountDownOver, OnCountDownOver, 0);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_ReplayTouchScreen, OnReplyTouchScreen, 0);
            
            // Remaining-time changes are forwarded to the game data and, in brake practice, end
            // the round when the time reaches zero.
            m_eventListener.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, OnRemainTimeChanged, 0);

            m_eventListener.ListenForEvent(EGameEvents.FTUE_LEFT_OR_RIGHT, OnLeftOrRightArrowClicked, 0);

            // Chooses the joystick layout per mode; every mode except jump practice also shows the
            // game time panel.
            switch (this.mode)
            {
                case GameMode.Practice_HitBallWithJump:
                    ELNONEX.Utils.Services.Get<MainGameDataManager>().JoyStickVisualTypeValue = ri.Joystick.JoyStickVisualType.ForHitBallPractice_Jump;
                    break;
                case GameMode.Practice_HitBallWithBrake:
                    ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowGameTimePanelUI);                    
                    ELNONEX.Utils.Services.Get<MainGameDataManager>().JoyStickVisualTypeValue = ri.Joystick.JoyStickVisualType.ForHitBallPractice_Break;
                    break;
                case GameMode.Practice_HitBallWithBoost:
                    ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowGameTimePanelUI);
                    ELNONEX.Utils.Services.Get<MainGameDataManager>().JoyStickVisualTypeValue = ri.Joystick.JoyStickVisualType.ForHitBallPractice_Boost;
                    break;
                default:
                    ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowGameTimePanelUI);
                    ELNONEX.Utils.Services.Get<MainGameDataManager>().JoyStickVisualTypeValue = ri.Joystick.JoyStickVisualType.ForHitBallPractice;
                    break;
            }
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowScoreBoardUI);

            playersCar = BulletPhysWorldMainTask.Instance.GetLocalPlayerVehicle();
            ball = ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball;

            // Entering Init refills the rounds, resets the score board and queues Preparing, so
            // the first round is laid out on the first Update call.
            SetCurStep(ELNONEX.RB.Enums.GameStep.Init);
        }

        private EventResult OnReplyTouchScreen(object p_obj)
        {
            return null;
        }

        /// <summary>
        /// Time passed on the round meter: the current round's time in brake practice, where it is
        /// reset every round, and the accumulated playing time in the other modes.
        /// </summary>
        public int TimePassed()
        {
            return m_roundTimeMeter.TimePassed;
        }

        /// <summary>
        /// Releases the event subscriptions and restores the normal joystick visuals;
        /// SuppressFinalize then keeps the finalizer from running this cleanup a second time.
        /// </summary>
        public void Destroy()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }

            ELNONEX.Utils.Services.Get<MainGameDataManager>().JoyStickVisualTypeValue = JoyStickVisualType.Normal;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the same cleanup if the owner never called Destroy.
        /// </summary>
        ~HitBallGameFlowManager()
        {
            Destroy();
        }

        /// Changes the current step and handles the change when it differs from the previous one
        public void SetCurStep(ELNONEX.RB.Enums.GameStep newState)
        {
            m_prevStep = m_curStep;
            m_curStep = newState;
            // Resetting the pending step to the new step drops any older request, so the entry
            // code in OnCurStateChanged can queue a follow-up step by writing m_nextStep after
            // this line.
            m_nextStep = m_curStep;

            // Setting the step it already holds does nothing, so a step's entry work never repeats
            // without an intervening change.
            if (m_prevStep != m_curStep)
            {
                OnCurStateChanged();
            }
        }

        /// <summary>
        /// Runs the entry work of the step just entered and then broadcasts the new step. The
        /// Preparing branch that ends the session returns early, so only the nested GameOver change
        /// is broadcast, not Preparing.
        /// </summary>
        private void OnCurStateChanged()
        {
            RiDebug.Log("OnCurStateChanged m_curStep = " + m_curStep);

            EventManager eventManager = ELNONEX.Utils.Services.Get<EventManager>();

            switch (m_curStep)
            {
                case ELNONEX.RB.Enums.GameStep.None:
                    break;
                case ELNONEX.RB.Enums.GameStep.Init:
                    {
                        // A session always starts with all five rounds; the retry button in
                        // ShowFailUi comes back through here.
                        m_roundsLeft = m_roundCount;

                        eventManager.SendEvent(EGameEvents.MainGame_ResetScoreBoard,
                            new GameEventTypes.ResetScoreBoard
                            {
                                gameTime = ELNONEX.Utils.Services.Get<MainGameDataManager>().RoundTimeInSec
                            });

                        // Queued rather than set directly, so the score board reset goes out
                        // before Preparing runs on the next Update.
                        m_nextStep = ELNONEX.RB.Enums.GameStep.Preparing;
                    }
                    break;
                case ELNONEX.RB.Enums.GameStep.Preparing:
                    {
                        if (m_roundsLeft <= 0) // when player played all rounds
                        {
                            // The step switches to GameOver before the record and achievements are
                            // handled, and CheckAchievement must run before GameOverHandling
                            // because it sets m_achievementRewardAmount, which picks the popup
                            // shown.
                            Services.Get<SocialManager>().OnPracticeModeCompleted(ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode);
                            SetCurStep(ELNONEX.RB.Enums.GameStep.GameOver);
                            // This call stores the new best. The result popups call HandleBestTime
                            // again later. By then the stored best equals this run's value, and
                            // only a strictly better value counts as new, so those calls return
                            // the "your record is X" text.
                            HandleBestTime();

                            // Hit-count modes are judged by the player team's score, the boost and
                            // jump modes by the total time passed.
                            if (mode == GameMode.Practice_HitBall || mode == GameMode.Practice_HitBallWithBrake)
                            {
                                CheckAchievement(ELNONEX.Utils.Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE));
                            }
                            else
                            { 
                                CheckAchievement(m_roundTimeMeter.TimePassed);
                            }

                            GameOverHandling();
                            return;
                        }
                        else
                        {
                            // Otherwise the next round is laid out and the countdown queued;
                            // m_roundsLeft is only decremented in RoundOver.
                            ResetGame();
                            m_nextStep = ELNONEX.RB.Enums.GameStep.CountDownToStart;
                        }
                    }
                    break;

                case ELNONEX.RB.Enums.GameStep.CountDownToStart:
                    {
                        // game start timer reset and start count down
                        if (this.mode == GameMode.Practice_HitBallWithBrake)
                        {
                            // Brake practice gives every round its own fresh countdown of
                            // m_roundDuration; the other modes keep accumulating time across
                            // rounds.
                            m_roundTimeMeter.ResetPassedTime();
                            m_roundTimeMeter.SetRemainTime(m_roundDuration);
                        }

                        m_roundTimeMeter.Update(0);

                        // Start first countdown
                        if (m_roundsLeft == m_roundCount)
                        {
                            // m_roundsLeft equals m_roundCount only before the first round, so
                            // this reset and the round-one countdown events happen once per
                            // session.
                            m_greenBall = 0;

                            if (this.mode == GameMode.Practice_HitBallWithBrake)
                                eventManager.SendEvent(EGameEvents.MainGame_HitBallWithBreak_StartRound1_CountDown);
                            else if (this.mode == GameMode.Practice_HitBallWithBoost)
                            {
                                RiDebug.Log("Practice_HitBallWithBoost, m_roundsLeft : " + m_roundsLeft);
                                eventManager.SendEvent(EGameEvents.MainGame_HitBallWithBoost_StartRound1_CountDown);
                            }
                        }

                        if (this.mode == GameMode.Practice_HitBall)
                        {
                            if (FtueStatus.ShouldStart())
                            {
                                // With five rounds this matches rounds one and two, where five or
                                // four rounds are left.
                                if (m_roundsLeft == m_roundCount || m_roundsLeft == (m_roundCount - 1))
                                {
                                    eventManager.SendEvent(EGameEvents.FTUE_HIDE_HAND, false); // hide passing ftue hand
                                    eventManager.SendEvent(EGameEvents.FTUE_SHOW_IDLE_ARROW, true); // show idle arrow in the first and second round
                                }
                            }
                        }
                    }
                    break;
                case ELNONEX.RB.Enums.GameStep.Playing:
                    {
                        // joystick display
                        eventManager.SendEvent(EGameEvents.MainGame_VisibileJoyStickLeftRight, false);
                    }
                    break;
            }

            eventManager.SendEvent(EGameEvents.MainGame_GameStateChanged, m_curStep);
        }

        public void Update(float deltaTime)
        {
            // game flow control
            if (m_nextStep != m_curStep)
            {
                // Pending steps from handlers or from the previous step's entry work take effect
                // here, one transition per call; the per-step work below then runs for the new
                // step in the same call.
                SetCurStep(m_nextStep);
            }


            switch (m_curStep)
            {
                case ELNONEX.RB.Enums.GameStep.Playing:
                    {
                        // The meter advances only in Playing, so countdown and between-round time
                        // is not counted.
                        m_roundTimeMeter.Update(deltaTime);

                        // init player's location for first round
                        if (FtueStatus.ShouldStart() && this.mode == GameMode.Practice_HitBall && m_roundsLeft == (m_roundCount - 1) && playersCar.GetCurrentSpeed() > 0 && !m_playerMoveCar)
                        {
                            // Fires once, in tutorial round two of plain hit-ball practice, when
                            // the car first moves; one second later OnPlayerMoved slows the game
                            // down.
                            m_playerMoveCar = true;
                            ELNONEX.Utils.Services.Get<TimerManager>().Schedule(1, OnPlayerMoved, null);
                        }
                        
                        // Because m_displayJoystick stays set, these two tutorial events are sent
                        // again on every Playing frame after the slow motion first starts.
                        if (this.mode == GameMode.Practice_HitBall && FtueStatus.ShouldStart() && m_displayJoystick)
                        {
                            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_HIDE_HAND, true);
                            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_SHOW_IDLE_ARROW, false);
                        }

                        OnCheckBallIsMoving();

                        if (this.mode == GameMode.Practice_HitBallWithJump && isHitBall == false)
                        {
                            // Until the ball is hit, jump practice pins it every frame at the
                            // round's ball location raised by half the configured ball scale, so
                            // physics cannot drop it.
                            Vector3 new_pos = location;
                            new_pos.y = new_pos.y + ELNONEX.Utils.Services.Get<MatchVariablesDataObject>().BallScale * 0.5f;
                            ball.SetPosition(new_pos);
                        }
                    }

                    break;
            }
        }
        
        /// <summary>
        /// Timer callback from the tutorial trigger in Update; it sets the flag that makes Update
        /// swap the tutorial hints and slows the game via SLOW_MOTION_RATIO.
        /// </summary>
        void OnPlayerMoved(Timer data)
        {
            m_displayJoystick = true;
            
            Time.timeScale = SLOW_MOTION_RATIO;
        }

        private void OnCheckBallIsMoving()
        {
            // Jump practice is left out, so there a hit is only recognised through the hit events.
            if (this.mode == GameMode.Practice_HitBall || this.mode == GameMode.Practice_HitBallWithBoost || this.mode == GameMode.Practice_HitBallWithBrake)
            {
                // A ball speed of at least 0.1 counts as a hit, but only after the one-second
                // lockout and only once per round; a ball nudged half a second into Playing is not
                // counted at that moment.
                if (ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball.Rigibody.velocity.magnitude >= 0.1f && m_canHitBall == true && isHitBall == false)
                {
                    isHitBall = true;
                    m_canHitBall = false;

                    // Brake practice keeps playing after a hit until its countdown runs out.
                    if (this.mode != GameMode.Practice_HitBallWithBrake)
                    {
                        EndRound();
                    }
                }
            }
        }

        public ELNONEX.RB.Enums.GameStep GetCurrentStep()
        {
            return m_curStep;
        }

        // Stores the best record of the current practice mode and returns the record message.
        string HandleBestTime()
        {
            // Boost and jump practice compare the total time, where lower is better; brake and
            // plain hit-ball practice replace it with the hit count, where higher is better.
            int time = m_roundTimeMeter.TimePassed;
            LocalPlayerCtrl localPlayerCtrl = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false);

            if (this.mode == GameMode.Practice_HitBallWithBrake || this.mode == GameMode.Practice_HitBall)
            {
                time = ELNONEX.Utils.Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE);
            }

            if (mode == GameMode.Practice_HitBallWithJump)
            {
                int localBestHitBallTime = localPlayerCtrl.GetProfile().data.client__bestHitBallTimeWithJump;
                // A negative stored value means no record yet, so the first finished run always
                // sets one. Example: stored 50 and a run of 45 stores 45 and returns the
                // new-record text; a run of 55 returns the record text with 50.
                if (time < localBestHitBallTime || localBestHitBallTime < 0)
                {
                    localPlayerCtrl.SetBestHitBallTimeWithJump(time);
                    return LocalizationManager.Localize("GUI_New_Record");
                }
                return string.Format(LocalizationManager.Localize("GUI_Your_Record_is_X"), localBestHitBallTime);           
            }
            else if (mode == GameMode.Practice_HitBallWithBoost)
            {
                int localBestHitBallTime = localPlayerCtrl.GetProfile().data.client__bestHitBallTimeWithBoost;
                if (time < localBestHitBallTime || localBestHitBallTime < 0)
                {
                    localPlayerCtrl.SetBestHitBallTimeWithBoost(time);
                    return LocalizationManager.Localize("GUI_New_Record");
                }
                return string.Format(LocalizationManager.Localize("GUI_Your_Record_is_X"), localBestHitBallTime);
            }
            else if (mode == GameMode.Practice_HitBallWithBrake)
            {
                int localBestHitBallTime = localPlayerCtrl.GetProfile().data.client__bestHitBallTimeWithBrake;
                // Brake and plain hit-ball compare the other way: 4 hits against a stored 3
                // becomes the new record, while an equal count does not.
                if (time > localBestHitBallTime || localBestHitBallTime < 0)
                {
                    localPlayerCtrl.SetBestHitBallTimeWithBrake(time);
                    return LocalizationManager.Localize("GUI_New_Record");
                }
                return string.Format(LocalizationManager.Localize("GUI_Your_Record_is_X"), localBestHitBallTime);
            }
            else if (mode == GameMode.Practice_HitBall)
            {
                int localBestHitBallTime = localPlayerCtrl.GetProfile().data.client__bestHitBallTime;
                if (time > localBestHitBallTime || localBestHitBallTime < 0)
                {
                    localPlayerCtrl.SetBestHitBallTime(time);
                    return LocalizationManager.Localize("GUI_New_Record");
                }
                return string.Format(LocalizationManager.Localize("GUI_Your_Record_is_X"), localBestHitBallTime);  
            }

            // Modes without a stored record get a generic passed text.
            return LocalizationManager.Localize("misc_passed");
        }

        // Checks if a given prize level and record is considered as passed.
        private bool IsPassCondition(int prizeLevel, int record)
        {
            // Levels 0, 1 and 2 feed the bronze, silver and gold checks in CheckAchievement.
            // Hit-count modes need at least 1, 3 or 5 hits; time modes need a time at or under the
            // limit, so a boost time of 45 passes bronze (80) and silver (50) but not gold (35).
            // Any other level or mode fails.
            switch(mode)
            {
                case GameMode.Practice_HitBall:
                    /// practice 1
                    if (prizeLevel == 0)
                    {
                        return record >= 1;
                    }
                    else if (prizeLevel == 1)
                    {
                        return record >= 3;
                    }
                    else if (prizeLevel == 2)
                    {
                        return record >= 5;
                    }
                    break;
                case GameMode.Practice_HitBallWithBoost:
                    /// practice 2
                    if (prizeLevel == 0)
                    {
                        return record <= 80;
                    }
                    else if (prizeLevel == 1)
                    {
                        return record <= 50;
                    }
                    else if (prizeLevel == 2)
                    {
                        return record <= 35;
                    }
                    break;
                case GameMode.Practice_HitBallWithBrake:
                    /// practice 3
                    if (prizeLevel == 0)
                    {
                        return record >= 1;
                    }
                    else if (prizeLevel == 1)
                    {
                        return record >= 3;
                    }
                    else if (prizeLevel == 2)
                    {
                        return record >= 5;
                    }
                    break;
                case GameMode.Practice_HitBallWithJump:
                    /// practice 4
                    if (prizeLevel == 0)
                    {
                        return record <= 120;
                    }
                    else if (prizeLevel == 1)
                    {
                        return record <= 80;
                    }
                    else if (prizeLevel == 2)
                    {
                        return record <= 40;
                    }
                    break;
            }
            return false;
        }

        // Check if record satisfies criterions while practice.
        private void CheckAchievement(int record)
        {
            // Achievement list of the local player, looked up below by the key names chosen per
            // mode.
            var allAchievement = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).GetAchievementListData();

            m_achievementRewardAmount = 0;
            List<string> UnlockingList = new List<string>();

            int mostUnlocked = 0; /// most unlocked achievement countlySend
            string bronzeKey = string.Empty;
            string silverKey = string.Empty;
            string goldKey = string.Empty;

            // Each practice mode maps to its own bronze, silver and gold key names.
            switch (mode)
            {
                case GameMode.Practice_HitBall:
                    bronzeKey = "Training1_Bronze";
                    silverKey = "Training1_Silver";
                    goldKey = "Training1_Gold";
                    break;
                case GameMode.Practice_HitBallWithBoost:
                    bronzeKey = "Training2_Bronze";
                    silverKey = "Training2_Silver";
                    goldKey = "Training2_Gold";
                    break;
                case GameMode.Practice_HitBallWithBrake:
                    bronzeKey = "Training3_Bronze";
                    silverKey = "Training3_Silver";
                    goldKey = "Training3_Gold";
                    break;
                case GameMode.Practice_HitBallWithJump:
                    bronzeKey = "Training4_Bronze";
                    silverKey = "Training4_Silver";
                    goldKey = "Training4_Gold";
                    break;
            }


            AchievementListRequest.AchievementData bronze = allAchievement.GetData(bronzeKey);
            AchievementListRequest.AchievementData silver = allAchievement.GetData(silverKey);
            AchievementListRequest.AchievementData gold = allAchievement.GetData(goldKey);

            // Each tier is unlocked only if the record passes its level and the achievement has no
            // unlock time yet, so repeating a passed tier adds nothing. Tiers are checked
            // independently: a first run that passes gold also collects bronze and silver.
            if (IsPassCondition(0, record) && string.IsNullOrEmpty(allAchievement.GetData(bronzeKey).unlockedTime))
            {
                int tmpRewardAmount = 0;
                // The reward amount is read as an integer from the first change entry; text that
                // does not parse adds zero.
                int.TryParse(bronze.changes[0].data, out tmpRewardAmount);
                this.m_achievementRewardAmount += tmpRewardAmount;
                UnlockingList.Add(bronzeKey);
            }

            if (IsPassCondition(1, record) && string.IsNullOrEmpty(allAchievement.GetData(silverKey).unlockedTime))
            {
                int tmpRewardAmount = 0;
                int.TryParse(silver.changes[0].data, out tmpRewardAmount);
                this.m_achievementRewardAmount += tmpRewardAmount;
                UnlockingList.Add(silverKey);
            }

            if (IsPassCondition(2, record) && string.IsNullOrEmpty(allAchievement.GetData(goldKey).unlockedTime))
            {
                int tmpRewardAmount = 0;
                int.TryParse(gold.changes[0].data, out tmpRewardAmount);
                this.m_achievementRewardAmount += tmpRewardAmount;
                UnlockingList.Add(goldKey);
            }

            if (mostUnlocked != 0)
                Services.Get<CountlyService>().SendTrainingNewHeightsComplete(mostUnlocked);

            // A nonzero total is reported as gold gained from training.
            if (this.m_achievementRewardAmount > 0)
            {
                Services.Get<CountlyService>().SendGoldPlayerGot("training", this.m_achievementRewardAmount);
            }

            // All newly passed tiers go out in a single unlock request; none is sent when nothing
            // new was passed.
            if (UnlockingList.Count > 0)
            {
                AchievementUnlockRequest.Send(UnlockingList);
            }
        }

        EventResult OnHitBall(System.Object p_data)
        {
            // Only the first hit event of a round counts, and setting isHitBall also keeps
            // OnCheckBallIsMoving from ending the round again. Unlike the movement check, this
            // path does not wait for the one-second lockout.
            if (isHitBall == true)
            {
                return null;
            }

            isHitBall = true;

            // Brake practice ends its round from the remaining time instead.
            if (this.mode != GameMode.Practice_HitBallWithBrake)
            {
                EndRound();
            }
            
            return null;
        }

        void EndRound()
        {
            // Guarded so the hit events, the movement check and the brake timeout together end a
            // round at most once until ResetGame clears the flag.
            if (m_endRound)
            {
                return;
            }
            m_endRound = true;

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_CLEAN_TOP_BANNER);

            // stop all player's action
            if (this.mode == GameMode.Practice_HitBallWithBrake)
            {
                // In brake practice the car is stopped dead, so its position stays where it was
                // when time ran out for the distance check below.
                playersCar.GetRigidBody().velocity = Vector3.zero;
                playersCar.GetRigidBody().angularVelocity = Vector3.zero;
            }
            
            // Positions are compared on the ground plane, x and z, ignoring height.
            Vector2 cPos = new Vector2(playersCar.GetPosition().x, playersCar.GetPosition().z);
            Vector2 bPos = new Vector2(ball.GetPosition().x, ball.GetPosition().z);

            // The round counts as won when the car is within 2.8 units of the origin, the ball is
            // farther than 2.8 units from it, and the ball was hit. Example: car at (1, 2) and
            // ball at (0, 4) give distances of about 2.24 and 4.0, a win if hit.
            bool isDeem = Vector2.Distance(cPos, Vector2.zero) <= 2.8f && Vector2.Distance(bPos, Vector2.zero) > 2.8f && isHitBall == true ; // determine if player did win this round

            // always get score when mode 1
            if (this.mode == GameMode.Practice_HitBall)
            {
                isDeem = true;
            }

            // wait the extra time to inform the score board round over
            ELNONEX.Utils.Services.Get<TimerManager>().Schedule(1f, (Timer p_timer) =>
            {
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_OnRoundOver);
                /// player win
                bool isPlayerScored = (bool)p_timer.Data;
                if (isPlayerScored)
                {
                    RoundOver(true);
                }
                else
                {
                    RoundOver(false);
                }
            },
            isDeem);

        }

        private EventResult OnGoal(System.Object p_data)
        {
            // The ball is hidden only during Playing; ResetGame reactivates it for the next round.
            if (m_curStep == ELNONEX.RB.Enums.GameStep.Playing)
            {
                // 出界後不會停止SlowMotion Time，延時3秒的Timer會執行，因此產生吃分問題。
                ball.gameObject.SetActive(false);

                // In HitBall mode, we don't handle goal event. But there may be goals by accident, let GameLayerAudio handles it and play corresponding animation, audio.
            }

            return null;
        }

        private EventResult OnCountDownOver(System.Object eventData)
        {
            // Locks hitting, queues Playing for the next Update, and reopens hitting one second
            // later through OnCanHitBallFinished.
            m_canHitBall = false;
            m_nextStep = ELNONEX.RB.Enums.GameStep.Playing;
            ELNONEX.Utils.Services.Get<TimerManager>().Schedule(1f, OnCanHitBallFinished, null);

            return null;
        }

        private EventResult OnRemainTimeChanged(object eventData)
        {
            // The event data must be a boxed int; a value of any other type throws at this cast.
            int remainTime = (int)eventData;

            ELNONEX.Utils.Services.Get<MainGameDataManager>().ChangeGameTime(remainTime);

            // Only a counting-down meter, which only brake practice builds, ends the round at
            // zero; count-up modes just forward the time.
            if(remainTime <= 0)
            {
                if (m_roundTimeMeter.m_IsCountUp == false)
                {
                    if (this.mode == GameMode.Practice_HitBallWithBrake)
                    {
                        EndRound();
                    }
                }
            }

            return null;
        }

        private EventResult OnLeftOrRightArrowClicked(System.Object eventData)
        {
            // Tapping a tutorial arrow restores normal speed after the slow motion from
            // OnPlayerMoved.
            UnityEngine.Time.timeScale = 1f;

            return null;
        }

        private void OnCanHitBallFinished(Timer data)
        {
            m_canHitBall = true;
        }

        private void RoundOver(bool won)
        {
            // Reset timer again for next round.
            if (m_roundsLeft > 0 && this.mode == GameMode.Practice_HitBallWithBrake)
            {
                m_roundTimeMeter.ResetPassedTime();
                m_roundTimeMeter.SetRemainTime(m_roundDuration);
                m_roundTimeMeter.Update(0);
            }

            // This is what eventually makes Preparing end the session: after the fifth round
            // m_roundsLeft reaches 0.
            --m_roundsLeft;
            // Increase green ball count when player wins.
            if (won)
            {
                ++m_greenBall;
            }

            // Win team
            TeamType playerTeamType = won ? MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE : MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE;

            // Set player's team score when game mode is passing or heading to be 1( one game )
            if (this.mode == GameMode.Practice_HitBallWithBrake || this.mode == GameMode.Practice_HitBall)
            {
                // Only the hit-count modes keep team scores. The round index is zero-based after
                // the decrement: the first round leaves 4 rounds, giving 5 - 4 - 1 = 0.
                ELNONEX.Utils.Services.Get<MainGameDataManager>().ChangeTeamScore(playerTeamType, 1);
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_UpdateScoreBoard,
                    new ScoreInfo
                    {
                        round = m_roundCount - m_roundsLeft - 1,
                        team = playerTeamType
                    });
            }
         
            // rest game
            if (won)
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CHEERING, false, false);               
            }
            else
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SCC_CROWD_AWW, false, false);
            }

            // Setting Preparing directly runs its entry work at once, inside the timer callback,
            // rather than on the next Update.
            SetCurStep(ELNONEX.RB.Enums.GameStep.Preparing);
        }

        private void ResetGame()
        {
            // Clears the per-round flags so the next round can be hit and ended again.
            m_endRound = false;
            isHitBall = false;
            m_canHitBall = false;
            bool isLocalPlayerWin = true;
            // With five rounds this stays true while 3, 4 or 5 rounds are left and turns false for
            // the last two, moving the ball to the other half. Example: a player on the home team
            // gets z = 10 for rounds one to three and z = -10 for rounds four and five; the signs
            // flip for the other team.
            if (m_roundsLeft <= (m_roundCount - 3))
            {
                isLocalPlayerWin = false;
            }
            float ballPosZ = 0;
            if ((int)MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE == (int)TeamType.Home_Team)
            {
                if (isLocalPlayerWin)
                {
                    ballPosZ = 10;
                }
                else
                {
                    ballPosZ = -10;
                }
            }
            else
            {
                if (isLocalPlayerWin)
                {
                    ballPosZ = -10;
                }
                else
                {
                    ballPosZ = 10;
                }
            }

            float ballPosY = 0.0f;

            // Jump practice raises the ball, and Update keeps it pinned there until it is hit.
            if (this.mode == GameMode.Practice_HitBallWithJump)
            {
                ballPosY = 1;
            }
            else
            { 
                ballPosY = 0;
            }
            
            // ball location
            if(this.mode == GameMode.Practice_HitBallWithBrake)
            {
                // Brake practice always puts the ball on the origin, the point EndRound measures
                // its distances from.
                location = new Vector3(0, ballPosY, 0);
            }
            else if (this.mode == GameMode.Practice_HitBall)
            {
                // Plain hit-ball practice uses fixed spots for round one (x = 0) and round two (x
                // = 6) and a random x between -6 and 6 afterwards; the remaining modes use a
                // random x every round.
                if (m_roundsLeft == m_roundCount)
                {
                    location = new Vector3(0, ballPosY, ballPosZ);
                }
                else if (m_roundsLeft == (m_roundCount -1))
                {
                    location = new Vector3(6f, ballPosY, ballPosZ);
                }
                else
                {
                    location = new Vector3(UnityEngine.Random.Range(-6f, 6f), ballPosY, ballPosZ);
                }
            }
            else
            { 
                location = new Vector3(UnityEngine.Random.Range(-6f, 6f), ballPosY, ballPosZ);
            }
          
            /// 出界後就不會移動了
            if (ball != null && ball.gameObject != null)
            {
                // Undoes the hiding done by OnGoal.
                ball.gameObject.SetActive(true);
            }

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ResetGameBall, location);
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_VisibileJoyStickLeftRight, true);

            
            // Brake practice resets the car's match data; the other modes only reset its location.
            if (this.mode == GameMode.Practice_HitBallWithBrake)
            {
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ResetCarDataToMatch);
            }
            else
            {
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ResetCarLocation);
            }

            // One-based number of the round about to start: 5 rounds left gives round 1.
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BringNextRoundSignal, (m_roundCount - m_roundsLeft + 1));
        }

        private void GameOverHandling()
        {
            // A passed session with new rewards shows only the reward popup; a pass without new
            // rewards shows the mode's result popup; a fail shows ShowFailUi, whose retry restarts
            // at Init.
            if (CheckPassCriterion())
            {   
                if (m_achievementRewardAmount > 0)
                {
                    ShowGetRewardUi();
                }
                else
                {
                    switch (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode)
                    {
                        case GameMode.Practice_HitBall:
                            // Plain hit-ball shows only the hit count, while the other result
                            // popups add the record line from HandleBestTime; every right button
                            // leaves the game.
                            PopupManager.Instance.LoadDialoguePopup((p_popup) =>
                            {
                                p_popup.transform.SetAsLastSibling();
                                p_popup.SetTitleText(LocalizationManager.Localize("GUI_Win"));

                                string bodyText = string.Format(LocalizationManager.Localize("GUI_Hit_balls_X"),
                                    ELNONEX.Utils.Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE).ToString());

                                p_popup.SetBodyText(bodyText);
                                p_popup.SetRightButtonCallback(() =>
                                {
                                    ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ExitGame);
                                });
                            });
                            break;
                        case GameMode.Practice_HitBallWithBoost:
                            PopupManager.Instance.LoadDialoguePopup((p_popup) =>
                            {
                                p_popup.transform.SetAsLastSibling();
                                p_popup.SetTitleText(LocalizationManager.Localize("GUI_Good_job"));

                                string bodyText = string.Format(LocalizationManager.Localize("GUI_Time_is_X"),
                                    m_roundTimeMeter.TimePassed.ToString())
                                    + "\n" + HandleBestTime();

                                p_popup.SetBodyText(bodyText);
                                p_popup.SetRightButtonCallback(() =>
                                {
                                    ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ExitGame);
                                });
                            });
                            break;
                        case GameMode.Practice_HitBallWithBrake:
                            PopupManager.Instance.LoadDialoguePopup((p_popup) =>
                            {
                                p_popup.transform.SetAsLastSibling();
                                p_popup.SetTitleText(LocalizationManager.Localize("GUI_Excellent"));

                                string bodyText = string.Format(LocalizationManager.Localize("GUI_Hit_balls_X"),
                                    ELNONEX.Utils.Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE).ToString()) 
                                    + "\n" + HandleBestTime();

                                p_popup.SetBodyText(bodyText);
                                p_popup.SetRightButtonCallback(() =>
                                {
                                    ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ExitGame);
                                });
                            });
                            break;
                        case GameMode.Practice_HitBallWithJump:
                            PopupManager.Instance.LoadDialoguePopup((p_popup) =>
                            {
                                p_popup.transform.SetAsLastSibling();
                                p_popup.SetTitleText(LocalizationManager.Localize("GUI_Well_Done"));

                                string bodyText = string.Format(LocalizationManager.Localize("GUI_Time_is_X"),
                                     m_roundTimeMeter.TimePassed.ToString())
                                     + "\n" + HandleBestTime();


                                p_popup.SetBodyText(bodyText);
                                p_popup.SetRightButtonCallback(() =>
                                {
                                    ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ExitGame);
                                });
                            });
                            
                            Services.Get<CountlyService>().SendTrainingNewHeightsComplete(4);
                            break;
                        default:
                            RiDebug.LogError("Unknown game mode : " + ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode);
                            break;
                    }
                }
            }
            else
            {
                ShowFailUi();
            }
        }

        private void GameOverHandlingFTUE()
        {
            // Get reward when pass this pasing stage
            if (CheckPassCriterion())
            {
                // Shows the reward popup whenever the session passes, without the zero-reward
                // check that GameOverHandling makes.
                ShowGetRewardUi();
            }
            else
            {
                ShowFailUi();
            }
        }

        private void ShowFailUi()
        {
            // The body starts with the mode's goal text from GetFtueEndMsg, then the hit count for
            // brake practice or the time for the other modes, followed by the record line.
            PopupManager.Instance.LoadDialoguePopup((p_popup) =>
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize("GUI_Mission_failed"));

                string bodyText = GetFtueEndMsg();

                string recordText = string.Empty;

                if (this.mode == GameMode.Practice_HitBallWithBrake)
                {
                    recordText = string.Format(LocalizationManager.Localize("GUI_Hit_balls_X"),
                         ELNONEX.Utils.Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE).ToString())
                         + "\n" + HandleBestTime();
                }
                else
                {
                    recordText = string.Format(LocalizationManager.Localize("GUI_Time_is_X"),
                        m_roundTimeMeter.TimePassed.ToString())
                        + "\n" + HandleBestTime();
                }

                bodyText = bodyText + "\n" + recordText;

                p_popup.SetBodyText(bodyText);
                p_popup.SetRightButtonCallback(() =>
                {
                    // Retry resets the meter and returns to Init, which refills the five rounds
                    // and resets the score board.
                    m_roundTimeMeter.ResetPassedTime();
                    SetCurStep(ELNONEX.RB.Enums.GameStep.Init);
                   
                });
            });
        }
               
        private void ShowGetRewardUi()
        {
            // Show reward UI
            var inventoryData = new GameInventoryServices.InventoryDataRoot();
            // Builds a single currency item worth m_achievementRewardAmount for the reward popup.
            inventoryData.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
            inventoryData.CurrencyData = new GameInventoryServices.CurrencyData();
            inventoryData.CurrencyData.CurrencyType = "hard_currency";
            inventoryData.CurrencyData.Amount = m_achievementRewardAmount;

            PopupManager.Instance.ShowRewardUI(new List<GameInventoryServices.InventoryDataRoot>() { inventoryData },
                (GameObject gameObj) =>
                {
                    // Closing the reward popup leads to leaving the game; in jump practice the
                    // exit goes through ShowAllTrainingFinishedPopup unless m_isFTUEFinished is
                    // set.
                    if (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_HitBallWithJump)
                    {
                        if (m_isFTUEFinished == true)
                        {
                            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ExitGame);
                        }
                        else
                        {
                            ShowAllTrainingFinishedPopup();
                        }
                    }
                    else
                    {
                        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ExitGame);
                    }

                    PopupManager.Instance.CloseWindow(gameObj);
                }, true);
        }

        private void ShowAllTrainingFinishedPopup()
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ExitGame);
        }

        private bool CheckPassCriterion()
        {
            // Hit-count modes pass with at least one hit; boost practice passes with a total time
            // of 60 or less and jump practice with 65 or less. An unknown mode logs an error and
            // fails.
            int timePassed = m_roundTimeMeter.TimePassed;
            int score = ELNONEX.Utils.Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE);

            switch (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode)
            {
                case GameMode.Practice_HitBall: // 練習1 : 撞球次數大於等於1顆
                    return score >= 1;
                case GameMode.Practice_HitBallWithBoost: // 練習2 : 60秒內撞滿球
                    return timePassed <= 60;
                case GameMode.Practice_HitBallWithBrake: // 練習3 : 撞球次數大於等於1顆
                    return score >= 1;
                case GameMode.Practice_HitBallWithJump: // 練習4 : 65秒內撞滿球
                    return timePassed <= 65;
                default:
                    RiDebug.LogError("Unknown game mode : " + ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode);
                    break;
            }
           return false;
        }

        string GetFtueEndMsg()
        {
            // Returns the localised goal text for the current mode; an unknown mode logs an error
            // and keeps the starting value.
            string result = string.Empty;
            switch (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode)
            {
                case GameMode.Practice_HitBall:
                    result = LocalizationManager.Localize("GUI_Hit_5_balls_in_5_attempts");
                    break;
                case GameMode.Practice_HitBallWithBoost:
                    result = LocalizationManager.Localize("GUI_Hit_5_balls_with_boost_within_1_min_Complete");
                    break;
                case GameMode.Practice_HitBallWithBrake:
                    result = LocalizationManager.Localize("GUI_Hit_5_balls_with_break_in_be_limited_time");
                    break;
                case GameMode.Practice_HitBallWithJump:
                    result = LocalizationManager.Localize("GUI_Hit_5_balls_in_head_within_1_min_5_sec");
                    break;
                default:
                    RiDebug.LogError("Unknown game mode : " + ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode);
                    break;
            }
            return result;
        }
    }

}
