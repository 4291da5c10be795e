// Stand-in for the analytics service's manager. It keeps the configuration and records the events
// and screen views the game logs, in order; nothing is sent anywhere.
using System.Collections.Generic;

namespace galrerel
{
	public class AnalyticsManager : ServiceManager<AnalyticsManager, object>
	{
		/// <summary>
		/// "category action value" for every event logged.
		/// </summary>
		public List<string> LoggedEvents = new List<string>();

		public List<string> LoggedViews = new List<string>();

		public void LogEvent(string category, string action, long value, string moduleIdentifier)
		{
			LoggedEvents.Add(category + " " + action + " " + value);
		}

		public void LogView(string view, string moduleIdentifier)
		{
			LoggedViews.Add(view);
		}
	}
}
