using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

/** A small state machine to control the sheep states */
[AddComponentMenu("CloudsAndSheep/Sheep/SheepStateMachine")]
public class SheepStateMachine : MonoBehaviour, IResetable
{
    /** Delegate to redirect state changes */
    public delegate void StateChanged();

    /** The sheep current state */
    private ISheepState mState;

    /** A reference to the sheep mover */
    private SheepMover mSheepMover;
    
    /** A reference to the current flock sheep */
    private FlockSheep mFlockSheep;
    
    /** A boolean member holding the information if the sheep is about to die */
    private bool mSheepDying;

    /** This delegate is called when a state is changed */
    public StateChanged OnStateChanged;

    /**
     * Initialization method. The internal components will be prepared.
     */
    void Awake()
    {
        mSheepMover = GetComponent<SheepMover>();
        mFlockSheep = GetComponent<FlockSheep>();
    }
  
    /**
     * Internal method to replace states. 
     */
    private void ReplaceState(ISheepState newState)
    {
        // Stop movement
        if ( newState == null || mSheepDying) 
            return;
            
        // Movement stops before the old state ends, so the new state starts from rest.
        mSheepMover.StopMovement();

        ISheepState oldState = mState;
        mState = newState;

        // Stop the old state
        if (oldState != null)
        {
            // A stop handler can change the current state, which is why the current state is
            // checked again below.
            oldState.StopState(newState);

            // If the stop handler forced another state, that state has already been started.
            if (mState != null && mState != newState)
            {
                UnityEngine.Object.DestroyImmediate(oldState);
                return;
            }
        }

        // A new behavioral state could destroy itself so me need to check if it has a 
        // valid reference
        if ( mState == null )
        {
            return;
        }

        mState.InitializeState();
        mState.StartState(oldState);
        
        // We don't need old states anymore so lets destroy them
        if (oldState != null)
        {
            // DestroyImmediate removes the old component at once, so GetComponents never returns
            // it again.
            UnityEngine.Object.DestroyImmediate(oldState);
        }

        // Thought bubble controlling
        mFlockSheep.SetThoughtBubbleVisibilty(newState.AllowThoughtBubble());

        if (OnStateChanged != null)
        {
            OnStateChanged();
        }
    }

    /**
     * Call this method to end the current state
     */
    public void EndState()
    {
        if (mState != null)
        {
            ISheepState oldState = mState;
            // StopState may trigger a new state itself, and an idle state is only added if it did
            // not.
            oldState.StopState(null);
            UnityEngine.Object.DestroyImmediate(oldState);

            // Unity's overloaded equality makes the destroyed component compare equal to null
            // here, so the idle fallback is taken.
            if (mState == null)
            {
                ForceState(gameObject.AddComponent<StateIdle>());
            }
        }
    }

    /**
     * Methode to force a changed state
     * @param state The new state
     */
    public void ForceState(ISheepState state)
    {
        if ( !mSheepDying )
        {
            ReplaceState(state);
        }
        else
        {
            // Once the sheep is dying, any state passed in is destroyed so no stray state
            // component is left behind.
            UnityEngine.Object.Destroy(state);
        }
    }

    /** Method to get the current sheep state */
    public ISheepState GetCurrentState()
    {
        return mState;
    }

    /** Method to kill the sheep. After kill no more state changed must occur */
    public void SheepDies()
    {
        mSheepDying = true;
    }
    
    #region IResetable implementation
    /// <summary>
    /// Clears the dying flag first, because ReplaceState ignores every state while that flag is
    /// set.
    /// </summary>
    public void Reset()
    {
        mSheepDying = false;
        
        // Every state component is removed, including ones never made current, before the idle
        // state starts fresh.
        IEnumerable<ISheepState> states = GetComponents<Component>()
                                        .Where( x => x is ISheepState )
                                        .Cast<ISheepState>();
        foreach(ISheepState state in states)
        {
            UnityEngine.Object.DestroyImmediate(state);
        }
        
        mState = null;
        ReplaceState(gameObject.AddComponent<StateIdle>());
    }
    #endregion
}
