/*
 * Loads the garage during startup. It requests the base inventory and the chest inventory, plus
 * the trail, topper, wheel, explosion and skill card inventories. Six replies are counted: the
 * Network_GotGarage reply plus one Done event per item kind. When all six are counted it sends an
 * analytics finish and completes. No popup is shown; a reply that fails its check is ignored and
 * the task keeps running.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.Utils;


namespace ELNONEX.Init
{
	public class GetGarageDataStartupTask : StartupTask
	{
		private EventListener m_listener;
		/// <summary>
		/// Set only by this initializer, not in OnStart. Each counted reply decrements it once, so
		/// six replies take it to 0.
		/// </summary>
		private int m_loadCount = 6;
		
		public GetGarageDataStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public GetGarageDataStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<CountlyService>().SendResourcesCheckingStart("garage");
			
			m_listener = new EventListener();
			m_listener.ListenForEvent(EGameEvents.Network_GotGarage, OnGotInventory);

			GetInventory.Send();
			GetChestInventory.Send();
			
			m_listener.ListenForEvent(EGameEvents.Network_GotTrailInventoryDone, OnGotTrailInventoryDone);
			m_listener.ListenForEvent(EGameEvents.Network_GotTopperInventoryDone, OnGotTopperInventoryDone);
			m_listener.ListenForEvent(EGameEvents.Network_GotWheelInventoryDone, OnGotWheelInventoryDone);
			m_listener.ListenForEvent(EGameEvents.Network_GotExplosionInventoryDone, OnGotExplosionInventoryDone);
			m_listener.ListenForEvent(EGameEvents.Network_GotSkillCardInventoryDone, OnGotSkillCardInventoryDone);
			
			// The per-kind caches are cleared before their requests are sent. Each Done handler
			// then counts only when its service's data is non-null.
			Services.Get<GarageService>().ClearTrailData();
			Services.Get<GarageService>().ClearTopperData();
			Services.Get<GarageService>().ClearWheelData();
			Services.Get<GarageService>().ClearExplosionData();
			Services.Get<SkillCardService>().ClearSkillCardData();
			
			GetAllTrailInventory.Send(0);
			GetAllTopperInventory.Send(0);
			GetAllWheelInventory.Send(0);
			GetAllExplosionInventory.Send(0);
			GetAllSkillCardsInventory.Send(0);
		}
		
		private EventResult OnGotInventory(object evtData)
		{
			// A null garage payload is not counted, so the task waits, without error, for a later
			// non-null one.
			if (evtData != null) {
				CheckComplete();
			}
			return null;
		}

		private EventResult OnGotTrailInventoryDone(object evtData)
		{
			if (Services.Get<GarageService>().TrailData != null)
			{
				CheckComplete();
			}
			return null;
		}
		
		private EventResult OnGotTopperInventoryDone(object evtData)
		{
			if (Services.Get<GarageService>().TopperData != null)
			{
				CheckComplete();
			}
			return null;
		}
		
		private EventResult OnGotWheelInventoryDone(object evtData)
		{
			if (Services.Get<GarageService>().WheelData != null)
			{
				CheckComplete();
			}
			return null;
		}
		
		private EventResult OnGotExplosionInventoryDone(object evtData)
		{
			if (Services.Get<GarageService>().ExplosionData != null)
			{
				CheckComplete();
			}
			return null;
		}

		private EventResult OnGotSkillCardInventoryDone(object evtData)
		{
			if (Services.Get<SkillCardService>().SkillCardData != null)
			{
				CheckComplete();
			}
			return null;
		}

		private void CheckComplete()
		{
			// Example: after five counted replies the count is 1. The sixth makes it 0, which
			// sends the garage finish and completes the task.
			--m_loadCount;
			if (m_loadCount <= 0)
			{
				Services.Get<CountlyService>().SendResourcesCheckingFinish("garage");
				ChangeState(TaskState.Completed);
			}
		}
		
		protected override void OnReset() { }
		
		protected override bool OnUpdate()
		{
			return state == TaskState.Completed;
		}
		
		protected override void OnDestroy()
		{
			if (m_listener != null)
			{
				m_listener.Destroy();
				m_listener = null;
			}
		}
	}
}
