/// <summary>
/// Take a photo of a shorn sheep.
/// </summary>
public class ChallengePhotoNaked : Challenge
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
		return GlobalGameObjects.ScreenshotManager.showScreenshotButton && GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_PHOTO_NAKED, "number", targetAmount.ToString());
	}
}
