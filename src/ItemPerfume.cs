/*
 * Raises an adult sheep's love by loveValue and holds it idle for 5.5 seconds while an effect and
 * a sound play. ActivateItem lets through only sheep that are not babies. When free it hands
 * UseItem straight to HandleSleepingSheep; otherwise it wraps that same call in the success
 * callback given to BuyItem, which returns 1.
 */
using UnityEngine;

public class ItemPerfume : ShopItemSheep
{
	public float loveValue;

	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler sheepInputHandler = target.GetComponent<SheepInputHandler>();
		// The target must also carry a BaseAnimationController, because its isBaby is read without
		// a null check.
		if (sheepInputHandler != null && !target.GetComponent<BaseAnimationController>().isBaby)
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
		FlockSheep flockSheep = target.GetComponent<FlockSheep>();
		flockSheep.love.value += loveValue;
		// A fresh idle state component is added on each use and marked not abortable by other
		// states before it is forced.
		StateIdleForSeconds stateIdleForSeconds = target.gameObject.AddComponent<StateIdleForSeconds>();
		stateIdleForSeconds.duration = 5.5f;
		stateIdleForSeconds.abortableByOtherState = false;
		SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
		stateMachine.ForceState(stateIdleForSeconds);
		ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();
		itemEffectController.PlayItemEffect("item_perfume 1", new Vector3(0.7f, 0.9f, -0.05f), WoolSizeController.WoolPart.kPartBody);
		Helper.PlaySoundWhenUnpaused(target, "ShopItemPerfume", target.transform.position);
	}

	public override int GetHighlightBitMask()
	{
		return HighlightProperties.HIGHLIGHT_SHEEP_ADULT;
	}
}
