using UnityEngine;

/// <summary>
/// State which just idles for some seconds.
/// </summary>
public class StateIdleForSeconds : ISheepState
{
	/// <summary>
	/// The duration in seconds.
	/// </summary>
	public float duration = 0.0f;

	public bool abortableByOtherState = true;

	private float mTimer = 0.0f;

	public override bool CanBeAborted (ISheepState.AbortType abortType)
	{
		// Only input and shop-item aborts can be refused; state and forced aborts always succeed.
		if ((abortType == AbortType.kAbortByInput ||
		     abortType == AbortType.kAbortByShopItem) &&
		    !abortableByOtherState)
		{
			return false;
		}

		return true;
	}

	protected override void BeginState(ISheepState previousState)
	{
		// Normal sheep.
		if (! mSheepAnimationController.isBaby)
		{
			mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
			mSheepAnimationController.PlayHeadAnimation(Animations.HeadDefault);
		}
		// Baby sheep.
		else
		{
			mSheepAnimationController.PlayAnimation(Animations.BabyBodyIdle);
			mSheepAnimationController.PlayHeadAnimation(Animations.BabyHeadDefault);
		}
	}

	protected override void EndState(ISheepState nextState)
	{

	}

	/// <summary>
	/// Ends the state once the duration has passed.
	/// </summary>
	public void Update()
	{
		mTimer += Time.deltaTime;

		// With the default duration of 0 the state ends on the first Update.
		if (mTimer > duration)
		{
			mSheepStateMachine.EndState();
		}
	}
}
