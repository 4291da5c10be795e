// Stand-in for the app store's expansion-file service. All of the game's data is in place on this
// machine, so no expansion file is missing and none is downloaded: the check reports the files
// available. No licence key is checked or made.
namespace galrerel
{
	public class ExpansionFileManager : ServiceManager<ExpansionFileManager, ExpansionFileManager.Delegate>
	{
		public interface Delegate
		{
			void OnExpansionFileAvailable(string moduleIdentifier);
		}

		public void CheckForExpansionFiles()
		{
			string moduleIdentifier = GetModule(null).Identifier;
			for (int i = 0; i < mDelegates.Count; ++i)
			{
				mDelegates[i].OnExpansionFileAvailable(moduleIdentifier);
			}
		}
	}
}
