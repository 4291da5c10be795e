/*
 * Buys or gives a happy-star effect for a sheep. ActivateItem acts only on a target with a
 * SheepInputHandler and passes UseItem through HandleSleepingSheep, either at once when free or
 * inside the BuyItem success callback. UseItem then starts a plan at StateHappyStarGain.
 */
using UnityEngine;

public class ItemAddHappyStar : ShopItemSheep
{
    public override void ActivateItem(InputHandler target, bool isForFree = false)
    {
        SheepInputHandler inputHandler = target.GetComponent<SheepInputHandler>();
        if (inputHandler != null)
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
        PlanController plancontroller = target.GetComponent<PlanController>();
        plancontroller.StartNewPlanWithState(typeof(StateHappyStarGain), null);
    }
}
