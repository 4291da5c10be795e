/*
 * Gives a sheep a milk bottle, bought or free; it derives from ShopItem directly and highlights
 * both adults and babies. UseItem runs through HandleSleepingSheep. It adds waterValue, forces a
 * non-abortable milk-bottle animation and plays an age-specific effect and sound. It then counts a
 * drink challenge step for every sheep and reports the milk need as solved.
 */
using UnityEngine;

public class ItemMilkBottle : ShopItem
{
    public float waterValue;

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
                BuyItem(()=>
                {
                    HandleSleepingSheep(target,UseItem);
                    return 1;
                },null, isForFree, target.gameObject);
            }
        }
    }

    private void UseItem(InputHandler target)
    {
        FlockSheep sheepProperties = target.GetComponent<FlockSheep>();
        // The value is added straight to water; no cap is applied here.
        sheepProperties.water.value += waterValue;

        StateWaitForEndOfAnimation state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>();
        state.sourceItem = this.itemIdentifier;
        state.animationToEnd = Animations.FullMilkbottle;
        state.abortableByOtherState = false;

        SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
        stateMachine.ForceState(state);

        ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();

        if (target.GetComponent<BaseAnimationController>().isBaby)
        {
            itemEffectController.PlayItemEffect("item_milkbottle_baby", new Vector3(0, 0, 0.05f));

            // The baby sound is played through MasterAudio directly, while adults go through
            // Helper.PlaySoundWhenUnpaused.
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("ShopItemMilkBottleBaby", target.transform.position);

            // Babies also count towards ChallengeBabyMilk, on top of the ChallengeSheepDrink step
            // below that every sheep counts.
            GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeBabyMilk), 1, true, ItemEnum.PlaceHolder, target.transform.position+Checkmark.OFFSET_SHEEP);

        }
        else
        {
            itemEffectController.PlayItemEffect("item_milkbottle_man", new Vector3(0, 0, 0.05f));

            Helper.PlaySoundWhenUnpaused(target, "ShopItemMilkBottle", target.transform.position);
        }

        GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeSheepDrink), 1, true, ItemEnum.PlaceHolder, target.transform.position+Checkmark.OFFSET_SHEEP);

        SheepNeedHandler needHandler = target.GetComponent<SheepNeedHandler>();
        if (needHandler != null)
            needHandler.OnNeedSolved(SheepNeedSolution.Solution.kMilk);
    }

    public override int GetHighlightBitMask()
    {
        return HighlightProperties.HIGHLIGHT_SHEEP_ADULT | HighlightProperties.HIGHLIGHT_SHEEP_BABY;
    }
}
