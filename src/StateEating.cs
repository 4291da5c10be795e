/*
 * Eats a Consumable target while the eating animation plays. BeginState caches the target and its
 * DragAndTossable, records whether the sheep is already in love (love below -50), and sets the
 * eating time, or ends at once without a target. Update drains the food at the sheep's food speed,
 * turns once toward it and counts down. When eating finishes, a sheep that fell in love during
 * this meal is forced into a head animation instead of simply ending. EndState handles the flower
 * and partner tutorials, the solved need per pool type, the eating and apple challenges and the
 * grass achievement, and then raises success or failure.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateEating")]
public class StateEating : TargetState {
	
	SheepMover mSheepMover;
	float mTimeToEat;
	Consumable mConsumable;
	bool mTurning;
	/// <summary>
	/// This is a snapshot of love at the start, so the fall-in-love animation plays only when this
	/// meal crosses -50. Love at -40 before and -55 after triggers it; -60 before does not.
	/// </summary>
	bool mInLove;
	/// <summary>
	/// This is cached once and is null when the consumable has none, and then the drag check is
	/// skipped.
	/// </summary>
	DragAndTossable mTossableConsumable;

	/// <summary>
	/// Other states cannot interrupt eating; input, forced and shop-item aborts can.
	/// </summary>
	public override bool CanBeAborted(AbortType abortType)
	{
		switch(abortType)
		{
		case AbortType.kAbortByState: 	return false;
		case AbortType.kAbortByInput:	return true;
		case AbortType.kAbortForced:	return true;
		case AbortType.kAbortByShopItem:return true;
	}
		return false;
	}

	public override bool SupportsSmoothFlip() {
		return true;
	}

	protected override void BeginState(ISheepState previousState)
	{
		mSheepMover = GetComponent<SheepMover>();
		mConsumable = target as Consumable;
		mTossableConsumable = mConsumable != null ? mConsumable.GetComponent<DragAndTossable>() : null;
		mInLove = mFlockSheep.love.value < -50.0f;

		if(mConsumable != null)
		{
			// The 0.1 s margin lets the timer expire just before the clip ends.
			mTimeToEat = mSheepAnimationController.GetAnimationDuration(Animations.FullEating) - 0.1f;
			mSheepAnimationController.PlayAnimation(Animations.FullEating);
		}
		else
		{
			mSheepStateMachine.EndState();
		}
	}
	
	protected override void EndState(ISheepState nextState)
	{
		TutorialSystem.GetInstance().FinishTutorial<TutorialFeedSheep>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
		if(mConsumable != null)
		{
			// This runs only for love-giving food eaten by an adult. If the flower tutorial
			// finishes now, the partner tutorial named for the other gender is shown on this sheep
			// and the one for its own gender is locked. Otherwise the partner tutorial for its own
			// gender is finished.
			if(mConsumable.loveFactor > 0) {
				BaseAnimationController animController = GetComponent<BaseAnimationController>();
				if(animController != null && !animController.isBaby) {
					FlockSheep fs = GetComponent<FlockSheep>();
					if(TutorialSystem.GetInstance().FinishTutorial<TutorialFlower>(0, false, transform.position + Checkmark.OFFSET_SHEEP)) {
						if(fs.gender == FlockSheep.SheepGender.Female) {
							TutorialSystem.GetInstance().ShowTutorial<TutorialPartnerMale>(gameObject);
							TutorialSystem.GetInstance().LockTutorial<TutorialPartnerFemale>();
						} else {
							TutorialSystem.GetInstance().ShowTutorial<TutorialPartnerFemale>(gameObject);
							TutorialSystem.GetInstance().LockTutorial<TutorialPartnerMale>();
						}
					} else {
						if(fs.gender == FlockSheep.SheepGender.Female) {
							TutorialSystem.GetInstance().FinishTutorial<TutorialPartnerFemale>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
						} else {
							TutorialSystem.GetInstance().FinishTutorial<TutorialPartnerMale>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
						}
					}
				}
			}

			// Grass, flower, herb and clover map to their solutions; other pool types report
			// nothing.
			SheepNeedHandler needhandler = GetComponent<SheepNeedHandler>();
			if(needhandler != null) {
				if(mConsumable.poolType == ObjectPool.ObjectType.kConsumableGrass) {
					needhandler.OnNeedSolved(SheepNeedSolution.Solution.kGrass);
				} else if(mConsumable.poolType == ObjectPool.ObjectType.kConsumableFlower) {
					needhandler.OnNeedSolved(SheepNeedSolution.Solution.kFlower);
				} else if(mConsumable.poolType == ObjectPool.ObjectType.kConsumableHerb) {
					needhandler.OnNeedSolved(SheepNeedSolution.Solution.kHealingHerb);
				} else if(mConsumable.poolType == ObjectPool.ObjectType.kConsumableClover) {
					needhandler.OnNeedSolved(SheepNeedSolution.Solution.kClover);
				}
			}
			mConsumable.DeleteIfBelowMinimumValue();
		}

		// Rewards count only for a full meal or emptied food. Apples also count toward the apple
		// challenge, and grass toward the achievement.
		if(mConsumable != null && (mTimeToEat <= 0 || mConsumable.consumeValue <= 0))
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeSheepEat), 1, true,
			                                                          ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
			// needed for other challenge
			TossableItem tossable = mConsumable.GetComponent<TossableItem>();
			if(tossable != null && tossable.itemType == ItemEnum.ItemApple) {
				GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeFeedApples), 1, true, 
				                                                          ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
			}

			// achievement grass
			if(mConsumable.poolType == ObjectPool.ObjectType.kConsumableGrass) {
				GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.lawnmower", 1);
			}
		}

		//successful state
		if(mTimeToEat > 0)
		{
			//Blubb, did not finish animation?
			if(OnStateFailed != null)
				OnStateFailed();
		}
		else
		{
			if(OnStateSucceded != null)
				OnStateSucceded();
		}
	}

	bool ShouldTurn()
	{
		bool shouldTurn = false;
		bool isFacingLeft = transform.localScale.x < 0.0f;
			
		// A missing consumable ends the state from inside ShouldTurn, which then reports no turn.
		if(mConsumable == null)
		{
			mSheepStateMachine.EndState();
			return false;
		}

		// As in StateDrinking, the method returns true when the consumable is on the side matching
		// the sign of the x scale and no turn is under way.
		if(mConsumable.transform.position.x < transform.position.x)
		{
			//consumable is on the left side
			if(isFacingLeft && !mTurning)
			{
				shouldTurn = true;
			}
		}
		else
		{
			//consumable is on the right side
			if(!isFacingLeft && !mTurning)
			{
				shouldTurn = true;
			}
		}
		return shouldTurn;
	}

	void Update () 
	{
		if(HasEnded())
			return;

		//Something went wrong!
		if(mConsumable == null || !mConsumable.enabled)
		{
			mSheepStateMachine.EndState();
			return;
		}

		//someone took the food away or dragged it
		if(mTossableConsumable != null && mTossableConsumable.HasInputs())
		{
			mSheepStateMachine.EndState();
			return;
		}
		
		//eat some food
		float eatPerSecond = mFlockSheep.food.speed;
		// At food speed 5 with a 0.02 s frame, Consume receives -0.1.
		mConsumable.Consume(mFlockSheep, -eatPerSecond * Time.deltaTime);

		if(!mTurning && ShouldTurn() && mSheepMover.isGrounded)
		{
			mSheepMover.TurnAround(mConsumable.transform.position.x - transform.position.x > 0, false, Animations.FullEating);
			mTurning = true;
		}
		
		//timeout state!
		mTimeToEat-=Time.deltaTime;
		if(mTimeToEat <= 0 || mConsumable.consumeValue <= 0)
		{
			// All four must hold: not in love at the start, not a baby, love now below -50, and
			// food with a love factor.
			if(!mInLove && !mSheepAnimationController.isBaby && mFlockSheep.love.value < -50.0f && mConsumable.loveFactor > 0) {
				// while the sheep finished its last bite it will be in love
				StateWaitForEndOfAnimation headfall = gameObject.AddComponent<StateWaitForEndOfAnimation>();
				headfall.animationToEnd = mFlockSheep.gender == FlockSheep.SheepGender.Female ? Animations.HeadFallInLoveFemale : Animations.HeadFallInLoveMale;
				headfall.abortableByOtherState = false;
				headfall.isHeadAnimation = true;
				// The head animation is forced in place of EndState and cannot be aborted by
				// another state.
				mSheepStateMachine.ForceState(headfall);
			} else {
				mSheepStateMachine.EndState();
			}
		}
	}
}
