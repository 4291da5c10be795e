/// <summary>
/// Throw a lamb onto the trampoline within its first seconds.
/// </summary>
public class ChallengeBabyTrampoline : Challenge
{
	protected override int GetAmountOfRepititions(float difficulty)
	{
		// A lamb is that young only once.
		return 1;
	}

	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemTrampoline) && GlobalGameObjects.FlockManager.IsNewSheepAllowed();
	}

	public override int GetPriority()
	{
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemTrampoline);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_BABY_TRAMPOLINE, "number", targetAmount.ToString());
	}
}
