/// <summary>
/// Warm freezing sheep with lightning.
/// </summary>
public class ChallengeFreezingLightning : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// At least one sheep must exist to be warmed. The target count is left to the base class's
		// default.
		return GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_FREEZING_LIGHTNING, "number", targetAmount.ToString());
	}
}
