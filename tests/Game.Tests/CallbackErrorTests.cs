// An exception in a callback the game's frame calls is logged and the frame goes on, as under Unity.
using ELNONEX.Event;
using Xunit;

namespace Game.Tests
{
    public class CallbackErrorTests
    {
        [Fact]
        public void AnExceptionInAnEventHandlerIsLoggedAndTheOtherHandlersOfTheFrameRun()
        {
            var logged = new System.Collections.Generic.List<string>();
            UnityEngine.Application.LogCallback onLog = (condition, stackTrace, type) => { if (type == UnityEngine.LogType.Exception) logged.Add(condition); };
            EventListener listener = new EventListener();
            try
            {
                GameRun.StartInLobby("callback-error");
                UnityEngine.Application.logMessageReceived += onLog;
                // The first handler of the frame's update throws; the timers, which the same event drives, still tick.
                listener.ListenForEvent(EGameEvents.MainGame_Update, data => throw new System.InvalidOperationException("handler failed"), int.MaxValue);
                bool fired = false;
                ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule(0.1f, timer => fired = true);
                Assert.True(GameRun.StepUntil(() => fired, 30));
                Assert.Contains("InvalidOperationException: handler failed", logged);
            }
            finally
            {
                listener.Destroy();
                UnityEngine.Application.logMessageReceived -= onLog;
                GameRun.Reset();
            }
        }
    }
}
