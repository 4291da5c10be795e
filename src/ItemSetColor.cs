/*
 * Paints a sheep's wool with the item's color by forcing a StateChangeColor and playing a brush
 * effect for a baby or an adult. ActivateItem skips the purchase when the wool already shows that
 * color. Unlike most sheep items here, it calls UseItem directly instead of going through
 * HandleSleepingSheep. PayForItem adds wool-based achievement progress and then defers to the base
 * payment.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ItemSetColor : ShopItemSheep
{
	public SheepColor color;

	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler sheepInputHandler = target.GetComponent<SheepInputHandler>();
		if (sheepInputHandler != null)
		{
			BaseAnimationController animationController = target.GetComponent<BaseAnimationController>();
			if (animationController != null)
			{
				// Painting the wool the color it already has is refused before any charge is made.
				if (animationController.GetWoolColor() == CustomColor.GetColor(color))
				{
					return;
				}
				if (isForFree)
				{
					UseItem(target);
				}
				else
				{
					BuyItem(() =>
					{
						UseItem(target);
						return 1;
					}, null, isForFree, target.gameObject);
				}
			}
		}
	}

	private void UseItem(InputHandler target)
	{
		StateChangeColor stateChangeColor = target.gameObject.AddComponent<StateChangeColor>();
		stateChangeColor.targetColor = color;
		target.GetComponent<SheepStateMachine>().ForceState(stateChangeColor);
		string[] requiredDescendantNamesHack = { "fx7_sprite" };
		ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();
		Helper.PlaySoundWhenUnpaused(target, "ShopItemPaintbrush", target.transform.position);
		if (target.GetComponent<BaseAnimationController>().isBaby)
		{
			itemEffectController.PlayItemEffect("item_brush_baby", new Vector3(0f, 0f, -0.05f), CustomColor.GetColor(color), requiredDescendantNamesHack);
		}
        else
        {
			itemEffectController.PlayItemEffect("item_brush_man", new Vector3(0f, 0f, -0.05f), CustomColor.GetColor(color), requiredDescendantNamesHack);
		}
	}

    /// <summary>
    /// Each wool entry in the price adds the lesser of the wool held and its amount. For example,
    /// 30 wool held against a price of 50 wool adds 30. The stock is read before base.PayForItem
    /// runs.
    /// </summary>
    protected override int PayForItem()
	{
		int payWithWoolAmount = 0;
		for (int i = 0; i < itemPrice.Count; i++)
		{
			if (itemPrice[i].resource == Resource.Wool)
			{
				payWithWoolAmount += Mathf.Min(GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool], itemPrice[i].amount);
			}
		}
		GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.paintingbynumbers", payWithWoolAmount);
		return base.PayForItem();
	}
}
