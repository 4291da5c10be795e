/*
 * Checks that the shop item holder returns, for each ItemEnum value, an item carrying that same
 * identifier.
 */
using System;
using Xunit;

public class ShopItemHolderTests
{
	[Fact]
	public void HolderHoldsTheShopItemOfEveryItem()
	{
		ShopItemHolder holder = ShopItemHolder.GetInstance();

		foreach (ItemEnum item in Enum.GetValues(typeof(ItemEnum)))
		{
			Assert.Equal(item, holder.GetItem(item).itemIdentifier);
		}
		UnityEngine.Object.DestroyImmediate(holder.gameObject);
	}
}
