/// <summary>
/// Merge clouds.
/// </summary>
public class ChallengeMergeClouds : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		// The reward is the truncated difficulty plus two; the base class supplies availability
		// and the target count.
		return (int)difficulty + 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_MERGE_CLOUDS, "number", targetAmount.ToString());
	}
}
