using UnityEngine;

/// <summary>
/// State for making the sheeps talk.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateTalk")]
public class StateTalk : ISheepState
{
	private float mTimer;
		
	/// <summary>
	/// Overrides the begin state function.
	/// </summary>
	protected override void BeginState(ISheepState previousState)
	{
		AnimationData anim = Animations.FullBahShort;
		if (Random.value > 0.5f)
		{
			anim = Animations.FullBahLong;
		}
		mSheepAnimationController.PlayAnimation(anim);
		// Ends 0.1 s before the bleat clip finishes.
		mTimer = mSheepAnimationController.GetAnimationDuration(anim) - 0.1f;
	}
	
	/// <summary>
	/// Overrides the end state function.
	/// </summary>
	protected override void EndState(ISheepState nextState)
	{
		StopAllCoroutines();
		// A timer at or below zero means the bleat played out; an earlier end reports failure.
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
	
	/// <summary>
	/// Update each frame.
	/// </summary>
	private void Update()
	{
		if (HasEnded()) return;

		mTimer -= Time.deltaTime;
		if (mTimer <= 0)
		{
			mSheepStateMachine.EndState();
		}
	}
}
