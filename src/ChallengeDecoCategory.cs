/// <summary>
/// Place decorations of the current environment's category on the pasture.
/// </summary>
public class ChallengeDecoCategory : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	public override bool OnProgress(int fulfilled, bool increment = true, ItemEnum item = ItemEnum.PlaceHolder)
	{
		ShopItem shopItem = ShopItemHolder.GetInstance().GetItem(item);
		if (shopItem != null && shopItem.category == GetCategory())
		{
			return base.OnProgress(fulfilled, increment, item);
		}
		return false;
	}

	public override bool IsAvailable()
	{
		return ShopItemHolder.GetInstance().GetNumberOfAvailableItemsForCategory(GetCategory()) > 0;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_DECO_CATEGORY, "number", targetAmount.ToString(), "category", ShopItemHolder.GetInstance().GetCategoryHeadline(GetCategory()));
	}

	/// <summary>
	/// The decoration category of the current environment, which GetChildCategorysFor puts first.
	/// </summary>
	private ShopItem.ShopItemCategory GetCategory()
	{
		return ShopItemCategoryRelations.GetChildCategorysFor(ShopItem.ShopItemCategory.kDecoObjects)[0];
	}
}
