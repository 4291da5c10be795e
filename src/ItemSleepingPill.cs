/*
 * Puts an awake sheep to sleep by setting its energy to sleepValue and starting a sleep plan.
 * ActivateItem refuses sheep that are already sleeping or waking up. It also requires FlockSheep,
 * PlanController and SheepStateMachine before buying, so UseItem receives both components already
 * fetched.
 */
using UnityEngine;

public class ItemSleepingPill : ShopItemSheep
{
	public float sleepValue = -40f;

	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler sheepInputHandler = target.GetComponent<SheepInputHandler>();
		if (sheepInputHandler != null)
		{
			FlockSheep fs = target.GetComponent<FlockSheep>();
			PlanController pc = target.GetComponent<PlanController>();
			SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
			if (stateMachine != null)
			{
				ISheepState currentState = stateMachine.GetCurrentState();
				if (currentState != null)
				{
					// This check happens before any purchase, so a sleeping or waking sheep is
					// never charged.
					if (currentState is StateSleeping || currentState is StateWakeUp)
					{
						return;
					}
				}
			}
			if (pc != null && fs != null && stateMachine != null)
			{
				if (isForFree)
				{
					UseItem(fs, pc);
				}
				else
				{
					BuyItem(() =>
					{
						UseItem(fs, pc);
						return 1;
					}, null, isForFree, target.gameObject);
				}
			}
		}
	}

	private void UseItem(FlockSheep fs, PlanController pc)
	{
		// Energy is assigned, not added, so the default of -40 replaces whatever value it had.
		fs.energy.value = sleepValue;
		pc.StartNewPlan<PlanSleep>(false);
	}
}
