using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/** Sheep-State interface. A sheep could get exactly one sheepstate.
 *  A sheepstate is used to modify the own and children behavior */
[AddComponentMenu("")]
public abstract class ISheepState : MonoBehaviour
{
    /** Delegate that will be called in case of a success */
    public delegate void OnStateSuccess();

    /** Delegate that will be called in case of a failure */
    public delegate void OnStateFailure();

    /** The sheep state controlling system */
    protected SheepStateMachine mSheepStateMachine;

    /** A reference to the sheep animation controller */
    protected BaseAnimationController mSheepAnimationController;
    
    /** A reference to the sheep event controller */
    protected SheepEventController mSheepEventController;
    
    /** A reference to the own flock sheep object */
    protected FlockSheep mFlockSheep;
    
    /** The current head animation duration */
    protected float mHeadAnimationTime;
    
    /** A boolean member holding the information if the state has started or not */
    protected bool mStarted;
    
    /** A boolean member holding the information if the state has ended or not */
    protected bool mEnded;
    
    /** The walking speed of the sheep */
    protected float mWalkSpeed = 1.0f;

    /** A delegate that is called at a success */
    public OnStateSuccess OnStateSucceded;

    /** A delegate that is called when the state fails somehow */
    public OnStateFailure OnStateFailed;

    /** Enumeration holding all behavior types that a sheep can end with */
    public enum AbortType
    {
        /** A sheep will end with this type if it is for example to exhausted
         * to finish the current state. */
        kAbortByState,

        /** This type is selected when the user starts an action */
        kAbortByInput,

        /** Abort type that can't be avoided by any state */
        kAbortForced,

        /** This type is selected when the user uses an item from the shop */
        kAbortByShopItem,

        /** No abort; no state can be ended with this type */
        kAbortNone
    }

    /**
     * Virtual method to initialize state. This method will
     * be called before the state begins.
     */
    public virtual void InitializeState()
    {
        // Looked up on every initialization, because states are added as new components when a
        // change is forced.
        mSheepStateMachine = GetComponent<SheepStateMachine>();
        mSheepAnimationController = GetComponent<BaseAnimationController>();
        mSheepEventController = GetComponent<SheepEventController>();
        mFlockSheep = GetComponent<FlockSheep>();
    }

    /** 
     * Called when a state starts/begins
     */
    protected virtual void BeginState(ISheepState previousState)
    {
       
    }

    /**
     * Called when a state ends
     */
    protected virtual void EndState(ISheepState nextState)
    {
        
    }

    /**
     * Called by the sheep state controlling system when
     * the state is supposed to start
     */
    public void StartState(ISheepState previousState)
    {
        // StartState runs once per instance, and StopState only runs after a start and only once,
        // so BeginState and EndState are never called twice.
        if ( mStarted ) return;
        mStarted = true;
        mEnded = false;

        BeginState(previousState);

        // Runs after BeginState, so a state's own energy factor replaces the default of 1 each
        // time it starts.
        SetEnergyFactor();
    }

    /**
     * Method to set the energy factor when a state starts
     */
    protected virtual void SetEnergyFactor()
    {
        mFlockSheep.energyFactor = 1.0f;
    }

    /**
     * Called by the sheep state controlling system when
     * the sheep ends the current state
     */
    public void StopState(ISheepState nextState)
    {
        // Guards against the double stop that can happen when EndState and ReplaceState both stop
        // the same state.
        if ( !mStarted || mEnded ) return;
        mEnded = true;

        EndState(nextState);
    }

    /**
     * Method to get the sheep walk speed
     */
    public virtual float GetWalkSpeed()
    {
        return mWalkSpeed;
    }

    /**
     * Setter method for the walk speed.
     */
    public virtual void SetWalkSpeed(float speed)
    {
        mWalkSpeed = speed;
    }

    /**
     * Check if the current state can be aborted
     */
    public virtual bool CanBeAborted(AbortType abortType)
    {
        return true;
    }

    /**
     * Method to check state thought bubble compatibility
     * @return True if the state can show thought bubbles otherwise false;
     */
    public virtual bool AllowThoughtBubble()
    {
        return true;
    }
    

    /**
     * Virtual method to check if a sheep with the targeting state can be struck by lightning
     * @return True if the sheep can be struck by lightning
     */
    public virtual bool CanBeFlashed()
    {
        return true;
    }

    /**
     * Virtual method to check if a sheep with the targeting state can be crashed
     * @return True id the sheep can be crashed
     */
    public virtual bool CanBeCrashed()
    {
        return true;
    }


    /**
     * Returns if a sheep with the taregeting state bounce of trampoline
     */
    public virtual bool BounceOffTrampoline()
    {
        return true;
    }

    /**
     * Method to get the single sheep game object with a specific type.
     * @param T The type to search game objects for
     * @return The game object with the specific type or null if there is not exactly one
     */
    protected GameObject GetSheepPart<T>() where T : MonoBehaviour
    {
        T[] parts = GetComponentsInChildren<T>(true);

        // Both zero matches and several matches give null, so callers must handle null.
        if ( parts.Length != 1 )
        {
            return null;
        }

        T target = parts[0];
        return target.gameObject;
    }

    /**
     * Convinience method to check if the state has ended
     * @return True if the state has ended otherwise false
     */
    protected bool HasEnded()
    {
        return mEnded;
    }

    /**
     * Convinience method to check if the state has ended
     * based on other conditions
     */
    protected bool HasEnded(params MonoBehaviour[] references)
    {
        // Returns true as soon as a reference is null; if none is null, the result is the ended
        // flag.
        if ( references.Length > 0 )
        {
            foreach(MonoBehaviour obj in references)
            {
                if ( obj == null)
                {
                    return true;
                }
                if ( references == null )
                {
                    return true;
                }
            }
        }

        return mEnded;
    }

    /**
     * Virtual method to check if a state supports smooth flip
     * animations
     */
    public virtual bool SupportsSmoothFlip()
    {
        return false;
    }

    /** Method to get multiple game object if possible */
    protected GameObject[] GetSheepParts<T>() where T : MonoBehaviour
    {
        // Inactive children are included. Gives null, not an empty array, when nothing is found.
        T[] parts = GetComponentsInChildren<T>(true);

        if (parts == null || parts.Length == 0)
        {
            this.Log(true, "Cannot find {0}", typeof(T).Name);
            return null;
        }

        GameObject[] targets = new GameObject[parts.Length];

        for (int i = 0; i < targets.Length; i++)
        {
            targets[i] = parts[i].gameObject;
        }

        return targets;
    }

    /**
     * Method to get a head animation based on different kind of conditions
     */
    protected AnimationData GetHeadAnimation()
    {
        // Need-based animations come first; the default set is used only when no need picks one.
        AnimationData animation = null;
        float timeMod = 1.0f;

        var needs = mFlockSheep.GetNeedsByImportance(-50.0f);
        GetHeadAnimationByNeed(needs, ref animation, ref timeMod);

        if ( animation == null )
        {
            GetHeadAnimationDefault(ref animation, ref timeMod);
        }
        
        // The result is the clip length times the modifier, less 0.1 s so the next pick happens
        // just before the clip ends; a 2 s clip with modifier 3 lasts 5.9 s.
        mHeadAnimationTime = mSheepAnimationController.GetAnimationDuration(animation) * timeMod;
        mHeadAnimationTime -= 0.1f;
        return animation;
    }

    protected void GetHeadAnimationByNeed(List<FlockSheep.Needs> currentNeeds, 
        ref AnimationData targetAnimation, ref float timeModifier)
    {
        if ( currentNeeds == null )
        {
            return;
        }

        if ( currentNeeds.Count == 0 )
        {
            return;
        }

        // Each need has a chance of picking its animation. The chance starts at 0.4 and drops by
        // 0.3 divided by the number of needs after each one; with 3 needs the chances are 0.4, 0.3
        // and 0.2.
        float random = UnityEngine.Random.value;
        float threshold = 0.4f;

        // The loop stops at the first need that picks an animation, so the most important need has
        // the best chance.
        for(int i = 0; i < currentNeeds.Count && targetAnimation == null; i++)
        {
            switch(currentNeeds[i])
            {
                case FlockSheep.Needs.kEat:
                    if ( random < threshold )
                    {
                        // Animation - HAPPY
                        targetAnimation = Animations.HeadHungrySmack;
                    }
                    break;
                
                case FlockSheep.Needs.kDrink:
                    if ( random < threshold )
                    {
                        if ( mFlockSheep.water.value > -70.0f )
                        {
                            // Animation - HAPPY
                            targetAnimation = Animations.HeadThirstySaliva;
                        }
                        else
                        {
                            // Animation - SAD
                            targetAnimation = Animations.HeadThirstyTongue;
                        }
                    }
                    break;
                
                case FlockSheep.Needs.kEnergy:
                    // Energy and heat draw a new random value, while the other needs use the
                    // shared one.
                    if ( UnityEngine.Random.value < threshold )
                    {
                        // Animation - SAD
                        targetAnimation = Animations.HeadTiredBlinking;
                    }
                    break;

                case FlockSheep.Needs.kHeat:
                    if ( UnityEngine.Random.value < threshold )
                    {
                        // Animation - SAD
                        targetAnimation = Animations.HeadFreezingDefault;
                        timeModifier = 3.0f;
                    }
                    break;
                    
                case FlockSheep.Needs.kLove:
                    // Love always picks an animation: below 0.2 blinking, below 0.35 watching,
                    // below 0.5 snout, otherwise the long in-love loop.
                    if ( random < 0.2f )
                    {
                        targetAnimation = (mFlockSheep.gender == FlockSheep.SheepGender.Female) ? 
                            Animations.HeadInLoveBlinkingFemale : Animations.HeadInLoveBlinkingMale;
                    }
                    else if ( random < 0.35f )
                    {
                        targetAnimation = (mFlockSheep.gender == FlockSheep.SheepGender.Female) ? 
                            Animations.HeadInLoveWatchingFemale : Animations.HeadInLoveWatchingMale;
                    }
                    else if ( random < 0.5f )
                    {
                        targetAnimation = (mFlockSheep.gender == FlockSheep.SheepGender.Female) ? 
                            Animations.HeadInLoveSnoutFemale : Animations.HeadInLoveSnoutMale;
                    }
                    else
                    {
                        targetAnimation = (mFlockSheep.gender == FlockSheep.SheepGender.Female) ? 
                            Animations.HeadInLoveFemale : Animations.HeadInLoveMale;
                        timeModifier = 3.0f;
                    }
                    break;
            }

            random = UnityEngine.Random.value;
            threshold -= 0.3f / (float)(currentNeeds.Count);
        }

        // When no need picks an animation, sleepy comes before poisoned, and poisoned comes before
        // the general need look.
        if ( targetAnimation == null )
        {
            if ( mFlockSheep.energy.isSleepy )
            {
                targetAnimation = Animations.HeadTiredDefault;
                timeModifier = 15.0f;
            }
            else if ( mFlockSheep.poison.isPoisoned )
            {
                targetAnimation = Animations.HeadPoisonedDefault;
                timeModifier = 4.0f;
            }
            else
            {
                // A sheep whose only need is play gets no need animation, so the default set is
                // used.
                if (currentNeeds.Count == 1 && currentNeeds.Contains(mFlockSheep.playValue.need))
                    return;
                    
                targetAnimation = Animations.HeadNeedDefault;
                timeModifier = 15.0f;
            }
        }
    }

    protected void GetHeadAnimationDefault(ref AnimationData targetAnimation, ref float timeModifier)
    {
        float random = UnityEngine.Random.value;
        // The chances are 0.2 blinking, 0.15 watching around, 0.15 watching down and 0.5 the
        // default head, which is held 30 times its length.
        if ( random < 0.2f )
        {
            targetAnimation = Animations.HeadBlinking;
        }
        else if ( random < 0.35f )
        {
           targetAnimation = Animations.HeadWatchingAround;
        }
        else if ( random < 0.5f )
        {
            targetAnimation = Animations.HeadWatchingDown;
        }

        else
        {
            targetAnimation = Animations.HeadDefault;
            timeModifier = 30.0f;
        }
    }
    
    protected AnimationData GetBabyHeadAnimation()
    {
        AnimationData animation = null;
        float timeMod = 1.0f;
        
        var needs = mFlockSheep.GetNeedsByImportance(-50.0f);
        GetBabyHeadAnimationByNeed(needs, ref animation, ref timeMod);
        
        if ( animation == null )
        {
            GetBabyHeadAnimationByMood(ref animation, ref timeMod);
        }
        
        if ( animation == null )
        {
            GetBabyHeadAnimationDefault(ref animation, ref timeMod);
        }
        
        mHeadAnimationTime = mSheepAnimationController.GetAnimationDuration(animation) * timeMod;
        mHeadAnimationTime -= 0.1f;
        return animation;
    }
    
    /// <summary>
    /// Same threshold scheme as the adult version. Heat never picks an animation for a baby, and
    /// poison is only handled here.
    /// </summary>
    protected void GetBabyHeadAnimationByNeed(List<FlockSheep.Needs> currentNeeds, 
        ref AnimationData targetAnimation, ref float timeModifier)
    {
        if ( currentNeeds == null )
        {
            return;
        }
        
        if ( currentNeeds.Count == 0 )
        {
            return;
        }
        
        float random = UnityEngine.Random.value;
        float threshold = 0.4f;
        
        for(int i = 0; i < currentNeeds.Count && targetAnimation == null; i++)
        {
            switch(currentNeeds[i])
            {
            case FlockSheep.Needs.kEat:
                if ( random < threshold )
                {
                    // A food value above -70 shows the milder hungry animation, and -70 or below
                    // shows the smack.
                    if ( mFlockSheep.food.value > -70.0f )
                    {
                        // Animation - SAD
                        targetAnimation = Animations.BabyHeadHungryDefault;
                    }
                    else
                    {
                        // Animation - ANGRY
                        targetAnimation = Animations.BabyHeadHungrySmack;
                    }
                }
                break;
                
                case FlockSheep.Needs.kPoison:
                    if ( random < threshold )
                    {
                        // Animation - SAD
                        targetAnimation = Animations.BabyHeadPoisonedSniff;
                    }
                    break;
                
                case FlockSheep.Needs.kDrink:
                    if ( random < threshold )
                    {
                        // Animation - ANGRY
                        targetAnimation = Animations.BabyHeadThirstyDefault;
                    }
                    break;
                
                case FlockSheep.Needs.kEnergy:
                    if ( UnityEngine.Random.value < threshold )
                    {
                        // Animation - SAD
                        targetAnimation = Animations.BabyHeadTiredYawn;
                    }
                    break;
                    
                case FlockSheep.Needs.kHeat:
                    break;
            }
            
            random = UnityEngine.Random.value;
            threshold -= 0.3f / (float)(currentNeeds.Count);
        }
        
        if ( targetAnimation == null )
        {
            random = UnityEngine.Random.value;
            // The cry needs a roll above 0.9 and a mood below -50. The same roll is used again
            // below, where values under 0.2 choose blinking.
            if ( random > 0.9f && mFlockSheep.mood < -50.0f )
            {
                // Animation - ANGRY
                targetAnimation = Animations.BabyHeadCry;
            }
            else if ( mFlockSheep.energy.isSleepy )
            {
                targetAnimation = Animations.BabyHeadTiredDefault;
                timeModifier = 15.0f;
            }
            else if ( mFlockSheep.poison.isPoisoned )
            {
                targetAnimation = Animations.BabyHeadPoisoned;
                timeModifier = 4.0f;
            }
            else
            {
                if (currentNeeds.Count == 1 && currentNeeds.Contains(mFlockSheep.playValue.need))
                    return;
                
                if ( random < 0.2f )
                {
                    targetAnimation = Animations.BabyHeadNeedBlinking;
                }
                else
                {
                    targetAnimation = Animations.BabyHeadNeedDefault;
                    timeModifier = 15.0f;
                }
            }
        }
    }
    
    protected void GetBabyHeadAnimationByMood(ref AnimationData targetAnimation, ref float timeModifier)
    {
        float random = UnityEngine.Random.value;
        // This is only reached when no need animation was picked: a mood below -50 gives a 30%
        // chance of the snort.
        if ( mFlockSheep.mood < -50.0f && random < 0.3f )
        {
            // Animation - ANGRY
            targetAnimation = Animations.BabyHeadAngrySnort;
        }       
    }
    
    protected void GetBabyHeadAnimationDefault(ref AnimationData targetAnimation, ref float timeModifier)
    {
        float random = UnityEngine.Random.value;
        // The chances are 0.1 blinking, 0.075 short bah and the rest the default head, held 100
        // times its length.
        if ( random < 0.1f )
        {
            targetAnimation = Animations.BabyHeadBlinking;
        }
        
        else if ( random < 0.175f )
        {
            targetAnimation = Animations.BabyHeadBahShort;
        }
        
        else
        {
            targetAnimation = Animations.BabyHeadDefault;
            timeModifier = 100.0f;
        }
    }

    /** A utility method to update the heads animation and get the new
     *  animation time based on different conditions 
     */
    protected void UpdateHeadAnimation()
    {
        // The timer counts down every call and a new animation is picked only once it runs out;
        // without an animation controller it keeps dropping below zero.
        mHeadAnimationTime -= Time.deltaTime;
        if (mHeadAnimationTime <= 0.0f && mSheepAnimationController != null)
        {
            AnimationData animation;
            if (!mSheepAnimationController.isBaby)
            {
                animation = GetHeadAnimation();
            }
            else
            {
                animation = GetBabyHeadAnimation();
            }
            mSheepAnimationController.PlayHeadAnimation(animation);
        }
    }

    public float GetHeadAnimationTime()
    {
        return mHeadAnimationTime;
    }
}
