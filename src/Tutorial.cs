/*
 * Base class for one tutorial. It holds a queue of TutorialElement steps shown one at a time, a
 * target and an optional highlight object (both remembered by save-game unique id), a step
 * bitmask, and a state from locked to done. StartTutorial begins a fresh run. LoadTutorial replays
 * saved progress once loading and the main menu camera shot have finished. ShowNextElement
 * advances through the queue; when the queue is empty it unlocks shop items and, if
 * mSolveOnQueueEnd is set, stops the tutorial through TutorialSystem as solved. Failure paths
 * clean up or reset, stop the tutorial, and may requeue it after 3 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial
{
    public enum TutorialState
    {
        kStateLocked = 0,
        kStateAvailable = 1,
        kStateHighlight = 2,
        kStateActive = 3,
        kStateDone = 4,
    }

    protected TutorialState mState;

    public const float HINT_DELAY = 120f; //in seconds

    protected GameObject mTarget;

    /// <summary>
    /// −1 means no id. Load uses a value of 0 or more to decide whether to look the object up.
    /// </summary>
    protected long mTargetId = -1;
    protected long mHighlightId = -1;

    protected TutorialElement mCurrentElement;
    /// <summary>
    /// Dequeue order is display order. mCurrentElement holds the element taken out last.
    /// </summary>
    protected Queue<TutorialElement> mTutorialElements = new Queue<TutorialElement>();
    protected bool mSolveOnQueueEnd;
    public  bool enqueueOnTargetRemoved = true;

    /// <summary>
    /// Bit n is set when step n is finished. Being a byte, it holds at most 8 steps.
    /// </summary>
    protected byte mSteps;
    /// <summary>
    /// With a count of 0, FinishStep always reports completion.
    /// </summary>
    protected int mStepCount;
    public bool canBeSolvedDuringHighlight;

    /// <summary>
    /// −1 until SetHightlight stores the display's index.
    /// </summary>
    protected int mDisplayHighlightIndex = -1;
    private string mHighlightDescription = string.Empty;
    private TutorialElementArrow.Direction mHighlightDirection;
    private float mHighlightOffset = 1.0f;

    public DateTime activeSince = DateTime.MinValue;
    public float hintTimer;
    /// <summary>
    /// Seconds accumulated before activeSince; the property adds the time that has passed since.
    /// </summary>
    private int _activeSeconds;

    public bool saveTutorialStateActive = true;

    public HintType hintType;
    public string hintText = string.Empty;
    public enum HintType
    {
        kHintNone,
        kHintSpecific,
        kHintHappystar,
        kHintPlay,
        kHintPuddle,
        kHintMergeClouds,
        kHintHungry,
        kHintThirsty,
        kHintCold,
        kHintPoisoned,
        kHintScissors,
        kHintWool,
        kHintHat,
        kHintTree,
        kHintCampfire,
        kHintPlantFlowers,
        kHintFeedFlowers,
        kHintPickFlowers,
        kHintWood,
        kHintIncreasePasture,
        kHintIncreaseStorage
    };

    /// <summary>
    /// For example, a stored value of 50 with activeSince 30 seconds ago reads as 80. The setter
    /// stores only the base, so Load resets activeSince right after setting it.
    /// </summary>
    public int activeSeconds
    {
        get
        {
            return this._activeSeconds + System.Convert.ToInt32((DateTime.Now - this.activeSince).TotalSeconds);
        }
        set
        {
            this._activeSeconds = value;
        }
    }

    protected List<ItemEnum> mTutorialItems = new List<ItemEnum>();

    /// <summary>
    /// Init is virtual, so an override runs here, before the derived constructor's body.
    /// </summary>
    public Tutorial()
    {
        Init();
    }

    public List<ItemEnum> GetTutorialItems()
    {
        return mTutorialItems;
    }

    public int GetProgress()
    {
        return mElementProgress;
    }

    /// <summary>
    /// In increment mode, a 1 bit is shifted in (0 → 1 → 3 → 7) and step is ignored. Otherwise, bit
    /// step is set only if it is step 0 or the previous bit is already set. For example, with
    /// mSteps 0b001, step 2 is ignored while step 1 gives 0b011. The result is true once the low
    /// mStepCount bits are all set; for example, a count of 3 needs 7.
    /// </summary>
    public bool FinishStep(int step, bool increment)
    {
        if (mStepCount == 0)
        {
            return true;
        }

        if (increment)
        {
            mSteps = (byte)((mSteps << 1) + 1);
        }
        else if (step == 0 || (1 << (step - 1) & mSteps) > 0)
        {
            mSteps |= (byte)(1 << step);
        }

        if (mSteps == (1 << mStepCount) - 1)
        {
            return true;
        }

        return false;
    }

    protected virtual void Init()
    {
        // Returns to available, not locked, so Reset can also revive a done tutorial.
        mState = TutorialState.kStateAvailable;

        mTutorialElements.Clear();
        mCurrentElement = null;
        mElementProgress = 0;

        mStepCount = 0;
    }

    public void Reset()
    {
        Init();
    }

    /// <summary>
    /// Gives the target a unique id if it lacks one, so the id can be saved. If OnStart fails, the
    /// tutorial is requeued after 3 seconds and stopped as unsuccessful.
    /// </summary>
    public void StartTutorial(GameObject target)
    {
        mTarget = target;
        activeSince = DateTime.Now;

        SaveGameObject saveGameObject = mTarget.GetComponent<SaveGameObject>();
        if (saveGameObject != null)
        {
            if (!saveGameObject.hasUniqueId)
            {
                saveGameObject.uniqueId = Config.uniqueId;
            }

            mTargetId = saveGameObject.uniqueId;
        }

        if (OnStart())
        {
            ShowNextElement();
        }
        else
        {
            TutorialSystem.GetInstance().EnqueueTutorial(GetType(), 3.0f);
            TutorialSystem.GetInstance().StopTutorial(this, false);
        }
    }

    public void LoadTutorial(int progress, long targetId, long highlightId, int activeSeconds)
    {
        // The tutorial is not a MonoBehaviour, so the TutorialSystem instance runs the coroutine.
        TutorialSystem.GetInstance().StartCoroutine(Load(progress, targetId, highlightId, activeSeconds));
    }
    
    void OnMainMenuStateChanged(bool nowIsInMainMenu)
    {
        mIsInMainMenu = nowIsInMainMenu;
    }

    /// <summary>
    /// Starts true, so Load waits until the camera-shot callback reports leaving the main menu.
    /// </summary>
    bool mIsInMainMenu = true;

    private IEnumerator Load(int progress, long targetId, long highlightId, int activeSeconds)
    {
        this.activeSeconds = activeSeconds;
        activeSince = DateTime.Now;

        GlobalGameObjects.MainMenuController.onCamerashotEnded += OnMainMenuStateChanged;

        while (!GlobalGameObjects.SaveGameManager.FinishedLoading() || mIsInMainMenu)
        {
            yield return null;
        }

        GlobalGameObjects.MainMenuController.onCamerashotEnded -= OnMainMenuStateChanged;

        mElementProgress = progress;
        mTargetId = targetId;
        mHighlightId = highlightId;

        // A saved target id takes precedence; FindTarget is used only without one.
        if (mTargetId >= 0)
        {
            mTarget = SaveGameObjectPool.GetGameObjectByUniqueId(mTargetId);
        }
        else
        {
            mTarget = FindTarget();
        }

        // The return value is ignored here, unlike in StartTutorial.
        OnStart();

        if (mHighlightId >= 0)
        {
            GameObject highlightTarget = SaveGameObjectPool.GetGameObjectByUniqueId(mHighlightId);
            if (highlightTarget != null)
            {
                SetHightlight(highlightTarget);
            }
        }

        // Replays progress without showing anything. Progress k leaves element k−1 current,
        // because StartTutorial's first ShowNextElement already counts 1. If the queue runs out,
        // mCurrentElement becomes null and lastTutorial holds the last element.
        TutorialElement lastTutorial = null;
        for (int step = 0; step < mElementProgress; ++step)
        {
            lastTutorial = mCurrentElement;

            if (mTutorialElements.Count > 0)
            {
                mCurrentElement = mTutorialElements.Dequeue();
            }
            else
            {
                mCurrentElement = null;
            }
        }

        if (mCurrentElement != null)
        {
            mCurrentElement.Show();
        }
        else if (lastTutorial != null)
        {
            TutorialElementBoard board = lastTutorial as TutorialElementBoard;
            if (board != null)
            {
                mState = TutorialState.kStateActive;
            }
        }

        OnLoaded();
    }

    /// <summary>
    /// The arrow check is an exact type match, so types derived from TutorialElementArrow do not
    /// count.
    /// </summary>
    public bool HasNoElementsLeft()
    {
        return mTutorialElements.Count == 0 &&
               (mCurrentElement == null || mCurrentElement.GetType() == typeof(TutorialElementArrow));
    }

    public void ShowNextElement()
    {
        if (mCurrentElement != null)
        {
            mCurrentElement.Hide();
            mCurrentElement = null;
        }

        // Incremented even when the queue is empty, so progress can exceed the element count.
        // Load's replay handles that case.
        ++mElementProgress;

        if (mTutorialElements.Count > 0)
        {
            mCurrentElement = mTutorialElements.Dequeue();
            mCurrentElement.Show();
        }
        else
        {
            UnlockTutorialItems();

            // The shop opens only if mOpenShopOnQueueEnd is set and the tutorial has items.
            if (mOpenShopOnQueueEnd && mTutorialItems.Count > 0)
            {
                GlobalGameObjects.ShopHud.OpenShopLater(mTutorialItems);
            }

            if (mSolveOnQueueEnd)
            {
                TutorialSystem.GetInstance().StopTutorial(this, true);
                if (mTarget != null && GetShowCheckmark())
                {
                    GlobalGameObjects.CheckmarkController.ShowCheckmark(mTarget.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Only items whose Unlock call returns true go into the message. Every icon goes into one
    /// message, and nothing is shown if no item unlocked.
    /// </summary>
    private void UnlockTutorialItems()
    {
        List<IIconSupplier> unlockedItems = new List<IIconSupplier>();
        for (int i = 0; i < mTutorialItems.Count; ++i)
        {
            ShopItem item = ShopItemHolder.GetInstance().GetItem(mTutorialItems[i]);
            bool unlocked = item != null && item.Unlock(false);

            if (item != null && unlocked)
            {
                unlockedItems.Add(item);
            }
        }

        if (unlockedItems.Count > 0)
        {
            List<GameObject> icons = new List<GameObject>();
            for (int i = 0; i < unlockedItems.Count; ++i)
            {
                icons.Add(unlockedItems[i].SupplyIcon());
            }

            MessageSystem.ShowMessage<ItemUnlockMessage>(icons);
        }
    }

    public TutorialElement GetNextElement()
    {
        if (mTutorialElements.Count > 0)
        {
            return mTutorialElements.Peek();
        }

        return null;
    }

    public bool ShouldEnd()
    {
        return mTutorialElements.Count == 0 && mSolveOnQueueEnd;
    }

    public bool IsAvailable()
    {
        return mState == TutorialState.kStateAvailable;
    }

    private int mElementProgress;


    /// <summary>
    /// Considers only sheep without a tutorial, in three groups: babies first, then sleeping sheep,
    /// then the rest. Within a group, a candidate replaces the best so far if the best has a
    /// challenge and the candidate has none, or if the candidate is nearer the horizontal screen
    /// centre. Because of the ||, a challenged sheep can still replace an unchallenged one by being
    /// nearer. The result prefers the rest group, then babies, then sleepers, and is null when no
    /// sheep qualifies.
    /// </summary>
    public virtual GameObject FindTarget()
    {
        List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;

        if (sheeps.Count > 0)
        {
            SheepChallengeHandler leftMost = null;
            float xLeftMost = float.MaxValue;

            SheepChallengeHandler leftMostBaby = null;
            float xLeftMostBaby = float.MaxValue;

            SheepChallengeHandler leftMostSleeping = null;
            float xLeftMostSleeping = float.MaxValue;

            for (int i = 0; i < sheeps.Count; ++i)
            {
                SheepChallengeHandler sheep = sheeps[i].GetComponent<SheepChallengeHandler>();

                //ignore sheeps that already have a tutorial
                if (!sheep.hasTutorial)
                {
                    // Pixel offset from the screen centre. For example, a width of 1920 and a
                    // screen x of 1000 give 40.
                    float xPos = Camera.main.WorldToScreenPoint(sheeps[i].transform.position).x - Camera.main.pixelWidth / 2;

                    if (sheeps[i].IsBaby())
                    {
                        if (leftMostBaby == null || (leftMostBaby.hasChallenge && !sheep.hasChallenge || Mathf.Abs(xPos) < Mathf.Abs(xLeftMostBaby)))
                        {
                            leftMostBaby = sheep;
                            xLeftMostBaby = xPos;
                        }
                    }
                    else if (sheeps[i].GetComponent<StateSleeping>() != null)
                    {
                        if (leftMostSleeping == null || (leftMostSleeping.hasChallenge && !sheep.hasChallenge || Mathf.Abs(xPos) < Mathf.Abs(xLeftMostSleeping)))
                        {
                            leftMostSleeping = sheep;
                            xLeftMostSleeping = xPos;
                        }
                    }
                    else if (leftMost == null || (leftMost.hasChallenge && !sheep.hasChallenge || Mathf.Abs(xPos) < Mathf.Abs(xLeftMost)))
                    {
                        leftMost = sheep;
                        xLeftMost = xPos;
                    }
                }
            }

            if (leftMost != null)
            {
                return leftMost.gameObject;
            }
            else if (leftMostBaby != null)
            {
                return leftMostBaby.gameObject;
            }
            else if (leftMostSleeping != null)
            {
                return leftMostSleeping.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Stores the settings that SetHightlight later passes to the display.
    /// </summary>
    protected void InitHighlight(string description, TutorialElementArrow.Direction direction, float height)
    {
        mHighlightDescription = description;
        mHighlightDirection = direction;
        mHighlightOffset = height;
    }

    /// <summary>
    /// Records the highlight object's unique id, creating one if needed, so Load can restore the
    /// highlight. The returned display index is kept for HideElements.
    /// </summary>
    protected void SetHightlight(GameObject target)
    {
        SaveGameObject saveGameObject = target.GetComponent<SaveGameObject>();
        if (saveGameObject != null)
        {
            if (!saveGameObject.hasUniqueId)
            {
                saveGameObject.uniqueId = Config.uniqueId;
            }

            mHighlightId = saveGameObject.uniqueId;
        }
    
        mDisplayHighlightIndex = TutorialSystem.GetInstance().GetTutorialDisplay().ShowHighlight(target, mHighlightDescription, mHighlightDirection, mHighlightOffset, false, Vector3.zero);
    }

    protected bool mOpenShopOnQueueEnd = true;

    protected void HideElements()
    {
        if (mCurrentElement != null)
        {
            mCurrentElement.Hide();
            mCurrentElement = null;
        }

        if (mDisplayHighlightIndex >= 0)
        {
            TutorialSystem.GetInstance().GetTutorialDisplay().HideHighlight(mDisplayHighlightIndex);
        }
    }

    /// <summary>
    /// The balloon is identified by this tutorial's type name. Clearing the queue drops any unshown
    /// elements.
    /// </summary>
    public void CleanUp(bool success)
    {
        GlobalGameObjects.ChallengeController.DestroyBalloon(GetType().ToString(), success);
        HideElements();
        mTutorialElements.Clear();
    }

    public GameObject GetTarget()
    {
        return mTarget;
    }

    public long GetTargetId()
    {
        return mTargetId;
    }

    public long GetHighlightId()
    {
        return mHighlightId;
    }

    public TutorialState GetState()
    {
        return mState;
    }

    public void Unlock()
    {
        if (mState == TutorialState.kStateLocked)
        {
            mState = TutorialState.kStateAvailable;
        }
    }

    /// <summary>
    /// Done cannot be left through this setter, though Init and OnSolved assign mState directly.
    /// </summary>
    public void SetState(TutorialState newState)
    {
        if (mState != TutorialState.kStateDone)
        {
            mState = newState;
        }
    }

    /// <summary>
    /// Marks the tutorial done, constrains every sheep's values, logs the solve with the type name
    /// and active seconds, then cleans up as a success.
    /// </summary>
    public virtual void OnSolved()
    {
        mState = TutorialState.kStateDone;

        List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
        for (int i = 0; i < sheeps.Count; ++i)
        {
            sheeps[i].ConstrainValues();
        }

        GoogleAnalyticsHandler.LogEvent("TUTORIAL_SOLVED", GetType().ToString(), activeSeconds);

        CleanUp(true);
    }

    public virtual bool GetShowCheckmark()
    {
        return true;
    }

    public virtual void OnLoaded()
    {

    }

    protected virtual bool OnStart()
    {
        return true;
    }

    /// <summary>
    /// Unlocks items and constrains sheep, but changes neither the state nor the elements.
    /// </summary>
    public virtual void OnSkip()
    {
        UnlockTutorialItems();

        List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
        for (int i = 0; i < sheeps.Count; ++i)
        {
            sheeps[i].ConstrainValues();
        }
    }

    public virtual void OnSheepDied(float numberOfSheepLeft)
    {
        // Acts only when no sheep is left, the tutorial is in the highlight state, and its target
        // is a sheep.
        if (numberOfSheepLeft == 0.0f && mState == TutorialState.kStateHighlight &&
            mTarget != null && mTarget.GetComponent<FlockSheep>() != null)
        {
            CleanUp(false);
            Reset();

            TutorialSystem.GetInstance().EnqueueTutorial(GetType(), 3.0f);
            TutorialSystem.GetInstance().StopTutorial(this, false);
        }
    }

    /// <summary>
    /// Restarts at once on a given new target. Otherwise the tutorial is requeued after 3 seconds,
    /// but only if enqueueOnTargetRemoved is set.
    /// </summary>
    public virtual void OnTargetRemoved(GameObject newTarget = null)
    {
        HideElements();
        Reset();

        TutorialSystem.GetInstance().StopTutorial(this, false);
        if (newTarget != null)
        {
            TutorialSystem.GetInstance().ShowTutorial(GetType(), newTarget);
        }
        else if (enqueueOnTargetRemoved)
        {
            TutorialSystem.GetInstance().EnqueueTutorial(GetType(), 3.0f);
        }
    }
}
