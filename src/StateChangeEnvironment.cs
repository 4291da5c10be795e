using UnityEngine;
using System;
using DarkTonic.MasterAudio;

/** A sheep state used to handle immigration */
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateChangedEnvironment")]
public class StateChangeEnvironment : ISheepState 
{
    /** Enumeration for the changed level internal states */
	private enum State 
	{
		kBegin,
		kMoveUp,
		kWait,
		kInitiateFalling
	}

    /** A timer to determine the time until the sheep starts moving up */
    public float timeToMoveUp;
    
    /** A timer to determine the time until the state changes */
    public float timeUntilFalling;
    
    /** A reference to the sheep mover */
	private SheepMover mSheepMover;
    
    /** The current internal state */
	private State mState;
    
    /** The speed of the sheep */
	private float mSpeed;
	        
    /**
     * Called when the state begins
     */
    protected override void BeginState(ISheepState previousState)
    {
        mSheepMover = GetComponent<SheepMover>();
		mSpeed = UnityEngine.Random.Range(1.5f, 3.5f);
		mState = State.kBegin;
    }

    /**
     * Called when the state has ended
     */
    protected override void EndState(ISheepState nextState)
    {
        mSheepMover.useGravity = true;
        
        if ( OnStateSucceded != null )
        {
            OnStateSucceded();
        }
    }

    /**
     * Method to update the internal state
     */
    private void Update()
    {
		switch(mState)
		{
		case State.kBegin:
			// Real delta time is used, so the move up and the fall delay still run when game time
			// is scaled or paused.
			timeToMoveUp -= RealTimesystem.RealDeltaTime;
			if ( timeToMoveUp <= 0.0f )
			{
				PlayAnimation();				
				// Gravity is turned off for the climb and turned back on only in EndState.
				mSheepMover.useGravity = false;
				mSheepMover.SetDirection(new Vector3(0.0f, 0.01f, 0.0f));
				
				mState = State.kMoveUp;
			}
			break;
		case State.kMoveUp:
			// The climb never stops on its own; only SetWaitingState or SetFallingState moves on
			// from it.
			transform.position += Vector3.up * mSpeed  * RealTimesystem.RealDeltaTime;
			break;
		case State.kWait:
			// Nothing to do here
			break;
		case State.kInitiateFalling:
			timeUntilFalling -= RealTimesystem.RealDeltaTime;
			if ( timeUntilFalling <= 0.0f )
			{
				// The sheep begins to fall now
				mSheepStateMachine.ForceState(gameObject.AddComponent<StateFalling>());
			}
			break;
		}
    }

    /**
     * Method to play the changed level animation
     */
	private void PlayAnimation()
	{
		mSheepAnimationController.PlayAnimation(Animations.BodyCarry);
		
        if (mSheepAnimationController.isBaby)
        {
            mSheepAnimationController.PlayHeadAnimation((UnityEngine.Random.value < 0.5f) ? Animations.BabyHeadBahShort : Animations.BabyHeadBahLong);
        } 
        else 
        {
		    mSheepAnimationController.PlayHeadAnimation(Animations.HeadWatchingDown);
        }
	}

	/**
	 * Convinience method to set the immigrant into a wait state
	 */
	public void SetWaitingState()
	{
		// Position
		transform.position = new Vector3(transform.position.x, 8.0f, transform.position.z);
		mState = State.kWait;
	}

    /**
     * Convinience method to set a sheep into falling mode
     */
	public void SetFallingState()
	{
		mState = State.kInitiateFalling;
	}

    /**
     * Virtual method to identify if the sheep should allow thought bubbles
     */
	public override bool AllowThoughtBubble()
	{
		return false;
	}

    /// <summary>
    /// No abort type can end this state, so it ends only when a falling state is forced.
    /// </summary>
    public override bool CanBeAborted(AbortType abortType)
    {
        return false;
    }
    
    public override bool CanBeFlashed()
    {
        return false;
    }
}
