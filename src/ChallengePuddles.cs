/// <summary>
/// Let it rain until puddles grow big.
/// </summary>
public class ChallengePuddles : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_PUDDLES, "number", targetAmount.ToString());
	}
}
