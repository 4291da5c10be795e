/*
 * Keeps a sheep on a swing for a limited time. BeginState mounts it on the SwingController, plays
 * the swing clip, and turns off gravity and the shadow mesh. LateUpdate counts time and turns the
 * ears according to the motion. When the timer passes the duration, LateUpdate adds a StateFalling
 * with the swing's force and forces the state machine into it. Successful taps stretch the
 * duration by 2 seconds up to MAX_STATE_DURATION, and EndState counts the ride as a success only
 * if the timer ran past the duration.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/ToyStates/StateUseSwing")]
public class StateUseSwing : StateUseToy
{
    /// <summary>
    /// Upper bound for mDuration. Starting from the default 20 seconds, five successful taps reach
    /// this 30 second cap.
    /// </summary>
    public const float MAX_STATE_DURATION = 30.0f;
    private const float DEFAULT_STATE_DURATION = 20.0f;
    private const float BLEND_DURATION = 0.66f;

    private SwingController mSwing;

    private Transform mBody;
    private float mTimer;
    private float mDuration;
    
    /// <summary>
    /// Current ear angle around z in degrees, seeded from the left ear's world angle. LateUpdate
    /// moves it 270 degrees per second toward -90 or 90 and applies it to both ears.
    /// </summary>
    private float mEarRotation;
	private GameObject mSheepPartEarLeft = null;
	private GameObject mSheepPartEarRight = null;

    /// <summary>
    /// Sheep position from the previous LateUpdate, used to find the direction of motion. It is
    /// seeded in BeginState so the first frame does not compare against the origin.
    /// </summary>
    private Vector3 mLastPosition = Vector3.zero;

    public StateUseSwing()
    {

    }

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
        // Fetch the swing component and 'mount' the sheep
        mSwing = target.GetComponent<SwingController>();
        mSwing.SetUser(this);

        // No blending between _A and _B when "standing"
        if(mSheepAnimationController.isBaby)
        {
            mSheepAnimationController.ForcePlayAnimation(Animations.BabyFullSwing);
        }
        else
        {
            mSheepAnimationController.ForcePlayAnimation(Animations.FullSwingBlend);
        }

        // Initialize last know position
        mLastPosition = transform.position;

        if(mSheepAnimationController.isBaby)
        {
            mBody = transform.Find("sheep_transform");
        }
        else
        {
            mBody = GetComponentInChildren<SheepPartBody>().transform;
        }
		// Both ear objects must exist, since the left ear is read right away and LateUpdate
		// rotates both.
		mSheepPartEarLeft = GetSheepPart<SheepPartEarLeft>();
		mSheepPartEarRight = GetSheepPart<SheepPartEarRight>();
        mEarRotation = mSheepPartEarLeft.transform.rotation.eulerAngles.z;
        
        // Disable some components to not fuck up the swing animation
        gameObject.GetComponent<SheepMover>().useGravity = false;
        gameObject.GetComponent<ShadowMeshGenerator>().SetEnabled(false);

        mTimer = 0.0f;
        // Each ride starts from 20 seconds; OnTapped extends it.
        mDuration = DEFAULT_STATE_DURATION;

        // Enable particles
        GetComponent<SheepToyModule>().Activate(this); 
    }

    protected override void EndState(ISheepState nextState)
    {
		base.EndState(nextState);

        // Re-enable components     
        gameObject.GetComponent<SheepMover>().useGravity = true;
        gameObject.GetComponent<ShadowMeshGenerator>().SetEnabled(true);

        // Unmount, reset old rotations (to not fuck the state code...)
        mSwing.SetUser(null);
        // Puts the body back to a 12 degree x tilt and clears the root rotation, then steps the
        // sheep 0.5 along local -z.
        mBody.localRotation = Quaternion.Euler(12.0f,0,0);
        transform.localRotation = Quaternion.identity;
        transform.Translate(0,0,-0.5f);

        // Rides ended by the timeout in LateUpdate count as success; earlier aborts count as
        // failure.
        if(mTimer > mDuration)
        {
            mSwing.StateEnded(true);

            if(OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
        else
        {
            mSwing.StateEnded(false);

            if(OnStateFailed != null)
            {
                OnStateFailed();
            }            
        }

        // Release current need
        SheepNeedHandler needHandler = GetComponent<SheepNeedHandler>();
        if(needHandler != null)
        {
            needHandler.OnNeedSolved(SheepNeedSolution.Solution.kSwing);
        }	

        // Cleanup particles
        GetComponent<SheepToyModule>().Deactivate();
    }

    private void LateUpdate() 
    {
        // Clearing the body rotation after animation each frame keeps the body upright relative to
        // the sheep.
        mBody.localRotation = Quaternion.identity;
        mTimer += Time.deltaTime;
        

        // On timeout, the falling state gets the swing's current force before the state machine is
        // forced into it.
        if(mTimer > mDuration)
        {
            // Go back to flyng, but with personal gravity
            StateFalling fallingState = gameObject.AddComponent<StateFalling>();
            fallingState.force = mSwing.GetForce();

            mSheepStateMachine.ForceState(fallingState);
        }
        else
        {
            // Rotate the head so that the ears always point in the direction of the swing movement (towards the flock)
            Vector3 directionOfMotion = (mLastPosition - transform.position);
            // The facing direction is -right when the x scale is positive and +right when the
            // sheep is mirrored.
            Vector3 bodyDirection = transform.localScale.x > 0 ? -transform.right : transform.right;

            // Check if we should turn right or left
            if(Vector3.Dot(directionOfMotion.normalized, bodyDirection) > 0)
            {
                // At 270 degrees per second, going from 0 to -90 takes a third of a second.
                mEarRotation = Mathf.Max(-90.0f, mEarRotation - 270.0f * Time.deltaTime);
            }
            else
            {
                mEarRotation = Mathf.Min(90.0f, mEarRotation + 270.0f * Time.deltaTime);
            }

	        mSheepPartEarLeft.transform.localRotation = Quaternion.Euler(0, 0, mEarRotation);
            mSheepPartEarRight.transform.localRotation = Quaternion.Euler(0, 0, mEarRotation);

            mLastPosition = transform.position;		
        }
    }

    public void SetAnimationBlending(float progress)
    {
        // Progress is mirrored for an unflipped sheep. For example, 0.25 gives a blend of 0.75
        // with positive x scale and 0.25 otherwise.
        mSheepAnimationController.SetFloat("ToyBlending", transform.localScale.x > 0 ? 1.0f - progress : progress);
    }

    public void OnTapped(bool success)
    {
        if(success)
        {
            // Each successful tap adds 2 seconds, capped at 30. Failed taps change nothing.
            mDuration = Mathf.Min(mDuration + 2.0f, MAX_STATE_DURATION);   
        }
    }

    public float GetCurrentDuration()
    {
        // Seconds since BeginState.
        return mTimer;
    }

    public override void Tapped(Vector3 screenPos, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        // A tap on the sheep itself is reported to the swing as a successful tap.
        mSwing.OnTapped(true);
    }
}
