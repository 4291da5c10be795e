/*
 * Abstract base for virtual-currency backends. The enum values are the message identifiers that
 * VirtualCurrencyManager casts incoming native messages to. The two request methods return
 * nothing, so their results arrive later as those callbacks.
 */
#define HG_PLUGINS_ENABLED
#define HG_VIRTUAL_CURRENCY_MANAGER_ENABLED

#region


using UnityEngine;

using galrerel;

#endregion

namespace miberen
{
    // -----------------------------------------------------------------------
    // Abstract connector class between VirtualCurrencyManager and any native classes
    public abstract class VirtualCurrencyConnector : AbstractBackendConnector
    {
        #region Constants

        /// <summary>
        /// Callback methods sent from native framework
        /// </summary>
        public enum CallbackMethods
        {
            /// <summary>
            /// These integers must match the ones that native code, the dummy connector and the
            /// meta connector fire, or messages will go unhandled.
            /// </summary>
            CALLBACK_OFFERWALL_CLOSED = 0,
            CALLBACK_CURRENCY_UPDATE = 1
        }

        #endregion

        #region Construction

        public VirtualCurrencyConnector(string moduleIdentifier, string moduleType, string moduleClass)
            : base(moduleIdentifier, moduleType, moduleClass) { }

        #endregion

        #region Connector connectivity

        public abstract void RequestOffers();
        public abstract void RequestCurrencyUpdate();

        #endregion
    }
}
