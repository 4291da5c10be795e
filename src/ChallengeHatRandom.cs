/// <summary>
/// Put hats on sheep.
/// </summary>
public class ChallengeHatRandom : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This challenge needs a sheep to wear a hat and at least one available item in the sheep
		// hat category.
		return GlobalGameObjects.FlockManager.mSheeps.Count > 0 && ShopItemHolder.GetInstance().GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory.kSheepHat) > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_HAT_RANDOM, "number", targetAmount.ToString());
	}
}
