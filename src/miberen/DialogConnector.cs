using galrerel;

namespace miberen
{
	/// <summary>
	/// Abstract connector class between DialogManager and any native classes
	/// </summary>
	public abstract class DialogConnector : AbstractBackendConnector
	{
		public DialogConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) { }

		/// <summary>
		/// True when the backend wants its dialog shown now, e.g. once the rate-me timeout ran out.
		/// </summary>
		public abstract bool CheckShowDialog(DialogManager.RequestType requestType);

		/// <summary>
		/// Button 0 accepts the dialog, button 1 declines it.
		/// </summary>
		public abstract void SendDialogButtonPressed(int buttonIndex);
	}
}
