/*
 * Adds the buy-sheep item, enables the shop HUD and points a down-left arrow at the shop chest,
 * followed by a board. The cloud density target drops to 15 at start. Solving queues
 * TutorialLevelUp, whose last bubble closes the shop.
 */
using UnityEngine;

public class TutorialShop : Tutorial
{
    protected override void Init()
    {
        base.Init();

        mTutorialItems.Add(ItemEnum.ItemBuySheep);
    }

    protected override bool OnStart()
    {
        if (base.OnStart())	{
            GlobalGameObjects.ShopHud.EnableShop();
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_SHOP_01", TutorialElementArrow.Direction.kDownLeft, mTarget, true, 0.2f, true, true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_SHOP_02", "new_sheep", 3));

            Cloud.CloudDensityController densityController = GlobalGameObjects.CloudDensityController;
            if (densityController != null) {
                densityController.cloudTargetAmount = 15;
            }
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialLevelUp>(3f);
    }

    public override GameObject FindTarget()
    {
        return GlobalGameObjects.ShopHud.GetChest();
    }

    /// <summary>
    /// The shop is also enabled on skip, so it is available either way.
    /// </summary>
    public override void OnSkip()
    {
        base.OnSkip();
		GlobalGameObjects.ShopHud.EnableShop();
    }
}
