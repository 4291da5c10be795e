/*
 * Plays one animation, either on the head over a separated idle body or on the whole sheep. The
 * state ends when a timer of the clip length minus 0.1 s runs out or when the controller switches
 * away from that animation. BeginState subscribes to the change callback and EndState
 * unsubscribes, reporting success only if the timer had run out.
 */
using UnityEngine;

public class StateWaitForEndOfAnimation : ISheepState 
{
	public AnimationData animationToEnd;
	public bool isHeadAnimation = false;
    public bool abortableByOtherState = true;
    public ItemEnum sourceItem = ItemEnum.PlaceHolder;

    private float mLength = 0;
		
	// -------------------------------------------------------- CAN_BE_ABORTED
		
	public override bool CanBeAborted (AbortType abortType)
	{
        // Non-abortable applies only to aborts by another state, or by shop item when a source item is set.
        // Every other abort is always allowed.
        if (abortType == AbortType.kAbortByState || (abortType == AbortType.kAbortByShopItem && sourceItem != ItemEnum.PlaceHolder))
        {
            if (!abortableByOtherState)
            {
                return false;
            }
        }
        
		return true;
	}

	// -------------------------------------------------- BEGIN_STATE	
	protected override void BeginState (ISheepState previousState)
	{
		mSheepAnimationController.animationChangedCallback += OnAnimationChanged;
		
		if (isHeadAnimation)
		{
			mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
			mSheepAnimationController.PlayHeadAnimation(animationToEnd);
		}
		else
		{
			mSheepAnimationController.PlayAnimation(animationToEnd);
		}
		
		// Ending 0.1 s early lets the timer, rather than the clip change, normally finish the
		// state, and only a timer finish counts as success.
		mLength = mSheepAnimationController.GetAnimationDuration(animationToEnd) - 0.1f;
	}
	
	// -------------------------------------------------- END_STATE
	protected override void EndState (ISheepState nextState)
	{
		mSheepAnimationController.animationChangedCallback -= OnAnimationChanged;
		
		if (mLength <= 0)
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
		
	// ------------------------------------------- ON_ANIMATION_CHANGED
	private void OnAnimationChanged (AnimationData oldAnimation, AnimationData newAnimation)
	{
		// Ends only when the tracked clip is left for a different one; a replay of the same clip
		// does nothing.
		if (oldAnimation.Equals(animationToEnd) && ! oldAnimation.Equals(newAnimation))
		{
			mSheepStateMachine.EndState();
		}
	}
		
	// ----------------------------------------------- UPDATE
	public void Update ()
	{
		mLength -= Time.deltaTime;
		if (mLength <= 0)
		{
			mSheepStateMachine.EndState();
		}
	}
}
