// Stand-in for the analytics service's manager. It keeps the configuration; the events and screen
// views the game logs are sent nowhere, as no analytics service is on this machine.
namespace galrerel
{
	public class AnalyticsManager : ServiceManager<AnalyticsManager, object>
	{
		public void LogEvent(string category, string action, long value, string moduleIdentifier)
		{
			// No service to send the event to.
		}

		public void LogView(string view, string moduleIdentifier)
		{
			// No service to send the view to.
		}
	}
}
