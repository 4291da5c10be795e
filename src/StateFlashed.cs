using UnityEngine;

/** sheep is infected by the lightning state, overrides the current state and sets it blocked */
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateFlashed")]
public class StateFlashed : ISheepState
{
	// time when sheep has been flashed
	private float mTimeFlashed;

	// sheep child
	private GameObject mChild;

	// lightning object
	private GameObject flashedGameObject;

	// long press component
	private LongPressable mLongPress;

	// state can be aborted by forced only
	public override bool CanBeAborted(AbortType abortType)
	{
		if(abortType == AbortType.kAbortForced) return true;
		return false;
	}

	public override bool CanBeFlashed()
	{
		return false;
	}

	private void OnDestroy()
	{
		if(flashedGameObject != null)
		{
			// Destroys the effect only if it was still held when the component is destroyed;
			// normal ends return it to the pool and clear the field.
			DestroyImmediate(flashedGameObject);
		}
	}

	/** initialize states */
	protected override void BeginState(ISheepState previousState)
	{
		// Stun lasts 0.75 seconds; if the state ends earlier the remaining time makes EndState
		// report failure.
		mTimeFlashed = 0.75f;

		// store component
		mLongPress = GetComponent<LongPressable>();

		// disable the longpress while the sheep is flashed
		mLongPress.EnableLongpress(false);

		// cancel all movement
		GetComponent<SheepMover>().StopMovement();

		// disable the visibility
		SheepPartBody body = GetComponentInChildren<SheepPartBody>();
		if(body != null)
		{
			mChild = body.gameObject;
			mChild.SetActive(false);
		}

		mSheepAnimationController.ForcePlayAnimation(Animations.BodyIdleSeparated);

		// show flash effects
		flashedGameObject = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepLightning, 0, false, true, transform.position);
		flashedGameObject.transform.localScale = this.transform.localScale;

		// play random anim
		float rand = Random.value;
		Animator anim = flashedGameObject.GetComponent<Animator>();

		//Fire a thunderbolt event	
		mSheepEventController.Throw("OnSheepFlashed");

		if(rand > 0.5f)
		{
			anim.Play("man_flashed_01");
		}
		else
		{
			anim.Play("man_flashed_02");
		}

		GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.godofthunder",1);
	}

	/** reset state */
	protected override void EndState(ISheepState nextState)
	{
		if(mChild != null)
		{
			mChild.SetActive(true);
		}

		// reset longpress
		if(mLongPress != null)
		{
			mLongPress.EnableLongpress(true);
		}

		// clean up lightning effect
		if(flashedGameObject != null)
		{
			ObjectPool.GetInstance().PoolObject(flashedGameObject, ObjectPool.ObjectType.kSheepLightning);
			flashedGameObject = null;
		}

		if(mTimeFlashed > 0.0f)
		{
			if(OnStateFailed != null)
			{
				OnStateFailed();
			}
		}
		else
		{
			if(OnStateSucceded != null)
			{
				OnStateSucceded();
			}
		}
	}

	/** update to end state */
	private void LateUpdate()
	{
		// return if state has ended
		if(HasEnded()) return;

		// sheep can't joke around
		mLongPress.EnableLongpress(false);
		// Longpress is disabled again every frame so nothing re-enables it during the stun.
		mTimeFlashed -= Time.deltaTime;

		if(mTimeFlashed <= 0.0f)
		{
			// cleanup lightning effect
			ObjectPool.GetInstance().PoolObject(flashedGameObject, ObjectPool.ObjectType.kSheepLightning);
			flashedGameObject = null;

			// update color
			ColorizableSheep colorable = GetComponent<ColorizableSheep>();
			if(colorable != null)
			{
				colorable.UpdateColor(true);
			}


			// if sheep health is very low move sheep to dying state
			if(mFlockSheep.health.value <= -80.0f)
			{
				mFlockSheep.wasKilledByFlash = true;
				PlanController planController = GetComponent<PlanController>();
				planController.StartNewPlanWithState(typeof(StateDying));
			}
			else
			{
				// land sheep afterwards
				StateLanding state = gameObject.AddComponent<StateLanding>();
				state.playLightningAnimation = true;
				mSheepStateMachine.ForceState(state);
			}
		}
	}

	/** bubble can't be thrown */
	public override bool AllowThoughtBubble()
	{
		return false;
	}
}
