/*
 * Routes virtual-currency requests to the connector registered under a module identifier, and fans
 * native callbacks out to the delegates registered for that same module. Requests are dropped
 * silently until the manager is initialized, or when GetModule finds no connector for the
 * identifier. Incoming native messages carry an integer identifier that is cast to
 * VirtualCurrencyConnector.CallbackMethods. A currency update parses its first argument into an
 * amount, while offerwall closed passes on only the module identifier. When a dummy connector is
 * wanted, the manager supplies VirtualCurrencyBackendDummy.
 */
#define HG_PLUGINS
#define HG_VIRTUAL_CURRENCY_MANAGER

#region

using System;
using System.Collections.Generic;

using miberen;

#endregion

namespace galrerel
{
	// -----------------------------------------------------------------------------------------------------------------
	
	[Plugin]
    public class VirtualCurrencyManager : AbstractManager<VirtualCurrencyManager, VirtualCurrencyConnector, VirtualCurrencyManager.Delegate>, INativeMessageReceiver
	{
	    #region Construction

	    public VirtualCurrencyManager()
		{
		}

		public static void RegisterPlugin()
		{
			// Registers this manager's plugin descriptor, which pairs a name with a version
			// string.
			PluginRegistry.RegisterPlugin(new PluginDescriptor("VirtualCurrencyManager", "2.0.0"));
		}
		
		#endregion

        #region VirtualCurrencyManager

        /// <summary>
        /// A null moduleIdentifier is passed unchanged to GetModule, so which connector it resolves
        /// to is decided by the base manager.
        /// </summary>
        public void RequestOffers(string moduleIdentifier = null)
        {
            if (IsInitialized)
            {
                VirtualCurrencyConnector connector = GetModule(moduleIdentifier);
                if (connector != null)
                {
                    connector.RequestOffers();
                }
            }
        }

        public void RequestCurrencyUpdate(string moduleIdentifier = null)
        {
            if (IsInitialized)
            {
                VirtualCurrencyConnector connector = GetModule(moduleIdentifier);
                if (connector != null)
                {
                    connector.RequestCurrencyUpdate();
                }
            }
        }

        #endregion

        #region AbstractManager

        protected override VirtualCurrencyConnector CreateDummyConnector(string moduleIdentifier)
		{
            return new VirtualCurrencyBackendDummy(moduleIdentifier);
		}

        public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData)
        {
            // Message identifiers outside the enum match no case and are ignored.
            VirtualCurrencyConnector.CallbackMethods method = (VirtualCurrencyConnector.CallbackMethods)messageIdentifier;
            switch (method)
            {
                case VirtualCurrencyConnector.CallbackMethods.CALLBACK_CURRENCY_UPDATE:
                    {
                        // The first argument must be present and numeric. For example, "25" gives
                        // 25, while a missing or non-numeric argument makes int.Parse throw before
                        // any delegate is called.
                        int amount = int.Parse(messageArguments[0]);
                        List<Delegate> delegates = GetDelegates(moduleIdentifier);
                        // Each delegate registered for this module identifier receives the same
                        // parsed amount, in list order.
                        for (int i = 0, imax = delegates.Count; i < imax; ++i)
                        {
                            delegates[i].OnCurrencyUpdate(moduleIdentifier, amount);
                        }
                    }
                    break;

                case VirtualCurrencyConnector.CallbackMethods.CALLBACK_OFFERWALL_CLOSED:
                    {
                        List<Delegate> delegates = GetDelegates(moduleIdentifier);
                        for (int i = 0, imax = delegates.Count; i < imax; ++i)
                        {
                            delegates[i].OnOfferwallClosed(moduleIdentifier);
                        }
                    }
                    break;
            }
        }

        #endregion
        
		// -------------------------------------------------------------------------------------------------------------
	    #region VirtualCurrencyManager.Delegate

		public interface Delegate 
		{
            /// <summary>
            /// Receives the amount parsed from the first argument of the native currency-update
            /// message.
            /// </summary>
            void OnCurrencyUpdate(string moduleIdentifier, int deltaCoins);
            void OnOfferwallClosed(string moduleIdentifier);
		}

		#endregion
	}
}
