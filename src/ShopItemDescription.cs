/*
 * Supplies the text for a shop item's description popup: while the item is locked, the messages of
 * its unmet requirements replace the description and the name is left blank.
 */
using UnityEngine;

public class ShopItemDescription : ItemDescription
{
	public ShopItem shopItem;

	private string GetRequirements()
	{
		string text = string.Empty;
		if (shopItem.isLocked)
		{
			// Set as a side effect of every description fetch on a locked item.
			mDescriptionMinTimer = 4.5f;
			for (int i = 0; i < shopItem.Requirements.Length; i++)
			{
				if (!shopItem.Requirements[i].IsFulfilled())
				{
					text = text + shopItem.Requirements[i].GetUnlockMessage() + "\n";
				}
			}
		}
		return text;
	}

	protected override string GetDescription()
	{
		string localizedDescription = shopItem.GetLocalizedDescription();
		string requirements = GetRequirements();
		return (!string.IsNullOrEmpty(requirements)) ? requirements : localizedDescription;
	}

	protected override string GetName()
	{
		if (shopItem.isLocked)
		{
			return string.Empty;
		}
		return shopItem.GetLocalizedDisplayName();
	}
}
