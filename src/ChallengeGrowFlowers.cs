/// <summary>
/// Let flowers grow from puddles.
/// </summary>
public class ChallengeGrowFlowers : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_GROW_FLOWERS, "number", targetAmount.ToString());
	}
}
