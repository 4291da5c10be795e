/// <summary>
/// Pick apples from apple trees.
/// </summary>
public class ChallengePickApples : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This challenge is offered once the apple tree seedling is unlocked; unlike
		// ChallengeFeedApples, it needs no sheep.
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemAppleTreeSeedling);
	}

	public override int GetPriority()
	{
		// The priority comes from the base helper for spending resources on the apple tree
		// seedling.
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemAppleTreeSeedling);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_PICK_APPLES, "number", targetAmount.ToString());
	}
}
