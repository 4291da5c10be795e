/*
 * Meta module that spreads virtual-currency work across other modules named in its backend data
 * under the keys backend.0, backend.1 and so on. Create builds a list in which each non-dummy
 * module appears once per unit of its weight, then shuffles it. RequestOffers steps through that
 * list round-robin, while RequestCurrencyUpdate walks every entry. The meta module also registers
 * itself as a delegate of each listed module and refires their callbacks under its own identifier,
 * so listeners need to watch only the meta module.
 */
#define HG_PLUGINS_ENABLED
#define HG_VIRTUAL_CURRENCY_MANAGER_ENABLED

#region

using System;
using System.Collections.Generic;

using UnityEngine;

using galrerel;

#endregion

using JSONObject = System.Collections.Hashtable;

namespace miberen
{
    // ---------------------------------------------------------------------------------------------

    [Plugin]
    public class VirtualCurrencyBackendMetaConfig : VirtualCurrencyConnector, VirtualCurrencyManager.Delegate
    {
        #region Fields

        /// <summary>
        /// Module identifiers in shuffled order, each repeated as many times as its weight. It is
        /// filled only by Create.
        /// </summary>
        private List<string> mBackendList;
        /// <summary>
        /// Position of the module that the next RequestOffers call will use. It wraps back to 0 at
        /// the end of the list.
        /// </summary>
        private int mBackendIndex;

        #endregion

        #region Construction

        public VirtualCurrencyBackendMetaConfig(string moduleIdentifier, string moduleType)
            : base(moduleIdentifier, moduleType, String.Empty)
        {
            mBackendIndex = 0;
            mBackendList = new List<string>();
        }

        public static void RegisterPlugin()
        {
            PluginRegistry.RegisterModuleType(new ModuleDescriptor("metaconfig", CreateBackend), typeof(VirtualCurrencyManager));
            PluginRegistry.RegisterPlugin(new PluginDescriptor("VirtualCurrencyBackend-MetaConfig", "2.0.0"));
        }

        public static VirtualCurrencyConnector CreateBackend(string moduleIdentifier, string moduleType)
        {
            return new VirtualCurrencyBackendMetaConfig(moduleIdentifier, moduleType);
        }
        #endregion

        #region VirtualCurrencyConnector

        public override bool Create()
        {
            Dictionary<string, string> backendData = VirtualCurrencyManager.Instance.GetBackendData(ModuleIdentifier);
            List<string> moduleList = new List<string>();
            List<int> moduleWeightList = new List<int>();

            int backendIndex = 0;
            string unusedDefaultString = null;
            // Keys are read in order until the first missing or empty one. If only backend.0 and
            // backend.2 exist, the scan stops after backend.0.
            string backendName = "backend." + backendIndex;
            string backendModuleIdentifier = Utility.GetStringProperty(backendName, backendData, unusedDefaultString);
            while (!string.IsNullOrEmpty(backendModuleIdentifier))
            {
                string moduleType = VirtualCurrencyManager.Instance.GetModuleType(backendModuleIdentifier);
                // Dummy modules are left out of the rotation, but the delegate registration below
                // still applies to them.
                if (!"dummy".Equals(moduleType))
                {
                    moduleList.Add(backendModuleIdentifier);
                    // The weight defaults to 0, and a module with weight 0 never enters the
                    // rotation.
                    moduleWeightList.Add(Utility.GetIntegerProperty(backendModuleIdentifier + ".weight", backendData, 0));
                }

                // Registrierung für Callbacks auf eigener Ebene registrieren
                VirtualCurrencyManager.Instance.AddDelegate(this, backendModuleIdentifier);

                backendIndex++;
                backendName = "backend." + backendIndex;
                backendModuleIdentifier = Utility.GetStringProperty(backendName, backendData, unusedDefaultString);
            }

            for (int i = 0, imax = moduleList.Count; i < imax; ++i)
            {
                // Expands each module by its weight. With weights A=2 and B=1 the list becomes [A,
                // A, B], so each full cycle of three offer requests reaches A twice and B once.
                for (int weight = moduleWeightList[i], j = 0; j < weight; j++)
                {
                    mBackendList.Add(moduleList[i]);
                }
            }

            mBackendIndex = 0;
            if (mBackendList.Count > 0)
            {
                System.Random rng = new System.Random();
                int n = mBackendList.Count;
                // Fisher–Yates shuffle: each pass swaps position n with a random position from 0
                // to n. This varies which module comes first from one run to the next.
                while (n > 1)
                {
                    n--;
                    int k = rng.Next(n + 1);
                    var value = mBackendList[k];
                    mBackendList[k] = mBackendList[n];
                    mBackendList[n] = value;
                }

                return true;
            }

            // Returns false when no listed module is non-dummy with a positive weight, including
            // the case where no backend keys exist.
            return false;
        }

        public override void Init()
        {

        }

        public override void Dispose()
        {

        }

        public override void RequestOffers()
        {
            // Depends on a non-empty list, which is the state Create leaves when it returns true.
            string backendModuleIdentifier = mBackendList[mBackendIndex];
            VirtualCurrencyManager.Instance.RequestOffers(backendModuleIdentifier);

            mBackendIndex++;
            if (mBackendIndex >= mBackendList.Count)
            {
                mBackendIndex = 0;
            }
        }

        public override void RequestCurrencyUpdate()
        {
            // Walks the expanded list, so a module with weight 2 receives two update requests per
            // call.
            for (int i = 0, imax = mBackendList.Count; i < imax; ++i)
            {
                VirtualCurrencyManager.Instance.RequestCurrencyUpdate(mBackendList[i]);
            }
        }

        #endregion

        #region VirtualCurrencyManager.Delegate

        public void OnCurrencyUpdate(string moduleIdentifier, int deltaOfCoins)
        {
            // Refires the update under this module's identifier and drops the source module's
            // identifier. The value goes back as a string and the manager parses it into an int
            // again.
            NativeMessageHandler.FireNativeCallback(VirtualCurrencyManager.Instance.GetReceiverId(), (int)CallbackMethods.CALLBACK_CURRENCY_UPDATE, ModuleIdentifier, new string[] { deltaOfCoins.ToString() });
        }   

        public void OnOfferwallClosed(string moduleIdentifier)
        {
            // Reports the close under the meta module's identifier, whichever listed module
            // actually showed the offerwall.
            NativeMessageHandler.FireNativeCallback(VirtualCurrencyManager.Instance.GetReceiverId(), (int)CallbackMethods.CALLBACK_OFFERWALL_CLOSED, ModuleIdentifier); 
        }
        #endregion
    }
}
