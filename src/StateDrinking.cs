/*
 * Drinks from a Consumable target while the drinking animation plays. BeginState takes the target
 * and sets the drinking time from the clip length, or ends at once if there is no consumable.
 * Update drains the consumable at the sheep's water speed each frame. It ends the state when time
 * runs out, the consumable is empty, missing or disabled, or it is being dragged, and it turns the
 * sheep once toward it. EndState reports the solved need by pool type, lets the consumable delete
 * itself when low, counts challenge progress and signals success or failure. Subclasses override
 * GetAnimation, and the timing follows the chosen clip.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateDrinking")]
public class StateDrinking : TargetState {
	
	protected SheepMover mSheepMover;
	protected float mTimeToDrink;
	protected Consumable mConsumable;
	/// <summary>
	/// This is set once a turn has been requested and is not cleared here, so the sheep turns at
	/// most once in this state.
	/// </summary>
	protected bool mTurning;
	
	/// <summary>
	/// Other states cannot interrupt drinking; input, forced and shop-item aborts can, and unlisted
	/// types are refused.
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
		mConsumable = (Consumable)target;
		if(mConsumable != null)
		{
			// The 0.1 s margin makes the timer reach zero just before the clip ends; a 2.0 s clip
			// gives 1.9 s.
			mTimeToDrink = mSheepAnimationController.GetAnimationDuration(GetAnimation())-0.1f;
			mSheepAnimationController.PlayAnimation(GetAnimation());
		}
		else
		{
			mSheepStateMachine.EndState();
		}

	}
	
	protected override void EndState(ISheepState nextState)
	{
		TutorialSystem.GetInstance().FinishTutorial<TutorialDrinkWater>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
		if(mConsumable != null)
		{
			SheepNeedHandler needHandler = GetComponent<SheepNeedHandler>();
			// Only water buckets and puddles report a solution; other pool types report nothing.
			switch(mConsumable.poolType)
			{
				case ObjectPool.ObjectType.kDefaultWaterBucket:
					needHandler.OnNeedSolved(SheepNeedSolution.Solution.kWaterBucket);
					break;
				case ObjectPool.ObjectType.kPuddlePuddle:
					needHandler.OnNeedSolved(SheepNeedSolution.Solution.kPuddle);
					break;
			}
			mConsumable.DeleteIfBelowMinimumValue();
		}

		// Drink-challenge progress counts only for a full drink or an emptied consumable, the same
		// conditions under which Update ends the state normally.
		if(mTimeToDrink <= 0 || mConsumable.consumeValue <= 0)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeSheepDrink), 1, true,
			                 ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
		}

		//successful state
		if(mTimeToDrink > 0)
		{
			//Blubb, sheep is still thirsty
			if(OnStateFailed != null)
				OnStateFailed();
		}
		else
		{
			if(OnStateSucceded != null)
				OnStateSucceded();
		}
	}

	protected virtual AnimationData GetAnimation()
	{
		return Animations.FullDrinking;	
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

		//someone took the waterbucket away or dragged it
		DragAndTossable dat = mConsumable.GetComponent<DragAndTossable>();
		if(dat != null && dat.HasInputs())
		{
			mSheepStateMachine.EndState();
			return;
		}
		
		//drink some water
		float drinkPerSecond = mFlockSheep.water.speed;
		// The amount passed to Consume is negative; at speed 10 with a 0.02 s frame it is -0.2.
		mConsumable.Consume(mFlockSheep, -drinkPerSecond * Time.deltaTime);
		
		//timeout state!
		mTimeToDrink-=Time.deltaTime;
		if(mTimeToDrink <= 0 || mConsumable.consumeValue <= 0)
		{
			mSheepStateMachine.EndState();
			return;
		}

		if(!mTurning && ShouldTurn() && mSheepMover.isGrounded)
		{
			// The first argument is true when the consumable lies to the right of the sheep.
			mSheepMover.TurnAround(mConsumable.transform.position.x - transform.position.x > 0, false, GetAnimation());
			mTurning = true;
		}
	}

	protected bool ShouldTurn()
	{
		//in some cases, the sheep may be null
		if(transform == null)
			return false;
			
		bool shouldTurn = false;
		// A negative x scale counts as facing left. The method returns true when the consumable is
		// on the side matching that facing and no turn is under way; an equal x counts as the
		// right side.
		bool isFacingLeft = transform.localScale.x < 0.0f;
		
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
}
