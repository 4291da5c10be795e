using galrerel;

/// <summary>
/// The game's events and screen views go to the analytics service only while the player allows
/// it (Config.AllowGoogleAnalytics, asked on the first start).
/// </summary>
public static class GoogleAnalyticsHandler
{
    private const string MODULE_IDENTIFIER = "GoogleAnalytics";

    /// <summary>
    /// Analytics is there once its manager has been initialised.
    /// </summary>
    public static bool IsAnalyticsAvailable()
    {
        return AnalyticsManager.Instance.IsInitialized;
    }

    public static void LogEvent(string category, string action, long value = 0)
    {
        if (Config.AllowGoogleAnalytics)
        {
            AnalyticsManager.Instance.LogEvent(category, action, value, MODULE_IDENTIFIER);
        }
    }

    public static void LogView(string view)
    {
        if (Config.AllowGoogleAnalytics)
        {
            AnalyticsManager.Instance.LogView(view, MODULE_IDENTIFIER);
        }
    }
}
