/// <summary>
/// Take a photo of two sheep talking to each other.
/// </summary>
public class ChallengePhotoConversation : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		// One photo is enough.
		return 1;
	}

	public override bool IsAvailable()
	{
		return GlobalGameObjects.ScreenshotManager.showScreenshotButton && GlobalGameObjects.FlockManager.mSheeps.Count >= 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_PHOTO_CONVERSATION, "number", targetAmount.ToString());
	}
}
