/*
 * Forwards tagged log messages to a Manager built and initialized in Start, sending each as one
 * "tag:msg" broadcast string.
 */
namespace ri.logboy
{
	public class LogboyManager : ManagerComponent<LogboyManager>
	{
        private Manager manager;

        public LogboyManager()
        {
        }

        private void Start()
		{
            manager = new Manager(null);
            manager.init();
        }

		private void Update()
		{
		}

        public void LogMessage(string tag, string msg)
        {
            // Relies on Start having run first, since manager is only assigned there.
            manager.BroadcastMessage(tag + ":" + msg);
        }
    }
}
