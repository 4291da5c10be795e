/// <summary>
/// Knock over sheep with a falling sheep.
/// </summary>
public class ChallengeSheepImpact : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		return GlobalGameObjects.FlockManager.mSheeps.Count >= 2;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_SHEEP_IMPACT, "number", targetAmount.ToString());
	}
}
