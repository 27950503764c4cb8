// Offline modes, each entered from the lobby as its screen's button starts it and played to its result: a training
// drill, a career match against AI cars and a coin mini-game; and the tutorial match a new guest is sent to.
using System.Linq;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using GameServer;
using UnityEngine;
using Xunit;
using static ELNONEX.RB.Enums;

namespace Game.Tests
{
    public class OfflineModesTests
    {
        [Fact]
        public void JumpDrillFromTheLobbyKicksOffPlaysItsFiveRoundsAndRecordsItsTime()
        {
            try
            {
                Assert.NotNull(GameRun.StartInLobby("offline-modes-1"));
                var events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_TrainingPressed, null);
                GameRun.StepUntil(() => false, 30);
                events.SendEvent(EGameEvents.UI_Training_HitBallWithJump, null);

                // The training task loads the practice arena and the car, then the match starts with the drill's flow.
                Assert.True(GameRun.StepUntil(() => GameRun.ClientState is BulletPhysWorldState, 1500));
                var world = (BulletPhysWorldState)GameRun.ClientState;
                IGameFlowManager flow = null;
                Assert.True(GameRun.StepUntil(() => (flow = world.GetFlowManager()) != null && flow.GetCurrentStep() == GameStep.CountDownToStart, 600));
                Assert.IsType<HitBallGameFlowManager>(flow);

                HitTheBallEachRound(flow);

                // After the fifth round the drill is over: its time (the seconds played) is the player's best, and the
                // medals it earned show on the reward screen.
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.GameOver, 600));
                int best = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.client__bestHitBallTimeWithJump;
                Assert.InRange(best, 5, 7);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<global::RewardUI>().Length > 0, 300));
                // The player taps through the reward: the drill is left for the lobby.
                TapThroughReward(events);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void PlainDrillWithMoreHitsThanTheStoredBestMakesItsHitCountTheNewBest()
        {
            try
            {
                // The guest's best plain drill is 2 hits; the drill's card starts it from the training screen.
                GameRun.Server.AddGuest("offline-modes-plain", 2);
                GameRun.Server.Read(s => s.FindByDevice("offline-modes-plain").Data["client__bestHitBallTime"] = 2);
                IGameFlowManager flow = StartTraining("offline-modes-plain", EGameEvents.Lobby_PracticeStart, ELNONEX.GameMode.Practice_HitBall);
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.CountDownToStart, 600));

                // The car hits the ball in each of the five rounds: five hits, more than the stored best, are the new best.
                HitTheBallEachRound(flow);
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.GameOver, 600));
                Assert.Equal(5, Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.client__bestHitBallTime);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void ShootingDrillFromTheTrainingScreenCountsTheGoalsShotAndTimeOutsUntilItsTenRoundsEnd()
        {
            try
            {
                // The guest's best goalie drill is higher than any shooting score: it plays no part here.
                GameRun.Server.AddGuest("offline-modes-shooting", 2);
                GameRun.Server.Read(s => s.FindByDevice("offline-modes-shooting").Data["client__bestGoalieScore"] = 9);
                IGameFlowManager flow = StartTraining("offline-modes-shooting", EGameEvents.UI_Training_Shooting);
                Assert.IsType<ShootingGameFlowManager>(flow);
                var data = Services.Get<MainGameDataManager>();

                // Five rounds the player shoots the ball into the goal; the other five run out of time.
                for (int goals = 1; goals <= 5; ++goals)
                {
                    Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Playing, 600));
                    data.Ball.SetPosition(new Vector3(0f, 1f, -22.5f));
                    Assert.True(GameRun.StepUntil(() => data.GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE) == goals, 60));
                    Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() != GameStep.Playing, 300));
                }
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.GameOver, 3000));
                Assert.Equal(5, data.GetTeamScore(MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE));

                // Five of ten passes the first shooting drill: its best score and its bronze medal's reward show.
                var profile = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data;
                Assert.True(profile.client__finishedShootingTraining);
                Assert.Equal(5, profile.client__bestShootingScore);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<global::RewardUI>().Length > 0, 300));
                TapThroughReward(Services.Get<EventManager>());
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void ShootingDrillWithoutAGoalEndsOnItsFailDialogNamingTheFirstScoreANewBest()
        {
            try
            {
                // Every round of a guest's first shooting drill runs out of time: no goal, and no previous best.
                IGameFlowManager flow = StartTraining("offline-modes-shooting-miss", EGameEvents.UI_Training_Shooting);
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.GameOver, 12000));
                Assert.Equal(0, Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.client__bestShootingScore);

                // The fail dialog's score line ends with the new-best text, not the "not beaten" one of the best just saved.
                DialoguePopup popup = null;
                Assert.True(GameRun.StepUntil(() => (popup = Object.FindObjectsOfType<DialoguePopup>().LastOrDefault(p => p.gameObject.activeInHierarchy && p.GetTitleText() == LocalizationManager.Localize(44))) != null, 300));
                Assert.EndsWith("\n" + LocalizationManager.Localize(495), popup.GetBodyText());
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void GoalieDrillFromTheTrainingScreenShootsAtThePlayersGoalEachRoundAndCountsEachStoppedShotAsASave()
        {
            try
            {
                IGameFlowManager flow = StartTraining("offline-modes-goalie", EGameEvents.UI_Training_Goalie);
                Assert.IsType<GoalieGameFlowManager>(flow);
                var data = Services.Get<MainGameDataManager>();

                // Each round the ball is shot at the player's goal: the first two go in past the player's car driven
                // aside; every later one hits the car put in its path, and the round runs out with the ball kept out.
                for (int round = 1; round <= 10; ++round)
                {
                    Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Playing, 600));
                    Assert.True(GameRun.StepUntil(() => data.Ball.GetVelocity().z > 1f, 10));
                    Vector3 path = Vector3.Scale(data.Ball.GetVelocity(), new Vector3(1f, 0f, 1f)).normalized;
                    data.MyBulletCar.SetPosition(round > 2 ? data.Ball.transform.position + path * 2f : new Vector3(15f, 0.05f, -15f));
                    Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() != GameStep.Playing, 600));
                    Assert.Equal(System.Math.Min(round, 2), data.GetTeamScore(MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE));
                }
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.GameOver, 3000));
                Assert.Equal(8, data.GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE));

                // Eight saves are the player's best; the bronze and silver medals' reward shows.
                Assert.Equal(8, Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.client__bestGoalieScore);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<global::RewardUI>().Length > 0, 300));
                TapThroughReward(Services.Get<EventManager>());
            }
            finally
            {
                GameRun.Reset();
            }
        }

        // The reward screen's tap-through ends the drill: its clip shows its OK, whose button's event leaves for the lobby.
        static void TapThroughReward(EventManager events)
        {
            var ok = (GameObject)typeof(global::RewardUI).GetField("m_okButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Object.FindObjectsOfType<global::RewardUI>().Single());
            Assert.True(GameRun.StepUntil(() => ok.activeSelf, 120));
            events.SendEvent(EGameEvents.UI_LevelUpReward_OnNextStep, null);
            Assert.True(GameRun.StepUntil(() => GameRun.ClientState is LobbyState, 900));
        }

        /// <summary>Each of a hit-ball drill's five rounds: the countdown ends in kick-off, the car is driven into the ball and
        /// its collision callback reports the contact that ends the round.</summary>
        static void HitTheBallEachRound(IGameFlowManager flow)
        {
            var data = Services.Get<MainGameDataManager>();
            for (int round = 0; round < 5; ++round)
            {
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Playing, 600));
                GameRun.StepUntil(() => false, 5);
                data.MyBulletCar.SetPosition(data.Ball.transform.position);
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() != GameStep.Playing, 600));
            }
        }

        /// <summary>Enters a practice from the lobby's training screen by its card's event and steps until its flow starts.</summary>
        static IGameFlowManager StartTraining(string deviceId, EGameEvents card, object cardData = null)
        {
            Assert.NotNull(GameRun.StartInLobby(deviceId));
            var events = Services.Get<EventManager>();
            events.SendEvent(EGameEvents.UI_HUD_TrainingPressed, null);
            GameRun.StepUntil(() => false, 30);
            events.SendEvent(card, cardData);
            Assert.True(GameRun.StepUntil(() => GameRun.ClientState is BulletPhysWorldState, 1500));
            var world = (BulletPhysWorldState)GameRun.ClientState;
            IGameFlowManager flow = null;
            Assert.True(GameRun.StepUntil(() => (flow = world.GetFlowManager()) != null, 600));
            return flow;
        }

        [Fact]
        public void CareerMatchFromThePlayScreenPlaysAgainstThreeAiCarsUntilItsTimeRunsOut()
        {
            try
            {
                // The first country of the career: the player and three AI cars in free play with AI.
                IGameFlowManager flow = StartCareerMatch("offline-modes-career");
                var events = Services.Get<EventManager>();
                Assert.IsType<FreePlayWithAIGameFlowManager>(flow);
                var data = Services.Get<MainGameDataManager>();
                BulletVehicle[] cars = System.Array.FindAll(Services.Get<GameVehicleManager>().GetAllBulletVehicles(), car => car != null);
                Assert.Equal(4, cars.Length);
                Assert.Equal(3, System.Array.FindAll(cars, car => car.CtrlObj is VehicleCtrlAI).Length);
                Assert.NotNull(data.MyBulletCar);
                // The AI cars play on their own: from the kick-off each drives over the arena's ground toward the ball.
                BulletVehicle[] aiCars = System.Array.FindAll(cars, car => !car.isMyCar);
                // The career's match holds its opponents back from boosting (its data's opponent_can_boost): after each
                // physics step no opponent boosts, while the player's teammate may.
                var boosted = new System.Collections.Generic.HashSet<BulletVehicle>();
                var afterStep = new GameEventListener();
                afterStep.ListenForEvent(EGameEvents.MainGame_FixedUpdate, step =>
                {
                    boosted.UnionWith(System.Array.FindAll(aiCars, car => car.VehicleData.vehicleParams.isBoost));
                    return null;
                });
                float[] kickOff = System.Array.ConvertAll(aiCars, car => Vector3.Distance(car.transform.position, data.Ball.transform.position));
                float[] closest = (float[])kickOff.Clone();
                for (int frame = 0; frame < 60; ++frame)
                {
                    Host.Step();
                    for (int i = 0; i < aiCars.Length; ++i)
                    {
                        closest[i] = Mathf.Min(closest[i], Vector3.Distance(aiCars[i].transform.position, data.Ball.transform.position));
                    }
                }
                for (int i = 0; i < aiCars.Length; ++i)
                {
                    Assert.True(closest[i] < kickOff[i] - 1f, "AI car " + i + " came no nearer the ball than " + closest[i] + " from " + kickOff[i]);
                }

                // The match's minute runs out (the player taps through the replay of any goal the AI scores): the flow
                // ends it and hands its match data to the result screens. While the ball is in play an AI car in the
                // shooter's role keeps playing it, wherever it is from the ball: it never stands still 2 s.
                Vector3[] lastAt = System.Array.ConvertAll(aiCars, car => car.transform.position);
                float[] stillSince = System.Array.ConvertAll(aiCars, car => Time.time);
                Assert.True(GameRun.StepUntil(() =>
                {
                    for (int i = 0; i < aiCars.Length; ++i)
                    {
                        Vector3 at = aiCars[i].transform.position;
                        bool still = flow.GetCurrentStep() == GameStep.Playing && ((VehicleCtrlAI)aiCars[i].CtrlObj).GetRole() == (int)ELNONEX.AI.Role.OffenseShooter
                            && aiCars[i].VehicleData.vehicleParams.throttle == 0 && Vector3.Distance(at, lastAt[i]) < 0.01f;
                        stillSince[i] = still ? stillSince[i] : Time.time;
                        Assert.True(Time.time - stillSince[i] < 2f, "AI shooter " + i + " stood still at " + at + " by the ball at " + data.Ball.transform.position);
                        lastAt[i] = at;
                    }
                    if (flow.GetCurrentStep() == GameStep.Replay)
                        events.SendEvent(EGameEvents.MainGame_ReplayTouchScreen);
                    return flow.GetCurrentStep() == GameStep.GameOver;
                }, 3600));
                afterStep.Destroy();
                Assert.DoesNotContain(boosted, car => car.TeamType == MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE);
                Assert.Contains(boosted, car => car.TeamType == MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE);
                Assert.True(data.IsGameOver);
                Assert.Equal(2, data.PlayerStatsResult.blueStats.Length);
                Assert.Equal(2, data.PlayerStatsResult.redStats.Length);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void CareerMatchHoldsItsOpponentsAtTheMatchsThrottleCap()
        {
            try
            {
                // The career's match caps its opponents' throttle at half (its data's opponent_max_throttle): after each
                // physics step an opponent that drives does so at the AI's throttle held to the cap, not at a fraction of
                // it that shrinks step by step toward standing still.
                StartCareerMatch("offline-modes-career-throttle");
                Services.Get<ELNONEX.RB.Data.CareerModeService>().SelectedMatchInfo.opponent_max_throttle = 0.5f;
                BulletVehicle[] opponents = System.Array.FindAll(Services.Get<GameVehicleManager>().GetAllBulletVehicles(), car => car != null && car.TeamType == MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE);
                var throttles = new System.Collections.Generic.List<float>();
                var afterStep = new GameEventListener();
                afterStep.ListenForEvent(EGameEvents.MainGame_FixedUpdate, step =>
                {
                    throttles.AddRange(System.Array.ConvertAll(opponents, car => car.VehicleData.vehicleParams.throttle));
                    return null;
                });
                GameRun.StepUntil(() => false, 120);
                afterStep.Destroy();
                Assert.NotEmpty(throttles);
                Assert.All(throttles, t => Assert.True(t == 0f || Mathf.Abs(t) >= 0.1f && Mathf.Abs(t) <= 0.5f, "opponent throttle " + t));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        /// <summary>Enters the career's first match from the lobby's play screen and steps until its kick-off.</summary>
        internal static IGameFlowManager StartCareerMatch(string deviceId)
        {
            Assert.NotNull(GameRun.StartInLobby(deviceId));
            var events = Services.Get<EventManager>();
            events.SendEvent(EGameEvents.UI_Lobby_PlayClicked, null);
            GameRun.StepUntil(() => false, 30);
            events.SendEvent(EGameEvents.UI_Lobby_OnPracticeContinue, null);
            Assert.True(GameRun.StepUntil(() => GameRun.ClientState is BulletPhysWorldState, 600));
            var world = (BulletPhysWorldState)GameRun.ClientState;
            IGameFlowManager flow = null;
            Assert.True(GameRun.StepUntil(() => (flow = world.GetFlowManager()) != null && flow.GetCurrentStep() == GameStep.Playing, 600));
            return flow;
        }

        [Fact]
        public void CoinGameFromTheMiniGameScreenScoresTheCarsHitOnTheTargetAndEndsWhenTimeRunsOut()
        {
            try
            {
                // The guest holds 100 coins; the first coin game's entry fee is 50.
                GameRun.Server.AddGuest("offline-modes-coin", 2);
                GameRun.Server.Read(s => s.FindByDevice("offline-modes-coin").Data["soft_currency"] = 100);
                Assert.NotNull(GameRun.StartInLobby("offline-modes-coin"));
                var events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_Lobby_PlayClicked, null);
                GameRun.StepUntil(() => false, 30);
                events.SendEvent(EGameEvents.UI_Lobby_miniGameClicked, null);
                GameRun.StepUntil(() => false, 30);
                events.SendEvent(EGameEvents.UI_MINIGAME_SELECT_T1, null);

                // The client's flow follows the local fake server from the countdown to play.
                Assert.True(GameRun.StepUntil(() => GameRun.ClientState is BulletPhysWorldState, 600));
                var world = (BulletPhysWorldState)GameRun.ClientState;
                IGameFlowManager flow = null;
                // Before the first game of the mode its how-to-play bar shows; the player taps its button.
                Assert.True(GameRun.StepUntil(() => (flow = world.GetFlowManager()) != null, 600));
                GameRun.StepUntil(() => false, 30);
                events.SendEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, null);
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Playing, 600));
                Assert.IsType<CoinGameClientFlowManager>(flow);
                Assert.Equal(50, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("offline-modes-coin").Data["soft_currency"])));

                // The player's car runs into the target: the hit scores for the player's team.
                var data = Services.Get<MainGameDataManager>();
                data.MyBulletCar.SetPosition(data.Ball.transform.position);
                Assert.True(GameRun.StepUntil(() => data.GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE) > 0, 60));
                Assert.Equal(100, data.GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE));

                // Its half minute runs out with the player ahead: the game is over and its result shown.
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.GameOver, 1200));
                Assert.True(data.IsGameOver);
                Assert.Single(data.PlayerStatsResult.blueStats);

                // The winner screen's Continue, once its prize has counted up, leaves for the lobby.
                UIEventListener continueButton = null;
                Assert.True(GameRun.StepUntil(() => (continueButton = System.Array.Find(Object.FindObjectsOfType<UIEventListener>(), b => b.name == "ContinueButton" && b.onClick != null && b.gameObject.activeInHierarchy)) != null, 600));
                var thrown = new System.Collections.Generic.List<string>();
                Application.LogCallback onLog = (condition, stackTrace, type) => { if (type == LogType.Exception) thrown.Add(condition + stackTrace); };
                Application.logMessageReceived += onLog;
                continueButton.OnPointerClick(null);
                Assert.True(GameRun.StepUntil(() => GameRun.ClientState is LobbyState, 900));
                Application.logMessageReceived -= onLog;
                Assert.Empty(thrown);
                // The winner's prize, both fees less the system's tenth, is on the account, and the lobby reads it back.
                Assert.Equal(140, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("offline-modes-coin").Data["soft_currency"])));
                Assert.True(GameRun.StepUntil(() => Services.Get<PlayerManager>().GetLocalPlayer().Coin == 140, 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void NewGuestPlaysTheTutorialMatchFromItsOpeningToItsAwardAndIsBackInTheLobby()
        {
            // The AI finds its role wherever the ball is, in the field or in a goal's net.
            int roleless = 0;
            Application.LogCallback onLog = (text, stack, type) => { if (text.StartsWith("Could not find role")) ++roleless; };
            Application.logMessageReceived += onLog;
            try
            {
                GameRun.StartClient("offline-modes-tutorial");
                Assert.True(GameRun.StepUntil(() => GameRun.ClientState is BulletPhysWorldState, 1500));
                var world = (BulletPhysWorldState)GameRun.ClientState;
                IGameFlowManager flow = null;
                Assert.True(GameRun.StepUntil(() => (flow = world.GetFlowManager()) != null, 600));
                Assert.IsType<ELNONEX.FTUE.FtueGameFlowManager>(flow);
                var events = Services.Get<EventManager>();
                var data = Services.Get<MainGameDataManager>();
                GameRun.StepUntil(() => false, 30);

                // The direction popup's button; the opening clip plays (its events from the launcher's art) and hands
                // the car back at the gas step's start.
                PlayTutorialStep(flow, "IntroduceStep", () => events.SendEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, null));
                PlayTutorialStep(flow, "InitStep", () => { });
                // The player holds the gas button: the car drives from its start onto the boost node ahead and takes it.
                PlayTutorialStep(flow, "GasStep", () => events.SendEvent(EGameEvents.VirtualJoystick_Forward, true));
                Assert.True(data.MyBulletCar.GetPosition().z > -6f);
                events.SendEvent(EGameEvents.VirtualJoystick_Forward, false);
                PlayTutorialStep(flow, "SteerStepSetup", () => events.SendEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, null));
                // Steered onto the highlighted node, then boosting onto the centre one.
                PlayTutorialStep(flow, "SteerStep", () => data.MyBulletCar.SetPosition(data.Arena.transform.Find("BoostNodes/Node4").position));
                PlayTutorialStep(flow, "BoostStep", () =>
                {
                    events.SendEvent(EGameEvents.VirtualJoystick_Boost, true);
                    data.MyBulletCar.SetPosition(data.Arena.transform.Find("BoostNodes/Node8").position);
                });
                events.SendEvent(EGameEvents.VirtualJoystick_Boost, false);
                PlayTutorialStep(flow, "BallTeleportStep", () => { });
                PlayTutorialStep(flow, "CameraSwitchStep", () => events.SendEvent(EGameEvents.VirtualJoystick_Camera, null));
                // The ball is hit once, then three times jumping at it where it hangs.
                System.Action hitBall = () =>
                {
                    events.SendEvent(EGameEvents.VirtualJoystick_Jump, true);
                    data.MyBulletCar.SetPosition(data.Ball.transform.position);
                };
                PlayTutorialStep(flow, "HitBallStep", hitBall);
                PlayTutorialStep(flow, "JumpStepSetup", () => events.SendEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, null));
                PlayTutorialStep(flow, "JumpStep", hitBall);
                PlayTutorialStep(flow, "FlipStepSetup", () => events.SendEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, null));
                // The flip sends the ball into the goal behind it: the goal ends the step and counts for the player.
                PlayTutorialStep(flow, "FlipStep", () =>
                {
                    hitBall();
                    Assert.True(GameRun.StepUntil(() => data.Ball.m_lastCollideVehicle == data.MyBulletCar, 60));
                    data.Ball.SetPosition(new Vector3(0f, 1f, -22.5f));
                });
                Assert.Equal(1, data.MyBulletCar.m_StatsData.goals + data.MyBulletCar.m_StatsData.ownGoals);
                Assert.Equal("MovingFlipStep", TutorialStep(flow));
                // Three rounds: after each countdown the ball rolls across the goal's mouth and the player hits it in.
                for (int goals = 2; goals <= 4; ++goals)
                {
                    Assert.True(GameRun.StepUntil(() => data.Ball.GetVelocity().x > -1f, 600));
                    Assert.True(GameRun.StepUntil(() => data.Ball.GetVelocity().x < -1f, 600));
                    hitBall();
                    Assert.True(GameRun.StepUntil(() => data.Ball.m_lastCollideVehicle == data.MyBulletCar, 60));
                    data.Ball.SetPosition(new Vector3(0f, 1f, -22.5f));
                    Assert.True(GameRun.StepUntil(() => data.MyBulletCar.m_StatsData.goals + data.MyBulletCar.m_StatsData.ownGoals == goals, 60));
                }

                // The award: the tutorial's step is saved and its award unlocked on the server, the reward screen shows
                // it; the player taps through it and is back in the lobby.
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<global::RewardUI>().Length > 0, 600));
                Assert.Equal("AwardStep", TutorialStep(flow));
                TapThroughReward(events);
                Assert.Equal(1, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("offline-modes-tutorial").Data["ftue_progress"])));
                Assert.Equal(10, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("offline-modes-tutorial").Data["hard_currency"])));
                Assert.Equal(0, roleless);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                GameRun.Reset();
            }
        }

        // The tutorial step the flow runs now (the head of its step queue), played by the player until the next begins.
        static void PlayTutorialStep(IGameFlowManager flow, string step, System.Action player)
        {
            Assert.Equal(step, TutorialStep(flow));
            for (int attempt = 0; attempt < 10 && TutorialStep(flow) == step; ++attempt)
            {
                player();
                GameRun.StepUntil(() => TutorialStep(flow) != step, 120);
            }
            Assert.NotEqual(step, TutorialStep(flow));
        }

        static string TutorialStep(IGameFlowManager flow)
        {
            var steps = (System.Collections.Generic.Queue<ELNONEX.FTUE.BaseFtueStep>)typeof(ELNONEX.FTUE.FtueGameFlowManager)
                .GetField("m_ftueSteps", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(flow);
            return steps.Count > 0 ? steps.Peek().GetType().Name : null;
        }

        [Fact]
        public void AccoladeOfATypeTheSettingsLackIsNotShownInAMatchAsAnotherTypesAccolade()
        {
            string settings = GameRun.Server.Read(s => s.AppData["achievement_settings"]);
            try
            {
                // The settings hold the goal's accolade only; a save arrives in the career match.
                GameRun.Server.Read(s => s.AppData["achievement_settings"] = """{"datas": [{"type": "GOAL", "l10n_id": 1, "image": "goal", "achievementPoint": 100, "xp": 10}]}""");
                StartCareerMatch("offline-modes-accolade");
                var task = GameRun.ClientState.TaskManager.GetTask<StatusMessageTask>();
                var inShow = typeof(StatusMessageTask).GetField("m_isInShow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.MainGame_StatusMessage, ELNONEX.RB.Data.AchievementSettings.AchievementType.SAVE);
                Assert.False((bool)inShow.GetValue(task));
                events.SendEvent(EGameEvents.MainGame_StatusMessage, ELNONEX.RB.Data.AchievementSettings.AchievementType.GOAL);
                Assert.True((bool)inShow.GetValue(task));
            }
            finally
            {
                GameRun.Server.Read(s => s.AppData["achievement_settings"] = settings);
                GameRun.Reset();
            }
        }
    }
}
