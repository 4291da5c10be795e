/*
 * Gives a sheep an injection, bought or free. UseItem runs through HandleSleepingSheep and raises
 * health and poison by the configured amounts. It forces a non-abortable injection animation whose
 * expression depends on whether the sheep was ill. It then attaches the needle effect to the body
 * with an age-specific offset and sound, and reports the injection need as solved.
 */
using UnityEngine;

public class ItemInjection : ShopItemSheep
{
    /// <summary>
    /// These are default increases, added on top of the current values with no cap applied here.
    /// </summary>
    public float healthValue = 20f;
    public float poisonValue = 20f;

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
                }, null, isForFree,target.gameObject);
            }
        }
    }

    private void UseItem(InputHandler target)
    {
        FlockSheep sheepProperties = target.GetComponent<FlockSheep>();
        // Illness is read before the values are raised, so the animation reflects the sheep's
        // state on arrival. With health at -5 the sheep counts as ill and smiles; a sheep with
        // both values at 0 or above gets the angry animation.
        bool sheepWasIll = sheepProperties.health.value < 0 || sheepProperties.poison.value < 0;
        sheepProperties.health.value += healthValue;
        sheepProperties.poison.value += poisonValue;

        SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
        StateWaitForEndOfAnimation state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>();
        state.sourceItem = this.itemIdentifier;

        AnimationData itemAnimation = (sheepWasIll) ? (Animations.FullInjectionSmile): (Animations.FullInjectionAngry);
        state.animationToEnd = itemAnimation;
        state.abortableByOtherState = false;
        stateMachine.ForceState(state);

        ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();
        if (target.GetComponent<BaseAnimationController>().isBaby)
        {
            // Babies get a smaller offset and their own sound.
            itemEffectController.PlayItemEffect("item_injection", new Vector3(0.1f, 0f, -0.05f), WoolSizeController.WoolPart.kPartBody);
            Helper.PlaySoundWhenUnpaused(target, "ShopItemInjectionBaby", target.transform.position);
        }
        else
        {
            itemEffectController.PlayItemEffect("item_injection", new Vector3(0.15f, 0.075f, -0.05f), WoolSizeController.WoolPart.kPartBody);
            Helper.PlaySoundWhenUnpaused(target, "ShopItemInjection", target.transform.position);
        }

        SheepNeedHandler needHandler = target.GetComponent<SheepNeedHandler>();
        if (needHandler != null)
            needHandler.OnNeedSolved(SheepNeedSolution.Solution.kInjection);
    }
}
