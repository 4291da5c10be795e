// Stand-in for the analytics service as the game logs to it. Events and views are recorded in
// order, and nothing is sent anywhere.
using System.Collections.Generic;

using galrerel;

public static class GoogleAnalyticsHandler
{
	/// <summary>
	/// "CATEGORY action value" for every event logged.
	/// </summary>
	public static List<string> LoggedEvents = new List<string>();

	public static List<string> LoggedViews = new List<string>();

	/// <summary>
	/// Analytics is there once its manager has been initialised.
	/// </summary>
	public static bool IsAnalyticsAvailable()
	{
		return AnalyticsManager.Instance.IsInitialized;
	}

	public static void LogEvent(string category, string action, long value)
	{
		LoggedEvents.Add(category + " " + action + " " + value);
	}

	public static void LogView(string view)
	{
		LoggedViews.Add(view);
	}
}
