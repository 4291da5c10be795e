/// <summary>
/// Let grass grow from puddles.
/// </summary>
public class ChallengeGrowGrass : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_GROW_GRASS, "number", targetAmount.ToString());
	}
}
