/// <summary>
/// Fetch water buckets from the well.
/// </summary>
public class ChallengeFetchWater : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This challenge is offered once the well item is unlocked; it needs no sheep, since only
		// the item lock is checked.
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemWell);
	}

	public override int GetPriority()
	{
		// The priority comes from the base helper for spending resources, keyed to the well item.
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemWell);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_FETCH_WATER, "number", targetAmount.ToString());
	}
}
