using UnityEngine;

/// <summary>
/// State which lets the sheep laugh.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateLaughing")]
public class StateLaughing : ISheepState
{
	/// <summary>
	/// The timer which times the animation.
	/// </summary>
	private float mTimer;

	/// <summary>
	/// Starts the laughing animation.
	/// </summary>
	protected override void BeginState (ISheepState previousState)
	{
		// Idle body. Two variations exist which are quite different.
		mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);

		// This is in principal the same for baby and normal sheep.
		if (!mSheepAnimationController.isBaby)
		{
			// Adults replay the body idle with force after the plain call; the head "bah" is
			// chosen at 50/50.
			mSheepAnimationController.ForcePlayAnimation(Animations.BodyIdleSeparated);
			
			AnimationData headAnimation = Random.value < 0.5f ? Animations.HeadBahLong : Animations.HeadBahShort;
			
			mSheepAnimationController.PlayHeadAnimation(headAnimation);
			
			mTimer = mSheepAnimationController.GetAnimationDuration(headAnimation);
		}
		else
		{
			AnimationData headAnimation = Random.value < 0.5f ? Animations.BabyHeadBahShort : Animations.BabyHeadBahLong;
			
			mSheepAnimationController.ForcePlayAnimation(Animations.BabyBodyIdle);
			
			mSheepAnimationController.PlayHeadAnimation(headAnimation);
			
			mTimer = mSheepAnimationController.GetAnimationDuration(headAnimation);
		}
	}

	/// <summary>
	/// Returns true because the animation has left-right flip.
	/// </summary>
	public override bool SupportsSmoothFlip()
	{
		return true;
	}

	/// <summary>
	/// Handles success or failure of the state.
	/// </summary>
	protected override void EndState (ISheepState nextState)
	{
		// Stop all animations that might play.
		StopAllCoroutines();

		// The state counts as succeeded only when the laugh ran out; any earlier end reports
		// failure.
		if (mTimer <= 0f)
		{
			if (OnStateSucceded != null)
				OnStateSucceded();
		}
		else
		{
			if (OnStateFailed != null)
				OnStateFailed();
		}
	}

	/// <summary>
	/// Updates the timer.
	/// </summary>
	private void Update ()
	{
		if (this.HasEnded()) return;

		mTimer -= Time.deltaTime;
			
		// End state by timer.
		if (mTimer <= 0.0f)
		{
			mSheepStateMachine.EndState();
		}
	}
}
