using UnityEngine;

#pragma warning disable 0219

/** sheep flirting state, plays the love talk animation */
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateFlirting")]
public class StateFlirting : ISheepState
{
	private float mTimer;

	// can be aborted by everything except none
	public override bool CanBeAborted(AbortType abortType)
	{
		if(abortType == AbortType.kAbortNone) return false;
		return true;
	}

	/** bubble can't be thrown */
	public override bool AllowThoughtBubble()
	{
		return false;
	}

	/** initialize state */
	protected override void BeginState(ISheepState previousState)
	{
		mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);

		if(mFlockSheep.gender == FlockSheep.SheepGender.Female)
		{
			mSheepAnimationController.PlayHeadAnimation(Animations.HeadLoveTalkFemale);
			mTimer = mSheepAnimationController.GetAnimationDuration(Animations.HeadLoveTalkFemale);
		}
		else
		{
			mSheepAnimationController.PlayHeadAnimation(Animations.HeadLoveTalkMale);
			mTimer = mSheepAnimationController.GetAnimationDuration(Animations.HeadLoveTalkMale);
		}
	}


	/** reset state */
	protected override void EndState(ISheepState nextState)
	{
		if(mTimer > 0.0f)
		{
			if(OnStateFailed != null)
			{
				OnStateFailed();
			}
		}
		// Success is reported only when the state ends without an early abort.
		else if(OnStateSucceded != null)
		{
			OnStateSucceded();
		}
	}

	/** update to end */
	private void Update()
	{
		// check if state has ended
		if(!HasEnded())
		{	
			mTimer -= Time.deltaTime;
			// Timer starts at the love talk animation length, so the state ends when the head
			// animation finishes.
			if(mTimer <= 0.0f)
			{
				mSheepStateMachine.EndState();
			}
		}
	}
}
