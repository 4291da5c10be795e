/*
 * Feeds a sheep, adult or baby, bought or free. UseItem runs through HandleSleepingSheep. It adds
 * foodValue, stops the sheep, forces a non-abortable head-up eating animation and plays the effect
 * set for the sheep's age. It then counts a ChallengeSheepEat step and tells the need handler
 * which fruit solved the need. One class serves several foods, told apart by itemIdentifier.
 */
using UnityEngine;

public class ItemFood : ShopItemSheep
{
    public float foodValue;

    #region Effects
    /// <summary>
    /// These are effect names for each age; if one is left empty, no effect plays for that age.
    /// </summary>
    public string fxAnimationAdult = string.Empty;
    public string fxAnimationBaby = string.Empty;
    #endregion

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
        FlockSheep sheepProperties = target.GetComponent<FlockSheep>();
        sheepProperties.food.value += foodValue;

        SheepMover mover = target.GetComponent<SheepMover>();
        mover.StopMovement();

        StateWaitForEndOfAnimation state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>();
        state.sourceItem = this.itemIdentifier;
        state.animationToEnd = Animations.FullEatingHeadUp;
        state.abortableByOtherState = false;

        SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
        stateMachine.ForceState(state);

        BaseAnimationController animationController = target.GetComponent<BaseAnimationController>();
        // An effect plays only when the name for the sheep's age is set and the sheep has an
        // ItemEffectController; otherwise this step is skipped without error.
        if (animationController.isBaby == true && !string.IsNullOrEmpty(this.fxAnimationBaby) && target.GetComponent<ItemEffectController>() != null)
        {
            target.GetComponent<ItemEffectController>().PlayItemEffect(this.fxAnimationBaby, new Vector3(0, 0, 0.05f));
        }
        else if( animationController.isBaby == false && !string.IsNullOrEmpty(this.fxAnimationAdult) && target.GetComponent<ItemEffectController>() != null)
        {
            target.GetComponent<ItemEffectController>().PlayItemEffect(this.fxAnimationAdult, new Vector3(0, 0, 0.05f));
        }

        // The checkmark appears one unit above the sheep, not at the Checkmark.OFFSET_SHEEP that
        // the other items use.
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepEat>(1, true, ItemEnum.PlaceHolder, target.transform.position+new Vector3(0,1,0));

        SheepNeedHandler needHandler = target.GetComponent<SheepNeedHandler>();
        if (needHandler != null)
        {
            // Only apple, banana and blackberry map to a need solution. Any other identifier using
            // this class still feeds the sheep but reports no solved need.
            switch (this.itemIdentifier)
            {
                case ItemEnum.ItemApple:
                    needHandler.OnNeedSolved(SheepNeedSolution.Solution.kApple);
                    break;
                case ItemEnum.ItemBanana:
                    needHandler.OnNeedSolved(SheepNeedSolution.Solution.kBanana);
                    break;
                case ItemEnum.ItemBlackberry:
                    needHandler.OnNeedSolved(SheepNeedSolution.Solution.kBlackberry);
                    break;
            }
        }
    }

}
