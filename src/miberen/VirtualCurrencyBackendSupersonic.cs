/*
 * Registers the "supersonic" module type with VirtualCurrencyManager together with a plugin
 * descriptor. Its factory creates a Java connector bound to this backend's Java class name.
 */
#define HG_PLUGINS
#define HG_SS_BACKEND
#define HG_ADS_MANAGER
#define HG_PLUGINS_ENABLED
#define HG_ADS_MANAGER_ENABLED
#define HG_ANDROID
#define HG_JAVA_1_0

#region


using galrerel;

#endregion

namespace miberen
{
    [Plugin]
    public class VirtualCurrencyBackendSupersonic
    {
        #region Construction

        public static void RegisterPlugin()
        {
            PluginRegistry.RegisterModuleType(new ModuleDescriptor("supersonic", CreateBackend), typeof(VirtualCurrencyManager));
            PluginRegistry.RegisterPlugin(new PluginDescriptor("VirtualCurrencyBackend-Supersonic", "2.0.0"));
		}

        public static VirtualCurrencyConnector CreateBackend(string moduleIdentifier, string moduleType)
        {
            // The module class string is what the Java create call receives to select this
            // backend.
            return new VirtualCurrencyConnectorJava(moduleIdentifier, moduleType, "com.hg.framework.VirtualCurrencyBackendSupersonic");
        }

        #endregion
    }
}
