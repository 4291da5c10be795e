/// <summary>
/// Split clouds.
/// </summary>
public class ChallengeSplitClouds : Challenge
{
	/// <summary>
	/// Without an IsAvailable override, no flock check applies.
	/// </summary>
	protected override int GetRewardAmount(float difficulty)
	{
		// Difficulty 2.5 is truncated to 2, giving 4.
		return (int)difficulty + 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_SPLIT_CLOUDS, "number", targetAmount.ToString());
	}
}
