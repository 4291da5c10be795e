using System.Collections.Generic;

using UnityEngine;

namespace miberen
{
	/// <summary>
	/// Base of every backend connector: one module of a manager, with the module's name, its type
	/// and, for native backends, the class that implements it on the native side.
	/// </summary>
	public abstract class AbstractBackendConnector
	{
		public AbstractBackendConnector(string moduleIdentifier, string moduleType, string moduleClass)
		{
			ModuleIdentifier = moduleIdentifier;
			ModuleType = moduleType;
			ModuleClass = moduleClass;
		}

		public string ModuleIdentifier { get; private set; }

		/// <summary>
		/// "dummy" for the dummy backends, which managers and meta modules tell apart by it.
		/// </summary>
		public string ModuleType { get; private set; }

		public string ModuleClass { get; private set; }

		/// <summary>
		/// False tells the manager the backend cannot run; the module then gets the dummy.
		/// </summary>
		public abstract bool Create();

		public abstract void Init();

		public abstract void Dispose();

		/// <summary>
		/// Backend data travels to Java as a java.util.HashMap of the same keys and values.
		/// </summary>
		protected AndroidJavaObject convertDictionary(Dictionary<string, string> dictionary)
		{
			AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap");
			foreach (KeyValuePair<string, string> entry in dictionary)
			{
				map.Call<AndroidJavaObject>("put", entry.Key, entry.Value);
			}
			return map;
		}
	}
}
