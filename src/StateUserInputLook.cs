using UnityEngine;

/// <summary>
/// State for the sheep looking at the user while being held.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateUserInputRoll")]
public class StateUserInputLook : ISheepState
{
	private const float TOUCHED_DURATION = 0.85f;
	private const float BLINKING_DURATION = 2f;
	private float mTimer;
	private bool mBlinking;

	/// <summary>
	/// Returns true if the state can be aborted in general.
	/// </summary>
	public override bool CanBeAborted(AbortType abortType)
	{
		// Only a forced abort can end this state early.
		switch (abortType)
		{
		case AbortType.kAbortByState:
		case AbortType.kAbortByInput:
		case AbortType.kAbortByShopItem:
			return false;
		case AbortType.kAbortForced:
			return true;
		default:
			return false;
		}
	}
	
	public override bool CanBeFlashed()
	{
		return false;
	}

	public override bool CanBeCrashed()
	{
		return false;
	}

	public override bool BounceOffTrampoline()
	{
		return false;
	}

	/// <summary>
	/// Overrides the begin state function.
	/// </summary>
	protected override void BeginState(ISheepState previousState)
	{
		// Coming from being carried, the sheep watches for 2 to 5 s; otherwise it plays the short
		// touch reaction first.
		if(previousState is StateUserInputMove)
		{
			mTimer = Random.Range(2.0f, 5.0f);
			mSheepAnimationController.ForcePlayAnimation(Animations.FullSelectedWatching);
		}
		else
		{
			mTimer = TOUCHED_DURATION;
			mSheepAnimationController.ForcePlayAnimation(Animations.FullSelectedTouch);
		}
	}
	
	/// <summary>
	/// Overrides the end state function.
	/// </summary>
	protected override void EndState(ISheepState nextState)
	{
		if (OnStateSucceded != null)
		{
			OnStateSucceded();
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
			// Alternates between watching for 2 to 5 s and blinking for BLINKING_DURATION.
			if(mBlinking)
			{
				mBlinking = false;
				mSheepAnimationController.PlayAnimation(Animations.FullSelectedWatching);
				mTimer = Random.Range(2.0f, 5.0f);
			}
			else
			{
				mBlinking = true;
				mSheepAnimationController.PlayAnimation(Animations.FullSelectedBlinking);
				mTimer = BLINKING_DURATION;
			}
		}
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}
}
