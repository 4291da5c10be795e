using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Behaviour for handling plans. Plans are a way of how the sheep tries to fulfill its needs and interests.
/// A plan usually consists of moving to a certain position and performing a certain action, but it might also be
/// an interaction between two or multiple sheep.
/// Every time, a new plan is decided for the identity... that means sometimes it might be selected to just "idle" around.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/PlanController")]
public class PlanController : MonoBehaviour, IItemUser, IResetable
{
    /// <summary>
    /// A need that started a plan cannot start another plan until this many seconds after that
    /// start.
    /// </summary>
    private const float PLAN_COOLDOWN = 15.0f;
    public const float MIN_SEARCH_RADIUS = 3.0f;
    public const float MAX_SEARCH_RADIUS = 6.0f;
    private const float SEARCH_RADIUS_INCREASE_INTERVAL = 0.5f;
    /// <summary>
    /// Grows by SEARCH_RADIUS_INCREASE_INTERVAL each time a need starts a plan, capped at
    /// MAX_SEARCH_RADIUS, and drops back to MIN_SEARCH_RADIUS only when the sheep reports no needs.
    /// From 3 it reaches 6 after six need plans.
    /// </summary>
    public float searchRadius { get; private set; }

    private const float DEFAULT_HAPPYSTAR_INTERVAL = 5f;
    private const float LONG_HAPPYSTAR_INTERVAL_MIN_SHEEP = 30f;
    private const float LONG_HAPPYSTAR_INTERVAL_MAX_SHEEP = 120f;
    private const int MAX_SHEEP_FOR_HAPPY_STAR_INTERVAL = 15;
    private const float SHORT_HAPPYSTAR_INTERVAL = 1f;

    private SheepStateMachine mSheepStateMachine;
    private SheepMover mSheepMover;
    private FlockSheep mSheep;
    private BaseAnimationController mAnimController;
    private InputHandler mInputHandler;

    /// <summary>
    /// Maps each need to the level time when it last started a plan; entries expire after
    /// PLAN_COOLDOWN in Update.
    /// </summary>
    private Dictionary<FlockSheep.Needs, float> mCalledPlans = new Dictionary<FlockSheep.Needs, float>();

    private Plan mCurrentPlan;
    private float mTimeToNextPlan;
    private Plan mPausedPlan;
    private float mHappyStarSpawnTimer;

    private void Start()
    {
        mSheepStateMachine = GetComponent<SheepStateMachine>();
        mSheepMover = GetComponent<SheepMover>();
        mSheep = GetComponent<FlockSheep>();
        mAnimController = GetComponent<BaseAnimationController>();
        mInputHandler = GetComponent<InputHandler>();

        searchRadius = MIN_SEARCH_RADIUS;

        // Gives a fresh sheep a first delay before its first decision, or none if wool is ready to
        // grow.
        WaitSomeTime();
    }

    private void Update()
    {
        ISheepState state = mSheepStateMachine.GetCurrentState();
        if (mCurrentPlan == null)
        {
            // The countdown only runs while there is no plan and the current state allows
            // aborting, so a busy sheep keeps its remaining delay.
            if (state == null || state != null && state.CanBeAborted(ISheepState.AbortType.kAbortByState))
            {
                mTimeToNextPlan -= Time.deltaTime;
                if (mTimeToNextPlan < 0.0f)
                {
                    DecideNewPlan();
                }
            }
        }

        // Iterates backwards so Remove does not shift the entries still to be visited.
        for (int i = mCalledPlans.Count - 1; i >= 0; --i)
        {
            KeyValuePair<FlockSheep.Needs, float> element = mCalledPlans.ElementAt(i);
            // Kept while the cooldown has not run out: a need recorded at 100 s stays blocked
            // until 115 s.
            if (element.Value + PLAN_COOLDOWN > Time.timeSinceLevelLoad)
            {
                continue;
            }

            mCalledPlans.Remove(element.Key);
        }

        // Keeps running into negative values; CheckHappyStar treats anything at or below zero as
        // ready.
        mHappyStarSpawnTimer -= Time.deltaTime;
    }

    public void ResetTimeToNextPlan() { mTimeToNextPlan = 0.0f; }
    public void ResetHappystarSpawnTimer() { mHappyStarSpawnTimer = SHORT_HAPPYSTAR_INTERVAL; }

    /// <summary>
    /// Sets the new time interval between deciding plans to a value between 2 and 5 seconds.
    /// </summary>
    private void WaitSomeTime()
    {
        // reduce the thinking time if wool grows and not maxed yet
        if (mSheep.wool >= PLAN_COOLDOWN && (GetComponent<WoolSizeController>().GetWoolSize() != WoolSizeController.WoolSize.kSizeMaximum))
        {
            mTimeToNextPlan = 0.0f;
            return;
        }

        mTimeToNextPlan = UnityEngine.Random.Range(2f, 5f);
    }

    /// <summary>
    /// Only lengthens the delay; a shorter request leaves the current countdown as it is.
    /// </summary>
    public void SetMinimumDelayUntilNextPlan(float delay) { mTimeToNextPlan = Mathf.Max(mTimeToNextPlan, delay); }

    /// <summary>
    /// Checks, wether the sheep has to grow from baby to adult.
    /// </summary>
    /// <returns>baby has to grow: true, else false</returns>
    public bool CheckGrowUp()
    {
        // Babies grow up once their lifetime reaches 300.
        if (mAnimController.isBaby && mSheep.GetLifeTime() >= 300f)
        {
            StartNewPlanWithState(typeof(StateGrowUpBaby));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks, wether the sheep has to grow his wool or should interact with the user to help the tutorial.
    /// </summary>
    /// <returns>wool should grow: true, else false</returns>
    public bool CheckTutorial()
    {
        // Only one tutorial is served per decision; the wool tutorial takes precedence over the
        // happy star tutorial.
        if (TutorialSystem.GetInstance().GetTutorialState<TutorialWool>() == Tutorial.TutorialState.kStateAvailable)
        {
            return CheckWoolGrowth();
        }
        else if (TutorialSystem.GetInstance().GetTutorialState<TutorialHappyStars>() == Tutorial.TutorialState.kStateAvailable)
        {
            return CheckHappyStar();
        }

        return false;
    }

    /// <summary>
    /// Checks, wether the sheep was interrupted in a plan.
    /// </summary>
    /// <returns>sheep was interrupted: true, else false</returns>
    private bool CheckResumePausedPlan()
    {
        // Always false, so paused plans are never resumed from here; only the end of the current
        // plan brings one back.
        return false;
    }

    private bool CheckHappyStar()
    {
        if (mHappyStarSpawnTimer <= 0f)
        {
            Tutorial.TutorialState tutorialfirst = TutorialSystem.GetInstance().GetTutorialState<TutorialFirstHappyStar>();
            Tutorial.TutorialState tutorialHS = TutorialSystem.GetInstance().GetTutorialState<TutorialHappyStars>();
            // If the timer expired but no star could be spawned, the timer is reset to
            // DEFAULT_HAPPYSTAR_INTERVAL below so this is retried in 5 seconds rather than every
            // decision.
            if (mSheep.CanSpawnHappyStar())
            {
                if (tutorialfirst == Tutorial.TutorialState.kStateAvailable || tutorialHS == Tutorial.TutorialState.kStateAvailable || tutorialHS == Tutorial.TutorialState.kStateDone)
                {
                    StartNewPlanWithState(typeof(StateHappyStarGain));

                    // Maps the flock size onto 0..1 between one and
                    // MAX_SHEEP_FOR_HAPPY_STAR_INTERVAL sheep. With 8 sheep: 7 / 14 = 0.5, giving
                    // Lerp(30, 120, 0.5) = 75 seconds. Lerp clamps, so larger flocks stay at 120
                    // and a single sheep at 30.
                    float timeSettingValue = (GlobalGameObjects.FlockManager.mSheeps.Count - 1) / (float)(MAX_SHEEP_FOR_HAPPY_STAR_INTERVAL - 1);
                    mHappyStarSpawnTimer = Mathf.Lerp(LONG_HAPPYSTAR_INTERVAL_MIN_SHEEP, LONG_HAPPYSTAR_INTERVAL_MAX_SHEEP, timeSettingValue);
                    if (tutorialHS != Tutorial.TutorialState.kStateDone)
                    {
                        // While the happy star tutorial is not done, stars come twice as often,
                        // e.g. 75 becomes 37.5 seconds.
                        mHappyStarSpawnTimer /= 2f;
                    }

                    return true;
                }
            }

            mHappyStarSpawnTimer = DEFAULT_HAPPYSTAR_INTERVAL;
        }

        return false;
    }

    /// <summary>
    /// Checks, wether the sheep should grow her wool.
    /// </summary>
    /// <returns>wool should grow: true, else false</returns>
    private bool CheckWoolGrowth()
    {
        // Adults only, and only after the cloud splitting tutorial is finished.
        if (!mAnimController.isBaby && TutorialSystem.GetInstance().IsTutorialFinished<TutorialSplitClouds>()
            && mSheep.wool >= PLAN_COOLDOWN && (GetComponent<WoolSizeController>().GetWoolSize() != WoolSizeController.WoolSize.kSizeMaximum))
        {
            StartNewPlanWithState(typeof(StateGrowWool));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks all sheeps' needs and base decision on interests and needs.
    /// </summary>
    /// <returns>true: new plan was started, false: no plan was started</returns>
    private bool CheckNeeds()
    {
        List<FlockSheep.Needs> listOfNeeds = mSheep.GetNeedsByImportance();

        bool foundPlan = false;
        if (listOfNeeds != null)
        {
            // A health need overrides every other need and always leads to tumbling, regardless of
            // cooldowns.
            if (listOfNeeds.Where(x => x == FlockSheep.Needs.kHealth).Any())
            {
                foundPlan = true;
                StartNewPlanWithState(typeof(StateTumble));
            }
            else
            {
                for (int i = 0; i < listOfNeeds.Count; ++i)
                {
                    // Needs still in cooldown are skipped and the next most important one is
                    // tried.
                    if (!mCalledPlans.ContainsKey(listOfNeeds[i]))
                    {
                        mCalledPlans.Add(listOfNeeds[i], Time.timeSinceLevelLoad);
                        // The radius grows and the need enters cooldown even when the case below
                        // rejects the need, so a rejected need is still blocked for PLAN_COOLDOWN.
                        searchRadius = Mathf.Min(searchRadius + SEARCH_RADIUS_INCREASE_INTERVAL, MAX_SEARCH_RADIUS);
                        foundPlan = true;
                        switch (listOfNeeds[i])
                        {
                            case FlockSheep.Needs.kEat:
                                StartNewPlan<PlanEatFood>();
                                break;
                            case FlockSheep.Needs.kDrink:
                                StartNewPlan<PlanDrinkWater>();
                                break;
                            case FlockSheep.Needs.kHeat:
                                StartNewPlan<PlanFindHeat>();
                                break;
                            case FlockSheep.Needs.kEnergy:
                                // An energy need only leads to sleep once energy is below -60;
                                // otherwise the next need is tried.
                                if (mSheep.energy.value < -60.0f)
                                {
                                    StartNewPlan<PlanSleep>();
                                }
                                else
                                {
                                    foundPlan = false;
                                }
                                break;
                            case FlockSheep.Needs.kLove:
                                // The partner must itself have a love value below -50 and the
                                // opposite gender. foundPlan stays true even if no partner is
                                // found, in which case the sheep is forced to idle.
                                StartNewInteractionPlan<PlanMakeLove, MakeLoveConnector>((PlanController otherPC) => { return CheckLoveValue(otherPC) && CheckGender(otherPC, mSheep.gender); });
                                break;
                            case FlockSheep.Needs.kPlay:
                                // A play need only leads to playing once the play value is below
                                // -50.
                                if (mSheep.playValue.value < -50f)
                                {
                                    StartNewPlan<PlanPlayWithToy>();
                                }
                                else
                                {
                                    foundPlan = false;
                                }
                                break;
                            default:
                                foundPlan = false;
                                break;
                        }

                        if (foundPlan)
                        {
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // A sheep without any needs starts searching close by again.
            searchRadius = MIN_SEARCH_RADIUS;
        }


        return foundPlan;
    }

    /// <summary>
    /// Start a random plan looking at shares of the plan.
    ///     On the left is eating food with 7.5%,
    ///     then follows drinking with 7.5%,
    ///     next talking to a sheep, 15%,
    ///     next moving randomly with 20%,
    ///     then investigating an object with 15%,
    ///     next search heat with 10%,
    ///     on the right, idling, the rest 25%.
    /// </summary>
    private void StartRandomPlan()
    {
        float rand = UnityEngine.Random.value;

        // Each branch compares against a running total, so the thresholds are the cumulative sums
        // of the listed shares.
        if (rand < 0.075f)  // food
        {
            StartNewPlan<PlanEatFood>();
        }
        else if (rand < 0.15f) // water
        {
            StartNewPlan<PlanDrinkWater>();
        }
        else if (rand < 0.3f) // talk
        {
            StartNewInteractionPlan<PlanTalkToSheep, TalkToSheepConnector>();
        }
        else if (rand < 0.5f) // moving random
        {
            StartNewPlan<PlanMoveRandomly>();
        }
        else if (rand < 0.65f) // item
        {
            StartNewPlan<PlanInvestigateObject>();
        }
        else if (rand < 0.75f) // heat
        {
            StartNewPlan<PlanFindHeat>();
        }
        else
        {
            ISheepState s = mSheepStateMachine.GetCurrentState();
            // Idle is only forced when another state is running; with no state the sheep stays
            // stateless and the countdown continues.
            if (s != null && !(s is StateIdle))
            {
                mSheepStateMachine.ForceState(gameObject.AddComponent<StateIdle>());
            }
        }
    }

    /// <summary>
    /// Decide what plan the sheep should carry out.
    /// Growing up, tutorials, happy stars and wool come first, then the sheep's needs,
    /// otherwise a random plan is started.
    /// </summary>
    public void DecideNewPlan()
    {
        // No decision and no new delay here; Update calls again on the next frame while the delay
        // is below zero.
        if (mSheep.IsAboutToDie() || mSheepMover.IsTurning()) { return; }

        // The delay is reset before any plan starts, so it is the wait after the plan ends unless
        // a plan end sets it again.
        WaitSomeTime();

        if (CheckGrowUp()) { return; }

        if (CheckTutorial()) { return; }

        // The order sets priority: growing up, tutorials, happy stars, wool, needs, and finally a
        // random plan.
        if (CheckResumePausedPlan()) { return; }
        if (CheckHappyStar()) { return; }
        if (CheckWoolGrowth()) { return; }

        if (CheckNeeds()) { return; }

        StartRandomPlan();
    }

    private void OnCurrentPlanFailed()
    {
        if (mCurrentPlan != null)
        {
            mCurrentPlan.DestroyPlan();
            // DestroyImmediate removes the plan component within this call, before the paused plan
            // takes its place.
            DestroyImmediate(mCurrentPlan);
        }

        if (mPausedPlan != null)
        {
            mCurrentPlan = mPausedPlan;
            mCurrentPlan.enabled = true;
            mCurrentPlan.ExecutePlan();

            mPausedPlan = null;
        }
        else
        {
            WaitSomeTime();
        }
    }

    private void OnCurrentPlanSucceded()
    {
        // After talking, the sheep always walks away randomly instead of resuming a paused plan or
        // waiting.
        if (mCurrentPlan is PlanTalkToSheep)
        {
            mCurrentPlan.DestroyPlan();
            // Destroy is deferred to the end of the frame, so the old plan component still exists
            // while the new one is added.
            Destroy(mCurrentPlan);
            StartNewPlan<PlanMoveRandomly>();
        }
        else
        {
            if (mCurrentPlan != null)
            {
                mCurrentPlan.DestroyPlan();
                DestroyImmediate(mCurrentPlan);
            }

            if (mPausedPlan != null)
            {
                mCurrentPlan = mPausedPlan;
                mCurrentPlan.enabled = true;
                mCurrentPlan.ExecutePlan();

                mPausedPlan = null;
            }
            else
            {
                WaitSomeTime();
            }
        }
    }

    private void StopCurrentPlan()
    {

        ISheepState state = mSheepStateMachine.GetCurrentState();
        // The running state is ended before the plan is destroyed.
        if (state != null)
        {
            mSheepStateMachine.EndState();
        }

        if (mCurrentPlan != null)
        {
            mCurrentPlan.DestroyPlan();
            Destroy(mCurrentPlan);
            mCurrentPlan = null;
        }
    }

    public Plan GetCurrentPlan() { return mCurrentPlan; }

    public void StartNewPlanWithState(System.Type stateType, TargetedItem<Item> target = null)
    {
        StopCurrentPlan();

        PlanSingleState newPlan = gameObject.AddComponent<PlanSingleState>();
        newPlan.stateType = stateType;
        newPlan.targetedItem = target;

        mCurrentPlan = newPlan;
        // The plan calls back into this controller when it ends; ExecutePlan runs later from the
        // plan's own Start.
        mCurrentPlan.OnPlanSucceded += OnCurrentPlanSucceded;
        mCurrentPlan.OnPlanFailed += OnCurrentPlanFailed;
    }

    public T StartNewPlan<T>(bool fromGuessIntention = false) where T : Plan { return (T)StartNewPlan(typeof(T), fromGuessIntention); }

    public Plan StartNewPlan(Type planType = null, bool fromGuessIntention = false)
    {
        StopCurrentPlan();

        // planType must derive from Plan, otherwise the cast fails; with the default null argument
        // AddComponent receives no type.
        Plan newPlan = (Plan)gameObject.AddComponent(planType);
        mCurrentPlan = newPlan;
        mCurrentPlan.fromGuessIntention = fromGuessIntention;
        mCurrentPlan.OnPlanSucceded += OnCurrentPlanSucceded;
        mCurrentPlan.OnPlanFailed += OnCurrentPlanFailed;

        return newPlan;
    }

    /// <summary>
    /// Starts a new plan for an interaction plan between two sheep. That means that the sheep is idle until its partner comes close and that means
    /// that an interaction like talking is starting.
    /// </summary>
    /// <typeparam name="T">Plan type</typeparam>
    /// <param name="other">planController of sheep that should interact. If null, then an available nearby sheep will be searched</param>
    /// <returns>if a interaction plan could be carried out successfully</returns>
    public bool StartNewInteractionPlan<T, C>(PlanController other = null, bool fromGuessIntention = false) where T : PlanInteraction where C : InteractionConnector, new()
    {
        // The current plan is stopped even when no partner turns up; the sheep then ends in a
        // forced idle state.
        StopCurrentPlan();

        if (other == null)
        {
            // Now get other plan
            PlanController[] available = FindAvailableController(MIN_SEARCH_RADIUS, transform.position);
            if (available != null && available.Length > 0)
            {
                other = available[0];
            }
        }

        if (other != null)
        {
            PlanInteraction plan = StartNewPlan<T>(fromGuessIntention);
            // The partner's current plan is stopped and replaced too; both plans are then linked
            // through one connector.
            PlanInteraction otherPlan = other.StartNewPlan<T>(fromGuessIntention);

            C connector = new C();
            connector.Init(plan, otherPlan);

            return true;
        }

        mSheepStateMachine.ForceState(gameObject.AddComponent<StateIdle>());
        return false;
    }

    /// <summary>
    /// Starts a new plan for an interaction plan between two sheep. That means that the sheep is idle until its partner comes close and that means
    /// that an interaction like talking is starting.
    /// </summary>
    /// <typeparam name="T">Plan type</typeparam>
    /// <param name="condition">Condition, which another sheep has to fulfill to do the interaction.</param>
    /// <param name="other">planController of sheep that should interact. If null, then an available nearby sheep will be searched</param>
    /// <returns>if a interaction plan could be carried out successfully</returns>
    public bool StartNewInteractionPlan<T, C>(Func<PlanController, bool> condition, PlanController other = null, bool fromGuessIntention = false) where T : PlanInteraction where C : InteractionConnector, new()
    {
        StopCurrentPlan();

        if (other == null)
        {
            // Now get other plan
            PlanController[] available = FindAvailableController(10f, transform.position, condition);
            if (available != null && available.Length > 0)
            {
                other = available[0];
            }
        }

        if (other != null)
        {
            PlanInteraction plan = StartNewPlan<T>(fromGuessIntention);
            PlanInteraction otherPlan = other.StartNewPlan<T>(fromGuessIntention);

            InteractionConnector connector = new C();
            connector.Init(plan, otherPlan);

            return true;
        }

        mSheepStateMachine.ForceState(gameObject.AddComponent<StateIdle>());
        return false;
    }

    public void StartGuessIntention(TargetedItem<Item> planTarget = null)
    {
        if (planTarget != null)
        {
            PlanGuessIntention plan = StartNewPlan<PlanGuessIntention>(true);
            plan.targetedItem = planTarget;
        }
        else
        {
            // Without an important attention value, happy stars and wool growth take precedence
            // over reacting to the surroundings.
            if (mSheep.attentionValue == null || !mSheep.attentionValue.IsImportant())
            {
                if (CheckHappyStar()) return;
                if (CheckWoolGrowth()) return;
            }

            TargetedItem<Item> item = Item.FindClosest<Item>(MIN_SEARCH_RADIUS, transform.position, this);
            PlanController pc = null;

            // Now get other plan
            PlanController[] available = FindAvailableController(MIN_SEARCH_RADIUS, transform.position);
            if (available != null && available.Length > 0)
            {
                pc = available[0];
            }

            // Squared distances are compared; a missing candidate counts as infinitely far, so the
            // other one wins.
            float itemDist = item != null && item.targetObject != null ? (item.targetObject.transform.position - transform.position).sqrMagnitude : float.MaxValue;
            float planDist = pc != null ? (pc.transform.position - transform.position).sqrMagnitude : float.MaxValue;

            if ((item == null || item.targetObject == null) && pc == null)
            {
                WaitSomeTime();
                mSheepStateMachine.ForceState(gameObject.AddComponent<StateIdle>());
            }
            else if (itemDist < planDist)
            {
                PlanGuessIntention plan = StartNewPlan<PlanGuessIntention>(true);
                plan.targetedItem = item;
            }
            else if (CheckLoveValue(pc) && CheckLoveValue(this) && CheckGender(pc, mSheep.gender))
            {
                StartNewInteractionPlan<PlanMakeLove, MakeLoveConnector>(pc, true);
            }
            else
            {
                StartNewInteractionPlan<PlanTalkToSheep, TalkToSheepConnector>(pc, true);
            }
        }
    }

    public void InterruptPlan(TargetedItem<Item> newTarget)
    {
        if (newTarget == null)
        {
            return;
        }

        // A guess intention plan already aimed at the same object is kept instead of being
        // restarted.
        if (mCurrentPlan != null && mCurrentPlan is PlanGuessIntention && mCurrentPlan.targetedItem.targetObject != null && mCurrentPlan.targetedItem.targetObject != null &&
            mCurrentPlan.targetedItem.targetObject == newTarget.targetObject)
            return;

        StopCurrentPlan();
        StartGuessIntention(newTarget);
    }

    public void RemovePausedPlan()
    {
        if (mPausedPlan != null)
        {
            mPausedPlan.DestroyPlan();
            Destroy(mPausedPlan);
            mPausedPlan = null;
        }
    }

    public void InterruptPlan(System.Type newPlan)
    {
        if (newPlan == null)
        {
            return;
        }

        StopCurrentPlan();
        StartNewPlanWithState(newPlan);
    }

    public bool IsAvailable()
    {
        ISheepState state = mSheepStateMachine.GetCurrentState();
        // A sheep with a paused plan is never offered as a partner.
        if (mPausedPlan == null &&  // you shouldn't be interrupted!
            (state == null || state != null && state.CanBeAborted(ISheepState.AbortType.kAbortByState)))  // you are in an abortable state
        {
            return true;
        }

        return false;
    }

    public PlanController[] FindAvailableController(float radius, Vector3 startingPoint) { return FindAvailableController(radius, startingPoint, null); }

    public PlanController[] FindAvailableController(float radius, Vector3 startingPoint, Func<PlanController, bool> condition)
    {
        List<ObjectWithSqrDistance<PlanController>> foundPlanControllers = new List<ObjectWithSqrDistance<PlanController>>();

        List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
        for (int i = 0; i < sheeps.Count; ++i)
        {
            float distSqrd = (sheeps[i].transform.position - startingPoint).sqrMagnitude;
            // Squared distances avoid a square root; a radius of 3 accepts squared distances below
            // 9.
            if (distSqrd < radius * radius)
            {
                PlanController other = sheeps[i].GetComponent<PlanController>();
                if (other != null && other != this && other.IsAvailable())
                {
                    if (condition == null || condition(other))
                    {

                        bool inserted = false;
                        // Insertion sort: each match is placed before the first farther entry, so
                        // the array comes out nearest first and equal distances keep the flock
                        // order.
                        for (int j = 0; j < foundPlanControllers.Count && !inserted; ++j)
                        {
                            if (distSqrd < foundPlanControllers[j].distSqr)
                            {
                                foundPlanControllers.Insert(j, new ObjectWithSqrDistance<PlanController>(distSqrd, other));
                                inserted = true;
                            }
                        }

                        if (!inserted)
                        {
                            foundPlanControllers.Add(new ObjectWithSqrDistance<PlanController>(distSqrd, other));
                        }
                    }
                }
            }
        }

        // Convert to array
        PlanController[] arr = new PlanController[foundPlanControllers.Count];
        for (int i = 0; i < foundPlanControllers.Count; ++i)
        {
            arr[i] = foundPlanControllers[i].obj;
        }

        return arr;
    }

    public bool CheckLoveValue(PlanController pc)
    {
        // Love values below -50 count as wanting to mate, the same threshold as play.
        return pc.mSheep.love.value < -50f;
    }

    public bool CheckGender(PlanController pc, FlockSheep.SheepGender gender)
    {
        return !(pc.mSheep.gender == gender);
    }

    public void forceHappyStar()
    {
        mHappyStarSpawnTimer = 0f;
        if (mSheep != null)
        {
            mSheep.mood = 100f;
        }
    }

    public void Reset()
    {
        StopCurrentPlan();
    }

    public Vector3 GetPosition() { return transform.position; }
    public Vector3 GetOffset(Item item) { return item.GetOffset(mAnimController.isBaby); }
    public Vector3 GetSize() { return mInputHandler.colliderSize; }
}
