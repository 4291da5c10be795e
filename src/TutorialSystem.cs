/*
 * Keeps one instance of each tutorial type, registered in Start, in mAvailableTutorials, plus a
 * FIFO queue of pending tutorials and a list of running ones. Game code calls EnqueueTutorial,
 * ShowTutorial, FinishTutorial, FailTutorial and StopTutorial to move tutorials between these
 * collections. Each frame, Update counts down a shared timer while the queue is non-empty and no
 * popup is open, then dequeues one tutorial and starts it on a target it finds; Update also
 * advances the hint timers of running tutorials and may launch the shared TutorialHint. Progress
 * is saved and restored through the tutorialStates string and tutorialTimer; the setter indexes
 * the dictionary directly, so Start must have filled it first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TutorialSystem : MonoBehaviour, ISavegameSerializeable
{
	/// <summary>
	/// Seconds the queue countdown waits before it starts the next pending tutorial.
	/// </summary>
	public const float TUTORIAL_DELAY_DEFAULT = 3;

	/// <summary>
	/// Set by Awake, cleared in OnDestroy, and looked up again by GetInstance when it is null.
	/// </summary>
	private static TutorialSystem mInstance = null;
	private TutorialDisplay mDisplay;

	/// <summary>
	/// Getter writes one "Type,State[,extra];\n" record per registered tutorial, e.g.
	/// "TutorialWool,kStateLocked;\n". Available records add whether the tutorial is queued
	/// ("TutorialShop,kStateAvailable,True;\n"). Highlight and active records add progress, target
	/// id, highlight id, hint timer and active seconds.
	/// </summary>
	[SaveGameValue]
	public string tutorialStates {
		get {
			List<Type> keys = new List<Type>(mAvailableTutorials.Keys);
			// Sorting by CompareTutorials lists queued tutorials in queue order, so the setter,
			// which enqueues them in string order, rebuilds the same queue.
			keys.Sort(CompareTutorials);
			string result = string.Empty;

			for (int key = 0; key < keys.Count; ++key)
			{
				Tutorial.TutorialState state = mAvailableTutorials[keys[key]].GetState();
				
				// A running tutorial whose saveTutorialStateActive flag is off is saved as merely
				// available, so a reload does not resume it mid-way.
				if (!mAvailableTutorials[keys[key]].saveTutorialStateActive && (state == Tutorial.TutorialState.kStateHighlight || state == Tutorial.TutorialState.kStateActive))
				{
					state = Tutorial.TutorialState.kStateAvailable;
				}

				switch(state)
				{
				case Tutorial.TutorialState.kStateLocked:
				case Tutorial.TutorialState.kStateDone:
					result += string.Format("{0},{1};\n", keys[key], state);
					break;
				case Tutorial.TutorialState.kStateAvailable:
					bool isInQueue = mNextTutorials.Contains(mAvailableTutorials[keys[key]]);
					result += string.Format("{0},{1},{2};\n", keys[key], state, isInQueue);
					break;
				case Tutorial.TutorialState.kStateHighlight:
				case Tutorial.TutorialState.kStateActive:
					Tutorial tutorial = mAvailableTutorials[keys[key]];
					result += string.Format("{0},{1},{2},{3},{4},{5},{6};\n", keys[key], state, tutorial.GetProgress(), tutorial.GetTargetId(), tutorial.GetHighlightId(), tutorial.hintTimer, tutorial.activeSeconds);
					break;
				}
			}

			return result;
		}
		set {
			// Setter splits records on ";\n" and fields on ","; the type is resolved by name and
			// must be registered, or the dictionary lookup throws.
			string[] states = value.Split(new string[]{";\n"}, StringSplitOptions.RemoveEmptyEntries);
			for(int stateIndex = 0; stateIndex < states.Length; ++stateIndex)
			{
				string[] stateValues = states[stateIndex].Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
				Type type = Type.GetType(stateValues[0]);
				Tutorial currentTutorial = mAvailableTutorials[type];
				Tutorial.TutorialState tutorialState = (Tutorial.TutorialState)(int)Enum.Parse(typeof(Tutorial.TutorialState), stateValues[1]);
				
				// The state is applied before the per-state restore below, for every record.
				currentTutorial.SetState(tutorialState);
				
				switch(tutorialState)
				{
				case Tutorial.TutorialState.kStateDone:
					// Counts loaded finished tutorials so that CheckForInitialTutorial does not
					// start the first tutorial on a saved game.
					mFinishedTutorials ++;
					break;
				case Tutorial.TutorialState.kStateAvailable:
					bool isInQueue = false;
					// Only an explicit "True" re-queues the tutorial; each one goes through
					// EnqueueTutorial, which also resets the countdown.
					if (bool.TryParse(stateValues[2], out isInQueue) && isInQueue)
					{
						EnqueueTutorial(type, TUTORIAL_DELAY_DEFAULT);
					}
					break;
				case Tutorial.TutorialState.kStateHighlight:
				case Tutorial.TutorialState.kStateActive:
					int progress = 0;
					long targetId = -1, highlightId = -1;
					float hintTimer = 0;
					// Fields follow the getter's order; a failed TryParse leaves the value at
					// zero, while the int.Parse of field 6 below throws on malformed text.
					int.TryParse(stateValues[2], out progress);
					long.TryParse(stateValues[3], out targetId);
					long.TryParse(stateValues[4], out highlightId);
					float.TryParse(stateValues[5], out hintTimer);
					// Restored running tutorials go straight into the running list and do not pass
					// through the queue.
					mCurrentTutorials.Add(currentTutorial);
					currentTutorial.LoadTutorial(progress, targetId, highlightId, int.Parse(stateValues[6]));
					currentTutorial.hintTimer = hintTimer;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Orders first by numeric state. For equal states, a queued tutorial sorts after one that is
	/// not queued, and two queued ones sort by queue position. For example, with queue [B, A] and
	/// both available, B sorts before A.
	/// </summary>
	int CompareTutorials(Type a, Type b)
	{
		int validationState = (int)mAvailableTutorials[a].GetState();
		int validationStateOther = (int)mAvailableTutorials[b].GetState();
		if (validationState > validationStateOther)
		{
			return 1;
		}
		else if (validationState < validationStateOther)
		{
			return -1;
		}
		else
		{
			Tutorial tutorialA = mAvailableTutorials[a];
			Tutorial tutorialB = mAvailableTutorials[b];

			if (mNextTutorials.Contains(tutorialA))
			{
				if (mNextTutorials.Contains(tutorialB))
				{
					// Walks a copy so that the real queue keeps its order; the first of the two
					// met decides the order.
					Queue<Tutorial> tempQueue = new Queue<Tutorial>(mNextTutorials);

					for(int i = 0; i < mNextTutorials.Count; ++i)
					{
						Tutorial current = tempQueue.Dequeue();
						if (current == tutorialA)
						{
							return current == tutorialB ? 0 : -1;
						}
						else if (current == tutorialB)
						{
							return 1;
						}
					}
				}
				else
				{
					return 1;
				}
			}
			else if (mNextTutorials.Contains(tutorialB))
			{
				return -1;
			}

			return 0;
		}
	}

	/// <summary>
	/// Saved so that a pending countdown resumes where it stopped.
	/// </summary>
	[SaveGameValue]
	public float tutorialTimer {
		get {
			return mTutorialTimer;
		}
		set {
			mTutorialTimer = value;
		}
	}

	/// <summary>
	/// One instance per tutorial type; AddTutorial throws if a type is registered twice.
	/// </summary>
	private Dictionary<Type, Tutorial> mAvailableTutorials = new Dictionary<Type, Tutorial>();
	/// <summary>
	/// Pending tutorials in start order. EnqueueTutorial skips types already queued, but Update and
	/// ShowTutorial re-queue without that check.
	/// </summary>
	private Queue<Tutorial> mNextTutorials = new Queue<Tutorial>();
	/// <summary>
	/// Tutorials currently started; both FinishTutorial and hint handling search it by type.
	/// </summary>
	private List<Tutorial> mCurrentTutorials = new List<Tutorial>();
	private float mTutorialTimer = TUTORIAL_DELAY_DEFAULT;
	/// <summary>
	/// Scene objects keyed by tutorialName; the first registration of a name wins.
	/// </summary>
	private Dictionary<string, TutorialObject> mTutorialObjects = new Dictionary<string, TutorialObject>();
	private Dictionary<string, string> mAnimationsForGamepadMap = new Dictionary<string, string>();

	public void AddTutorialObject(TutorialObject tutorialObject)
	{
		// A duplicate name is logged and dropped, and the object registered earlier stays.
		if (mTutorialObjects.ContainsKey(tutorialObject.tutorialName))
		{
			Debug.LogWarning("TutorialObject " + tutorialObject.tutorialName + " already registered! Will be ignored!");
		}
		else
		{
			mTutorialObjects.Add(tutorialObject.tutorialName, tutorialObject);
		}
	}

	public void RemoveTutorialObject(TutorialObject tutorialObject)
	{
		mTutorialObjects.Remove(tutorialObject.tutorialName);
	}

	public TutorialObject GetTutorialObject(string tutorialName)
	{
		if (mTutorialObjects.ContainsKey(tutorialName))
		{
			return mTutorialObjects[tutorialName];
		}

		return null;
	}

	/// <summary>
	/// Only the first running tutorial aimed at oldObject is detached; it is removed from the
	/// running list before being told about the replacement, which may be null.
	/// </summary>
	public void OnObjectRemoved(GameObject oldObject, GameObject newObject = null)
	{
		for(int i = mCurrentTutorials.Count -1 ; i >= 0; --i)
		{
			Tutorial tutorial = mCurrentTutorials[i] as Tutorial;

			if (tutorial.GetTarget() == oldObject)
			{
				mCurrentTutorials.RemoveAt(i);
				tutorial.OnTargetRemoved(newObject);
				break;
			}
		}
	}

	public static TutorialSystem GetInstance()
	{
		if (mInstance == null)
		{
			// Covers calls made before Awake has run or after the instance was destroyed.
			mInstance = FindObjectOfType<TutorialSystem>();
		}

		return mInstance;
	}

	void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
		}
		else if (mInstance != this)
		{
			Debug.LogWarning("TutorialSystem started, although another instance is still active.");
			// Destroys only this component, not its GameObject.
			Destroy(this);
		}
	}

	void OnDestroy()
	{
		mInstance = null;
	}

	// Use this for initialization
	void Start ()
	{
		// Keys are animation names; GetAnimationNameForGamepad swaps in the value.
		mAnimationsForGamepadMap.Add("tut_feed_sheep", "tut_feed_sheep_gamepad");
		mAnimationsForGamepadMap.Add("tut_throw_sheep", "tut_throw_sheep_gamepad");
		mAnimationsForGamepadMap.Add("tut_roll_sheep", "tut_roll_sheep_gamepad");

		mDisplay = GetComponent<TutorialDisplay>();

		AddTutorial<TutorialFeedSheep>();
		AddTutorial<TutorialSpeechbubble>();
		AddTutorial<TutorialTurnSheep>();
		AddTutorial<TutorialThrowSheep>();
		AddTutorial<TutorialRollSheep>();
		AddTutorial<TutorialFirstHappyStar>();
		AddTutorial<TutorialPlay>();
		AddTutorial<TutorialHappyStars>();
		AddTutorial<TutorialShop>();
		AddTutorial<TutorialLongpressItem>();
		AddTutorial<TutorialLevelUp>();
		AddTutorial<TutorialMergeClouds>();
		AddTutorial<TutorialPuddlesLarge>();
		AddTutorial<TutorialPuddlesSmall>();
		AddTutorial<TutorialDrinkWater>();
		AddTutorial<TutorialSplitClouds>();
		AddTutorial<TutorialWool>();
		AddTutorial<TutorialHat>();
		AddTutorial<TutorialPhotoSheep>();
		AddTutorial<TutorialPhotoButton>();
		AddTutorial<TutorialPlantFlowers>();
		AddTutorial<TutorialFlower>();
		AddTutorial<TutorialPartnerMale>();
		AddTutorial<TutorialPartnerFemale>();
		AddTutorial<TutorialLove>();
		AddTutorial<TutorialHeart>();
		AddTutorial<TutorialIncreasePasture>();
		AddTutorial<TutorialWood>();
		AddTutorial<TutorialPickFlowers>();
		AddTutorial<TutorialTree>();
		AddTutorial<TutorialMoveObjects>();	
		AddTutorial<TutorialCampfire>();
		AddTutorial<TutorialThunderCloud>();
		AddTutorial<TutorialLightning>();
		AddTutorial<TutorialMushroom>();
		AddTutorial<TutorialWell>();
		AddTutorial<TutorialFireWood>();
		AddTutorial<TutorialReignite>();
		AddTutorial<TutorialLongpressSheep>();
		AddTutorial<TutorialSheepWish>();
		AddTutorial<TutorialTrampoline>();
		AddTutorial<TutorialSwing>();
		AddTutorial<TutorialSeesaw>();
		AddTutorial<TutorialPoison>();
		AddTutorial<TutorialReadBalloon>();
		AddTutorial<TutorialDisrupt>();
		AddTutorial<TutorialIncreaseStorage>();
		AddTutorial<TutorialMoreSheep>();
		AddTutorial<TutorialHint>();
		AddTutorial<TutorialRateMe>();

		// Started after registration so that the check can read tutorial states.
		StartCoroutine(CheckForInitialTutorial());
	}

	IEnumerator CheckForInitialTutorial()
	{
		// The half-second wait lets the check see state restored by the tutorialStates setter; a
		// fresh game has nothing running, queued or finished.
		yield return new WaitForSeconds(0.5f);
		if (mCurrentTutorials.Count == 0 && mNextTutorials.Count == 0 && mFinishedTutorials == 0)
		{
			EnqueueTutorial<TutorialFeedSheep>();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (mNextTutorials.Count > 0 && !GlobalGameObjects.PopupManager.IsPopupOpen() )
		{
			// The countdown slows with each running tutorial: with two running, the divisor is 11,
			// so the 3-second default takes 33 seconds.
			mTutorialTimer -= Time.deltaTime / (1 + mCurrentTutorials.Count * 5);
			if (mTutorialTimer < 0)
			{
				// Reset on every expiry, so a retry or the next tutorial waits a full delay.
				mTutorialTimer = TUTORIAL_DELAY_DEFAULT;
				Tutorial tutorial = mNextTutorials.Dequeue();
				GameObject target = tutorial.FindTarget();
				if (target == null)
				{
					// With no target found, the tutorial goes to the back of the queue and is
					// tried again after a full delay.
					mNextTutorials.Enqueue(tutorial);
					Debug.Log("Couldn't find target for next tutorial!");
				}
				else if (tutorial.IsAvailable())
				{
					// A tutorial that has a target but is no longer available is dropped from the
					// queue without starting.
					mCurrentTutorials.Add(tutorial);
					tutorial.StartTutorial(target);
				}
			}
		}

		for(int i = 0; i < mCurrentTutorials.Count; ++i)
		{
			Tutorial tutorial = mCurrentTutorials[i];
			// The hint timer only advances while it is below HINT_DELAY and the tutorial is not
			// highlighted; on expiry it goes back to zero.
			if (tutorial.hintTimer < Tutorial.HINT_DELAY && tutorial.GetState() != Tutorial.TutorialState.kStateHighlight)
			{
				tutorial.hintTimer += Time.deltaTime;
				if (tutorial.hintTimer >= Tutorial.HINT_DELAY)
				{
					tutorial.hintTimer = 0;
					bool startHint = true;
					// The shared TutorialHint starts only if it is available, not already running,
					// finds a target, and that target has no SheepChallengeHandler with a tutorial
					// in progress.
					if (tutorial.hintType != Tutorial.HintType.kHintNone)
					{
						Tutorial hintTutorial = null;
						mAvailableTutorials.TryGetValue(typeof(TutorialHint), out hintTutorial);
						TutorialHint hint = hintTutorial as TutorialHint;
						if (hint != null && hint.IsAvailable() && !mCurrentTutorials.Contains(hint))
						{
							GameObject hintTarget = hint.FindTarget();
							if (hintTarget != null)
							{
								SheepChallengeHandler handler = hintTarget.GetComponent<SheepChallengeHandler>();
								if (handler == null || !handler.hasTutorial)
								{
									mCurrentTutorials.Add(hint);
									// Links the hint to the tutorial it helps, so that
									// CheckHintFinished can finish the hint when that tutorial
									// finishes.
									hint.targetTutorial = tutorial;
									hint.StartTutorial(hintTarget);
									startHint = false;
								}
							}
						}
					}

					if (startHint)
					{
						tutorial.hintTimer = 0;
					}
				}
			}
		}
	}

	void AddTutorial<T>() where T : Tutorial, new()
	{
		mAvailableTutorials.Add(typeof(T), new T());
	}

	/// <summary>
	/// Returns the gamepad variant when mapped, e.g. "tut_roll_sheep" becomes
	/// "tut_roll_sheep_gamepad"; otherwise the input comes back unchanged.
	/// </summary>
	public string GetAnimationNameForGamepad(string animationName)
	{
		if (mAnimationsForGamepadMap.ContainsKey(animationName))
		{
			return mAnimationsForGamepadMap[animationName];
		}

		return animationName;
	}

	#region public interface
	public bool IsTutorialFinished<T>() where T : Tutorial
	{
		return IsTutorialFinished(typeof(T));
	}

	/// <summary>
	/// Unregistered types report false.
	/// </summary>
	public bool IsTutorialFinished(Type tutorialType)
	{
		if (mAvailableTutorials.ContainsKey(tutorialType))
		{
			return mAvailableTutorials[tutorialType].GetState() == Tutorial.TutorialState.kStateDone;
		}

		return false;
	}

	public bool IsTutorialActive<T>() where T : Tutorial
	{
		Type type = typeof(T);
		if (mAvailableTutorials.ContainsKey(type))
		{
			return mAvailableTutorials[type].GetState() == Tutorial.TutorialState.kStateActive;
		}

		return false;
	}

	/// <summary>
	/// Unregistered types report kStateLocked.
	/// </summary>
	public Tutorial.TutorialState GetTutorialState<T>() where T : Tutorial
	{
		Type type = typeof(T);
		if (mAvailableTutorials.ContainsKey(type))
		{
			return mAvailableTutorials[type].GetState();
		}
		return Tutorial.TutorialState.kStateLocked;
	}

	public void UnlockTutorial<T>() where T : Tutorial
	{
		Type type = typeof(T);
		if (mAvailableTutorials.ContainsKey(type))
		{
			mAvailableTutorials[type].Unlock();
		}
	}

	/// <summary>
	/// Affects only the first running tutorial of exactly this type. With enqueue set, it is reset
	/// and re-queued before being removed from the running list as unsolved.
	/// </summary>
	public void FailTutorial<T>(bool enqueue) where T : Tutorial
	{
		Type type = typeof(T);
		for(int i = 0; i < mCurrentTutorials.Count; ++i)
		{
			Tutorial tutorial = mCurrentTutorials[i];
			if (tutorial.GetType() == type)
			{
				Debug.Log("fail tutorial " + type);
				if (enqueue)
				{
					tutorial.Reset();
					EnqueueTutorial(type, TUTORIAL_DELAY_DEFAULT);
				}
				StopTutorial(tutorial, false);
				break;
			}
		}
	}

	public void EnqueueTutorial<T>(float delay = TUTORIAL_DELAY_DEFAULT) where T : Tutorial
	{

		Type type = typeof(T);
		EnqueueTutorial(type, delay);
	}

	/// <summary>
	/// Ignores unregistered or unavailable types and types already queued. On success the shared
	/// countdown is set to delay, which also postpones any tutorials queued ahead.
	/// </summary>
	public void EnqueueTutorial(Type tutorialType, float delay = TUTORIAL_DELAY_DEFAULT)
	{
		if (mAvailableTutorials.ContainsKey(tutorialType))
		{
			if (mAvailableTutorials[tutorialType].IsAvailable())
			{
				Tutorial[] queued = mNextTutorials.ToArray();
				for (int i = 0; i < queued.Length; ++i)
				{
					if (tutorialType == queued[i].GetType())
					{
						return;	// already in queue, skip
					}
				}

				mNextTutorials.Enqueue(mAvailableTutorials[tutorialType]);
				mTutorialTimer = delay;
			}
		}
	}

	/// <summary>
	/// Only an available tutorial is locked; done or running tutorials keep their state.
	/// </summary>
	public void LockTutorial<T>() where T : Tutorial
	{
		Type type = typeof(T);
		if (mAvailableTutorials.ContainsKey(type))
		{
			Tutorial.TutorialState state = mAvailableTutorials[type].GetState();
			if (state == Tutorial.TutorialState.kStateAvailable)
			{
				mAvailableTutorials[type].SetState(Tutorial.TutorialState.kStateLocked);
			}
		}
	}

	public void ShowTutorial<T>(GameObject target = null) where T : Tutorial
	{
		ShowTutorial(typeof(T), target);
	}

	/// <summary>
	/// Starts immediately, bypassing queue and countdown. Without a target the tutorial is queued
	/// instead, and a target whose SheepChallengeHandler already has a tutorial makes the call do
	/// nothing.
	/// </summary>
	public void ShowTutorial(Type tutorialType, GameObject target = null)
	{
		Tutorial tutorial = null;

		if (mAvailableTutorials.TryGetValue(tutorialType, out tutorial))
		{
			if (tutorial.IsAvailable())
			{
				if(!mCurrentTutorials.Contains(tutorial))
				{
					
					
					if (target == null)
					{
						target = tutorial.FindTarget();
					}

					if (target == null)
					{
						Debug.Log("Couldn't find target for tutorial!");
						mNextTutorials.Enqueue(tutorial);
					}
					else
					{
						SheepChallengeHandler handler = target.GetComponent<SheepChallengeHandler>();
						if (handler == null || !handler.hasTutorial)
						{
							mCurrentTutorials.Add(tutorial);
							tutorial.StartTutorial(target);
						}
					}
				}
			}
		}
		else
		{
			Debug.Log("Tutorial " + tutorialType + " could not be found in mAvailableTutorials!");		
		}
	}

	public bool FinishTutorial<T>(int step = 0, bool increment = false, Vector3? position = null) where T : Tutorial
	{
		return FinishTutorial(typeof(T), step, increment, position);
	}

	/// <summary>
	/// Finishes the running hint, if any, that points at the given type; this goes through
	/// FinishTutorial, so the same game-state gate applies.
	/// </summary>
	void CheckHintFinished(Type tutorialType)
	{
		for(int i = 0; i < mCurrentTutorials.Count; ++i)
		{
			TutorialHint hint = mCurrentTutorials[i] as TutorialHint;
			if (hint != null && hint.targetTutorial.GetType() == tutorialType)
			{
				FinishTutorial<TutorialHint>();
				break;
			}
		}
	}

	/// <summary>
	/// Works only in the Game, Pause, Transition and EnvironmentChange states. The first running
	/// tutorial of the type counts if it is active with no elements left, or highlighted and
	/// solvable during highlight. FinishStep decides completion: true stops it as solved and
	/// returns true; false only shows the progress checkmark and returns false.
	/// </summary>
	public bool FinishTutorial(Type tutorialType, int step = 0, bool increment = false, Vector3? position = null)
	{
		switch (GlobalGameObjects.StateHandler.GetState())
		{
			case StateHandler.State.Game:
			case StateHandler.State.Pause:
			case StateHandler.State.Transition:
			case StateHandler.State.EnvironmentChange:
				break;
			default:
				return false;
		}

		for(int i = 0; i < mCurrentTutorials.Count; ++i)
		{
			Tutorial tutorial = mCurrentTutorials[i] as Tutorial;
			Tutorial.TutorialState state = tutorial.GetState();
			bool highlight = state == Tutorial.TutorialState.kStateHighlight && tutorial.canBeSolvedDuringHighlight;
			if (tutorial.GetType() == tutorialType && ((state == Tutorial.TutorialState.kStateActive && tutorial.HasNoElementsLeft()) || highlight))
			{
				if (tutorial.FinishStep(step, increment))
				{
					StopTutorial(tutorial, true);
					if (highlight)
					{
						// A tutorial solved while only highlighted also gets its skip handling.
						tutorial.OnSkip();
					}
					if(position != null && tutorial.GetShowCheckmark())
					{
						GlobalGameObjects.CheckmarkController.ShowCheckmark((Vector3)position);
					}

					CheckHintFinished(tutorialType);
					return true;
				}
				else
				{
					//progress
					if(position != null && tutorial.GetShowCheckmark())
					{
						GlobalGameObjects.CheckmarkController.ShowCheckmark((Vector3)position);
					}
					return false;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Removes from the running list only; the queue is not touched, and OnSolved runs only for
	/// solved tutorials.
	/// </summary>
	public void StopTutorial(Tutorial tutorial, bool solved)
	{
		mCurrentTutorials.Remove(tutorial);

		if (solved)
		{
			tutorial.OnSolved();
		}
	}

	public void OnSheepDied(float numberOfSheepLeft)
	{
		// Iterating from the end keeps the loop valid if a callback removes its own entry.
		for(int i = mCurrentTutorials.Count-1; i >= 0; --i)
		{
			mCurrentTutorials[i].OnSheepDied(numberOfSheepLeft);
		}
	}

	/// <summary>
	/// Puts sheep targets into an idle state, cleans up and completes every running tutorial, then
	/// completes all others. OnSkip runs only for those not done before this loop, so tutorials
	/// that were running do not get it.
	/// </summary>
	public void SkipTutorial()
	{
		for(int i = 0; i < mCurrentTutorials.Count; ++i)
		{
			Tutorial tutorial = mCurrentTutorials[i];
			GameObject target = tutorial.GetTarget();
			SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
			if (stateMachine != null)
			{
				StateIdle idle = target.AddComponent<StateIdle>();
				stateMachine.ForceState(idle);
			}

			tutorial.CleanUp(false);
			tutorial.SetState(Tutorial.TutorialState.kStateDone);
		}
		mCurrentTutorials.Clear();

		foreach (KeyValuePair<Type, Tutorial> tutorial in mAvailableTutorials)
		{
			if (tutorial.Value.GetState() != Tutorial.TutorialState.kStateDone)
			{
				tutorial.Value.SetState(Tutorial.TutorialState.kStateDone);
				tutorial.Value.OnSkip();
			}
		}
	}

	public TutorialDisplay GetTutorialDisplay()
	{
		return mDisplay;
	}

	/// <summary>
	/// Re-queues TutorialRateMe after loading if TutorialPickFlowers is finished and the rating
	/// tutorial is still available.
	/// </summary>
	public void OnLoad()
	{
		if (IsTutorialFinished<TutorialPickFlowers>() && GetTutorialState<TutorialRateMe>() == Tutorial.TutorialState.kStateAvailable)
		{
			EnqueueTutorial<TutorialRateMe>();
		}
	}

	/// <summary>
	/// Incremented only by the tutorialStates setter and read only by CheckForInitialTutorial.
	/// </summary>
	private int mFinishedTutorials = 0;

	#endregion
}
