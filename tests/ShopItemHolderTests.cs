using System;
using Xunit;

public class ShopItemHolderTests
{
	[Fact]
	public void HolderHoldsTheShopItemOfEveryItemTheShopSells()
	{
		ShopItemHolder holder = ShopItemHolder.GetInstance();

		foreach (ItemEnum item in Enum.GetValues(typeof(ItemEnum)))
		{
			// A tombstone is no shop item: no ShopItem class sells it.
			if (item != ItemEnum.Tombstone)
			{
				Assert.Equal(item, holder.GetItem(item).itemIdentifier);
			}
		}
	}
}
