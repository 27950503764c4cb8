/*
 * Drives the daily bonus button through events: app-data settings are stored as they arrive, frame
 * time builds up on MainGame_Update, and once a second the HUD gets either one ready signal or the
 * elapsed and needed seconds. A press sends the claim, and these reports pause until
 * Network_ClaimedDailyBonus comes back.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.RB.Data;
using ELNONEX.Utils;

namespace ELNONEX
{
	/// <summary>
	/// Keeps the daily bonus timer: it stores the daily_reward_settings section from app data,
	/// tells the HUD once a second how far the cooldown has run, and sends the claim when the
	/// HUD button is pressed.
	/// </summary>
	public class DailyBonusService
	{
		/// <summary>
		/// Payload of UI_HUD_SetDailyBonusTime.
		/// </summary>
		public class DailyBonusData
		{
			public long passedSeconds;
			public long perClaimSeconds;
		}

		private GameEventListener m_eventListener;
		private float m_timer;
		/// <summary>
		/// Set on a press and cleared only by Network_ClaimedDailyBonus; while it is set, further
		/// presses and the per-second reports are skipped.
		/// </summary>
		private bool m_isClaiming;
		/// <summary>
		/// Makes the ready event fire once per cooldown; it is reset when a claim completes or when
		/// a report finds the bonus not yet ready.
		/// </summary>
		private bool m_wasReady;

		public DailyBonusService()
		{
			m_eventListener = new GameEventListener();
			m_eventListener.ListenForEvent((int)EGameEvents.DailyBonusSettingsUpdated, OnSettingsUpdated);
			m_eventListener.ListenForEvent(EGameEvents.UI_HUD_DailyBonusPressed, OnDailyBonusPressed);
			m_eventListener.ListenForEvent(EGameEvents.Network_ClaimedDailyBonus, OnClaimedDailyBonus);
			m_eventListener.ListenForEvent(EGameEvents.MainGame_Update, OnUpdate);
		}

		public long SecondsSinceLastClaim()
		{
			return DailyBonusController.SecondsSinceLastClaim();
		}

		public long SecsPerClaim()
		{
			return DailyBonusController.SecsPerClaim();
		}

		public bool IsReadyToClaim()
		{
			if (!Services.Has<PlayerManager>() || Services.Get<PlayerManager>().GetLocalPlayer(true) == null
				|| Services.Get<MainGameDataManager>().DailyBonusData == null)
			{
				return false;
			}
			// With 86400 seconds per claim and 86399 elapsed, this gives false; one second later
			// it gives true.
			return SecondsSinceLastClaim() >= SecsPerClaim();
		}

		private EventResult OnSettingsUpdated(object eventData)
		{
			// The cast throws if the event carries any other type.
			Services.Get<MainGameDataManager>().DailyBonusData = (GetAppData.DailyBonusData)eventData;
			return null;
		}

		private EventResult OnDailyBonusPressed(object eventData)
		{
			if (m_isClaiming || !IsReadyToClaim())
			{
				return null;
			}
			m_isClaiming = true;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_HUD_SetDailyBonusIsClaiming, null);
			ClaimDailyBonus.Send();
			return null;
		}

		private EventResult OnClaimedDailyBonus(object eventData)
		{
			m_isClaiming = false;
			m_wasReady = false;
			return null;
		}

		/// <summary>
		/// Runs each frame on MainGame_Update, reporting to the HUD once a second.
		/// </summary>
		private EventResult OnUpdate(object eventData)
		{
			// eventData is taken as the frame's elapsed seconds; the total is later reset to zero
			// rather than reduced by one, so leftover fractions are dropped.
			m_timer += (float)eventData;
			if (m_timer < 1f || m_isClaiming)
			{
				return null;
			}
			m_timer = 0f;

			if (!Services.Has<PlayerManager>() || Services.Get<PlayerManager>().GetLocalPlayer(true) == null
				|| Services.Get<MainGameDataManager>().DailyBonusData == null)
			{
				return null;
			}

			if (IsReadyToClaim())
			{
				if (!m_wasReady)
				{
					m_wasReady = true;
					Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_HUD_SetDailyBonusIsReadyToClaim, true);
				}
			}
			else
			{
				m_wasReady = false;
				DailyBonusData data = new DailyBonusData();
				data.passedSeconds = SecondsSinceLastClaim();
				data.perClaimSeconds = SecsPerClaim();
				Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_HUD_SetDailyBonusTime, data);
			}
			return null;
		}
	}
}
