using UnityEngine;

/**
 * A sheep state that will be executed if the sheep encounter 
 * a lightning strike.
 */
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateAvoidFlash")]
public class StateAvoidFlash : ISheepState 
{    
    /** A reference to a the sheep mover */
    private SheepMover mMover;

    /** A timer to determine the time until the state has ended */
    private float mTimer;

    /**
     * Check if sheep can be aborted based on the AbortType
     */
    public override bool CanBeAborted(AbortType abortType)
    {
        // Only aborts by another state are refused, so input, shop items and forced aborts still
        // end the dodge.
        if ( abortType == AbortType.kAbortByState )
        {
            return false;
        }
        return true;
    }

    /** 
     * This method is invoken when the sheep starts to avoid the lightning
     */
    protected override void BeginState(ISheepState previousState)
    {           
        mMover = GetComponent<SheepMover>();
        mMover.StopMovement();

        Vector3 pos = transform.position;
        // The small lift stops the mover from counting as grounded at once, which would cancel the
        // jump in LateUpdate.
        pos.y += 0.05f;
        transform.position = pos;

        GetComponent<Animator>().Play("StartDodge");
        mSheepAnimationController.ForcePlayAnimation(Animations.BabyFullDodgeLightning);

        // A random flat direction scaled to 5, with an upward speed of 6 and gravity raised to 6
        // for a short, steep hop.
        Vector3 direction = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f,
                                                                               UnityEngine.Random.Range(-1.0f, 1.0f)).normalized;
        direction.x *= 5.0f;
        direction.y = 6.0f;
        direction.z *= 5.0f;
        mMover.SetDirection(direction);
        mMover.SetGravityModifier(6.0f);

        mSheepEventController.Throw("OnSheepFlashed");
        // Reaching zero before the state ends means success. Ending earlier through an abort calls
        // OnStateFailed.
        mTimer = mSheepAnimationController.GetAnimationDuration(Animations.BabyFullDodgeLightning)-0.1f;
		
		GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.idontgivealamb", 1);
    }

    /**
     * Revert movement modifications in the end
     */
    protected override void EndState(ISheepState nextState)
    {
        mMover.StopMovement();
        // Gravity goes back to normal in every case, since an aborted dodge also goes through
        // EndState.
        mMover.SetGravityModifier(1.0f);
        if ( mTimer <= 0.0f )
        {
            if ( OnStateSucceded != null )
            {
                OnStateSucceded();
            }
        }
        else
        {
            if ( OnStateFailed != null )
            {
                OnStateFailed();
            }
        }
    }

    private void LateUpdate()
    {
        if (mMover.isGrounded)
        {
            mMover.StopMovement();
        }
        
        mTimer -= Time.deltaTime;
        if ( mTimer <= 0.0f )
        {
            mSheepStateMachine.EndState();
        }
    }
}
