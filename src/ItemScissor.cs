/*
 * Shears an adult sheep that still has wool. ActivateItem checks for a sheep, an adult and a wool
 * size other than none, then charges through BuyItem unless the item is free. UseItem runs through
 * HandleSleepingSheep; it closes the wool tutorial, forces a new StateShearWool and plays the
 * scissors sound.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ItemScissor : ShopItemSheep
{
	public override int GetHighlightBitMask()
	{
		return HighlightProperties.HIGHLIGHT_SHEEP_WITH_HAIR;
	}

	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler sheepInputHandler = target.GetComponent<SheepInputHandler>();
		if (sheepInputHandler != null && !target.GetComponent<BaseAnimationController>().isBaby)
		{
			WoolSizeController woolSizeController = target.GetComponent<WoolSizeController>();
			// Sheep without wool are turned away before any purchase is made.
			if (woolSizeController.GetWoolSize() != WoolSizeController.WoolSize.kSizeNone)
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
		TutorialSystem.GetInstance().FinishTutorial<TutorialWool>(0, false, null);
		target.GetComponent<SheepStateMachine>().ForceState(target.gameObject.AddComponent<StateShearWool>());
		MasterAudio.PlaySound3DAtVector3AndForget("ShopItemScissors", target.transform.position);
	}
}
