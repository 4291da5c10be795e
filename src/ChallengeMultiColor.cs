/// <summary>
/// Colour sheep.
/// </summary>
public class ChallengeMultiColor : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This challenge needs at least one sheep and at least one available item in the sheep
		// colour category; the target uses the base default.
		return GlobalGameObjects.FlockManager.mSheeps.Count > 0 && ShopItemHolder.GetInstance().GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory.kSheepColor) > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_MULTI_COLOR, "number", targetAmount.ToString());
	}
}
