using System.Collections.Generic;

using UnityEngine;

using galrerel;

namespace miberen
{
	/// <summary>
	/// Base of the service managers. The configuration names the modules of a manager with their
	/// type and backend data; Init then creates one connector per module through the module types
	/// the plugins registered, and a module whose type no plugin of this build registered gets the
	/// manager's dummy backend. Native callbacks come back through NativeMessageHandler.
	/// </summary>
	public abstract class AbstractManager<TManager, TConnector, TDelegate> : INativeMessageReceiver
		where TManager : AbstractManager<TManager, TConnector, TDelegate>, new()
		where TConnector : AbstractBackendConnector
		where TDelegate : class
	{
		private static TManager sInstance = null;

		/// <summary>
		/// Module names in the order they were created; Init creates the connectors in this order,
		/// so a meta module sees the connectors of the modules named before it.
		/// </summary>
		private List<string> mModuleIdentifiers = new List<string>();
		private Dictionary<string, string> mModuleTypes = new Dictionary<string, string>();
		private Dictionary<string, Dictionary<string, string>> mBackendData = new Dictionary<string, Dictionary<string, string>>();
		private Dictionary<string, TConnector> mConnectors = new Dictionary<string, TConnector>();
		/// <summary>
		/// Delegates added without a module identifier are kept under the empty string and hear every
		/// module.
		/// </summary>
		private Dictionary<string, List<TDelegate>> mDelegates = new Dictionary<string, List<TDelegate>>();
		private int mReceiverId;

		protected AbstractManager()
		{
			mReceiverId = NativeMessageHandler.RegisterReceiver(this);
		}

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

		/// <summary>
		/// True once Init has created the connectors.
		/// </summary>
		public bool IsInitialized { get; private set; }

		public int GetReceiverId()
		{
			return mReceiverId;
		}

		public void CreateModule(string moduleIdentifier, string moduleType, Platform platform)
		{
			if (!mModuleTypes.ContainsKey(moduleIdentifier))
			{
				mModuleIdentifiers.Add(moduleIdentifier);
			}
			mModuleTypes[moduleIdentifier] = moduleType;
		}

		/// <summary>
		/// A later value for the same key replaces the earlier one. Backends read their data when
		/// they are created, so values set after Init reach no backend.
		/// </summary>
		public void SetBackendData(string moduleIdentifier, string key, string value)
		{
			GetBackendData(moduleIdentifier)[key] = value;
		}

		public Dictionary<string, string> GetBackendData(string moduleIdentifier)
		{
			Dictionary<string, string> backendData;
			if (!mBackendData.TryGetValue(moduleIdentifier, out backendData))
			{
				backendData = new Dictionary<string, string>();
				mBackendData.Add(moduleIdentifier, backendData);
			}
			return backendData;
		}

		/// <summary>
		/// Once the connector exists this is its type, so a module left to the dummy reads "dummy";
		/// before Init it is the configured type, and null for a module never created.
		/// </summary>
		public string GetModuleType(string moduleIdentifier)
		{
			TConnector connector;
			if (mConnectors.TryGetValue(moduleIdentifier, out connector))
			{
				return connector.ModuleType;
			}
			string moduleType;
			mModuleTypes.TryGetValue(moduleIdentifier, out moduleType);
			return moduleType;
		}

		/// <summary>
		/// A null identifier names the manager's first module. Null comes back before Init and for an
		/// unknown module.
		/// </summary>
		public TConnector GetModule(string moduleIdentifier)
		{
			if (moduleIdentifier == null)
			{
				if (mModuleIdentifiers.Count == 0)
				{
					return null;
				}
				moduleIdentifier = mModuleIdentifiers[0];
			}
			TConnector connector;
			mConnectors.TryGetValue(moduleIdentifier, out connector);
			return connector;
		}

		/// <summary>
		/// Without a module identifier the delegate hears every module. Adding a delegate twice for
		/// the same module keeps one entry.
		/// </summary>
		public void AddDelegate(TDelegate managerDelegate, string moduleIdentifier = null)
		{
			string key = moduleIdentifier ?? string.Empty;
			List<TDelegate> delegates;
			if (!mDelegates.TryGetValue(key, out delegates))
			{
				delegates = new List<TDelegate>();
				mDelegates.Add(key, delegates);
			}
			if (!delegates.Contains(managerDelegate))
			{
				delegates.Add(managerDelegate);
			}
		}

		/// <summary>
		/// A new list of the delegates that hear the module: those added for every module first, then
		/// those added for this one.
		/// </summary>
		public List<TDelegate> GetDelegates(string moduleIdentifier)
		{
			List<TDelegate> result = new List<TDelegate>();
			List<TDelegate> delegates;
			if (mDelegates.TryGetValue(string.Empty, out delegates))
			{
				result.AddRange(delegates);
			}
			if (moduleIdentifier != null && mDelegates.TryGetValue(moduleIdentifier, out delegates))
			{
				result.AddRange(delegates);
			}
			return result;
		}

		/// <summary>
		/// Creates and starts the connector of every module. A module whose type has no registered
		/// backend, or whose backend refuses to start, gets the dummy.
		/// </summary>
		public void Init()
		{
			for (int i = 0, imax = mModuleIdentifiers.Count; i < imax; ++i)
			{
				string moduleIdentifier = mModuleIdentifiers[i];
				string moduleType = mModuleTypes[moduleIdentifier];

				TConnector connector = null;
				ModuleDescriptor descriptor = PluginRegistry.GetModuleDescriptor(typeof(TManager), moduleType);
				if (descriptor != null)
				{
					connector = (TConnector)descriptor.CreateBackend(moduleIdentifier, moduleType);
				}
				if (connector == null || !connector.Create())
				{
					connector = CreateDummyConnector(moduleIdentifier);
					connector.Create();
				}
				mConnectors[moduleIdentifier] = connector;
				connector.Init();
			}
			IsInitialized = true;
		}

		protected abstract TConnector CreateDummyConnector(string moduleIdentifier);

		/// <summary>
		/// Managers that take callbacks override this; any other message is only logged.
		/// </summary>
		public virtual void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData)
		{
			Debug.LogWarning(typeof(TManager).Name + " takes no native message " + messageIdentifier + " (module " + moduleIdentifier + ")");
		}
	}
}
