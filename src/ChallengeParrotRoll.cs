/// <summary>
/// Roll a sheep into the parrot.
/// </summary>
public class ChallengeParrotRoll : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This challenge needs the parrot unlocked and at least one sheep in the flock to roll
		// into it.
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemParrot) && GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override int GetPriority()
	{
		// The priority comes from the base helper for spending resources, keyed to the parrot
		// item.
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemParrot);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_PARROT_ROLL, "number", targetAmount.ToString());
	}
}
