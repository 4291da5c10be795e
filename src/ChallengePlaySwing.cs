/// <summary>
/// Let sheep swing. A ride counts when it lasts the minimum duration.
/// </summary>
public class ChallengePlaySwing : Challenge
{
	private const float MINIMUM_DURATION = 10f;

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
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemSwing) && GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override int GetPriority()
	{
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemSwing);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_SWING, "number", targetAmount.ToString());
	}
}
