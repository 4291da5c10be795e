/*
 * Puts the item's hat on a sheep, baby or adult, and holds the sheep until the full hat animation
 * ends. ActivateItem skips the purchase when the sheep already wears this hat. UseItem records
 * challenge and achievement progress only for a real hat, sets the sprite, forces a non-abortable
 * wait state tagged with this item, and plays the optional sound.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ItemSetHat : ShopItemSheep
{
	public HatSpriteProvider.Hat hat;

	public AnimatedSprite.HatType type;

	public string soundName;

	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		// Any target with a BaseAnimationController qualifies; no sheep input handler is checked
		// here.
		BaseAnimationController baseAnimationController = target.GetComponent<BaseAnimationController>();
		if (baseAnimationController != null)
		{
			if (baseAnimationController != null && baseAnimationController.GetHatSprite() == hat)
			{
				return;
			}
			if (isForFree)
			{
				UseItem(target);
			}
			else
			{
				BuyItem(() =>
				{
					UseItem(target);
					return 1;
				}, null, isForFree, target.gameObject);
			}
		}
	}

	private void UseItem(InputHandler target)
	{
		BaseAnimationController baseAnimationController = target.GetComponent<BaseAnimationController>();
		// Choosing kHatNone still changes the sprite and forces the wait state, but it earns no
		// progress.
		if (hat != HatSpriteProvider.Hat.kHatNone)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeHatRandom>(1, true, ItemEnum.PlaceHolder, baseAnimationController.transform.position + Checkmark.OFFSET_SHEEP);
			GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.baadhatter", 1);
		}
		baseAnimationController.SetHatSprite(hat, type);
		SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
		StateWaitForEndOfAnimation stateWaitForEndOfAnimation = target.gameObject.AddComponent<StateWaitForEndOfAnimation>();
		stateWaitForEndOfAnimation.sourceItem = itemIdentifier;
		stateWaitForEndOfAnimation.animationToEnd = Animations.FullHat;
		stateWaitForEndOfAnimation.abortableByOtherState = false;
		stateMachine.ForceState(stateWaitForEndOfAnimation);
		// soundName chooses the variation within the Hats group; when it is empty, no sound plays.
		if (!string.IsNullOrEmpty(soundName))
		{
			string txt = soundName;
			MasterAudio.PlaySound3DAtVector3("Hats", baseAnimationController.transform.position, 1f, null, 0f, txt);
		}
	}

	public override int GetHighlightBitMask()
	{
		// Both the adult and the baby sheep bits are set.
		return HighlightProperties.HIGHLIGHT_SHEEP_ADULT | HighlightProperties.HIGHLIGHT_SHEEP_BABY;
	}
}
