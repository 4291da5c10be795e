/*
 * Drives a sheep riding a seesaw. BeginState mounts it on the SeeSawController, turns off gravity
 * and starts the blend animation. Each LateUpdate then pins the sheep to the seesaw's anchor
 * height or, while it has upward force, lets it rise and fall back until it lands. The seesaw's
 * tilt arrives through SetHeight, which launches a jump when the value crosses up to 1 while the
 * sheep is landed. FinishState only raises a flag: the state ends on the next LateUpdate in which
 * the sheep is landed, and EndState reports success or failure based on that flag.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("CloudsAndSheep/Sheep/States/ToyStates/StateUseSeeSaw")]
public class StateUseSeeSaw : StateUseToy
{
    /// <summary>
    /// Set in BeginState from the target. The other methods use it without a null check, so they
    /// rely on BeginState having run first.
    /// </summary>
    private SeeSawController mSeeSaw;

    /// <summary>
    /// Child transform whose rotation LateUpdate clears every frame and EndState sets to a 12
    /// degree tilt. Babies use the "sheep_transform" child and adults the SheepPartBody.
    /// </summary>
    private Transform mBody;

    private IEnumerator mAnimationCoroutine;

    /// <summary>
    /// Last height passed to SetHeight, also used as the animator blend. It starts at 1, so the
    /// first call cannot fire a jump: a jump needs this value below 1 when a height of at least 1
    /// arrives.
    /// </summary>
    private float mBlendValue = 1.0f;
    /// <summary>
    /// Vertical speed in units per second; positive means rising. LateUpdate drains it by 10 per
    /// second, so a launch force of 2.5 × modifier keeps the sheep climbing for 0.25 × modifier
    /// seconds.
    /// </summary>
    private float mForce;
    private bool mLanded = true;
    /// <summary>
    /// Seconds since the last landing, reset when LateUpdate lands the sheep. It is read by
    /// SuccessfulTap's 0.5 second window.
    /// </summary>
    private float mLandedTimer;
    /// <summary>
    /// Counts down the expected length of the jump clip, less 0.1 seconds, so LateUpdate knows when
    /// to switch back to the blend clip.
    /// </summary>
    private float mJumpAnimationTimer = 0.0f;
    private bool mIsInJumpAnimation = false;

    /// <summary>
    /// Set by FinishState. LateUpdate ends the state once the sheep is landed, and EndState uses
    /// the flag to choose success or failure.
    /// </summary>
    private bool mShouldBeFinished = false;
    
    public StateUseSeeSaw()
    {
    
    }

    /// <summary>
    /// Every abort type other than kAbortByInput returns false.
    /// </summary>
    public override bool CanBeAborted(AbortType abortType)
    {
        // Can be aborted with the 'drop' button
        if(abortType == AbortType.kAbortByInput)
        {
            return true;
        }

        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        // Fetch the seesaw component and 'mount' the sheep
        mSeeSaw = target.GetComponent<SeeSawController>();
        // Hands the seesaw this state and the sheep's current position before any animation or
        // physics change.
        mSeeSaw.SetUser(this, this.transform.position);
        
        // Starts the blend clip whose "ToyBlending" parameter SetHeight later drives.
        mSheepAnimationController.ForcePlayAnimation(Animations.FullSeesawBlend);
        if(mSheepAnimationController.isBaby)
        {
            mBody = transform.Find("sheep_transform");
        }
        else
        {
            mBody = GetComponentInChildren<SheepPartBody>().transform;
        }

        // Disable gravity
        gameObject.GetComponent<SheepMover>().useGravity = false;

        // Enable particles
        GetComponent<SheepToyModule>().Activate(this); 
    }

    protected override void EndState(ISheepState nextState)
    {
		base.EndState(nextState);

        // Re-enable gravity
        gameObject.GetComponent<SheepMover>().useGravity = true;

        // Unmount, reset old rotations (to not fuck the state code...)
        if(mAnimationCoroutine != null)
        {
            StopCoroutine(mAnimationCoroutine);
        }
        // The rider is detached before the sheep is moved. The sheep then steps 0.5 along local
        // -z.
        mSeeSaw.SetUser(null, this.transform.position);
        // Puts the body back to a 12 degree x tilt and clears the root rotation, replacing the
        // identity rotation LateUpdate forced each frame.
        mBody.localRotation = Quaternion.Euler(12.0f,0,0);
        transform.localRotation = Quaternion.identity;
        transform.Translate(0,0,-0.5f);

        // The outcome depends only on whether FinishState was called. An input abort without it
        // counts as failure for both the seesaw and the OnStateFailed listeners.
        if(mShouldBeFinished)
        {
            mSeeSaw.StateEnded(true);

            if(OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
        else
        {
            mSeeSaw.StateEnded(false);

            if(OnStateFailed != null)
            {
                OnStateFailed();
            }            
        }

        // Release current need
        SheepNeedHandler needHandler = GetComponent<SheepNeedHandler>();
        if(needHandler != null)
        {
            // The need is marked solved whether the ride succeeded or failed.
            needHandler.OnNeedSolved(SheepNeedSolution.Solution.kSeesaw);
        }	

        // Cleanup particles
        GetComponent<SheepToyModule>().Deactivate();
    }

    /// <summary>
    /// Runs after animation each frame, so clearing mBody's rotation here overrides what the
    /// animator set. The target position is the seesaw anchor at the sheep's x unless the sheep is
    /// airborne.
    /// </summary>
    private void LateUpdate() 
    {
        mBody.localRotation = Quaternion.identity;
        Vector3 newPos = mSeeSaw.GetAnchorPosition(transform.position.x);

        if(mIsInJumpAnimation)
        {
            mJumpAnimationTimer -= Time.deltaTime;
        }

        // While airborne, force acts as a speed. For example, modifier 2 gives force 5: the sheep
        // rises for 0.5 seconds, then falls faster by 10 per second until it reaches the anchor
        // height, where it snaps to the anchor and lands.
        if(mForce > 0 || !mLanded)
        // If force
        {
            mForce -= Time.deltaTime * 10.0f;

            Vector3 raisedPos = transform.position;
            raisedPos.y += mForce * Time.deltaTime;

            // Positive force always keeps the raised position even if the anchor is higher. On the
            // way down, the anchor wins as soon as it is reached.
            if(raisedPos.y > newPos.y || mForce > 0)
            {
                newPos = raisedPos;
            }
            else
            {
                mLanded = true;
                mLandedTimer = 0.0f;
            }
        }
        // Else 'wiggle'?
        else
        {
            mLandedTimer += Time.deltaTime;
            // The switch back to the blend clip waits for landing even if the jump timer ran out
            // mid-air. Its blend is set to 1 at the end of the frame.
            if(mIsInJumpAnimation && mJumpAnimationTimer <= 0)
            {
                mIsInJumpAnimation = false;
                mSheepAnimationController.PlayAnimation(Animations.FullSeesawBlend);
                
                Helper.CallAtEndOfFrame(SetAnimatorBlendValue, 1.0f, this);
            }
        }

        transform.position = newPos;

        // A finish request waits for landing, so the state never ends in mid-air.
        if(mShouldBeFinished && mLanded)
        {
            mSheepStateMachine.EndState();
        }
    }

    public void SetHeight(float height)
    {
        // A jump fires only on the call where the value goes from below 1 to 1 or more, while
        // landed and with a jump modifier above 0.1.
        if (mBlendValue < 1 && height >= 1 && mSeeSaw.GetJumpModifier() > 0.1f && mLanded)
        {
            var jumpModifier = mSeeSaw.GetJumpModifier();

            mForce = 2.5f * jumpModifier;
            mLanded = false;

            // A modifier of 1.25 gives 0 and 2.5 gives 1; for example, 1.875 gives 0.5 and a timer
            // halfway between the Jump01 and Jump02 durations. Mathf.Lerp clamps its factor, so a
            // modifier below 1.25 uses the Jump01 length.
            var blendValue = (jumpModifier - 1.25f) / 1.25f;

            if(mSheepAnimationController.isBaby)
            {
                mJumpAnimationTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullSeesawJumpBlend);
            }
            else if(blendValue >= 0.99f)
            {
                mJumpAnimationTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullSeesawJump03);
            }
            else
            {
                float jump01Duration = (float) mSheepAnimationController.GetAnimationDuration(Animations.FullSeesawJump01);
                float jump02Duration = (float) mSheepAnimationController.GetAnimationDuration(Animations.FullSeesawJump02);
                mJumpAnimationTimer = Mathf.Lerp(jump01Duration, jump02Duration, blendValue);
            }

            // Ending 0.1 seconds early lets LateUpdate switch clips just before the jump clip runs
            // out.
            mJumpAnimationTimer -= 0.1f;

            mIsInJumpAnimation = true;
            mSheepAnimationController.PlayAnimation(Animations.FullSeesawJumpBlend);
            // The blend is applied at the end of the frame, after PlayAnimation has switched to
            // the jump clip.
            Helper.CallAtEndOfFrame(SetAnimatorBlendValue, blendValue, this);
        }

        if(height != mBlendValue)
        {
            mBlendValue = height;

            // Avoid jaggy.
            if(!mIsInJumpAnimation)
            {
                SetAnimatorBlendValue(mBlendValue);
            }
        }
    }

    private void SetAnimatorBlendValue(float blendValue)
    {
        mSheepAnimationController.SetFloat("ToyBlending", blendValue);
    }

    /// <summary>
    /// Waits delay seconds, plays the blend clip and clears mAnimationCoroutine, so EndState finds
    /// nothing to stop.
    /// </summary>
    private IEnumerator ResetAnimation(float delay)
    {
        yield return new WaitForSeconds(delay);
        mSheepAnimationController.PlayAnimation(Animations.FullSeesawBlend);
        mAnimationCoroutine = null;
    }

    /// <summary>
    /// Only requests the end; LateUpdate ends the state once the sheep has landed.
    /// </summary>
    public void FinishState()
    {
        mShouldBeFinished = true;
    }

    public override void Tapped(Vector3 screenPos, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        // Passes the tap to the seesaw with false as its second argument.
        mSeeSaw.OnTapped(screenPos, false);
    }

    public bool SuccessfulTap()
    {
        // For example, 0.3 seconds after landing passes and 0.6 fails. In the air, a sheep 0.2
        // above the anchor with negative force passes, and one still rising fails.
        if(mLanded)
        {
            // Ok if landed withing last '0.5' seconds
            return mLandedTimer < 0.5f;
        }
        else
        {
            // Ok if the force is upwards and the sheep has not passed the other end just yet 
            return mForce < 0 && (transform.position.y - mSeeSaw.GetAnchorPosition(transform.position.x).y) < 0.25f;
        }        
    }
}
