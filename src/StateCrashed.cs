using UnityEngine;
using DarkTonic.MasterAudio;

/**
 * A sheep state that indicates that a sheep has fallen over and is 
 * now lying on the ground
 */
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateCrashed")]
public class StateCrashed : ISheepState
{    
    private float mTimer;

    /**
     * Method that is called when the state has started
     */
    protected override void BeginState(ISheepState previousState)
    {
        // Playing another clip first makes the crash clip start again when it is already the
        // current one.
        if ( mSheepAnimationController.currentAnim == Animations.FullSheepCrash )
        {
            // Auto-replay-animation-hack
            mSheepAnimationController.PlayAnimation(Animations.FullBahShort);
        }

        mSheepAnimationController.PlayAnimation(Animations.FullSheepCrash);
        // The timer is 0.1 s shorter than the clip so the state ends before the clip loops.
        mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullSheepCrash) - 0.1f;

        Vector3 position = transform.position;

        MasterAudio.PlaySound3DAtVector3("HitOtherSheep", position);

        mFlockSheep.mood -= 10.0f;
    }

    protected override void SetEnergyFactor ()
    {
        // Energy is used twice as fast while the sheep lies crashed.
        mFlockSheep.energyFactor = 2.0f;
    }

    /**
     * Virtual method that indicates that the state can be aborted
     * @param abortType The abort type that the state receives
     * @return True if the state can be aborted otherwise false
     */
    public override bool CanBeAborted(AbortType abortType)
    {
        switch ( abortType )
        {
            case AbortType.kAbortByInput:
            case AbortType.kAbortForced:
            case AbortType.kAbortByShopItem:
                return true;

            default:
                // Another state can only take over in the last 1.5 s of the crash.
                if ( mTimer <= 1.5f )
                {
                    return true;
                }
                return false;
        }
    }
    

    /** 
     * Method that is called when the state ends
     */
    protected override void EndState(ISheepState nextState)
    {        
        // Ending with time left means the crash was aborted and counts as failed.
        if ( mTimer > 0.0f )
        {
            if ( OnStateFailed != null)
            {
                OnStateFailed();
            }

        }
        else
        {
            if ( OnStateSucceded != null )
            {
                OnStateSucceded();
            }
        }
    }

    private void Update()
    {
        if ( HasEnded() ) return;
        
        mTimer -= Time.deltaTime;
        if ( mTimer < 0.0f && mSheepStateMachine != null )
        {
            mSheepStateMachine.EndState();
        }
    }

    public override bool CanBeCrashed()
    {
        return false;
    }
}
