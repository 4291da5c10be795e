namespace miberen
{
	/// <summary>
	/// Abstract connector class between InterstitialManager and any native classes
	/// </summary>
	public abstract class InterstitialConnector : AbstractBackendConnector
	{
		/// <summary>
		/// Callback methods sent from native framework; InterstitialManager casts the raw id to this
		/// enum.
		/// </summary>
		public enum CallbackMethods
		{
			CALLBACK_INTERSTITIAL_RECEIVED = 0,
			CALLBACK_INTERSTITIAL_FAILED = 1,
			CALLBACK_INTERSTITIAL_FINISHED = 2
		}

		public InterstitialConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) { }

		public abstract bool IsInterstitialReady();

		public abstract void RequestInterstitial();

		public abstract void ShowInterstitial();
	}
}
