using UnityEngine;

/// <summary>
/// Grows a baby sheep into an adult; adults may still be targeted, but are not charged and nothing
/// happens to them.
/// </summary>
public class ItemPuberty : ShopItemSheep
{
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler component = target.GetComponent<SheepInputHandler>();
		// Adults are rejected before paying, so the item is only bought for a baby.
		if (component != null && target.GetComponent<BaseAnimationController>().isBaby)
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
		if (component == null || !component.IsBaby())
		{
			return;
		}
		component.GrowUp();
	}
}
