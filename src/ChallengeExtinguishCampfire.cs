/// <summary>
/// Put out campfires with rain.
/// </summary>
public class ChallengeExtinguishCampfire : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This challenge is offered once the campfire shop item is unlocked; the code only checks
		// the lock, not whether a campfire is placed.
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemCampFire);
	}

	public override int GetPriority()
	{
		// The priority comes from the base helper for spending resources, keyed to the campfire
		// item, as in ChallengeReigniteCampfire.
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemCampFire);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_EXTINGUISH_CAMPFIRE, "number", targetAmount.ToString());
	}
}
