// The game's core framework as the start-up chain and the lobby use it: events, task states, start-up tasks.
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Init;
using ELNONEX.StateManagement;
using ELNONEX.Tasks;
using ELNONEX.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class CoreFrameworkTests
    {
        [Fact]
        public void StartupTaskManagerRunsTasksAfterTheirDependencyAndSendsProgress()
        {
            // Set before any listener is made, so the events the start-up tasks send reach the
            // three listeners below.
            Services.Set(new EventManager());
            var sent = new List<string>();
            var progress = new List<float>();
            var listener = new EventListener();
            listener.ListenForEvent(EGameEvents.AssetBundles_Finished, data => { sent.Add("bundles"); return null; });
            listener.ListenForEvent(EGameEvents.Scene_FinishedInitGame, data => { sent.Add("init"); return null; });
            listener.ListenForEvent(EGameEvents.EVENT_STARTUP_PROGRESS, data => { progress.Add((float)data); return null; });

            // This task has no dependency, and the next one depends on it, so "bundles" must be
            // sent before "init".
            var bundles = new FinishedAssetBundleStartupTask((StartupTask)null);
            var finished = new FinishedStartupTask(bundles);
            var manager = new StartupTaskManager(true);
            // The tasks are added in the reverse of their dependency order, so the expected order
            // can only come from the dependency.
            manager.AddTask(finished);
            manager.AddTask(bundles);
            manager.Start();
            // Update returns true once every task is done; the five-frame cap turns a manager that
            // never finishes into a failed assert rather than an endless loop.
            for (int frame = 0; frame < 5 && !manager.Update(); ++frame)
            {
            }

            Assert.Equal(TaskState.Completed, manager.GetState());
            Assert.Equal(new[] { "bundles", "init" }, sent);
            // The final progress value sent is 1, meaning the whole start-up has finished.
            Assert.Equal(1f, progress[progress.Count - 1]);
            // Once the manager has completed, AddTask refuses a new task and returns false.
            Assert.False(manager.AddTask(new FinishedStartupTask((StartupTask)null)));
            listener.Destroy();
        }

        [Fact]
        public void TaskManagerResumesOnlyTheTasksOfTheCurrentState()
        {
            var tasks = new TaskManager(new StateManager());
            long lobby = tasks.CreateState();
            long garage = tasks.CreateState();
            var lobbyChat = new ChatTask();
            var everywhereChat = new ChatTask();
            tasks.AddTask(lobbyChat, lobby);
            // Registered under AllStates(), this task stays visible whichever state is current.
            tasks.AddTask(everywhereChat, tasks.AllStates());

            tasks.ChangeState(lobby);
            Assert.True(lobbyChat.Visible);
            Assert.True(everywhereChat.Visible);

            // Changing state hides the lobby-only task, while the task registered for all states
            // stays visible.
            tasks.ChangeState(garage);
            Assert.False(lobbyChat.Visible);
            Assert.True(everywhereChat.Visible);
            tasks.Destroy();
        }

        [Fact]
        public void EventManagerCallsListenersByPriorityAndAnEatenResultStopsTheEvent()
        {
            var events = new EventManager();
            Services.Set(events);
            var calls = new List<string>();
            var low = new EventListener();
            var high = new EventListener();
            low.ListenForEvent(EGameEvents.AssetBundles_Finished, data => { calls.Add("low"); return null; }, 0);
            // Priority 5 runs before priority 0, and the true in the result stops the event before
            // the low listener is called.
            high.ListenForEvent(EGameEvents.AssetBundles_Finished, data => { calls.Add("high"); return new EventResult(true, "eaten"); }, 5);

            EventResult result = events.SendEvent(EGameEvents.AssetBundles_Finished);
            Assert.Equal(new[] { "high" }, calls);
            Assert.Equal("eaten", result.Response);

            // With the eating listener destroyed, the next send reaches the low listener.
            high.Destroy();
            events.SendEvent(EGameEvents.AssetBundles_Finished);
            Assert.Equal(new[] { "high", "low" }, calls);

            // While the gate is locked, a send with the third argument true returns null and calls
            // no listener, so the count stays at 2.
            events.LockGateForButtonAction();
            Assert.Null(events.SendEvent(EGameEvents.AssetBundles_Finished, null, true));
            Assert.Equal(2, calls.Count);
            low.Destroy();
        }
    }
}
