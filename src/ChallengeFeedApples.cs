/// <summary>
/// Feed sheep with apples.
/// </summary>
public class ChallengeFeedApples : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// Both conditions must hold: the apple tree seedling is unlocked and the flock has at
		// least one sheep to feed.
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemAppleTreeSeedling) && GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override int GetPriority()
	{
		// The priority comes from the base helper for spending resources on an item, here the
		// apple tree seedling, as in ChallengePickApples.
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemAppleTreeSeedling);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_FEED_APPLES, "number", targetAmount.ToString());
	}
}
