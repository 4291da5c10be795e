/// <summary>
/// Knock over sheep with a rolling sheep.
/// </summary>
public class ChallengeHitSheep : Challenge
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
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_HIT_SHEEP, "number", targetAmount.ToString());
	}
}
