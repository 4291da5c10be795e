// Stand-in for the analytics service's manager. It keeps the configuration; once initialised,
// GoogleAnalyticsHandler records what the game logs.
namespace galrerel
{
	public class AnalyticsManager : ServiceManager<AnalyticsManager, object>
	{
	}
}
