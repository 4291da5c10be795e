namespace miberen
{
	/// <summary>
	/// Interstitial backend of a module whose ad network is not in this build. It never has an ad,
	/// and like the social gaming dummy it sends no callbacks.
	/// </summary>
	public class InterstitialBackendDummy : InterstitialConnector
	{
		public InterstitialBackendDummy(string moduleIdentifier) : base(moduleIdentifier, "dummy", string.Empty) {}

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

		public override bool IsInterstitialReady()
		{
			return false;
		}

		public override void RequestInterstitial()
		{
		}

		public override void ShowInterstitial()
		{
		}
	}
}
