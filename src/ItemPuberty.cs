using UnityEngine;

/// <summary>
/// Grows a baby sheep into an adult; adults may still be targeted but nothing happens to them.
/// </summary>
public class ItemPuberty : ShopItemSheep
{
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler component = target.GetComponent<SheepInputHandler>();
		if (component != null)
		{
			if (isForFree)
			{
				HandleSleepingSheep(target, UseItem);
			}
			else
			{
				BuyItem(() =>
				{
					HandleSleepingSheep(target, UseItem);
					return 1;
				}, null, isForFree, target.gameObject);
			}
		}
	}

	private void UseItem(InputHandler target)
	{
		FlockSheep component = target.GetComponent<FlockSheep>();
		// Purchase already happened by now, so a non-baby target is charged without effect.
		if (component == null || !component.IsBaby())
		{
			return;
		}
		component.GrowUp();
	}
}
