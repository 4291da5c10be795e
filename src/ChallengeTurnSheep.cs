/// <summary>
/// Turn sheep around with a tap.
/// </summary>
public class ChallengeTurnSheep : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		// Fractions are cut off before adding two: difficulty 0.9 gives 2.
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// Unlike the single-turn variant, this one reports available whenever any sheep exists.
		return GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_TURN_SHEEP, "number", targetAmount.ToString());
	}
}
