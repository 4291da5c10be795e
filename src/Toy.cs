using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Like the BaseAnimationController, the Toy class is a base class for all toys.
/// Each toy has an 'action' attached to it. This action determines how the sheep interacts with
/// the toy. <para/>
/// A sheep's interaction with a toy can have various outcomes;
/// from a boring spin on the trampoline to a dangerous and lethal rendezvous with a venus fly trap.
/// </summary>
public class Toy : Prop
{
    public delegate void ToyDelegate();
    
    [SerializeField]
    public TextAsset UseActionScript;
    
    [HideInInspector]
    public Type UseAction {
        get
        {
            // Resolves the type from the script asset's name, so that name must match a type
            // Type.GetType can find; otherwise this returns null.
            return Type.GetType(UseActionScript.name);
        }
    }

    public ToyDelegate OnToyUsed;
    public ToyDelegate OnToyFree;

    protected ToyDecayHandler decayHandler;
    
    private TapState tapState = TapState.kNoInput;
    /// <summary>
    /// A mutable struct held in a field: its methods change this field in place, so it must not be
    /// copied into a local before calling them.
    /// </summary>
    private AnalyticsTracking analyticsTracking = new AnalyticsTracking();

    /// <summary>
    /// kSuccessAndFail means one round saw both a successful and a failed tap.
    /// </summary>
    protected enum TapState
    {
        kSuccess,
        kFail,
        kSuccessAndFail,
        kNoInput
    }

    private struct AnalyticsTracking
    {
        private Dictionary<TapState, int> amountsPerState;
        private int count;

        /// <summary>
        /// Must be called before any other member; the dictionary is null until then.
        /// </summary>
        public void Init()
        {
            amountsPerState = new Dictionary<TapState, int>();
            amountsPerState.Add(TapState.kSuccess, 0);
            amountsPerState.Add(TapState.kFail, 0);
            amountsPerState.Add(TapState.kSuccessAndFail, 0);
            amountsPerState.Add(TapState.kNoInput, 0);
        }

        public void Reset()
        {
            amountsPerState[TapState.kSuccess] = 0;
            amountsPerState[TapState.kFail] = 0;
            amountsPerState[TapState.kSuccessAndFail] = 0;
            amountsPerState[TapState.kNoInput] = 0;
            count = 0;
        }

        public void IncreaseValue(TapState tapState)
        {
            amountsPerState[tapState]++;
            count++;
        }

        /// <summary>
        /// Logs each state's share as a rounded percentage of captured rounds, so the four values
        /// may not sum to exactly 100.
        /// </summary>
        public void LogEvents(string eventIdentifier)
        {
            if (count > 0)
            {
                GoogleAnalyticsHandler.LogEvent(eventIdentifier, "SUCCESS", GetPercentageValue(TapState.kSuccess));
                GoogleAnalyticsHandler.LogEvent(eventIdentifier, "FAIL", GetPercentageValue(TapState.kFail));
                GoogleAnalyticsHandler.LogEvent(eventIdentifier, "SUCCESS_AND_FAIL", GetPercentageValue(TapState.kSuccessAndFail));
                GoogleAnalyticsHandler.LogEvent(eventIdentifier, "NO_INPUT", GetPercentageValue(TapState.kNoInput));
            }
        }

        private int GetPercentageValue(TapState tapState)
        {
            if (count == 0)
                return 0;
            // With 3 captured rounds and 1 success, 1/3 * 100 rounds to 33.
            return Mathf.RoundToInt(((float)amountsPerState[tapState] / (float)count) * 100);
        }
    }

    /// <summary>
    /// Finds all available toys in range and returns the one closest to the sheep.
    /// </summary>
    /// <returns>The closest toy.</returns>
    /// <param name="position">The position of the sheep.</param>
    public static TargetedItem<Toy> FindClosestToy(float radius, Vector3 position, IItemUser itemUser)
    {
        // Keeps only toys usable from the given position and sorts them by squared distance, so
        // the nearest comes first.
        var candidates = Item.Find<Toy>(radius, position, itemUser).Where(x => x.targetObject.CanBeUsed(position)).OrderBy(x => (x.targetObject.transform.position - position).sqrMagnitude).ToArray();
        
        if (candidates == null || candidates.Length == 0)
            return null;
        else
            return candidates[0];
    }

    protected virtual void Start()
    {
        // The decay handler is optional; without one the toy never counts as decayed.
        decayHandler = GetComponent<ToyDecayHandler>();
        analyticsTracking.Init();
    }

    /// <summary>
    /// Determines whether the toy can be used in its current state. By default, this is possible
    /// when the toy is enabled and not decayed.
    /// </summary>
    /// <returns><c>true</c> if this instance can be used at the moment; otherwise, <c>false</c>.</returns>
    public virtual bool CanBeUsed(Vector3 position)
    {
        bool decayed = false;
        if (decayHandler != null)
            decayed = decayHandler.isDecayed;
        return enabled && !decayed;
    }

    /// <summary>
    /// Returns the position that a sheep should adopt when starting to use a toy
    /// </summary>
    /// <returns>The position to play.</returns>
    public virtual Vector3 GetPositionToPlay(Vector3 userPosition)
    {
        return transform.position;
    }

    /// <summary>
    /// Combines taps within one round: a success after a fail, or a fail after a success, becomes
    /// kSuccessAndFail, which then stays until reset.
    /// </summary>
    protected void SetTapState(TapState tapState)
    {
        switch (tapState) 
        {
            case TapState.kSuccess:
            if (this.tapState == TapState.kNoInput)
                this.tapState = TapState.kSuccess;
            if (this.tapState == TapState.kFail)
                this.tapState = TapState.kSuccessAndFail;
            break;
            
            case TapState.kFail:
            if (this.tapState == TapState.kNoInput)
                this.tapState = TapState.kFail;
            if (this.tapState == TapState.kSuccess)
                this.tapState = TapState.kSuccessAndFail;
            break;
            
            case TapState.kSuccessAndFail:
            case TapState.kNoInput:
            this.tapState = tapState;
            break;
        }
    }

    /// <summary>
    /// Records the current round's outcome and starts a new one.
    /// </summary>
    protected void CaptureAnalyticsState()
    {
        analyticsTracking.IncreaseValue(tapState);
        tapState = TapState.kNoInput;
    }

    /// <summary>
    /// An aborted session logs only CANCEL and drops the collected rounds; either way the counts
    /// are cleared afterwards.
    /// </summary>
    protected void LogAnalyticsEvents(string eventIdentifier, bool aborted = false)
    {
        if (aborted)
        {
            GoogleAnalyticsHandler.LogEvent(eventIdentifier, "CANCEL");
        } 
        else 
        {
            analyticsTracking.LogEvents(eventIdentifier);
        }
        analyticsTracking.Reset();
        tapState = TapState.kNoInput;
    }
}
