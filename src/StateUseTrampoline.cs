/*
 * Runs a sheep bouncing on a trampoline. BeginState mounts it on the TrampolineController, places
 * it at or above the trampoline center, and starts a coroutine that swaps the normal body for a
 * pooled trampoline sheep copying its look, wool and poison link. Update moves the sheep along a
 * sine arc per jump, whose length and height SetValues derives from mBlend. Taps set mModifier,
 * which UpdateModifier folds into mBlend shortly after each takeoff. After mStateDuration seconds,
 * the next jump walks the sheep off toward the ground, and landing from it ends the state;
 * EndState then returns the pooled copy and shows the body again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Sheep/States/ToyStates/StateUseTrampoline")]
public class StateUseTrampoline : StateUseToy
{
    public const float MAX_STATE_DURATION = 20.0f;
    /// <summary>
    /// Used both as a height, lifting the center point 0.3 above the trampoline, and as a 0.3
    /// second window for timed taps and for when UpdateModifier runs.
    /// </summary>
    private const float MAX_HEIGHT_FOR_SUCCESSFUL_TAP = 0.3f;
    /// <summary>
    /// Kind of the last tap. A timed tap after a bad one only cancels the bad tap's loss.
    /// </summary>
    private enum TapState
    {
        kTimedTap,
        kBadTap,
        kDefault
    }


    /// <summary>
    /// Total seconds in the state, compared with mStateDuration to decide when to finish.
    /// </summary>
    private float mTimer;
    private TrampolineController mTrampoline;
    /// <summary>
    /// Change to mBlend applied at the next UpdateModifier, taken from the trampoline's bonus, loss
    /// or default loss.
    /// </summary>
    private float mModifier;
    /// <summary>
    /// True from the apex of a jump (val 0.5) until landing.
    /// </summary>
    private bool mFalling;
    /// <summary>
    /// Length in seconds of the current jump, from SetValues.
    /// </summary>
    private float mDuration;
    /// <summary>
    /// Seconds into the current jump. It resets to 0 on each landing, and SetValues may move it.
    /// </summary>
    private float mJumpTimer;
    private float mHeight;
    /// <summary>
    /// Share of the arc clipped to zero at each end. At 0.025, the sheep sits on the surface for
    /// about the first and last 2.4% of each jump.
    /// </summary>
    private float mPercentageOnSurface;
    private bool mFinishState;
    /// <summary>
    /// Ground y at the exit point, stored as an offset from mDefaultPosition.y.
    /// </summary>
    private float mGroundHeight;
    /// <summary>
    /// Seconds before the finishing jump starts: 10 at begin, plus 0.5 per timed tap and 0.2 per
    /// bad tap, capped at 20.
    /// </summary>
    private float mStateDuration;
    /// <summary>
    /// Jump strength in 0..1 that drives both animators' ToyBlending and SetValues.
    /// </summary>
    private float mBlend;
    /// <summary>
    /// Position at begin. The first jump slides x from here to the center.
    /// </summary>
    private Vector3 mStartPosition;
    /// <summary>
    /// Trampoline center raised by 0.3; the base point of every jump arc.
    /// </summary>
    private Vector3 mDefaultPosition = Vector3.zero;
    private TapState mTapState = TapState.kDefault;
    /// <summary>
    /// Jumps completed. Zero means the first jump, which slides toward the center.
    /// </summary>
    private int mJumpCounter;
    /// <summary>
    /// Keeps UpdateModifier to one run per jump.
    /// </summary>
    private bool mUpdatedValues;
    
    /// <summary>
    /// Normal body hidden while the trampoline sheep is shown. For babies it is the body part's
    /// parent.
    /// </summary>
    private GameObject mBody;
    private GameObject mTrampolineSheep;
    private Animator mTrampolineSheepAnimator;
    
    public StateUseTrampoline() : base()
    {
    
    }

    /// <summary>
    /// Unlike the other toy states, forced aborts are accepted here too. State aborts and unknown
    /// types are refused.
    /// </summary>
    public override bool CanBeAborted (AbortType abortType)
    {
        switch(abortType)
        {
            case AbortType.kAbortByState: return false;
            case AbortType.kAbortByInput: return true;
            case AbortType.kAbortForced: return true;
            default: return false;
        }
    }

    protected override void BeginState(ISheepState previousState)
    {
        // StartCoroutine runs the coroutine up to its yield at once, which sets
        // mTrampolineSheepAnimator and mBody before SetValues(0) below uses the animator.
        StartCoroutine(InitializeTrampolineSheepPrefab());
        
        // Fetch components and 'mount' the sheep
        mTrampoline = target.GetComponent<TrampolineController>();
        mTrampoline.SetUser(this);
        
        // Set character in the middle of the trampoline
        mDefaultPosition = target.transform.position;
        // A sheep below the center point is lifted to it. One above it keeps its height, and
        // SetValues places it on the arc at that height.
        mDefaultPosition.y += MAX_HEIGHT_FOR_SUCCESSFUL_TAP;
        if(mDefaultPosition.y > transform.position.y)
        {
           transform.position = new Vector3(transform.position.x, mDefaultPosition.y, transform.position.z);
        }

        mStartPosition = transform.position;
        mJumpCounter = 0;

        // No blending between _A and _B when "standing"  
        if(mSheepAnimationController.isBaby) 
        {
            mSheepAnimationController.PlayAnimation(Animations.BabyBodyIdle);
        }
        else
        {
            mSheepAnimationController.ForcePlayAnimation(Animations.BodyIdleSeparated);  
        }              
        // Sets the first jump's length and height for blend 0, and where in the arc the sheep
        // starts.
        SetValues(0);

        // Manage physics movement. With gravity ON, the movement simply does not look good.
        mJumpTimer = 0;
        var mover = gameObject.GetComponent<SheepMover>();
        mover.useGravity = false;
        mover.SetDirection(new Vector3(0, 0.0001f, 0));

        // First finish check after 10 seconds; taps extend it.
        mStateDuration = 10.0f;

        GetComponent<SheepToyModule>().Activate(this); 
    }

    private IEnumerator InitializeTrampolineSheepPrefab()
    {
        mSheepAnimationController.ForcePlayAnimation(Animations.BodyIdleSeparated);

        // Get trampoline sheep
        int variation = mSheepAnimationController.isBaby ? 1 : 0;
        mTrampolineSheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepTrampoline, variation, false, true, new Vector3(100,100,100));
        mTrampolineSheep.transform.localScale = transform.localScale;
        // With the same scale and the sheep as parent, the copy moves and mirrors with the sheep.
        mTrampolineSheep.transform.parent = transform;

        // Get animator and initialize sprite
        mTrampolineSheepAnimator = mTrampolineSheep.GetComponent<Animator>();
        mTrampolineSheepAnimator.Play("blend_trampolin");

        mBody = GetComponentInChildren<SheepPartBody>().gameObject;

        if(mSheepAnimationController.isBaby)
        {
            // For babies, the body part's parent is hidden instead, and the copy gets a 12 degree
            // x tilt.
            mBody = mBody.transform.parent.gameObject;
            mTrampolineSheep.transform.localRotation = Quaternion.Euler(12.0f, 0, 0);
        }

        // Update animation controller
        yield return null;

        if(mSheepAnimationController.isBaby)
        {
            var sheepTrampoline = mTrampolineSheep.GetComponent<BabyTrampolineAnimationController>();
            sheepTrampoline.SetSheepColor(mSheepAnimationController.GetWoolColorType(), true);
            sheepTrampoline.SetHatSprite( mSheepAnimationController.GetHatSprite() , mSheepAnimationController.GetHatType() );
        }
        else
        {
            var sheepTrampoline = mTrampolineSheep.GetComponent<SheepTrampolineAnimationController>();
            sheepTrampoline.SetSheepColor(mSheepAnimationController.GetWoolColorType(), true);
            sheepTrampoline.SetHatSprite( mSheepAnimationController.GetHatSprite() , mSheepAnimationController.GetHatType());
            sheepTrampoline.SetEyes(mFlockSheep.gender);
        }

        // Update sickness
        mTrampolineSheep.GetComponent<PoisonHandler>().SetFlockSheep(mFlockSheep);

        // Update wool
        var originalWoolController = GetComponent<WoolSizeController>();
        var woolController = mTrampolineSheep.GetComponent<WoolSizeController>();
        woolController.SetWoolSize(originalWoolController.GetWoolSize(), false);
        // The copy is placed on the sheep before the body is hidden, so no frame shows neither.
        mTrampolineSheep.transform.position = transform.position;
        
        mBody.SetActive(false);
    }

    protected override void EndState(ISheepState nextState)
    {
        base.EndState(nextState);

        // Restore
        gameObject.GetComponent<SheepMover>().useGravity = true;

        // Unmount
        mTrampoline.SetHeight(100.0f);
        mTrampoline.SetUser(null);
        mSheepAnimationController.SetFloat("ToyBlending", 0f);
        mTrampolineSheepAnimator.SetFloat("ToyBlending", 0f);

        // Success only if the finishing jump was reached; aborts before that fail.
        if(mFinishState)
        {
            mTrampoline.StateEnded(true);

            if(OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
        else
        {
            mTrampoline.StateEnded(false);

            if(OnStateFailed != null)
            {
                OnStateFailed();
            }            
        }

        // Release current need
        SheepNeedHandler needHandler = GetComponent<SheepNeedHandler>();
        if(needHandler != null)
        {
            needHandler.OnNeedSolved(SheepNeedSolution.Solution.kTrampoline);
        }	

        GetComponent<SheepToyModule>().Deactivate();
        // Returning the copy last also shows the normal body again.
        RemoveTrampolineSheepPrefab();
    }

    /// <summary>
    /// If the copy was never created or was already returned, only the body is shown again. mBody
    /// must have been set by the coroutine.
    /// </summary>
    private void RemoveTrampolineSheepPrefab()
    {
        if(mTrampolineSheep != null)
        {
            mTrampolineSheep.GetComponent<PoisonHandler>().SetFlockSheep(null);

            int variation = mSheepAnimationController.isBaby ? 1 : 0;
            ObjectPool.GetInstance().PoolObject(mTrampolineSheep, ObjectPool.ObjectType.kSheepTrampoline, variation, true);
            mTrampolineSheep = null;
        }

        mBody.SetActive(true);
    }

    private void Update()
    {
        mTimer += Time.deltaTime;

        var prevTimerValue = mJumpTimer;
        mJumpTimer += Time.deltaTime;

        // Update values
        if(prevTimerValue < MAX_HEIGHT_FOR_SUCCESSFUL_TAP && mJumpTimer > MAX_HEIGHT_FOR_SUCCESSFUL_TAP && !mUpdatedValues && !mFinishState)
        {
            UpdateModifier();
        }

        // Navigate to height point
        var target = mDefaultPosition;
        // Jump progress: 0 at takeoff and 1 at landing.
        var val = mJumpTimer / mDuration;

        if(mJumpCounter == 0)
        {
            // On the first jump, x slides from the start to the center; for example, it is halfway
            // across at val 0.5. Lerp clamps, so x ends at the center.
            target.x = Mathf.Lerp(mStartPosition.x, target.x, val);
        }
        else if(mFinishState)
        {
            // 'Walk' off screen
            target.x += Mathf.Lerp (0, -3f, val - 0.1f) * Mathf.Sign(transform.localScale.x);
            //          target.x ^             ^ 'full distance'
            //                    '-can be +, depending on direction
            
            // 'Walk' down to ground to avoid abrupt ending.
            target.y += Mathf.Lerp(0, mGroundHeight, val);
        }

        // Bezier
        var height = Mathf.Clamp01(Mathf.Sin(-Mathf.PI * mPercentageOnSurface + val * Mathf.PI * (1 + (mPercentageOnSurface * 2)))) * mHeight;
        transform.position = target + new Vector3(0, height, 0);

        // If 'finishing sequence' check if sheep is above or below middle point
        if(mFinishState == false || (mFinishState && val < 0.5f))
        {
            if(IsCloseToCenter())
            {
                mTrampoline.SetHeight(mBody.transform.position.y);
            }
        }

        // Check how many more lifts
        if(mFalling && val >= 1)
        {
            mFalling = false;

            if(mFinishState)
            { 
                // Finish state
                mSheepStateMachine.EndState();
            }
            else
            {
                // Start again, start over, reload, reset
                if(mTimer > mStateDuration)
                {              
                    // From here on, UpdateModifier is skipped, so the blend and arc stay fixed for
                    // the finishing jump.
                    mFinishState = true;
                    SetModifier(TapState.kDefault);

                    // Calculate ground height, mGroundHeight will be offset from the mDefaultPosition
                    Vector3 screenBorderPos = Vector3.zero;
                    if(transform.localScale.x > 0)
                    {
                        // The exit point is 2.5 units to the same side the finishing jump walks
                        // toward.
                        screenBorderPos = transform.position + Vector3.left * 2.5f;
                    }
                    else
                    {
                        screenBorderPos = transform.position + Vector3.right * 2.5f;
                    }

                    // Ground height from the world generator. If a downward ray from 5 above it
                    // hits a CollisionObject3D within 5 units, that hit's height is used instead.
                    float tempGroundHeight = GlobalGameObjects.WorldGenerator.GetGroundHeight(screenBorderPos); 
                    RaycastHit hit;
                    if(Physics.Raycast(new Vector3(screenBorderPos.x, tempGroundHeight + 5, screenBorderPos.z), Vector3.down, out hit, 5, LayerMask.GetMask(new string[] {"CollisionObject3D"})))
                    {
                        tempGroundHeight = hit.point.y;
                    }

                    // For example, ground at 1 and center at 3 gives -2, so the finishing jump
                    // lowers y by 2 by landing.
                    mGroundHeight = tempGroundHeight - mDefaultPosition.y;
                }

                // Resetting the counter, timer and flag starts the next jump. Each such landing
                // also reports one achievement step and one trampoline challenge step.
                mJumpCounter++;
                mJumpTimer = 0;
                mUpdatedValues = false;

                GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.woolyjumper", 1);
                
                // Update trampoline jump milestone challeneg
                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePlayTrampoline>(1, true, ItemEnum.PlaceHolder, transform.position+ Checkmark.OFFSET_SHEEP);
            }
        }
        else if(!mFalling && val >= 0.5f)
        {
            // mFalling flips at the apex, so the landing check above only applies in the second
            // half.
            mFalling = true;
        }
    }

    private bool IsCloseToCenter()
    {
        // Height is ignored, so a sheep straight above the center counts as close at any point of
        // its jump.
        Vector2 thisPos = new Vector2(transform.position.x, transform.position.z);
        Vector2 centerPoint = new Vector2(mDefaultPosition.x, mDefaultPosition.z);
        return (thisPos - centerPoint).sqrMagnitude < 0.0625f; // 0.25f * 0.25f
    }

    private void UpdateModifier()
    {
        // Applies the pending modifier to mBlend, clamped to 0..1, then resets the modifier to the
        // default loss and recomputes the arc. For example, blend 0.4 with a modifier of 0.2
        // becomes 0.6.
        mUpdatedValues = true;
        if(mJumpCounter > 0)
        {
            // JumpEnded is not sent during the first jump.
            mTrampoline.JumpEnded();
        }
        mBlend = Mathf.Clamp01(mBlend + mModifier);   
        mSheepAnimationController.SetFloat("ToyBlending", mBlend);
        mTrampolineSheepAnimator.SetFloat("ToyBlending", mBlend);

        mModifier = mTrampoline.defaultLoss;
        SetModifier(TapState.kDefault);
        
        SetValues(mBlend);

        // Clamp01 returns exactly 1 whenever the sum reaches or passes 1, so every jump at full
        // blend reports a somersault step.
        if(mBlend == 1)
        {
            // Notify challenge
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSomersault>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
        }
    }
	
	/// <summary>
	/// Turns a blend in 0..1 into jump length and height. For adults, 0.3 maps to 0.6 between clips
	/// 01 and 02 and heights 1 to 2.5, giving 1.9; 0.75 maps to 0.5 between clips 02 and 03 and
	/// heights 2.5 to 3.5, giving 3. Babies span 0.75 to 3 over the whole range.
	/// </summary>
	private void SetValues(float val)
    {
        float duration01;
        float duration02;
        float height01;
        float height02;

        if(mSheepAnimationController.isBaby)
        {
            mPercentageOnSurface = 0.025f;
            duration01 = mSheepAnimationController.GetAnimationDuration(Animations.BabyFullTrampoline_01);
            duration02 = mSheepAnimationController.GetAnimationDuration(Animations.BabyFullTrampoline_02);
            height01 = 0.75f;
            height02 = 3f;
        }
        else
        {
            mPercentageOnSurface = 0.025f;

            if(val <= 0.5f)
            {
                duration01 = mSheepAnimationController.GetAnimationDuration(Animations.FullTrampoline_01);
                duration02 = mSheepAnimationController.GetAnimationDuration(Animations.FullTrampoline_02);
                height01 = 1f;
                height02 = 2.5f;

                val *= 2;
            }
            else
            {
                duration01 = mSheepAnimationController.GetAnimationDuration(Animations.FullTrampoline_02);
                duration02 = mSheepAnimationController.GetAnimationDuration(Animations.FullTrampoline_03);
                height01 = 2.5f;
                height02 = 3.5f;

                val = (val * 2) - 1;
            }            
        }

        mDuration = Mathf.Lerp(duration01, duration02, val);
        mHeight = Mathf.Lerp(height01, height02, val);

        // Recalculate progress and adjust animator proportions to height
        // ... unless the sheep is finishing
        if(!mFinishState)
        {
            // Inverts the arc formula. From the sheep's height above the center it finds the point
            // on the rising side with that height, then moves mJumpTimer and the copy's animation
            // there, so a new height does not make the sheep snap. For example, at center height
            // asin gives 0 and progress 0.025 / 1.05, about 0.024.
            var progress = (Mathf.Asin(Mathf.Clamp((transform.position.y - mDefaultPosition.y) / mHeight, -1, 1)) + Mathf.PI * mPercentageOnSurface) / (Mathf.PI * (1 + mPercentageOnSurface * 2));
            mJumpTimer = mDuration * progress;
            mTrampolineSheepAnimator.Play("blend_trampolin", 0, progress);
        }       
    }

    public bool OnTrampolineTapped()
    {
        var successfulTap = false;

        // Tapped close to the center?
        if(IsCloseToCenter() && mFalling && mDuration - mJumpTimer < MAX_HEIGHT_FOR_SUCCESSFUL_TAP || !mFalling && mJumpTimer < MAX_HEIGHT_FOR_SUCCESSFUL_TAP)
        {
            successfulTap = true;
            SetModifier(TapState.kTimedTap);
            // Timed taps extend the session by 0.5 seconds and bad taps by 0.2, both capped at 20
            // below.
            mStateDuration += 0.5f;
            
            TutorialSystem.GetInstance().FinishTutorial<TutorialTrampoline>(0, true, transform.position + Checkmark.OFFSET_SHEEP);

            var particleHit = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kParticleHitFeedback, 0, false, true,
                                                                 mTrampoline.transform.position + Vector3.up * 0.35f);		
            particleHit.GetComponent<ParticleSystem>().Emit(25);        
        }
        else
        {
            SetModifier(TapState.kBadTap);
            mStateDuration += 0.2f;

            var particleHitNegative = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kParticleHitFeedbackNegative, 0, false, true,
                                                                    mTrampoline.transform.position + Vector3.up * 0.35f);		
            particleHitNegative.GetComponent<ParticleSystem>().Emit(25);
        }

        // Restrict state duration
        mStateDuration = Mathf.Min(mStateDuration, MAX_STATE_DURATION);

        return successfulTap;
    }

    private void SetModifier(TapState tapState)
    {
        // A timed tap after the default state takes the bonus, and after a bad tap it only clears
        // the loss to 0. A timed tap after another timed tap leaves mModifier unchanged. Every
        // call records the new state.
        switch(tapState)
        {
            case TapState.kTimedTap:
            {
                if(mTapState == TapState.kDefault)
                {
                    mModifier = mTrampoline.bonusOnTimedTap;
                }
                else if(mTapState == TapState.kBadTap)
                {
                    mModifier = 0.0f;
                }
            } break;

            case TapState.kBadTap:
            {
                mModifier = mTrampoline.lossOnBadTap;
            } break;

            case TapState.kDefault:
            {
                mModifier = mTrampoline.defaultLoss;
            } break;
        }

        mTapState = tapState;
    }

    public float GetCurrentDuration()
    {
        // Seconds since the state began.
        return mTimer;
    }

    public override void Tapped(Vector3 screenPos, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        // A tap on the sheep is passed to the trampoline as a touch at screenPos.
        mTrampoline.OnTapSuccess(screenPos, false, ActivateOnTap.ActivatedByInputMethod.kTouch);
    }
}
