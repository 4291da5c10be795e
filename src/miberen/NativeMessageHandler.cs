using System.Collections.Generic;

namespace miberen
{
	/// <summary>
	/// Routes native callbacks to their managers. Every manager registers once and gets its
	/// receiver id, which its backends pass along with each callback.
	/// </summary>
	public static class NativeMessageHandler
	{
		/// <summary>
		/// A receiver's id is its index here.
		/// </summary>
		private static List<INativeMessageReceiver> sReceivers = new List<INativeMessageReceiver>();

		public static int RegisterReceiver(INativeMessageReceiver receiver)
		{
			sReceivers.Add(receiver);
			return sReceivers.Count - 1;
		}

		/// <summary>
		/// The callback reaches the receiver at once, on the caller's thread.
		/// </summary>
		public static void FireNativeCallback(int receiverIdentifier, int messageIdentifier, string moduleIdentifier, string[] messageArguments = null, byte[] binaryData = null)
		{
			sReceivers[receiverIdentifier].OnNativeMessageReceived(messageIdentifier, moduleIdentifier, messageArguments, binaryData);
		}
	}
}
