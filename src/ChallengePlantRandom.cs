/// <summary>
/// Plant seedlings.
/// </summary>
public class ChallengePlantRandom : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This challenge is offered while at least one item in the plant category is available;
		// the target comes from the base default.
		return ShopItemHolder.GetInstance().GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory.kPlant) > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_PLANT_RANDOM, "number", targetAmount.ToString());
	}
}
