using galrerel;

namespace miberen
{
	/// <summary>
	/// Dialog backend of a module whose backend is not in this build. No dialog stands behind it,
	/// so it never asks to be shown and a pressed button goes nowhere.
	/// </summary>
	public class DialogBackendDummy : DialogConnector
	{
		public DialogBackendDummy(string moduleIdentifier) : base(moduleIdentifier, "dummy", string.Empty) {}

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

		public override bool CheckShowDialog(DialogManager.RequestType requestType)
		{
			return false;
		}

		public override void SendDialogButtonPressed(int buttonIndex)
		{
		}
	}
}
