/// <summary>
/// Grant sheep the wishes they show in their thought bubbles.
/// </summary>
public class ChallengeSheepWish : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		return GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override int GetPriority()
	{
		return PRIORITY_SHEEP_NEEDS;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_SHEEP_WISH, "number", targetAmount.ToString());
	}
}
