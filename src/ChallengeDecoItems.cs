/// <summary>
/// Place decorations on the pasture.
/// </summary>
public class ChallengeDecoItems : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		// The reward is the truncated difficulty plus two, so difficulty 3.6 pays 5.
		return (int)difficulty + 2;
	}

	public override bool IsAvailable()
	{
		// This challenge is offered only while the shop has at least one available item in the
		// decoration category.
		return ShopItemHolder.GetInstance().GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory.kDecoObjects) > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_DECO_ITEMS, "number", targetAmount.ToString());
	}
}
