using System;
using System.Collections.Generic;

using UnityEngine;

using miberen;

namespace galrerel
{
	/// <summary>
	/// Knows the plugins of the build and the module types they offer each manager, and sets the
	/// managers up from the generated configuration.
	/// </summary>
	public static class PluginRegistry
	{
		private static bool sStarted = false;
		private static List<PluginDescriptor> sPlugins = new List<PluginDescriptor>();
		private static Dictionary<Type, List<ModuleDescriptor>> sModuleTypes = new Dictionary<Type, List<ModuleDescriptor>>();

		public static void RegisterPlugin(PluginDescriptor plugin)
		{
			sPlugins.Add(plugin);
		}

		public static void RegisterModuleType(ModuleDescriptor module, Type managerType)
		{
			List<ModuleDescriptor> modules;
			if (!sModuleTypes.TryGetValue(managerType, out modules))
			{
				modules = new List<ModuleDescriptor>();
				sModuleTypes.Add(managerType, modules);
			}
			modules.Add(module);
		}

		/// <summary>
		/// Null when no plugin offers the module type to this manager.
		/// </summary>
		public static ModuleDescriptor GetModuleDescriptor(Type managerType, string moduleType)
		{
			List<ModuleDescriptor> modules;
			if (sModuleTypes.TryGetValue(managerType, out modules))
			{
				for (int i = 0; i < modules.Count; ++i)
				{
					if (modules[i].ModuleType == moduleType)
					{
						return modules[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Registers the plugins of this build, then reads every manager's configuration. The splash
		/// scene and LibraryDelegate both start the registry; only the first call does the work.
		/// </summary>
		public static void Startup()
		{
			if (sStarted)
			{
				return;
			}
			sStarted = true;

			// The plugins of this build. The Java backends (sponsorpay, supersonic) belong to the
			// Android build, so their module types stay unregistered here and those modules get the
			// dummy.
			SocialGamingManager.RegisterPlugin();
			VirtualCurrencyManager.RegisterPlugin();
			VirtualCurrencyBackendMetaConfig.RegisterPlugin();
			DialogManager.RegisterPlugin();
			DialogBackendRateMe.RegisterPlugin();
			InterstitialManager.RegisterPlugin();

			GeneratedPluginConfigurations.readCoreFrameworkConfiguration();
			GeneratedPluginConfigurations.readAdManagerConfiguration();
			GeneratedPluginConfigurations.readAnalyticsManagerConfiguration();
			GeneratedPluginConfigurations.readBillingManagerConfiguration();
			GeneratedPluginConfigurations.readDialogManagerConfiguration();
			GeneratedPluginConfigurations.readExpansionFileManagerConfiguration();
			GeneratedPluginConfigurations.readInterstitialManagerConfiguration();
			GeneratedPluginConfigurations.readMoreGamesManagerConfiguration();
			GeneratedPluginConfigurations.readSocialGamingManagerConfiguration();
			GeneratedPluginConfigurations.readVirtualCurrencyManagerConfiguration();
		}

		public static void DumpRegistry()
		{
			for (int i = 0; i < sPlugins.Count; ++i)
			{
				Debug.Log("Plugin " + sPlugins[i].Name + " " + sPlugins[i].Version + " " + sPlugins[i].Description);
			}
			foreach (KeyValuePair<Type, List<ModuleDescriptor>> entry in sModuleTypes)
			{
				for (int i = 0; i < entry.Value.Count; ++i)
				{
					Debug.Log("Module type " + entry.Value[i].ModuleType + " for " + entry.Key.Name);
				}
			}
		}
	}
}
