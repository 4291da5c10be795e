using UnityEngine;

/// <summary>
/// State turning the sheep around.
/// </summary>
public class StateTurnAround : ISheepState
{
	private bool mFinishedTurn;
	
	/// <summary>
	/// Overrides the begin state function.
	/// </summary>
	protected override void BeginState(ISheepState previousState)
	{
		mSheepAnimationController.ForcePlayAnimation(Animations.BodyIdleSeparated);
		GetComponent<SheepMover>().TurnAround(transform.localScale.x > 0.0f, false, Animations.BodyIdleSeparated);
	}
	
	/// <summary>
	/// Overrides the end state function.
	/// </summary>
	protected override void EndState(ISheepState nextState)
	{
		if (mFinishedTurn)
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
		// The turn is done once the current animation is no longer a "turn" clip; any other clip
		// counts as finished.
		if (!mSheepAnimationController.currentAnim.GetName(mFlockSheep.moodModified).Contains("turn"))
		{
			mFinishedTurn = true;
			mSheepStateMachine.EndState();
		}
	}

	public override bool SupportsSmoothFlip()
	{
		return true;
	}
}
