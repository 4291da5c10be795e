/// <summary>
/// Take a photo of a sheep looking into the camera.
/// </summary>
public class ChallengePhotoCameraLook : Challenge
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
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_PHOTO_CAMERA_LOOK, "number", targetAmount.ToString());
	}
}
