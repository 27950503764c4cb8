using UnityEngine;
using ELNONEX.Utils;

using static ELNONEX.RB.Enums;
using ELNONEX.Event;
using ri.MainGame;
using ELNONEX.Tasks;

namespace ELNONEX.Tasks
{
	/// <summary>
	/// Pvps the server debug task.
	/// </summary>
	public class PvpServerDebugTask : ELNONEX.StateManagement.Task
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RI.Tasks.PvpServerDebugTask"/> class.
		/// </summary>
		public PvpServerDebugTask()
		{
			ListenForEvent(EGameEvents.NetworkServer_DebugWin, OnDebugWin);
		}

		//
		// StateManagement.Task METHODS
		//

		/// <summary>
		/// Pause this instance.
		/// </summary>
		public override void Pause()
		{
		}

		/// <summary>
		/// Resume this instance.
		/// </summary>
		public override void Resume()
		{
		}

		/// <summary>
		/// Show the specified show.
		/// </summary>
		/// <param name="show">Show.</param>
		public override void Show(bool show)
		{
		}

		/// <summary>
		/// Update the specified deltaTime.
		/// </summary>
		/// <param name="deltaTime">Delta time.</param>
		public override void Update(float deltaTime)
		{
		}

		/// <summary>
		/// Raises the debug win event.
		/// </summary>
		/// <returns>The debug win.</returns>
		/// <param name="eventData">Event data.</param>
		private EventResult OnDebugWin(object eventData)
		{
			// The event payload must be a boxed TeamType; any other type makes this cast throw.
			TeamType win = (TeamType) eventData;
			RiDebug.Log("OnDebugWin isWin = " + win);

			// Any team other than Blue, including none, is treated as a Red win.
			if (win == TeamType.Blue) {
				// Setting 99 to 0 makes the chosen team the leader before the step change below
				// reads the scores.
				Services.Get<MainGameDataManager>().ChangeTeamScore (TeamType.Blue, 99);
				Services.Get<MainGameDataManager>().ChangeTeamScore (TeamType.Red, 0);
			} else {
				Services.Get<MainGameDataManager>().ChangeTeamScore (TeamType.Blue, 0);
				Services.Get<MainGameDataManager>().ChangeTeamScore (TeamType.Red, 99);
			}

			// The scores are set first so that the server's flow, moved on to PreGameOver (which
			// it sends on to the clients), ends the match with the forced result.
			Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ServerChangeGameStep, GameStep.PreGameOver);

			return null;
		}
	}
}
