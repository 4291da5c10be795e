#define HG_PLUGINS_ENABLED
#define HG_VIRTUAL_CURRENCY_MANAGER_ENABLED

#region

using System;

using galrerel;

#endregion

namespace miberen
{
    // -----------------------------------------------------------------------
    public class VirtualCurrencyBackendDummy : VirtualCurrencyConnector
    {
        #region Construction

        public VirtualCurrencyBackendDummy(string moduleIdentifier) : base(moduleIdentifier, "dummy", String.Empty) {}

        #endregion

        #region VirtualCurrencyConnector

        public override bool Create()
        {
            return true;
        }

        public override void Init()
        {

        }

        public override void Dispose()
        {

        }

        public override void RequestOffers()
        {
            // The callback goes through VirtualCurrencyManager.OnNativeMessageReceived, which
            // notifies the delegates registered for this module.
            NativeMessageHandler.FireNativeCallback(VirtualCurrencyManager.Instance.GetReceiverId(), (int)CallbackMethods.CALLBACK_OFFERWALL_CLOSED, ModuleIdentifier);                        
        }

        public override void RequestCurrencyUpdate()
        {

        }

        #endregion
    }
}
