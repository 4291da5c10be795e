/*
 * A hint tutorial that points an arrow at the target and then shows a speech bubble on how to
 * progress in another tutorial. The arrow's finish callback, ChooseHintText, starts from the other
 * tutorial's hint type and text, then walks a chain of fallbacks: when a hint does not fit the
 * pasture's current state it switches to a related hint type and loops again, until a text is
 * chosen or 25 passes are used. The chosen text is enqueued as a speech bubble after the arrow.
 * Solving returns the tutorial to available so the hint can run again.
 */
using UnityEngine;

public class TutorialHint : Tutorial
{
	/* Other tutorial to show hint for */
	public Tutorial targetTutorial = null;

	public TutorialHint ()
	{
	}

	protected override void Init()
	{
		base.Init();
		// Set after base.Init so this tutorial's active state is not saved.
		saveTutorialStateActive = false;
	}

	protected override bool OnStart()
	{
		// Without a target tutorial there is nothing to hint at, so the tutorial does not start.
		if (base.OnStart() && targetTutorial != null)
		{
			// Arrow
			TutorialElement element_arrow = new TutorialElementArrow(
					this,
					target: null,
					direction: TutorialElementArrow.Direction.kDown
				);
			// The speech bubble is built only when the arrow is hidden, so its text reflects the
			// pasture at that moment.
			element_arrow.SetCallback(ChooseHintText);
			mTutorialElements.Enqueue(element_arrow);

			mSolveOnQueueEnd = true;
			canBeSolvedDuringHighlight = true;

			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the price resource with the largest shortfall against the player's current amount,
	/// or null when every price is covered. Example: a price of 5 wool and 3 wood with 2 wool and 0
	/// wood held gives shortfalls 3 and 3; only a strictly larger shortfall replaces the current
	/// one, so wool wins.
	/// </summary>
	private Resource? GetMostMissingResource(ItemEnum item)
	{
		int highestDifference = 0;
		Resource? res = null;
		var resources = ShopItemHolder.GetInstance().GetItem(item).itemPrice;
		for (int i = 0; i < resources.Count; i++) {
			var resource = resources[i].resource;
			// Clamped at 0 so a surplus never counts as missing.
			int difference = Mathf.Max(0, resources[i].amount-GlobalGameObjects.ResourceManager.ResourceAmounts[resource]);
			if (difference > highestDifference) {
				highestDifference = difference;
				res = resource;
			}
		}
		return res;
	}


	/// <summary>
	/// True when the item can be paid for; otherwise hintType is redirected to the hint for the
	/// most missing resource, which the loop in ChooseHintText evaluates on its next pass. A
	/// missing resource not listed in the switch also counts as affordable.
	/// </summary>
	private bool CheckItemAffordable(ItemEnum item)
	{
		Resource? res = GetMostMissingResource(item);
		if (res != null) {
			switch (res.Value) {
				case Resource.HappyStars:	hintType = HintType.kHintHappystar; return false;
				case Resource.Petal:		hintType = HintType.kHintPickFlowers; return false;
				case Resource.Wool:			hintType = HintType.kHintScissors; return false;
				case Resource.Wood:			hintType = HintType.kHintWood; return false;
			}
		}
		return true;
	}


	private void ChooseHintText()
	{
		if (targetTutorial == null) {
			return;
		}

		// Do not show timeout hint too soon after tutorial solved
		targetTutorial.hintTimer = 0;

		// Default: Use same info as the target tutorial
		hintType = targetTutorial.hintType;
		hintText = targetTutorial.hintText;

		bool hintTextChosen = false;
		// Bounds the fallback chain: each pass either picks a text or changes hintType, and 25
		// passes cap any cycle between hint types.
		int safeWhileLoopCount = 25;
		do {
			safeWhileLoopCount--;
			switch (hintType) {
				case HintType.kHintNone: {
					Debug.LogWarning("No hint found for tutorial " + targetTutorial.ToString());
					// Returns without enqueueing a speech bubble, so the hint consists of the
					// arrow alone.
					return;
				}

				case HintType.kHintSpecific: {
					// Check at the end of the while loop.
					hintTextChosen = true;
					break;
				}

				case HintType.kHintPuddle: {
					// Check for any raining clouds or thunderstorm clouds on pasture
					var clouds = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kCloudCloud);
					for (int i = 0; i < clouds.Count; i++) {
						var controller = clouds[i].GetComponent<Cloud.CloudSizeController>();
						if (controller != null) {
							if (controller.IsRainCloud() || controller.IsThunderCloud()) {
								hintTextChosen = true;
								// This break leaves only the for loop; the break after it ends the
								// switch for this pass.
								break;
							}
						}
					}

					// Hint is not suitable: Provide an alternative hint.
					if (!hintTextChosen) {
						// The next pass then uses the merge-clouds text.
						hintType = HintType.kHintMergeClouds;
					}
					break;
				}

				case HintType.kHintMergeClouds: {
					hintText = "T_HINT_MERGE_CLOUDS";
					hintTextChosen = true;
					break;
				}

				case HintType.kHintScissors: {
					// Check for any grown up sheeps with at least 1 wool layer
					var sheeps = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kSheepAdult);
					for (int i = 0; i < sheeps.Count; i++) {
						var controller = sheeps[i].GetComponent<WoolSizeController>();
						if (controller != null && controller.GetWoolSize() != WoolSizeController.WoolSize.kSizeNone) {
							hintText = "T_CHALLENGE_DESC_COLLECT_WOOL";
							hintTextChosen = true;
							break;
						}
					}

					// Hint is not suitable: Provide an alternative hint.
					if (!hintTextChosen) {
						hintType = HintType.kHintWool;
					}
					break;
				}

				case HintType.kHintWool: {
					hintText = "T_HINT_WOOL";
					hintTextChosen = true;
					break;
				}

				case HintType.kHintHappystar: {
					var happystars = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceStar);

					hintTextChosen = happystars.Count > 0;

					if (hintTextChosen) {
						hintText = "T_HINT_HAPPY_STARS";
					}
					else {
						hintType = HintType.kHintPlay;
					}
					break;
				}

				case HintType.kHintPlay: {
					// Each sheep is counted under its first need with an attention slot, checked
					// in the order food, water, heat, poison; the first sheep with none of these
					// picks the play hint.
					int withoutFood = 0;
					int withoutWater = 0;
					int withoutHeat = 0;
					int withoutPoison = 0;
					var sheeps = GlobalGameObjects.FlockManager.mSheeps;
					for (int i = 0; i < sheeps.Count; i++) {
						var sheep = sheeps[i];
						if (sheep.food.hasAttentionSlot) {
							withoutFood++;
						}
						else if (sheep.water.hasAttentionSlot) {
							withoutWater++;
						}
						else if (sheep.heat.hasAttentionSlot) {
							withoutHeat++;
						}
						else if (sheep.poison.hasAttentionSlot) {
							withoutPoison++;
						}
						else {
							hintTextChosen = true;
							hintText = "T_HINT_PLAY";
							break;
						}
					}

					// Hint is not suitable: Provide an alternative hint.
					if (!hintTextChosen) {
						// Get neediest need
						int[] array = new int[] {withoutFood, withoutWater, withoutHeat, withoutPoison};
						// Picks the need with the highest count; ties keep the earlier need, and
						// with no counts above 0 it stays 0, giving the hungry hint. Example:
						// counts 2, 3, 3, 0 give index 1, thirsty.
						int neediest = 0;
						int highestCount = 0;
						for (int i = 0; i < array.Length; i++) {
							if (array[i] > highestCount) {
								neediest = i;
								highestCount = array[i];
							}
						}

						switch (neediest) {
							case 0:	hintType = HintType.kHintHungry; break;
							case 1:	hintType = HintType.kHintThirsty; break;
							case 2:	hintType = HintType.kHintCold; break;
							case 3:	hintType = HintType.kHintPoisoned; break;
						}
					}
					break;
				}

				case HintType.kHintHungry: {
					hintText = "T_HINT_HUNGRY";
					hintTextChosen = true;
					break;
				}

				case HintType.kHintThirsty: {
					hintText = "T_HINT_THIRSTY";
					hintTextChosen = true;
					break;
				}

				case HintType.kHintCold: {
					hintText = "T_HINT_COLD";
					hintTextChosen = true;
					break;
				}

				case HintType.kHintPoisoned: {
					hintText = "T_HINT_POISONED";
					hintTextChosen = true;
					break;
				}

				case HintType.kHintHat: {
					// When the item is unaffordable, CheckItemAffordable has already changed
					// hintType, so the next pass shows the resource hint instead.
					hintTextChosen = CheckItemAffordable(ItemEnum.ItemHatBasecap);

					if (hintTextChosen) {
						hintText = "T_HINT_HAT";
					}
					break;
				}

				case HintType.kHintTree: {
					hintTextChosen = CheckItemAffordable(ItemEnum.ItemTreeSeedling);

					if (hintTextChosen) {
						hintText = "T_TUTORIAL_TREE_03";
					}
					break;
				}

				case HintType.kHintWood: {
					int trees = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTree).Count +
								ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTreeSeedling).Count;

					hintTextChosen = trees > 0;
					if (hintTextChosen) {
						hintText = "T_HINT_WOOD";
					}
					else {
						// With no trees or seedlings the hint falls back to planting a tree, which
						// may in turn fall back to a resource hint.
						hintType = HintType.kHintTree;
					}
					break;
				}

				case HintType.kHintCampfire: {
					hintTextChosen = CheckItemAffordable(ItemEnum.ItemTreeSeedling);
					if (hintTextChosen) {
						hintText = "T_TUTORIAL_CAMPFIRE_02";
					}
					break;
				}

				case HintType.kHintPlantFlowers: {
					hintTextChosen = CheckItemAffordable(ItemEnum.ItemFlowerSeedling);
					if (hintTextChosen) {
						hintText = "T_HINT_PLANT_FLOWERS";
					}
					break;
				}

				case HintType.kHintFeedFlowers: {
					int flowers = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower).Count +
								  ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlowerSeedling).Count;

					hintTextChosen = flowers > 0;
					if (hintTextChosen) {
						hintText = "T_HINT_FEED_FLOWERS";
					}
					else {
						// No flowers or flower seedlings: fall back to planting flowers.
						hintType = HintType.kHintPlantFlowers;
					}
					break;
				}

				case HintType.kHintPickFlowers: {
					int flowers = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower).Count +
								  ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlowerSeedling).Count;

					hintTextChosen = flowers > 0;
					if (hintTextChosen) {
						hintText = "T_HINT_PICK_FLOWERS";
					}
					else {
						hintType = HintType.kHintPlantFlowers;
					}
					break;
				}
			}
		} while (!hintTextChosen && safeWhileLoopCount > 0);

		// Logged when the passes ran out; the last hintText is still used.
		if (safeWhileLoopCount == 0) {
			Debug.LogWarning("hint text search stuck in infinite loop!");
		}

		// Enqueued behind the arrow, so it appears after the arrow step finishes.
		mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, hintText, true));
	}


	public override bool GetShowCheckmark()
	{
		return false;
	}


	public override void OnSolved()
	{
		base.OnSolved();

		// Reset after base.OnSolved so the hint stays available for later use.
		mState = TutorialState.kStateAvailable;
	}
}
