/*
 * Extends the client flow in two ways: a replay screen touch tells the server to skip the replay,
 * and each goal outside a replay is recorded to the Countly service when the scoring car belongs
 * to the local player. Step changes to Preparing and Replay send their events here and then run
 * the base handling.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.Networking.Client;
using static ELNONEX.RB.Enums;

namespace ELNONEX
{
    public class BulletGameClientFlowManager : BaseClientFlowManager
    {
        public BulletGameClientFlowManager() : base()
        {
            m_eventListener.ListenForEvent(EGameEvents.MainGame_ReplayTouchScreen, OnReplyTouchScreen );
            m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, 99 );
        }

        public override void OnCurStateChanged()
        {
            var evtMan = Services.Get<EventManager>();
            switch (m_curStep)
            {
                case GameStep.Preparing:
                    {
                        evtMan.SendEvent(EGameEvents.MainGame_GameReset);
                        break;
                    }
                case GameStep.Replay:
                    {
                        evtMan.SendEvent(EGameEvents.MainGame_ReplayStart);
                        break;
                    }
            }
            base.OnCurStateChanged();
        }

        EventResult OnReplyTouchScreen(object eventData)
        {
            Services.Get<DedicatedClient>().SendSkipReplay();
            return null;
        }

        EventResult OnGoal(object eventData)
        {
			if (m_curStep != GameStep.Replay)
			{
				GameEvents.EventGoalData data = eventData as GameEvents.EventGoalData;
				// A car that cannot be found by the hitting player id is skipped.
				BulletVehicle activeCar = Services.Get<GameVehicleManager>().GetBulletVehicle(data.hitCarPlayerId);
				if (activeCar != null )
				{
					// The car is matched to the local player by comparing its stats name with the
					// profile display name. A car on the goal team counts as a goal, and any other
					// car counts as an own goal.
					if (activeCar.m_StatsData.name == Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().appDisplayName)
					{
						if (activeCar.TeamType == data.GoalTeam)
						{
							Services.Get<ELNONEX.Service.CountlyService>().RecordGoalsScored();
						}
						else
						{
							Services.Get<ELNONEX.Service.CountlyService>().RecordOwnGoalsScored();
						}
					}
				}
			}
            return null;
        }
    }

}
