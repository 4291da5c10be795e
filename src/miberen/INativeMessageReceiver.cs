namespace miberen
{
	/// <summary>
	/// A manager that takes callbacks from the native side. NativeMessageHandler hands each callback
	/// to the receiver whose id it names.
	/// </summary>
	public interface INativeMessageReceiver
	{
		void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData);
	}
}
