/// <summary>
/// Give lambs the milk bottle.
/// </summary>
public class ChallengeBabyMilk : Challenge
{
	/// <summary>
	/// The reward is the difficulty cut down to a whole number plus two; for example, a difficulty
	/// of 1.7 gives 3.
	/// </summary>
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This is offered only once the milk bottle is unlocked in the shop and the flock holds at
		// least one lamb.
		return !ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemMilkBottle) && GlobalGameObjects.FlockManager.mSheeps.Exists(x => x.IsBaby());
	}

	public override int GetPriority()
	{
		return GetPriorityToSpendResourceForItem(ItemEnum.ItemMilkBottle);
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_BABY_MILK, "number", targetAmount.ToString());
	}
}
