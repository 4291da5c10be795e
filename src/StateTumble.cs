using UnityEngine;
using System.Collections;

/// <summary>
/// State tumble.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateTumble")]
public class StateTumble : ISheepState
{
	private AnimationData animData;
	private float mAnimationTimer = 0f;
	private int mPlayTimes = 0;
	
	/// <summary>
	/// Overrides the begin state function.
	/// </summary>
	protected override void BeginState(ISheepState previousState)
	{
		animData = Animations.BodyTumble;
			
		mSheepAnimationController.PlayAnimation(animData);
		// The tumble plays once here and once more from the coroutine, since one replay is
		// counted.
		mAnimationTimer = animData.GetDuration(100.0f);
		mPlayTimes = 1;
		StartCoroutine(ReplayAnimation());
	}
	
	/// <summary>
	/// Overrides the end state function.
	/// </summary>
	protected override void EndState(ISheepState nextState)
	{
		StopAllCoroutines();
		if (OnStateSucceded != null)
		{
			OnStateSucceded();
		}
	}
	
	public override bool CanBeAborted(AbortType abortType)
	{
		if (abortType == AbortType.kAbortForced)
		{
			return true;
		}
		
		return abortType == AbortType.kAbortByInput || abortType == AbortType.kAbortByShopItem;
	}
	
	/// <summary>
	/// Update each frame.
	/// </summary>
	private void Update()
	{
		UpdateHeadAnimation();
	}
	
	IEnumerator ReplayAnimation()
	{
		// Counts the clip down each frame and replays it while replays remain; once the last clip
		// has run out it ends the state unless it already ended.
		while(!mEnded && (mPlayTimes > 0 || mAnimationTimer >= 0))
		{
			mAnimationTimer -= Time.deltaTime;
			if(mAnimationTimer < 0 && mPlayTimes > 0)
			{
				mPlayTimes--;
				mSheepAnimationController.PlayAnimation(animData);
				mAnimationTimer = animData.GetDuration(100.0f);
			}
			yield return new WaitForEndOfFrame();
		}
		if (!mEnded && mPlayTimes == 0)
		{
			mSheepStateMachine.EndState();
		}
		else
		{
			yield return null;
		}
	}
}
