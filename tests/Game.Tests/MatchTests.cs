// Match play: the AI's behaviour trees as the parser builds them and the tree runs them, the AI data the game
// ships, and a game flow from kick-off to its end.
using System.Collections.Generic;
using System.Linq;
using ELNONEX;
using ELNONEX.AI;
using ELNONEX.AI.Core;
using ELNONEX.AI.Parser;
using ELNONEX.Event;
using ELNONEX.Utils;
using BulletUnity;
using UnityEngine;
using Xunit;
using static ELNONEX.RB.Enums;

namespace Game.Tests
{
    public class MatchTests
    {
        static NodeResult Run(BehaviorTree tree, Node root, AiData data, int maxTicks = 10)
        {
            NodeResult result = NodeResult.Invalid;
            tree.Start(root, r => result = r);
            for (int tick = 0; tick < maxTicks && result == NodeResult.Invalid; ++tick)
            {
                tree.Tick(data);
            }
            return result;
        }

        [Fact]
        public void ParsedTreeTakesTheSequenceSelectorAndDecoratorBranchesOfItsConditions()
        {
            var parser = new BehaviorParser();
            parser.addNodeBank<IsTipOff>();
            parser.addNodeBank<Log>();
            // Tip-off: the first sequence succeeds. Otherwise its first child fails, the selector tries the
            // Not branch (IsTipOff fails, so Not succeeds).
            const string text =
                "<Selector>" +
                "  <Sequence><IsTipOff/><Log msg=\"kick-off\"/></Sequence>" +
                "  <Sequence><Not><IsTipOff/></Not><Success><IsTipOff/></Success><Log/></Sequence>" +
                "</Selector>";
            var vehicle = new VehicleAIData();
            var data = new AiData { Data = vehicle };

            Node root;
            BehaviorTree tree = parser.CreateFromText(text, out root);
            Assert.IsType<ELNONEX.AI.Composites.Selector>(root);
            Assert.Equal(NodeResult.Success, Run(tree, root, data));

            vehicle.SetTipOff(false);
            Assert.Equal(NodeResult.Success, Run(tree, root, data));

            // Without the Not the second branch fails as well, and so does the selector.
            tree = parser.CreateFromText("<Selector><IsTipOff/><Sequence><Log/><IsTipOff/></Sequence></Selector>", out root);
            Assert.Equal(NodeResult.Failure, Run(tree, root, data));
            // Without vehicle data the condition fails, and the Not decorator turns it into success.
            tree = parser.CreateFromText("<Not><IsTipOff/></Not>", out root);
            Assert.Equal(NodeResult.Success, Run(tree, root, new AiData()));

            // A Repeat runs its children count times over and succeeds after the last round.
            tree = parser.CreateFromText("<Repeat count=\"3\"><Log/></Repeat>", out root);
            Assert.Equal(NodeResult.Success, Run(tree, root, data));
        }

        [Fact]
        public void TreeStoppedAndRestartedByItsObserverEndsTheTickAndRunsAgainNext()
        {
            var parser = new BehaviorParser();
            parser.addNodeBank<Log>();
            Node root;
            BehaviorTree tree = parser.CreateFromText("<Sequence><Log/></Sequence>", out root);
            var data = new AiData { Data = new VehicleAIData() };
            int rounds = 0;
            // As an AI role that ends switches to the next one: the tree is stopped and started anew in the observer.
            Node.Observer restartOnce = null;
            restartOnce = result =>
            {
                if (++rounds == 1)
                {
                    tree.Stop(data);
                    tree.Start(root, restartOnce);
                }
            };
            tree.Start(root, restartOnce);

            // The restarted tree waits for the next tick and then runs its second round to the end.
            for (int tick = 0; tick < 10 && rounds < 2; ++tick)
            {
                tree.Tick(data);
            }
            Assert.Equal(2, rounds);
        }

        [Fact]
        public void ParserRejectsUnknownNodesBadAttributesAndWrongChildCounts()
        {
            var parser = new BehaviorParser();
            parser.addNodeBank<IsTipOff>();
            parser.addNodeBank<Log>();
            Node root;

            Assert.Null(parser.CreateFromText("<Sequence><Fly/></Sequence>", out root));
            Assert.Null(root);
            Assert.Null(parser.CreateFromText("<Sequence><Log level=\"1\"/></Sequence>", out root));
            Assert.Null(parser.CreateFromText("<Sequence><IsTipOff><Log/></IsTipOff></Sequence>", out root));
            Assert.Null(parser.CreateFromText("<Not><Log/><Log/></Not>", out root));
            Assert.Null(parser.CreateFromText("<Selector/>", out root));
            Assert.Null(parser.CreateFromText("", out root));
        }

        [Fact]
        public void ShippedBehaviourOfEachRoleParsesWithTheNodesTheWorldRegisters()
        {
            Services.Set(new EventManager());
            Services.Set(new ResourceManager());
            var parser = Services.Set(new BehaviorParser());
            try
            {
                new WorldSimulator();
                var names = new List<string>();
                foreach (string role in new[] { "DefenseClearer", "Goalie", "OffenseShooter", "OffensePositioner" })
                {
                    names.Add(role + "_default");
                }
                names.AddRange(new[] { "CoinGame_easy", "CoinGame_normal", "CoinGame_hard" });

                foreach (string name in names)
                {
                    Node root;
                    Assert.NotNull(parser.CreateFromResource(name, out root));
                    Assert.NotNull(root);
                }
            }
            finally
            {
                WorldSimulator.instance = null;
                Services.Reset<BehaviorParser>();
                Services.Reset<ResourceManager>();
            }
        }

        [Fact]
        public void AiServiceLoadsTheAiDataFromItsBundle()
        {
            Host.Reset();
            GameServer.StandInServer server = GameRun.Server;
            var events = Services.Set(new EventManager());
            Services.Set(new ResourceManager());
            var listener = new EventListener();
            bool loaded = false;
            listener.ListenForEvent(EGameEvents.AI_LOADED, ok => { loaded = true; return null; });
            try
            {
                // The "ai" bundle as the client downloads it from the bucket and keeps it among the loaded bundles.
                var download = new WWW(server.BucketUrl + "/AssetBundles/prod/1.0.0/android/ai");
                for (int frame = 0; frame < 500 && !download.isDone; ++frame)
                {
                    Host.Step();
                }
                AssetBundleRequest.allLoadedBundles["ai"] = download.assetBundle;

                var ai = new ELNONEX.AI.Utility.AIService();
                ai.load();
                for (int frame = 0; frame < 10 && !loaded; ++frame)
                {
                    events.SendEvent(EGameEvents.Update, Time.deltaTime);
                }

                Assert.True(loaded);
            }
            finally
            {
                AssetBundleRequest.allLoadedBundles.Remove("ai");
                listener.Destroy();
                Host.Reset();
            }
        }

        [Fact]
        public void CareerCarsDriveOnTheirWheelsAndStayWithTheBallInsideTheArenaUnderItsSkyboxToTheEnd()
        {
            int served = GameRun.Server.RequestLog.Count;
            var errors = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception || text.StartsWith("Could not find role")) errors.Add(text); };
            Application.logMessageReceived += onLog;
            try
            {
                IGameFlowManager flow = OfflineModesTests.StartCareerMatch("match-arena");
                var data = Services.Get<MainGameDataManager>();
                var events = Services.Get<EventManager>();
                // The player holds the gas: the car speeds off on its wheels.
                events.SendEvent(EGameEvents.VirtualJoystick_Forward, true);
                GameRun.StepUntil(() => false, 60);
                events.SendEvent(EGameEvents.VirtualJoystick_Forward, false);
                Assert.True(data.MyBulletCar.transform.up.y > 0.9f);
                Assert.True(data.MyBulletCar.GetVelocity().magnitude > 3f);
                // Still rolling forward, the player reverses with the stick turned (the stick sends where it stands each
                // frame): the car drifts, its wheel tracks drawn, and nothing is thrown.
                events.SendEvent(EGameEvents.VirtualJoystick_Backward, true);
                Assert.True(GameRun.StepUntil(() =>
                {
                    events.SendEvent(EGameEvents.VirtualJoystick_Move, new GameEvents.EventJoyStickMoveData { DeltaMove = Vector2.right });
                    WheelTracks tracks = Object.FindObjectOfType<WheelTracks>();
                    return tracks != null && tracks.m_DrawTrack;
                }, 30));
                events.SendEvent(EGameEvents.VirtualJoystick_Backward, false);
                Assert.DoesNotContain(errors, e => e.Contains("Exception: "));
                // The ball in a corner by a goal: the AI cars still find their roles.
                data.Ball.SetPosition(new Vector3(12f, 1f, 20f));
                GameRun.StepUntil(() => false, 2);
                // To the match's end no car nor the ball leaves the walled arena.
                System.Func<Vector3, bool> inside = p => Mathf.Abs(p.x) < 16f && Mathf.Abs(p.z) < 25f && p.y > -0.5f && p.y < 14f;
                Assert.True(GameRun.StepUntil(() =>
                {
                    Assert.All(Services.Get<GameVehicleManager>().GetAllBulletVehicles(), car => Assert.True(car == null || inside(car.transform.position)));
                    Assert.True(inside(data.Ball.transform.position));
                    if (flow.GetCurrentStep() == GameStep.Replay)
                        events.SendEvent(EGameEvents.MainGame_ReplayTouchScreen);
                    return flow.GetCurrentStep() == GameStep.GameOver;
                }, 3600));
                // The arena's skybox and the cars' server physics were found, and every bundle the match asked for.
                Assert.Equal("skybox_arena2", RenderSettings.skybox.name);
                Assert.DoesNotContain(errors, e => e.Contains("server physics setting") || e.Contains("fkybox") || e.StartsWith("Could not find role"));
                Assert.DoesNotContain(GameRun.Server.RequestLog.Skip(served), r => r.Path.StartsWith("/cdn/") && r.Status == 404);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                GameRun.Reset();
            }
        }

        [Fact]
        public void WagerLoadingScreenCountsTheStakesDownIntoThePot()
        {
            try
            {
                Assert.NotNull(GameRun.StartInLobby("match-wager-loading"));
                // The match's loading screen as the matchmaker's start opens it for a wager of 30 a player, 54 to win.
                var players = new List<MatchMakingLoadingPlayerData> { new MatchMakingLoadingPlayerData(1, "me", 1, "", "", ri.MainGame.TeamType.Blue) };
                MainUiManager.Instance.ShowMatchMakingLoadingUI(players, ELNONEX.RB.Consts.Currency.Soft, 30, 54);
                MatchMakingLoadingUI loading = null;
                Assert.True(GameRun.StepUntil(() => (loading = Object.FindObjectOfType<MatchMakingLoadingUI>()) != null, 300));
                const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                var total = (UnityEngine.UI.Text)typeof(MatchMakingLoadingUI).GetField("m_totalCoinText", hidden).GetValue(loading);
                var blue = (UnityEngine.UI.Text)typeof(MatchMakingLoadingUI).GetField("m_blueCoinText", hidden).GetValue(loading);
                // Each side's stake counts down to 0 and the pot up to 54, in whole coins.
                Assert.True(GameRun.StepUntil(() => total.text == "54", 600));
                Assert.Equal("0", blue.text);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        static GameObject Body<T>(string name, string tag, Vector3 position, Vector3 scale, bool sphere) where T : Component
        {
            var gameObject = new GameObject(name);
            gameObject.tag = tag;
            gameObject.transform.position = position;
            if (sphere)
            {
                gameObject.AddComponent<BSphereShape>().LocalScaling = scale;
            }
            else
            {
                gameObject.AddComponent<BBoxShape>().LocalScaling = scale;
            }
            gameObject.AddComponent<T>();
            return gameObject;
        }

        [Fact]
        public void FreePlayFlowKicksOffScoresTheBallDrivenIntoTheGoalAndEnds()
        {
            Host.Reset();
            // The bundles' host is kept for the process: it is the stand-in's, whichever test comes first.
            GameServer.StandInServer server = GameRun.Server;
            // No player signed in: the sound settings are off.
            Services.Reset<PlayerManager>();
            var events = Services.Set(new EventManager());
            Services.Set(new TimerManager());
            var data = Services.Set(new MainGameDataManager());
            Services.Set(new NetworkDataManager()).GameMode = GameMode.Practice_FreePlay;
            Services.Set(new MatchVariablesDataObject());
            Services.Set(new GameVehicleManager());
            Services.Set(new DoorManager());
            Services.Set(new AccoladeManager());
            Services.Set(new BehaviorParser());
            Services.Set(new ResourceManager());
            // The managers the MainGame scene holds on its object tagged "Manager".
            var managers = new GameObject("Manager");
            managers.tag = "Manager";
            managers.AddComponent<PopupManager>();
            // The sound table the app data hands the sound manager: one clip a sound.
            var sounds = new List<ELNONEX.RB.Data.SFXSettings.SFXData>();
            foreach (SoundManager.SFX_DEFINE sound in System.Enum.GetValues(typeof(SoundManager.SFX_DEFINE)))
            {
                sounds.Add(new ELNONEX.RB.Data.SFXSettings.SFXData { Index = (int)sound, AudioName = sound.ToString() });
            }
            managers.AddComponent<SoundManager>().SetSfxSettings(new ELNONEX.RB.Data.SFXSettings.SFXDataRoot { datas = sounds.ToArray() });
            managers.AddComponent<BuildScenes>();
            new GameObject("SDK").AddComponent<GameSettingsService>();
            var world = new WorldSimulator();
            var steps = new List<GameStep>();
            var listener = new EventListener();
            listener.ListenForEvent(EGameEvents.MainGame_GameStepChanged, step => { steps.Add((GameStep)step); return null; });
            bool exited = false;
            listener.ListenForEvent(EGameEvents.MainGame_ExitClick, nothing => { exited = true; return null; });
            IGameFlowManager flow = null;
            try
            {
                // The arena as its scene holds it: the ground, the red goal's trigger and the ball in midfield.
                Body<BCollisionObject>("Ground", "Ground", new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60), false);
                Body<Door>("RedGoal", "Untagged", new Vector3(0, 2, -20.5f), new Vector3(9, 4, 5), false);
                var ball = Body<BRigidBody>("Ball", "Ball", new Vector3(0, 1, 0), Vector3.one, true);
                ball.GetComponent<BRigidBody>().mass = 1;

                // BulletPhysWorldState: the flow of the mode, then each frame the physics step and the flow's update.
                flow = data.GetGameFlowManager(GameMode.Practice_FreePlay);
                System.Action frame = () =>
                {
                    Host.Step();
                    world.StepSimulation();
                    events.SendEvent(EGameEvents.MainGame_Update, Time.deltaTime);
                    flow.Update(Time.deltaTime);
                };
                for (int i = 0; i < 3; ++i)
                {
                    frame();
                }
                Assert.Equal(GameStep.CountDownToStart, flow.GetCurrentStep());
                events.SendEvent(EGameEvents.MainGame_CountDownOver);
                frame();
                Assert.Equal(GameStep.Playing, flow.GetCurrentStep());
                Assert.Equal(new[] { GameStep.Init, GameStep.Preparing, GameStep.CountDownToStart, GameStep.Playing }, steps);

                // The ball rolls into the red goal: the goal's trigger scores it for red.
                ball.GetComponent<BRigidBody>().velocity = new Vector3(0, 0, -30);
                for (int i = 0; i < 120 && flow.GetCurrentStep() == GameStep.Playing; ++i)
                {
                    frame();
                }
                Assert.Equal(GameStep.Scored, flow.GetCurrentStep());
                Assert.Equal(1, data.GetTeamScore(ri.MainGame.TeamType.Red));
                Assert.Equal(0, data.GetTeamScore(ri.MainGame.TeamType.Blue));

                // Three seconds later the replay runs; a touch ends it and the next round counts down.
                for (int i = 0; i < 400 && flow.GetCurrentStep() == GameStep.Scored; ++i)
                {
                    frame();
                }
                Assert.Equal(GameStep.Replay, flow.GetCurrentStep());
                events.SendEvent(EGameEvents.MainGame_ReplayTouchScreen);
                frame();
                Assert.Equal(GameStep.CountDownToStart, flow.GetCurrentStep());

                // Free play ends when the player confirms leaving.
                events.SendEvent(EGameEvents.NewsCenter_RequestOK);
                Assert.True(exited);
            }
            finally
            {
                if (flow != null)
                {
                    flow.Destroy();
                }
                listener.Destroy();
                WorldSimulator.instance = null;
                Time.timeScale = 1f;
                Host.Reset();
            }
        }

        [Fact]
        public void AiConsiderationScoresThroughTheCurveItsDataGives()
        {
            // A linear curve m=2, b=0, c=0.1 (a is the logistic's) gives 0.7 for 0.3.
            var data = new ELNONEX.AI.Utility.Data.Consideration { id = 1, className = "HasBoost", curve_type = ELNONEX.AI.Utility.CurveType.Linear, curve_a = 5f, curve_b = 0f, curve_c = 0.1f, curve_m = 2f };
            var bank = new ELNONEX.AI.Utility.DataBank(new ELNONEX.AI.Utility.Data.Root { considerations = new List<ELNONEX.AI.Utility.Data.Consideration> { data } });
            Assert.NotNull(bank.considerations[1].scoreMethod);
            Assert.Equal(0.7f, bank.considerations[1].curve.Compute(0.3f), 3);
        }
    }
}
