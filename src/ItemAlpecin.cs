/// <summary>
/// Buys or gives a wool-growing item, with the same free-or-bought flow as the other sheep items
/// plus one gate: a baby target only gets the "increase wool" text message, and nothing is bought
/// or applied. For an adult with a SheepInputHandler, UseItem runs through HandleSleepingSheep,
/// either directly or from the BuyItem success callback, and starts a plan at StateGrowWool.
/// </summary>
public class ItemAlpecin : ShopItemSheep
{
    public override void ActivateItem(InputHandler target, bool isForFree = false)
    {
        SheepInputHandler inputHandler = target.GetComponent<SheepInputHandler>();
        if (inputHandler != null)
        {
            if (target.GetComponent<BaseAnimationController>().isBaby)
            {
                MessageSystem.ShowMessage<TextOnlyMessage>("increase wool");
            }
            else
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
    }

    private void UseItem(InputHandler target)
    {
        PlanController plancontroller = target.GetComponent<PlanController>();
        plancontroller.StartNewPlanWithState(typeof(StateGrowWool), null);
    }
}
