/// <summary>
/// Let it rain on sheep.
/// </summary>
public class ChallengeDrenchSheep : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// At least one sheep must be in the flock. The target count is not overridden here, so the
		// base class's default applies.
		return GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_DRENCH_SHEEP, "number", targetAmount.ToString());
	}
}
