/// <summary>
/// Let sheep jump on the trampoline.
/// </summary>
public class ChallengePlayTrampoline : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This challenge needs the trampoline unlocked and at least one sheep in the flock to jump
		// on it.
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemTrampoline) && GlobalGameObjects.FlockManager.mSheeps.Count > 0;
	}

	public override int GetPriority()
	{
		// The priority comes from the base helper for spending resources, keyed to the trampoline
		// item.
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemTrampoline);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_TRAMPOLINE, "number", targetAmount.ToString());
	}
}
