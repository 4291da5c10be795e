/*
 * Registers the "sponsorpay" module type with VirtualCurrencyManager and publishes this plugin's
 * descriptor. The factory returns a Java connector bound to this backend's Java class name, so all
 * behaviour lives in the Java connector and the Java side.
 */
#define HG_PLUGINS
#define HG_VC_SPONSORPAYBACKEND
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
    // ---------------------------------------------------------------------------------------------

    [Plugin]
    public class VirtualCurrencyBackendSponsorpay
    {
        #region Construction

        public static void RegisterPlugin()
        {
            PluginRegistry.RegisterModuleType(new ModuleDescriptor("sponsorpay", CreateBackend), typeof(VirtualCurrencyManager));
            PluginRegistry.RegisterPlugin(new PluginDescriptor("VirtualCurrencyBackend-Sponsorpay", "2.0.0"));
        }

        public static VirtualCurrencyConnector CreateBackend(string moduleIdentifier, string moduleType)
        {
            // Every sponsorpay module shares the Java connector's static class handle; only the
            // module class string differs.
            return new VirtualCurrencyConnectorJava(moduleIdentifier, moduleType, "com.hg.framework.VirtualCurrencyBackendSponsorpay");
        }

        #endregion
    }
}
