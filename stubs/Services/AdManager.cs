// Stand-in for the banner ad service's manager. It keeps the configuration and the game's
// delegate; no ad network stands behind it, no banner ever arrives, so it sends no callbacks.
namespace galrerel
{
	public class AdManager : ServiceManager<AdManager, AdManager.Delegate>
	{
		public interface Delegate
		{
		}
	}
}
