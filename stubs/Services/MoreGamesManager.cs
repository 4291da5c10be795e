// Stand-in for the more-games (cross-promotion) service. Its page is not on this machine, so
// showing it goes straight on as if the player had pressed play.
namespace galrerel
{
	public class MoreGamesManager : ServiceManager<MoreGamesManager, MoreGamesManager.Delegate>
	{
		public interface Delegate
		{
			void OnPlayButtonClicked(string moduleIdentifier);
		}

		public void DisplayMoreGames(string moduleIdentifier)
		{
			for (int i = 0; i < mDelegates.Count; ++i)
			{
				mDelegates[i].OnPlayButtonClicked(moduleIdentifier);
			}
		}
	}
}
