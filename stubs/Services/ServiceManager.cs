// Stand-in for what the framework's service managers (ads, billing, analytics, more games,
// expansion files) share: the modules the configuration names, their backend data and the
// delegates the game adds. No service stands behind them on this machine; each stand-in answers
// as its file says.
using System;
using System.Collections.Generic;

namespace galrerel
{
	public abstract class ServiceManager<TManager, TDelegate> where TManager : ServiceManager<TManager, TDelegate>, new()
	{
		public class Module
		{
			public Module(string identifier)
			{
				Identifier = identifier;
				BackendData = new Dictionary<string, string>();
			}

			public string Identifier { get; private set; }
			public Dictionary<string, string> BackendData { get; private set; }
		}

		private static TManager sInstance = null;

		protected List<Module> mModules = new List<Module>();
		protected List<TDelegate> mDelegates = new List<TDelegate>();

		public static TManager Instance
		{
			get
			{
				if (sInstance == null)
				{
					sInstance = new TManager();
				}
				return sInstance;
			}
		}

		public bool IsInitialized { get; private set; }

		/// <summary>
		/// platform is the framework's Platform value the module is meant for; the stand-in takes the
		/// module whatever it names.
		/// </summary>
		public void CreateModule(string moduleIdentifier, string moduleType, Enum platform)
		{
			mModules.Add(new Module(moduleIdentifier));
		}

		/// <summary>
		/// Null for a module never created; a null identifier names the first module.
		/// </summary>
		public Module GetModule(string moduleIdentifier)
		{
			if (moduleIdentifier == null)
			{
				return mModules.Count > 0 ? mModules[0] : null;
			}
			return mModules.Find(module => module.Identifier == moduleIdentifier);
		}

		public void SetBackendData(string moduleIdentifier, string key, string value)
		{
			GetModule(moduleIdentifier).BackendData[key] = value;
		}

		public void AddDelegate(TDelegate managerDelegate)
		{
			mDelegates.Add(managerDelegate);
		}

		public void Init()
		{
			IsInitialized = true;
		}
	}
}
