/// <summary>
/// Let sheep play on the seesaw. A ride counts when it lasts the minimum duration.
/// </summary>
public class ChallengePlaySeesaw : Challenge
{
	private const float MINIMUM_DURATION = 5f;

	/// <summary>
	/// Seconds a ride has to last to count.
	/// </summary>
	public static float GetMinimumDuration()
	{
		return MINIMUM_DURATION;
	}

	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemSeeSaw) && GlobalGameObjects.FlockManager.mSheeps.Count >= 2;
	}

	public override int GetPriority()
	{
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemSeeSaw);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_SEESAW, "number", targetAmount.ToString());
	}
}
