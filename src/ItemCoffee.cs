/*
 * Gives an adult sheep coffee, bought or free. UseItem runs through HandleSleepingSheep. It adds
 * the configured energy, water and heat, stops the sheep and forces a non-abortable coffee
 * animation state. It then plays the effect and sound, counts a drink challenge step, adds a
 * morning-coffee step if the sheep was waking up, and reports the coffee need as solved.
 */
using UnityEngine;

public class ItemCoffee : ShopItemSheep
{
    /// <summary>
    /// These amounts are added straight onto energy, water and heat; no clamping is done here.
    /// </summary>
    public float caffeinValue;
    public float waterValue;
    public float heatValue;

    /// <summary>
    /// Highlighting covers adult sheep only, matching the baby check in ActivateItem.
    /// </summary>
    public override int GetHighlightBitMask()
    {
        return HighlightProperties.HIGHLIGHT_SHEEP_ADULT;
    }

    public override void ActivateItem(InputHandler target, bool isForFree = false)
    {
        SheepInputHandler inputHandler = target.GetComponent<SheepInputHandler>();
        if (inputHandler != null)
        {
            // A baby target is ignored silently: nothing is bought and no message is shown.
            if (!target.GetComponent<BaseAnimationController>().isBaby)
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
        FlockSheep sheepProperties = target.GetComponent<FlockSheep>();
        sheepProperties.energy.value += caffeinValue;
        sheepProperties.water.value += waterValue;
        sheepProperties.heat.value += heatValue;

        SheepMover mover = target.GetComponent<SheepMover>();
        mover.StopMovement();

        StateWaitForEndOfAnimation state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>();
        state.sourceItem = this.itemIdentifier;
        state.animationToEnd = Animations.FullCoffee;
        state.abortableByOtherState = false;

        SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
        // The wake-up check reads the current state before the coffee state is forced, so it
        // reflects what the sheep was doing when the coffee was given.
        if (stateMachine.GetCurrentState() is StateWakeUp)
        {
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeMorningCoffee>(1, true, ItemEnum.PlaceHolder, target.transform.position+Checkmark.OFFSET_SHEEP);
        }
        stateMachine.ForceState(state);

        ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();
        itemEffectController.PlayItemEffect("item_coffee",new Vector3(0,0,0.009f));

        GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeSheepDrink), 1, true, ItemEnum.PlaceHolder, target.transform.position+Checkmark.OFFSET_SHEEP);

        Helper.PlaySoundWhenUnpaused(target, "ShopItemCoffee", target.transform.position);

        SheepNeedHandler needHandler = target.GetComponent<SheepNeedHandler>();
        if (needHandler != null)
            needHandler.OnNeedSolved(SheepNeedSolution.Solution.kCoffee);
    }
}
