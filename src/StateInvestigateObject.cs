/*
 * Plays a randomly chosen sniff or investigate animation for a grounded sheep, first turning it
 * around when the target's x side matches the sign of its x scale. BeginState decides on the flip,
 * Update performs it once and counts the animation's duration down, and EndState reports success
 * only if that countdown finished on the ground.
 */
using UnityEngine;

/// <summary>
/// State that plays an animation when the SheepKin is investigating an object.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateInvestiageObject")]
public class StateInvestigateObject : TargetState
{
	private float mTimer;

	private bool mShouldFlip;

	private SheepMover mSheepMover;

	public override bool SupportsSmoothFlip()
	{
		return true;
	}

	public static AnimationData ChooseRandomSniffAnimation()
	{
		 // True, the Animation is not flocksheep relevant.
		return Helper.Choose(Animations.FullSniff,
		                     Animations.FullSniffShort,
		                     Animations.FullInvestigate1,
		                     Animations.FullInvestigate2);
	}

	protected override void BeginState (ISheepState previousState)
	{
		mSheepMover = this.GetComponent<SheepMover>();

		if (mSheepMover.isGrounded)
		{
			if (target != null)
			{
				// Mathf.Sign returns 1 for zero, so a target at the same x counts as the positive
				// side.
				float dot = Mathf.Sign(target.transform.position.x - this.transform.position.x);
				
				if (dot == Mathf.Sign(transform.localScale.x))
				{
					mShouldFlip = true;
				}
			}
			
			// When a flip is pending, the animation is instead chosen in Update and passed to
			// TurnAround.
			if (!mShouldFlip)
			{
				this.BeginAnimation(ChooseRandomSniffAnimation());
			}
		}
	}

	private void BeginAnimation(AnimationData animation)
	{
		mTimer = mSheepAnimationController.GetAnimationDuration(animation);
		mSheepAnimationController.PlayAnimation(animation);
	}

	protected override void EndState (ISheepState nextState)
	{
		// An early abort leaves mTimer positive, so the state reports failure.
		if (
				(mTimer <= 0.0f) &&
				mSheepMover.isGrounded
		   )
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

	private void Update()
	{
		if (this.HasEnded()) return;

		// Bit late,
		if (mShouldFlip)
		{
			AnimationData animation = ChooseRandomSniffAnimation();
			
			mTimer = mSheepAnimationController.GetAnimationDuration(animation);
			
			mSheepMover.TurnAround(transform.localScale.x > 0.0f, false, animation);

			mShouldFlip = false;
		}
		
		// Wait until turning has been successfully executed.
		if (!mSheepMover.IsTurning())
		{
			// The countdown pauses while turning, so the animation's duration is measured from the
			// end of the turn.
			mTimer -= Time.deltaTime;
	
			if (mTimer <= 0.0f &&
			    !mShouldFlip)
			{
				mSheepStateMachine.EndState();
			}
		}
	}
}
