/// <summary>
/// Let a sheep roll on for a second without crashing.
/// </summary>
public class ChallengeFarRoll : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		return GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_FAR_ROLL, "number", targetAmount.ToString());
	}
}
