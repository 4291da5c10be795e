/*
 * Points an arrow at the shop chest, then shows a board about long-pressing items; hiding the
 * board reopens the shop, and solving queues the merge-clouds tutorial with a delay of 3.
 */
using UnityEngine;

public class TutorialLongpressItem : Tutorial
{

	public TutorialLongpressItem ()
	{
	}


	protected override bool OnStart()
	{
		if (base.OnStart()) {
			hintText = "T_HINT_LONGPRESS_ITEM";
			hintType = Tutorial.HintType.kHintSpecific;

			// The shop is closed before the arrow step; OpenShop reopens it when the board is
			// hidden.
			GlobalGameObjects.ShopHud.CloseShop();

			mTutorialElements.Enqueue(
				new TutorialElementArrow(
					this,
					"T_TUTORIAL_SHOP_01",
					TutorialElementArrow.Direction.kDownLeft,
					mTarget,
					true, // wait till shop item was tapped
					0.2f,
					true,
					true
				)
			);

			// The 3 is the XP later passed on to the tutorial balloon.
			TutorialElementBoard element_board = new TutorialElementBoard(this, "T_TUTORIAL_ITEM_01", "tut_longpress_item", 3);
			element_board.SetCallback(OpenShop);
			mTutorialElements.Enqueue(element_board);

			return true;
		}
		return false;
	}


	private void OpenShop()
	{
		GlobalGameObjects.ShopHud.OpenShopLater(null);
	}


	public override void OnSolved()
	{
		base.OnSolved();

		TutorialSystem.GetInstance().EnqueueTutorial<TutorialMergeClouds>(3f);
	}


	public override GameObject FindTarget()
	{
		return GlobalGameObjects.ShopHud.GetChest();
	}
}
