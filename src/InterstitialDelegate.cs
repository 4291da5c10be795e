using galrerel;

/// <summary>
/// Hands the framework's interstitial callbacks to the game's InterstitialManager, by module:
/// "VideoInterstitials" are the plain ads between play, "AdColonyRewarded" the rewarded videos of
/// the balloon, "AdColonyDoubleDaily" the video that doubles the daily reward.
/// </summary>
public class InterstitialDelegate : galrerel.InterstitialManager.Delegate
{
	public void OnInterstitialReceived(string moduleIdentifier, int reward)
	{
		switch (moduleIdentifier)
		{
			case "VideoInterstitials":
				GlobalGameObjects.InterstitialManager.OnInterstitialReceived();
				break;
			case "AdColonyRewarded":
				GlobalGameObjects.InterstitialManager.OnRewardedInterstitialReceived(reward);
				break;
			case "AdColonyDoubleDaily":
				GlobalGameObjects.InterstitialManager.OnDoubleDailyInterstitialReceived(reward);
				break;
		}
	}

	public void OnInterstitialFailed(string moduleIdentifier)
	{
		switch (moduleIdentifier)
		{
			case "VideoInterstitials":
				GlobalGameObjects.InterstitialManager.OnInterstitialRequestFailed();
				break;
			case "AdColonyRewarded":
				GlobalGameObjects.InterstitialManager.OnRewardedInterstitialRequestFailed();
				break;
			case "AdColonyDoubleDaily":
				GlobalGameObjects.InterstitialManager.OnDoubleDailyInterstitialFailed();
				break;
		}
	}

	public void OnInterstitialFinished(string moduleIdentifier, int reward)
	{
		switch (moduleIdentifier)
		{
			case "VideoInterstitials":
				GlobalGameObjects.InterstitialManager.OnInterstitialFinished();
				break;
			case "AdColonyRewarded":
				GlobalGameObjects.InterstitialManager.OnRewardedInterstitialFinished(reward);
				break;
			case "AdColonyDoubleDaily":
				GlobalGameObjects.InterstitialManager.OnDoubleDailyInterstitialFinished(reward);
				break;
		}
	}
}
