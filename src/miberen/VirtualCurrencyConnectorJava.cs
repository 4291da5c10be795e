/*
 * Android virtual-currency connector that forwards each call to a static method of one Java class,
 * passing ModuleIdentifier first. It follows the same shared-handle and live-counter pattern as
 * the social gaming Java connector but keeps its own static fields. configure runs with the
 * VirtualCurrencyManager receiver id whenever the counter is zero at construction.
 */
#define HG_PLUGINS
#define HG_VC_SPONSORPAYBACKEND
#define HG_ADS_MANAGER
#define HG_PLUGINS_ENABLED
#define HG_ADS_MANAGER_ENABLED
#define HG_ANDROID
#define HG_JAVA_1_0

#region

using UnityEngine;

using galrerel;

#endregion

namespace miberen
{
    /// <summary>Connector class between native virtual currency backends and VirtualCurrencyManager.</summary>
    internal class VirtualCurrencyConnectorJava : VirtualCurrencyConnector
    {
        #region Fields

        private static AndroidJavaClass sManagerClass = null;
        private static int sConnectorCount = 0;

        #endregion

        #region Construction

        public VirtualCurrencyConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
            : base(moduleIdentifier, moduleType, moduleClass)
        {
            ConfigureStaticData();
        }

        public static void ConfigureStaticData()
        {
            if (sManagerClass == null)
            {
                // Created once and then shared by every instance, such as the sponsorpay and
                // supersonic modules.
                sManagerClass = new AndroidJavaClass("com.hg.framework.VirtualCurrencyManager");
            }

            if (sConnectorCount == 0)
            {
                // Runs whenever the live count is zero, including again after every earlier
                // connector has been disposed.
                sManagerClass.CallStatic("configure", VirtualCurrencyManager.Instance.GetReceiverId());
            }

            sConnectorCount++;
        }

        public static void DisposeStaticData()
        {
            // Each Dispose decrements the count once; the class handle is kept.
            sConnectorCount--;
        }

        #endregion

        #region VirtualCurrencyConnector

        public override bool Create()
        {
            // The Java side receives the module's class name and its converted backend settings,
            // and its boolean result tells whether the module was created.
            return sManagerClass.CallStatic<bool>("create", ModuleIdentifier, ModuleClass, convertDictionary(VirtualCurrencyManager.Instance.GetBackendData(ModuleIdentifier)));
        }

        public override void Init()
        {
            sManagerClass.CallStatic("init", ModuleIdentifier);
        }

        public override void Dispose()
        {
            sManagerClass.CallStatic("dispose", ModuleIdentifier);
            DisposeStaticData();
        }
        
        public override void RequestOffers()
        {
            sManagerClass.CallStatic("requestOffers", ModuleIdentifier);
        }

        public override void RequestCurrencyUpdate()
        {
            sManagerClass.CallStatic("requestCurrencyUpdate", ModuleIdentifier);
        }

        #endregion
    }
}
