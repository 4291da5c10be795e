/*
 * Plays the adult grow-up animation and counts its duration down in Update, ending the state when
 * it runs out; EndState reports success or failure from the remaining time, and CanBeAborted
 * rejects every abort type.
 */
using UnityEngine;

public class StateGrowUpAdult : ISheepState
{
	// start duration
	private float mTimer;

	public StateGrowUpAdult()
	{
	}

	public override bool CanBeAborted(ISheepState.AbortType abortType)
	{
		return false;
	}

	/** initialize states */
	protected override void BeginState(ISheepState previousState)
	{
		// set sheep face animation
		mSheepAnimationController.ForcePlayAnimation(Animations.FullSheepGrowUp);
		// The timer is the clip length minus 0.1 seconds, so a 1.5-second clip ends the state
		// after 1.4 seconds.
		mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullSheepGrowUp);
		// end slightly early
		mTimer -= 0.1f;

		// update shadow position
		ShadowMeshGenerator shadow = GetComponent<ShadowMeshGenerator>();
		if(shadow != null)
		{
			shadow.UpdatePosition();
		}
	}

	/** reset state */
	protected override void EndState(ISheepState nextState)
	{
		
		// Only the countdown in Update brings the timer to zero or below; any earlier end leaves
		// it positive and reports failure.
		if(mTimer <= 0.0f)
		{
			if(OnStateSucceded != null)
			{
				OnStateSucceded();
			}
		}
		else
		{
			if(OnStateFailed != null)
			{
				OnStateFailed();
			}
		}
	}
	
	private void Update()
	{
		mTimer -= Time.deltaTime;
		if(mTimer <= 0.0f)
		{
			mSheepStateMachine.EndState();
		}
	}

	public override bool CanBeCrashed()
	{
		return false;
	}

	public override bool BounceOffTrampoline()
	{
		return false;
	}
}
