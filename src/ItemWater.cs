/*
 * Waters a sheep, baby or adult. UseItem adds waterValue to its water value and forces a
 * non-abortable wait for the water-bucket animation. It then plays the bucket effect that matches
 * the sheep's age, reports drink challenge progress and marks the need as solved by the water
 * bucket. ActivateItem routes UseItem through HandleSleepingSheep whether the item is free or
 * bought.
 */
using UnityEngine;

public class ItemWater : ShopItemSheep
{
	public float waterValue;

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
		FlockSheep flockSheep = target.GetComponent<FlockSheep>();
		flockSheep.water.value += waterValue;
		StateWaitForEndOfAnimation stateWaitForEndOfAnimation = target.gameObject.AddComponent<StateWaitForEndOfAnimation>();
		stateWaitForEndOfAnimation.sourceItem = itemIdentifier;
		stateWaitForEndOfAnimation.animationToEnd = Animations.FullWaterBucket;
		stateWaitForEndOfAnimation.abortableByOtherState = false;
		SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
		stateMachine.ForceState(stateWaitForEndOfAnimation);
		ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();
		if (target.GetComponent<BaseAnimationController>().isBaby)
		{
			itemEffectController.PlayItemEffect("item_waterbucket_baby", new Vector3(0f, 0f, 0.05f));
		}
		else
		{
			itemEffectController.PlayItemEffect("item_waterbucket_man", new Vector3(0f, 0f, 0.05f));
		}
		GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeSheepDrink), 1, true, ItemEnum.PlaceHolder, target.transform.position + Checkmark.OFFSET_SHEEP);
		SheepNeedHandler needHandler = target.GetComponent<SheepNeedHandler>();
		// A sheep without a SheepNeedHandler still gets the water and the challenge progress; only
		// the need resolution is skipped.
		if (needHandler != null)
		{
			needHandler.OnNeedSolved(SheepNeedSolution.Solution.kWaterBucket);
		}
	}
}
