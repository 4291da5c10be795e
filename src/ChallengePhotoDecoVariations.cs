using UnityEngine;

/// <summary>
/// Take a photo with different decorations in it. Progress is the number
/// of different decorations on the last photo.
/// </summary>
public class ChallengePhotoDecoVariations : Challenge
{
	protected override int GetRewardAmount(float difficulty)
	{
		return (int)difficulty + 2;
	}

	protected override int GetAmountOfRepititions(float difficulty)
	{
		// One decoration more than the difficulty, but no more than can be bought.
		return Mathf.Min((int)difficulty + 1, ShopItemHolder.GetInstance().GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory.kDecoObjects));
	}

	public override bool IsAvailable()
	{
		return GlobalGameObjects.ScreenshotManager.showScreenshotButton && ShopItemHolder.GetInstance().GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory.kDecoObjects) > 1;
	}

	public override string GetChallengeDescription()
	{
		return galrerel.Language.GetStringWithParams(Strings.T_CHALLENGE_DESC_PHOTO_DECO_OBJECTS, "number", targetAmount.ToString());
	}
}
