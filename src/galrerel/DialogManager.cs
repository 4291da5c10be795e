using miberen;

namespace galrerel
{
	/// <summary>
	/// Asks the dialog backends (rate-me, social page) whether their dialog is due and tells them
	/// which button the player pressed in the game's own popup.
	/// </summary>
	[Plugin]
	public class DialogManager : AbstractManager<DialogManager, DialogConnector, DialogManager.Delegate>, INativeMessageReceiver
	{
		public enum RequestType
		{
			DIALOG_REQUEST_TYPE_DEFAULT = 0
		}

		public static void RegisterPlugin()
		{
			PluginRegistry.RegisterPlugin(new PluginDescriptor("DialogManager", "2.0.0"));
		}

		/// <summary>
		/// False before Init and for an unknown module.
		/// </summary>
		public bool CheckShowDialog(RequestType requestType, string moduleIdentifier = null)
		{
			if (IsInitialized)
			{
				DialogConnector connector = GetModule(moduleIdentifier);
				if (connector != null)
				{
					return connector.CheckShowDialog(requestType);
				}
			}
			return false;
		}

		public void SendDialogButtonPressed(int buttonIndex, string moduleIdentifier = null)
		{
			if (IsInitialized)
			{
				DialogConnector connector = GetModule(moduleIdentifier);
				if (connector != null)
				{
					connector.SendDialogButtonPressed(buttonIndex);
				}
			}
		}

		protected override DialogConnector CreateDummyConnector(string moduleIdentifier)
		{
			return new DialogBackendDummy(moduleIdentifier);
		}

		/// <summary>
		/// The dialog backends send no callbacks.
		/// </summary>
		public interface Delegate
		{
		}
	}
}
