using System;

using miberen;

namespace galrerel
{
	/// <summary>
	/// A module type a plugin offers to a manager, e.g. "metaconfig", with the function that builds
	/// the connector of a module of that type from the module's name and type.
	/// </summary>
	public class ModuleDescriptor
	{
		private Func<string, string, AbstractBackendConnector> mCreateBackend;

		public ModuleDescriptor(string moduleType, Func<string, string, AbstractBackendConnector> createBackend)
		{
			ModuleType = moduleType;
			mCreateBackend = createBackend;
		}

		public string ModuleType { get; private set; }

		public AbstractBackendConnector CreateBackend(string moduleIdentifier, string moduleType)
		{
			return mCreateBackend(moduleIdentifier, moduleType);
		}
	}
}
