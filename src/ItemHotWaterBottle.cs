/*
 * Warms a sheep with a hot water bottle, bought or free. UseItem runs through HandleSleepingSheep.
 * It adds heatValue, forces a non-abortable bottle animation, places the bottle effect, plays its
 * sound and reports the hot-water-bottle need as solved. Babies get a fixed effect position; for
 * adults the position follows the wool size.
 */
using UnityEngine;

public class ItemHotWaterBottle : ShopItemSheep
{
    public float heatValue;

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
        sheepProperties.heat.value += heatValue;

        StateWaitForEndOfAnimation state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>();
        state.sourceItem = this.itemIdentifier;
        state.animationToEnd = Animations.FullWaterbottle;
        state.abortableByOtherState = false;

        SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
        stateMachine.ForceState(state);

        ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();

        if (target.GetComponent<BaseAnimationController>().isBaby)
        {
            itemEffectController.PlayItemEffect("item_waterbottle_baby", new Vector3(0, 0, 0.00005f));
        }
        else
        {
            // With no WoolSizeController, the effect sits halfway between the two end points.
            float progress = 0.5f;
            WoolSizeController woolSize = target.GetComponent<WoolSizeController>();
            if (woolSize != null)
            {
                float normal = 5;
                // The wool size is truncated to an integer and divided by 5. For example, a size
                // of 2.7 gives 2/5 = 0.4, so Lerp places the effect at (0.052, 0.06, 0.0228).
                // Vector3.Lerp clamps t to 1, so sizes of 5 and above use the far end point.
                int current = (int)woolSize.GetWoolSize();
                progress = current / normal;
            }
            Vector3 pos = Vector3.Lerp(new Vector3(0, 0, 0.01f), new Vector3(0.13f, 0.15f, 0.042f), progress);
            itemEffectController.PlayItemEffect("item_waterbottle_man", pos);
        }

        Helper.PlaySoundWhenUnpaused(target, "ShopItemHotWaterBottle", target.transform.position);

        SheepNeedHandler needHandler = target.GetComponent<SheepNeedHandler>();
        if (needHandler != null)
            needHandler.OnNeedSolved(SheepNeedSolution.Solution.kHotWaterBottle);
    }
}
