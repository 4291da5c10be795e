using UnityEngine;

/// <summary>
/// State for making the sheeps talk.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateTutorialTalk")]
public class StateTutorialTalk : ISheepState
{
	private const float TOUCHED_DURATION = 0.85f;
	private const float BLINKING_DURATION = 2f;

	private float mTimer;
	private bool mBlinking;

	public bool useSmileAnimation = true;

	/// <summary>
	/// Returns true if the state can be aborted in general.
	/// </summary>
	public override bool CanBeAborted(AbortType abortType)
	{
		// Never aborted, not even by a forced abort.
		return false;
	}
	
	public override bool CanBeFlashed()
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
			mSheepAnimationController.ForcePlayAnimation(useSmileAnimation ? Animations.FullSelectedWatchingSmile : Animations.FullSelectedWatching);
		}
		else
		{
			mTimer = TOUCHED_DURATION;
			mSheepAnimationController.ForcePlayAnimation(useSmileAnimation ? Animations.FullSelectedTouchSmile : Animations.FullSelectedTouch);
		}
		// Long press is off for the whole state and turned back on at its end.
		GetComponent<LongPressable>().EnableLongpress(false);
	}
	
	/// <summary>
	/// Overrides the end state function.
	/// </summary>
	protected override void EndState(ISheepState nextState)
	{
		GetComponent<LongPressable>().EnableLongpress(true);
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
				mSheepAnimationController.PlayAnimation(useSmileAnimation ? Animations.FullSelectedWatchingSmile : Animations.FullSelectedWatching);
				mTimer = Random.Range(2.0f, 5.0f);
			}
			else
			{
				mBlinking = true;
				mSheepAnimationController.PlayAnimation(useSmileAnimation ? Animations.FullSelectedBlinkingSmile : Animations.FullSelectedBlinking);
				mTimer = BLINKING_DURATION;
			}
		}
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}
}
