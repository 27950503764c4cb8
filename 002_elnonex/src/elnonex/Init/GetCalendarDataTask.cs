/*
 * Requests calendar data with a callback instead of an event listener, stores the result in
 * CalendarService and completes. The callback has no error branch: whatever dictionary it
 * receives, null included, is passed on and the task completes.
 */
using System.Collections.Generic;
using ELNONEX.Init;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.Init
{
	public class GetCalendarDataTask : StartupTask
	{
		public GetCalendarDataTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public GetCalendarDataTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			new GetCalendarDataRequest().Send(OnGetCalendarFinish);
		}
		
		protected override void OnReset() { }
		
		protected override bool OnUpdate()
		{
			return state == TaskState.Completed;
		}
		
		protected override void OnDestroy()
		{

		}
		
		private void OnGetCalendarFinish(Dictionary<string, List<GetCalendarDataRequest.CalendarData>> data)
		{
			Services.Get<CalendarService>().SetData(data);
			ChangeState(TaskState.Completed);
		}
	}
}
