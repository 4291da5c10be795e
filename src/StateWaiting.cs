/*
 * Holds the sheep in a chosen animation, or in a separated idle body with per-frame head updates,
 * until something outside ends the state. When acceptInputs is false, the sheep's input handler is
 * removed in BeginState and registered again in EndState. The reported outcome is success only if
 * SetSuccessful was called first.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateWaiting")]
public class StateWaiting : ISheepState 
{
    public bool acceptInputs = true;
	public AnimationData animation;
	public bool isHeadAnimation = false;

	private bool mSucceeded = false;
	
	public override bool CanBeAborted (AbortType abortType)
	{
        // Refuses only aborts by another state; input, forced and shop-item aborts go through.
        if (abortType == AbortType.kAbortByState)
        {
            return false;
        }

		return true;
	}

	// ----------------------------------------------- ALLOW_THOUGHT_BUBBLE
	public override bool AllowThoughtBubble ()
	{
		return false;
	}

    // ----------------------------------------------- BEGIN_STATE
	protected override void BeginState (ISheepState previousState)
	{
		if (animation == null)
		{
			mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
			// With no animation set, the coroutine calls UpdateHeadAnimation each frame until
			// HasEnded is true.
			StartCoroutine(UpdateHead());
		}
		else if (isHeadAnimation)
		{
			mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
			mSheepAnimationController.PlayHeadAnimation(animation);
		}
		else
		{
			mSheepAnimationController.PlayAnimation(animation);
		}
        if (!acceptInputs)
        {
            GlobalGameObjects.InputMaster.RemoveInputHandler(GetComponent<InputHandler>());
        }
	}

    // ------------------------- END_STATE
	protected override void EndState (ISheepState nextState)
	{
        if (mSucceeded)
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

        // Mirrors the removal in BeginState; the flag is read in both places, so it should hold
        // the same value for the whole state.
        if (!acceptInputs)
        {
            GlobalGameObjects.InputMaster.RegisterInputHandler(GetComponent<InputHandler>());
        }
	}
	
	private IEnumerator UpdateHead () 
	{
		while (!HasEnded())
		{
			UpdateHeadAnimation();
			yield return null;
		}
		yield break;
	}
	
    public void SetSuccessful()
    {
        mSucceeded = true;
    }
}
