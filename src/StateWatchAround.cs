/*
 * Plays a head animation over a separated idle body, looking around for adults and blinking for
 * babies, and ends the state once that clip's length has passed. EndState reports success only
 * when the timer ran out; any earlier end reports failure.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateWatchAround")]
public class StateWatchAround : ISheepState 
{
	private float mTimer;
	
	// --------------------------------------------------- BEGIN_STATE
	protected override void BeginState (ISheepState previousState)
	{
		mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
		
		if (!mSheepAnimationController.isBaby)
		{
			mSheepAnimationController.PlayHeadAnimation(Animations.HeadWatchingAround);
			// The timer uses the full clip length, with no 0.1 s margin.
			mTimer = mSheepAnimationController.GetAnimationDuration(Animations.HeadWatchingAround);
		}
		else
		{
			mSheepAnimationController.PlayHeadAnimation(Animations.BabyHeadBlinking);
			mTimer = mSheepAnimationController.GetAnimationDuration(Animations.BabyHeadBlinking);
		}
	}
	
	// ------------------------------------------------------ END_STATE
	protected override void EndState (ISheepState nextState)
	{
		if (mTimer <= 0) 
		{
			if (OnStateSucceded != null)
			{
				OnStateSucceded();
			}
		}
		else
		{
			if (OnStateFailed != null)
			{
				OnStateFailed();
			}
		}
	} 
	
	// ------------------------------------------------ UPDATE
	void Update () 
	{
		if (HasEnded())
		{
			return;
		}
		
		mTimer -= Time.deltaTime;
		if (mTimer <= 0) 
		{
			mSheepStateMachine.EndState();
		}
	}
}
