/*
 * Closes the shop, then points a down-left arrow at the shop chest that FindTarget returns,
 * followed by a new-sheep board. Init adds the buy-sheep item to the tutorial's items.
 */
using UnityEngine;
using galrerel;

public class TutorialMoreSheep : Tutorial
{
    protected override void Init()
    {
        base.Init();
        mTutorialItems.Add(ItemEnum.ItemBuySheep);
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            GlobalGameObjects.ShopHud.CloseShop();
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_SHOP_01", TutorialElementArrow.Direction.kDownLeft, mTarget, true, 0.2f, true, true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_SHOP_02", "new_sheep", 0));
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        // Runs after base.OnSolved, so the state always ends as kStateAvailable, whatever the base
        // set.
        mState = TutorialState.kStateAvailable;
    }

    public override GameObject FindTarget()
    {
        return GlobalGameObjects.ShopHud.GetChest();
    }
}
