/// <summary>
/// Give a sheep coffee while it wakes up.
/// </summary>
public class ChallengeMorningCoffee : Challenge
{
	protected override int GetAmountOfRepititions(float difficulty)
	{
		// A sheep waking up is rare, so once is enough.
		return 1;
	}

	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemCoffee) && GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override int GetPriority()
	{
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemCoffee);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_MORNING_COFFEE, "number", targetAmount.ToString());
	}
}
