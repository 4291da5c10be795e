using UnityEngine;

/// <summary>
/// Take a photo with many sheep in it. Progress is the number of sheep on
/// the last photo.
/// </summary>
public class ChallengePhotoCountSheep : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		// One sheep more than the difficulty, but no more than the flock has.
		return Mathf.Min((int)difficulty + 1, GlobalGameObjects.FlockManager.mSheeps.Count);
	}

	public override bool IsAvailable()
	{
		return GlobalGameObjects.ScreenshotManager.showScreenshotButton && GlobalGameObjects.FlockManager.mSheeps.Count >= 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_PHOTO_COUNT_SHEEP, "number", targetAmount.ToString());
	}
}
