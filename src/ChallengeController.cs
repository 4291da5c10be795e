/*
 * Runs the player's timed challenges and gem quests, each one a component added to this
 * GameObject. Update counts down a timer while no popup is open, then marks an eligible sheep with
 * an exclamation mark. When that sheep is activated, ActivateChallengeForSheep takes a gem quest
 * if a gem quest window is open, or else draws a weighted-random normal challenge, and shows a
 * start popup. Accepting the popup creates a balloon keyed by the challenge's type name, and
 * OnChallengeProgress updates that balloon until the challenge is solved and removed. Gem quest
 * windows live in two parallel DateTime arrays that HandleGemQuestTimings prunes, shifts and
 * refills; these arrays also feed local notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DarkTonic.MasterAudio;
using galrerel;
using UnityEngine;

public class ChallengeController : MonoBehaviour, INotificationProvider, ISavegameSerializeable
{
	
	/// <summary>
	/// Inspector data that pairs a type name with an icon sprite, an overlay sprite and an overlay
	/// tint.
	/// </summary>
	[Serializable]
	public class ChallengeIcon
	{
		public string TypeName;
		public Sprite Icon;
		public Sprite OverlayIcon;
		public Color OverlayColor;
	}
	/// <summary>
	/// Inspector entry that maps a challenge type name to its reward resource. GetRewardType turns
	/// these entries into RewardMap on first use, resolving typeName with Type.GetType.
	/// </summary>
	[Serializable]
	public class ChallengeRewardType
	{
		public string typeName;
		public Resource resource;
	}
	/// <summary>
	/// Caps how many normal challenges can run at once; Update checks it. ChooseNextChallenge also
	/// uses it as the number of most recently started types it demotes. It is a float, so it is
	/// compared directly against int counts and indices.
	/// </summary>
	[SerializeField]
	private float MAX_NUMBER_OF_CHALLENGES = 3f;
	private const int HOURS_FOR_GEM_QUEST = 10;	// How long a gem quest lasts, in hours
	private const int DAYS_BETWEEN_GEM_CHALLENGES = 2;	// The time between two quest starts
	private const int HOUR_OF_DAY_FOR_GEM_QUESTS = 9;	// The hour that gem quests will start
	private const int GEM_QUESTS_IN_ADVANCE = 2;	// How many gem quests we prepare at startup
	/// <summary>
	/// Waiting times in seconds, read by ResetTimeToNextChallenge. The minimum sets a floor on the
	/// wait when no challenge is running; default and max bound the spread while challenges are
	/// active.
	/// </summary>
	[Header("Configuration:")]
	[SerializeField]
	private float MIN_TIME_BETWEEN_CHALLENGES;
	[SerializeField]
	private float DEFAULT_TIME_BETWEEN_CHALLENGES;
	[SerializeField]
	private float MAX_TIME_BETWEEN_CHALLENGES;
	/// <summary>
	/// When this is assigned, ChooseNextChallenge still makes its weighted draw but then creates
	/// the type named by this asset.
	/// </summary>
	public TextAsset testChallenge;
	/// <summary>
	/// Holds at most one running normal challenge per type, keyed by the component's runtime type.
	/// Dictionary.Add throws if that type already has an entry.
	/// </summary>
	private Dictionary<Type, Challenge> mCurrentChallenges = new Dictionary<Type, Challenge>();
	private float mTimeSinceLastChallengeStart;
	/// <summary>
	/// Challenge types ordered from most to least recently started. ChooseNextChallenge moves each
	/// chosen type to index 0 and appends types it has not seen before at the end.
	/// </summary>
	private List<Type> sortedChallenges = new List<Type>();
	/// <summary>
	/// float.MaxValue stops Update from ever reaching zero until ResetTimeToNextChallenge sets a
	/// real wait.
	/// </summary>
	private float mTimeToNextChallenge = float.MaxValue;
	[Header("Balloons:")]
	public GameObject tutorialBalloonPrefab;
	public GameObject challengeBalloonPrefab;
	public GameObject gemChallengeBalloon;
	/// <summary>
	/// Guards against subscribing UpdateOnFlockSizeChange to OnFinishedLoading more than once while
	/// loading is still in progress.
	/// </summary>
	private bool mRegisteredToSavegameCallback;
    [SaveGameValue]
    public float timeToNextChallenge
    {
        get { return mTimeToNextChallenge; }
        set { mTimeToNextChallenge = value; }
    }

    [SaveGameValue]
    public float timeSinceLastChallengeStart
    {
        get { return mTimeSinceLastChallengeStart; }
        set { mTimeSinceLastChallengeStart = value; }
    }

    [SaveGameValue]
    public string saveSortedChallenges
    {
        get
        {
            Initialize();
            return string.Join("; ", sortedChallenges.Select(y => y.Name).ToArray());
        }
        set
        {
            // For example, "A; B" splits into ["A","B"]. A name that Type.GetType cannot resolve
            // is logged and dropped, so the restored order may be shorter than the saved one.
            string[] challengeNames = value.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);
            List<Type> newSortedChallenges = new List<Type>();
            for (int i = 0; i < challengeNames.Length; i++)
            {
                Type type = Type.GetType(challengeNames[i]);
                if (type != null)
                {
                    newSortedChallenges.Add(type);
                }
                else
                {
                    Debug.Log("Challenge with name " + challengeNames[i] + " does not exist!");
                }
            }
            if (sortedChallenges == null)
            {
                Initialize();
            }
            sortedChallenges = newSortedChallenges;
        }
    }

    [SaveGameValue]
    public string saveCurrentChallenges
    {
        get
        {
            if (mCurrentChallenges == null || mCurrentChallenges.Count == 0)
            {
                return string.Empty;
            }
            string result = string.Empty;
            foreach (KeyValuePair<Type, Challenge> cc in mCurrentChallenges)
            {
                ChallengeBalloon tb = GetBalloon<ChallengeBalloon>(cc.Key.ToString());
                if (tb != null)
                {
                    Vector3 pos = tb.transform.position;
                    result += cc.Value.SaveToString(pos) + "||";
                }
                else
                {
                    Debug.LogWarning("Balloon for challenge " + cc.Value.ToString() + " could not be found!");
                }
            }
            return result;
        }
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                string[] challengeStrings = value.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < challengeStrings.Length; i++)
                {
                    // Each restored challenge is added under its own runtime type. Dictionary.Add
                    // throws if two saved entries resolve to the same type.
                    Challenge challenge = Challenge.CreateChallengeFromSaveString(challengeStrings[i]);
                    mCurrentChallenges.Add(challenge.GetType(), challenge);
                }
            }
        }
    }

    [SaveGameValue]
    public DateTime[] gemQuestStartTimes
    {
        get
        {
            HandleGemQuestTimings();
            return _gemQuestStartTimes;
        }
        set { _gemQuestStartTimes = value; }
    }

    [SaveGameValue]
    public DateTime[] gemQuestEndTimes
    {
        get
        {
            HandleGemQuestTimings();
            return _gemQuestEndTimes;
        }
        set { _gemQuestEndTimes = value; }
    }

    [SaveGameValue]
    public string saveCurrentGemQuest
    {
        get
        {
            if (currentGemQuest == null)
            {
                return string.Empty;
            }
            ChallengeBalloon tb = GetBalloon<ChallengeBalloon>(currentGemQuest.GetType().ToString());
            Vector3 pos = Vector3.zero;
            if (tb != null)
            {
                pos = tb.transform.position;
            }
            return currentGemQuest.SaveToString(pos);
        }
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                currentGemQuest = Challenge.CreateChallengeFromSaveString(value);
                // Restarts the expiry poll so a loaded gem quest is still removed once its window
                // closes.
                StartCoroutine(CheckTimedQuest());
            }
        }
    }
    [SaveGameValue]
    public bool allowGemQuests
    {
        get { return _allowGemQuests; }
        set { _allowGemQuests = value; }
    }
    private bool _allowGemQuests;
    /// <summary>
    /// Slot 0 holds the current or next gem quest window and slot 1 the one after it.
    /// DateTime.MinValue marks an empty slot.
    /// </summary>
    private DateTime[] _gemQuestStartTimes = new DateTime[GEM_QUESTS_IN_ADVANCE];
    private DateTime[] _gemQuestEndTimes = new DateTime[GEM_QUESTS_IN_ADVANCE];

	[HideInInspector]
	public ChallengeController.ChallengeIcon[] ChallengeIcons;
	[HideInInspector]
	public ChallengeController.ChallengeRewardType[] Rewards;
	[HideInInspector]
	public Dictionary<Type, Resource> RewardMap;

	/// <summary>
	/// While a sheep carries the exclamation mark, Update stops counting down to the next
	/// challenge. mHandlerWithExclamationMark records which sheep has it.
	/// </summary>
	private bool mExistingExclamationMark;
	/// <summary>
	/// Registry of live balloons. The key is the identifier passed at creation; for challenges this
	/// is the type's ToString(), which GetBalloon and DestroyBalloon must match.
	/// </summary>
	private Dictionary<string, GameObject> mBalloons = new Dictionary<string, GameObject>();
	private List<SheepChallengeHandler> mSheepChallengeHandlers;
	private bool mInitialized;
	private SheepChallengeHandler mHandlerWithExclamationMark;

	/// <summary>
	/// While a start popup is open, OnChallengeProgress ignores all progress. The accept and refuse
	/// callbacks clear this flag.
	/// </summary>
	private bool mStartPopupIsOpen;

	/// <summary>
	/// One prototype component per Challenge subclass, created by SetupAllChallenges. Only their
	/// availability, priority and type are queried; the running challenges are separate instances.
	/// </summary>
	private List<Challenge> mAllChallenges;
	private List<Challenge> mGemQuests;

	private Challenge currentGemQuest;

	private void Awake()
	{
		Initialize();
	}

	/// <summary>
	/// Generic convenience overload that forwards typeof(T) to the Type-based overload.
	/// </summary>
	public void OnChallengeProgress<T>(int numberOfSolves = 1, bool increment = true, ItemEnum item = ItemEnum.PlaceHolder, Vector3? position = null) where T : Challenge
	{
		OnChallengeProgress(typeof(T), numberOfSolves, increment, item, position);
	}

	/// <summary>
	/// If the save game is still loading, the update is deferred until OnFinishedLoading fires,
	/// with a single subscription. Otherwise the update runs immediately.
	/// </summary>
	public void OnFlockSizeChange()
	{
		if (GlobalGameObjects.SaveGameManager == null || GlobalGameObjects.SaveGameManager.FinishedLoading())
		{
			UpdateOnFlockSizeChange();
			return;
		}
		
		if (mRegisteredToSavegameCallback)
			return;
		
		mRegisteredToSavegameCallback = true;
		GlobalGameObjects.SaveGameManager.OnFinishedLoading += UpdateOnFlockSizeChange;
	}

	private void UpdateOnFlockSizeChange()
	{
		// Unsubscribes before doing the work, so the deferred handler runs once per registration.
		if (mRegisteredToSavegameCallback)
		{
			mRegisteredToSavegameCallback = false;
			GlobalGameObjects.SaveGameManager.OnFinishedLoading -= UpdateOnFlockSizeChange;
		}
		
		// Iterates over a copy, so any change to mCurrentChallenges made inside the callbacks
		// cannot break the loop.
		Challenge[] challenges = mCurrentChallenges.Values.ToArray();
		for (int i = 0; i < challenges.Length; i++)
		{
			challenges[i].OnFlockSizeChange();
		}
	}
	
	/// <summary>
	/// Looks up the normal challenge of this type first and falls back to the gem quest. Types that
	/// are not running are ignored. The balloon and checkmark are updated only when the challenge's
	/// OnProgress returns true.
	/// </summary>
	public void OnChallengeProgress(Type type, int numberOfSolves = 1, bool increment = true, ItemEnum item = ItemEnum.PlaceHolder, Vector3? position = null)
	{
		if (mStartPopupIsOpen)
		{
			return;
		}

		Challenge challenge = null;
		if (mCurrentChallenges.ContainsKey(type))
		{
			challenge = mCurrentChallenges[type];
		}
		else if (currentGemQuest != null && currentGemQuest.GetType() == type)
		{
			challenge = currentGemQuest;
		}

		if (challenge == null)
		{
			return;
		}

		float oldProgress = challenge.GetProgress();
		if (challenge.OnProgress(numberOfSolves, increment, item))
		{
			ChallengeBalloon tb = GetBalloon<ChallengeBalloon>(type.ToString());
			if (tb != null)
			{
				tb.OnProgress(challenge.GetProgress());
			}
						
			// A call that does not raise progress, for example with increment false, can still
			// report true, but it shows no checkmark.
			if (challenge.GetProgress() > oldProgress)
			{
				if (position.HasValue)
				{
					GlobalGameObjects.CheckmarkController.ShowCheckmark(position.Value);
				}
				else if (tb != null)
				{
					// Without an explicit position, the checkmark appears 0.45 units to the right
					// of the balloon.
					Vector3 offsetVector = new Vector3(0.45f, 0f, 0f);
					GlobalGameObjects.CheckmarkController.ShowCheckmark(tb.transform.position + offsetVector);
				}
			}
			
			if (challenge.IsSolved())
			{
				// Special Challenges
				if (challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest)
				{	
					GoogleAnalyticsHandler.LogEvent("SPECIAL_CHALLENGE_SOLVED", challenge.GetTypeOfChallenge().ToString(), challenge.rewardAmount);
					
					// Solved the gem quest last minute
					if (DateTime.Now > _gemQuestEndTimes[0].AddHours(-1))
					{
							GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.notamomenttoosoon", 1);
					}
				}
				else
				{
					GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.thegoodshepherd", 1);
				}
				
				// Removal with success shows the solved message and frees the type so it can be
				// drawn again.
				RemoveCurrentChallenge(type, true);
			}
		}
	}

	/// <summary>
	/// Uses reflection to find every Challenge subclass in Challenge's assembly and adds one
	/// component of each to this GameObject. Each is then sorted into the gem quest list or the
	/// normal list by its challenge type. Both lists are cleared first, so repeated calls do not
	/// accumulate entries.
	/// </summary>
	private void SetupAllChallenges()
	{
		Type[] types = Assembly.GetAssembly(typeof(Challenge)).GetTypes();
		types = types.Where(x => x.IsSubclassOf(typeof(Challenge))).ToArray();
		if (mAllChallenges == null)
		{
			mAllChallenges = new List<Challenge>();
		}
		if (mGemQuests == null)
		{
			mGemQuests = new List<Challenge>();
		}

		mAllChallenges.Clear();
		mGemQuests.Clear();
		
		for (int i = 0; i < types.Length; i++)
		{
			Type type = types[i];
			Challenge challenge = gameObject.AddComponent(type) as Challenge;
			
			if (challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest)
			{
				mGemQuests.Add(challenge);
			}
			else
			{
				mAllChallenges.Add(challenge);
			}
		}
	}

	/// <summary>
	/// Opens a window that started one minute ago, so IsGemQuestCurrentlyActive is true at once,
	/// and ends HOURS_FOR_GEM_QUEST hours from now. HandleGemQuestTimings then schedules the later
	/// slots.
	/// </summary>
	public void AllowGemQuests()
	{
		allowGemQuests = true;
		_gemQuestStartTimes[0] = DateTime.Now.AddMinutes(-1);
		_gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
		HandleGemQuestTimings();
	}

	/// <summary>
	/// Same as AllowGemQuests, plus HandleNewGemQuest, which picks and shows a gem quest if none is
	/// running.
	/// </summary>
	public void StartGemQuest()
	{
		allowGemQuests = true;
		_gemQuestStartTimes[0] = DateTime.Now.AddMinutes(-1);
		_gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
		HandleGemQuestTimings();
		HandleNewGemQuest();
	}
	
	/// <summary>
	/// Player level capped at HOURS_FOR_GEM_QUEST: level 4 gives 4 and level 14 gives 10.
	/// </summary>
	public float GetDifficulty()
	{
		return Mathf.Min(GlobalGameObjects.PlayerStats.Level, HOURS_FOR_GEM_QUEST);
	}

	/// <summary>
	/// Handles the gem quest and normal challenges separately; the gem branch and the normal branch
	/// each act only on a matching type. Success shows the solved message and calls Solved. Failure
	/// destroys the balloon. The component is destroyed in both cases.
	/// </summary>
	private void RemoveCurrentChallenge(Type type, bool success)
	{
		if (currentGemQuest != null && type == currentGemQuest.GetType())
		{
			if (success)
			{
				MessageSystem.ShowMessage<QuestSolvedMessage>(currentGemQuest);
				currentGemQuest.Solved();
				// Clearing slot 0 and re-running the timings shifts the next window into slot 0
				// and schedules a new one after it.
				_gemQuestStartTimes[0] = DateTime.MinValue;
				_gemQuestEndTimes[0] = DateTime.MinValue;
				HandleGemQuestTimings();
			}
			else
			{
				DestroyBalloon(type.ToString(), false);
			}

			Destroy(currentGemQuest);
			currentGemQuest = null;
		}

		if (mCurrentChallenges.ContainsKey(type))
		{
			if (success)
			{
				MessageSystem.ShowMessage<QuestSolvedMessage>(mCurrentChallenges[type]);
				mCurrentChallenges[type].Solved();
			}
			else
			{
				GoogleAnalyticsHandler.LogEvent("CHALLENGE_SKIPPED", type.ToString(), mCurrentChallenges[type].activeSeconds);
				DestroyBalloon(type.ToString(), false);
			}
			Destroy(mCurrentChallenges[type]);
			mCurrentChallenges.Remove(type);
			// Removing a normal challenge always reschedules the next challenge start.
			ResetTimeToNextChallenge();
		}
	}

	/// <summary>
	/// True when now lies strictly inside any slot's window. Empty slots hold MinValue for both
	/// times, so they never match.
	/// </summary>
	private bool IsGemQuestCurrentlyActive()
	{
		for (int i = 0; i < _gemQuestEndTimes.Length; i++)
		{
			if (_gemQuestEndTimes[i] > DateTime.Now && _gemQuestStartTimes[i] < DateTime.Now)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Acts when forced, or when no gem quest is running and a window is open. It uses the given
	/// type or a random one from mGemQuests, adds a fresh component and starts the expiry poll.
	/// </summary>
	private Challenge ChooseNextGemQuest(bool forced = false, Type challengeType = null)
	{
		if (forced || (currentGemQuest == null && IsGemQuestCurrentlyActive()))
		{
			Type type = challengeType ?? mGemQuests[UnityEngine.Random.Range(0, mGemQuests.Count)].GetType();
			Challenge challenge = gameObject.AddComponent(type) as Challenge;
			currentGemQuest = challenge;
			StartCoroutine(CheckTimedQuest());
			return challenge;
		}
		return null;
	}

	/// <summary>
	/// Builds a pool of available challenge types that are not yet running, sorted ascending by
	/// priority. It then draws one with weight i*i*max(priority,1)^2, where i is the entry's
	/// position in the pool. The first pool entry has weight zero and is never chosen, and a pool
	/// with fewer than two entries yields null.
	/// </summary>
	private Challenge ChooseNextChallenge()
	{
		// Add new sorted challanges that has been added since last place of arrangement.
		for (int i = 0; i < mAllChallenges.Count; i++)
		{
			Type type = mAllChallenges[i].GetType();

			if (!sortedChallenges.Contains(type))
			{
				sortedChallenges.Add(type);
			}
		}

		List<KeyValuePair<Type, int>> pool = new List<KeyValuePair<Type, int>>();
		
		for (int i = 0; i < sortedChallenges.Count; i++)
		{
			Type type = sortedChallenges[i];
			for (int j = 0; j < mAllChallenges.Count; j++)
			{
				Challenge challenge = mAllChallenges[j];
				if (type == challenge.GetType())
				{
					if (challenge.IsAvailable())
					{
						if (!mCurrentChallenges.ContainsKey(type))
						{
							int priority = challenge.GetPriority();

							// The MAX_NUMBER_OF_CHALLENGES most recently started types drop to
							// PRIORITY_LOW, so they move toward the front of the pool, where
							// weights are smallest.
							if (i < MAX_NUMBER_OF_CHALLENGES)
							{
								priority = Challenge.PRIORITY_LOW;
							}

							bool alreadyInserted = false;

							// Inserts before the first strictly higher priority, so entries with
							// equal priority keep their recency order.
							for (int k = 0; k < pool.Count; k++)
							{
								if (pool[k].Value > priority)
								{
									pool.Insert(k, new KeyValuePair<Type, int>(type, priority));
									alreadyInserted = true;
									break;
								}
							}

							if (!alreadyInserted)
							{
								pool.Add(new KeyValuePair<Type, int>(type, priority));
							}
						}
					}

					break;
				}
			}
		}

		List<KeyValuePair<string, float>> debug = new List<KeyValuePair<string, float>>(pool.Count);
		
		int sum = 0;
		for (int i = 0, challengeCount = pool.Count; i < challengeCount; i++)
		{
			int priority = pool[i].Value;

			if (priority < 1)
			{
				priority = 1;
			}

			priority *= priority;
			
			sum += i * i * priority;
			debug.Add(new KeyValuePair<string, float>(pool[i].Key.ToString() + " Priority: " + pool[i].Value.ToString() + " Chance: ", i * i * priority));
		}

		string debugText = "Challenges:\n";
		for (int index = 0; index < debug.Count; index++)
		{
			debugText += debug[index].Key + Mathf.RoundToInt(100f * (debug[index].Value/sum)) + "%\n";
		}

		// Random.Range(0, sum) with ints returns 0..sum-1, so randomValue lies in 1..sum. For
		// example, priorities [1,2,3] give weights 0, 4 and 36, so sum is 40: values 1 to 4 pick
		// index 1, and values 5 to 40 pick index 2.
		int randomValue = 1 + UnityEngine.Random.Range(0, sum);
		int accumulated = 0;

		for (int i = 0, challengeCount = pool.Count; i < challengeCount; i++)
		{
			int priority = pool[i].Value;
			
			if (priority < 1)
			{
				priority = 1;
			}

			priority *= priority;
			
			accumulated += i * i * priority;
			if (accumulated >= randomValue)
			{
				Type type = pool[i].Key;

				if (testChallenge != null)
				{
					type = Type.GetType(testChallenge.name);
				}

				Challenge chosenChallenge = gameObject.AddComponent(type) as Challenge;
				mCurrentChallenges.Add(chosenChallenge.GetType(), chosenChallenge);
				// Moves the started type to the front of the recency list so the next draws demote
				// it.
				sortedChallenges.Remove(type);
				sortedChallenges.Insert(0, type);

				return chosenChallenge;
			}
		}

		Debug.LogWarning("Couldn't find challenge!");
		return null;
	}

	/// <summary>
	/// On the next Update with room for a challenge and no exclamation mark, this triggers
	/// ActivateSheepChallengeHandler.
	/// </summary>
	public void SkipWaitTime()
	{
		mTimeToNextChallenge = 0f;
	}

	/// <summary>
	/// Runs once, whichever of Awake or an early caller gets here first. It builds the prototypes
	/// and starts the gem quest poll, which ends at once if no gem quest is loaded. It also
	/// subscribes to camera-shot and notification events.
	/// </summary>
	private void Initialize()
	{
		if (mInitialized)
		{
			return;
		}

		mInitialized = true;

		allowGemQuests = false;
		
		mSheepChallengeHandlers = new List<SheepChallengeHandler>();

		SetupAllChallenges();

		StartCoroutine(CheckTimedQuest());
		GlobalGameObjects.MainMenuController.onCamerashotEnded += OnCameraShotEnded;
		GlobalGameObjects.NotificationController.RegisterNotificationProvider(this);
	}

	/// <summary>
	/// Polls once per second while a gem quest exists. When no window contains now, it logs a miss
	/// and removes the quest as failed. That sets currentGemQuest to null and ends the loop,
	/// including in any other copies of this coroutine that are running.
	/// </summary>
	private IEnumerator CheckTimedQuest()
	{
		while (currentGemQuest != null)
		{
			// Check whether gem quest is over, if so, destroy
			if (!IsGemQuestCurrentlyActive())
			{
										GoogleAnalyticsHandler.LogEvent("SPECIAL_CHALLENGE_MISSED", "special " + currentGemQuest.GetType(), 0 );
				RemoveCurrentChallenge(currentGemQuest.GetType(), false);
			}

			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// The wait is in seconds. Until the campfire tutorial is finished, no challenge is scheduled.
	/// With running challenges, the wait grows with their count: with DEFAULT 60, MAX 180 and a cap
	/// of 3, one running challenge and a random value of 0.5 give 60 + 120*1.5/2... more precisely
	/// 60 + 120*(0.5+0)/2 = 90, while two give 150.
	/// </summary>
	private void ResetTimeToNextChallenge()
	{
		if (!TutorialSystem.GetInstance().IsTutorialFinished<TutorialCampfire>())
		{
			mTimeToNextChallenge = float.MaxValue;
		}
		else if (mCurrentChallenges.Count > 0 && MAX_NUMBER_OF_CHALLENGES > 1f)
		{
			mTimeToNextChallenge = DEFAULT_TIME_BETWEEN_CHALLENGES + (MAX_TIME_BETWEEN_CHALLENGES - DEFAULT_TIME_BETWEEN_CHALLENGES) * (UnityEngine.Random.value + mCurrentChallenges.Count - 1) / (MAX_NUMBER_OF_CHALLENGES - 1);
		}
		else
		{
			// With no running challenge, the wait is shortened by the time already spent: 45 s
			// since the last start with DEFAULT 60 and MIN 10 gives 15.
			mTimeToNextChallenge = Mathf.Max(MIN_TIME_BETWEEN_CHALLENGES, DEFAULT_TIME_BETWEEN_CHALLENGES - mTimeSinceLastChallengeStart);
		}
	}

	/// <summary>
	/// Initialize creates mSheepChallengeHandlers, so it must run before the list is touched. A
	/// handler that is already registered is not added twice.
	/// </summary>
	public void AddSheepChallengeHandler(SheepChallengeHandler instance)
	{
		Initialize();

		if (!mSheepChallengeHandlers.Contains(instance))
		{
			mSheepChallengeHandlers.Add(instance);
		}
	}

	/// <summary>
	/// Acts only when this handler holds the mark; it then clears the mark and schedules a new
	/// challenge start.
	/// </summary>
	public void RemoveExclamationMarkFromSheep(SheepChallengeHandler instance)
	{
		if (instance == mHandlerWithExclamationMark)
		{
			mHandlerWithExclamationMark = null;
			mExistingExclamationMark = false;
			ResetTimeToNextChallenge();
		}
	}

	public void RemoveSheepChallengeHandler(SheepChallengeHandler instance)
	{
		Initialize();

		// The mark is dropped only for a handler that was actually registered.
		if (mSheepChallengeHandlers.Remove(instance))
		{
			RemoveExclamationMarkFromSheep(instance);
		}
	}

	/// <summary>
	/// Gem quests always reward gems. Other challenges are looked up by runtime type in RewardMap,
	/// which is built from Rewards on the first call.
	/// </summary>
	public Resource GetRewardType(Challenge challenge)
	{
		Resource type = Resource.HappyStars;

		if (challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest)
		{
			return Resource.Gem;
		}

		if (RewardMap == null)
		{
			RewardMap = new Dictionary<Type, Resource>();
			for (int i = 0; i < Rewards.Length; i++)
			{
				RewardMap.Add(Type.GetType(Rewards[i].typeName), Rewards[i].resource);
			}
		}

		if (challenge != null)
		{
			RewardMap.TryGetValue(challenge.GetType(), out type);
		}

		return type;
	}

	/// <summary>
	/// Clears the mark first so Update can schedule again. It prefers an open gem quest over a
	/// normal challenge. Only the normal-challenge branch resets mTimeSinceLastChallengeStart;
	/// ShowGemPopup sets the popup flag itself.
	/// </summary>
	public void ActivateChallengeForSheep(GameObject sheep)
	{ 
		mHandlerWithExclamationMark = null;
		mExistingExclamationMark = false;

		Challenge challenge = ChooseNextGemQuest();

		if (challenge == null)
		{
			challenge = ChooseNextChallenge();
		}

		if (challenge != null)
		{
			ResetTimeToNextChallenge();
			challenge.StartChallenge();
			if (challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest)
			{
				ShowGemPopup(sheep);
			}
			else if (challenge.GetChallengeType() == Challenge.ChallengeType.Challenge)
			{
				PopupQueue.CreatePopup<PopupChallenge>(new PopupQueue.PopupChallengeParameters
				{
					Description = challenge.GetChallengeDescription(),
					TargetIcon = challenge.GetChallengeIcon().Icon,
					OverlayIcon = challenge.GetChallengeIcon().OverlayIcon,
					OverlayColor = challenge.GetChallengeIcon().OverlayColor,
					TargetAmount = challenge.targetAmount,
					SolvedExpAmount = challenge.experience,
					SolvedResourceAmount = challenge.rewardAmount,
					ResourceType = GetRewardType(challenge),
					CallbackConfirm = GetChallengeAcceptedCallback(challenge, sheep, true),
					CallbackRemove = GetChallengeRefusedCallback(challenge, sheep),
					ShopVisibility = PopupQueue.Visibility.kHide,
					ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
					AddBackgroundPlane = true
				});
				
				mTimeSinceLastChallengeStart = 0f;
				mStartPopupIsOpen = true;
			}
		}
	}

	/// <summary>
	///  Starts a challenege of the given type.
	/// </summary>
	/// <param name="challengeType">Type of the challenege</param>
	/// <param name="target">The object the challenge is started for; its state is reset when the popup is closed.</param>
	public Challenge StartChallenge(Type challengeType, GameObject target, TutorialElementChallenge tutorialElement = null)
	{
		if (!challengeType.IsSubclassOf(typeof(Challenge)))
		{
			Debug.LogError("Tried to start a challenge, that is not a Subclass of the \"Challenge\" class.");
			return null;
		}

		Challenge c = gameObject.AddComponent(challengeType) as Challenge;	// Create the challenge component
		if (c == null)
		{
			return null;
		}
		
		c.StartChallenge();
		c.tutorialElement = tutorialElement;
		
		if (c.GetChallengeType() == Challenge.ChallengeType.GemQuest)
		{
			currentGemQuest = c;
			StartGemQuest();
			StartCoroutine(CheckTimedQuest());
			ShowGemPopup(target);
		}
		else
		{
			// Dictionary.Add throws if a challenge of this type is already running.
			mCurrentChallenges.Add(c.GetType(), c);
			PopupQueue.CreatePopup<PopupChallenge>(new PopupQueue.PopupChallengeParameters
			{
				Description = c.GetChallengeDescription(),
				TargetIcon = c.GetChallengeIcon().Icon,
				OverlayIcon = c.GetChallengeIcon().OverlayIcon,
				OverlayColor = c.GetChallengeIcon().OverlayColor,
				TargetAmount = c.targetAmount,
				SolvedExpAmount = c.experience,
				SolvedResourceAmount = c.rewardAmount,
				ResourceType = GetRewardType(c),
				CallbackConfirm = GetChallengeAcceptedCallback(c, target, true),
				CallbackRemove = GetChallengeRefusedCallback(c, target),
				ShopVisibility = PopupQueue.Visibility.kHide,
				ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
				AddBackgroundPlane = true
			});
		}

		mStartPopupIsOpen = true;
		
		return c;
	}

	/// <summary>
	/// Returns null for challenges linked to a tutorial, so no refuse action is passed on.
	/// Otherwise the action removes the challenge as failed, ends the sheep's current state and
	/// clears the popup flag.
	/// </summary>
	public Action GetChallengeRefusedCallback(Challenge challenge, GameObject sheep)
	{
		if (challenge.tutorialType != null || challenge.tutorialElement != null)
		{
			return null;
		}
		
		return () =>
		{
			RemoveCurrentChallenge(challenge.GetType(), false);
			if (sheep != null)
			{
				StartCoroutine(ResetSheepState(sheep));
			}
		
			mStartPopupIsOpen = false;
		};
	}

	/// <summary>
	/// newChallenge decides whether confirming creates a balloon. The balloon's own callbacks are
	/// built with false, so confirming inside the balloon does not create a second one.
	/// </summary>
	public Action GetChallengeAcceptedCallback(Challenge challenge, GameObject sheep, bool newChallenge)
	{
		return () =>
		{
			mStartPopupIsOpen = false;

			if (challenge.tutorialElement != null)
			{
				challenge.tutorialElement.OnConfirm();
			}
			
			// The balloon is created only when the challenge has no tutorial type or that tutorial
			// is not finished yet.
			if (challenge.tutorialType == null || !TutorialSystem.GetInstance().IsTutorialFinished(challenge.tutorialType))
			{
				if (newChallenge)
				{
					OnChallengeInitiated(sheep, challenge);
				}
			}
			
			if (sheep != null)
			{
				StartCoroutine(ResetSheepState(sheep));
			}
		};
	}

	private void OnChallengeInitiated(GameObject sheep, Challenge challenge, bool playSound = true)
	{
		// Places the balloon 2 units above the sheep, or at (0,3,0) when there is no sheep.
		Vector3 pos = sheep != null ? sheep.transform.position + Vector3.up * 2 : Vector3.up * 3; 
		OnChallengeInitiated(pos, challenge, playSound);
	}

	private void OnChallengeInitiated(Vector3 position, Challenge challenge, bool playSound = true)
	{
		// Gem quests get the gem balloon prefab. The identifier is the type's ToString(), which is
		// the key GetBalloon uses elsewhere.
		CreateChallengeBalloon(
			challenge.GetType().ToString(), 
			position,
			challenge.GetChallengeDescription(),
			challenge.GetChallengeIcon().Icon,
			challenge.GetChallengeIcon().OverlayIcon,
			challenge.GetChallengeIcon().OverlayColor,
			GetRewardType(challenge),
			challenge.rewardAmount,
			challenge.targetAmount,
			challenge.experience,
			GetChallengeAcceptedCallback(challenge, null, false),
			GetChallengeRefusedCallback(challenge, null),
			challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest,
			playSound);
		
		challenge.OnChallengeStarted();
		ChallengeBalloon tb = GetBalloon<ChallengeBalloon>(challenge.ToString());
		if (tb != null)
		{
			tb.OnProgress(challenge.GetProgress());
		}
	}

	/// <summary>
	/// Time counts only while no popup is open. Once the wait runs out,
	/// ActivateSheepChallengeHandler is retried every frame until a mark is placed or the count
	/// reaches the cap.
	/// </summary>
	private void Update()
	{
		if (!GlobalGameObjects.PopupManager.IsPopupOpen())
		{
			mTimeSinceLastChallengeStart += Time.deltaTime;
			if (!mExistingExclamationMark && mCurrentChallenges.Count < MAX_NUMBER_OF_CHALLENGES)
			{
				if (mTimeToNextChallenge > 0f)
				{
					mTimeToNextChallenge -= Time.deltaTime;
				}
				else
				{
					ActivateSheepChallengeHandler();
				}
			}
		}
	}

	/// <summary>
	/// Restores the mark from a sheep loaded with one, which blocks a second mark.
	/// </summary>
	public void OnSheepLoadedWithExclamationMark(SheepChallengeHandler s)
	{
		mHandlerWithExclamationMark = s;
		mExistingExclamationMark = true;
	}

	/// <summary>
	/// Scans handlers from a random start index and wraps around: with 5 handlers and a start of 3,
	/// the order is 3, 4, 0, 1, 2. It skips sheep that already have a tutorial or a challenge. It
	/// marks the first awake adult it finds; failing that a random sleeping sheep, and failing that
	/// a random baby.
	/// </summary>
	private void ActivateSheepChallengeHandler()
	{
		if (!mExistingExclamationMark)
		{
			List<SheepChallengeHandler> babySheeps = new List<SheepChallengeHandler>();
			List<SheepChallengeHandler> sleepingSheeps = new List<SheepChallengeHandler>();
			
			if (mSheepChallengeHandlers.Count > 0)
			{
				int randomIndex = UnityEngine.Random.Range(0, mSheepChallengeHandlers.Count);
				for (int i = 0; i < mSheepChallengeHandlers.Count && !mExistingExclamationMark; i++)
				{
					int handlerIndex = randomIndex + i < mSheepChallengeHandlers.Count ? randomIndex + i : randomIndex + i - mSheepChallengeHandlers.Count;					
					SheepChallengeHandler temporaryHandler = mSheepChallengeHandlers[handlerIndex];
					if (!temporaryHandler.hasTutorial && !temporaryHandler.hasChallenge)
					{
						FlockSheep flockSheep = temporaryHandler.GetComponent<FlockSheep>();
						if (flockSheep != null && flockSheep.IsBaby())
						{
							babySheeps.Add(temporaryHandler);
						}
						else if (temporaryHandler.GetComponent<StateSleeping>() != null)
						{
							sleepingSheeps.Add(temporaryHandler);
						}
						else
						{
							mHandlerWithExclamationMark = temporaryHandler;
							break;
						}
					}
				}
			}

			if (mHandlerWithExclamationMark == null && sleepingSheeps.Count > 0)
			{
				mHandlerWithExclamationMark = sleepingSheeps[UnityEngine.Random.Range(0, sleepingSheeps.Count)];
			}

			if (mHandlerWithExclamationMark == null && babySheeps.Count > 0)
			{
				mHandlerWithExclamationMark = babySheeps[UnityEngine.Random.Range(0, babySheeps.Count)];
			}

			if (mHandlerWithExclamationMark != null)
			{
				// If AddExclamationMark returns false, mExistingExclamationMark stays false, so
				// Update tries again on a later frame.
				bool addedBalloon = mHandlerWithExclamationMark.AddExclamationMark();
				if (addedBalloon)
				{
					mExistingExclamationMark = true;
				}
			}
		}
	}

	/// <summary>
	/// Waits 0.05 seconds before ending the sheep's current state. A sheep without a
	/// SheepStateMachine is left as it is.
	/// </summary>
	private IEnumerator ResetSheepState(GameObject sheep)
	{
		yield return new WaitForSeconds(0.05f);
		
		SheepStateMachine stateMachine = sheep.GetComponent<SheepStateMachine>();
		if (stateMachine != null)
		{
			stateMachine.EndState();
		}
	}

	/// <summary>
	/// Shuffles the given list in place by moving a random element to the end 3*Count times. An
	/// empty list does nothing.
	/// </summary>
	private List<T> Shuffle<T>(List<T> list)
	{
		int movesLeft = list.Count() * 3;
		while (movesLeft > 0)
		{
			T item = list[UnityEngine.Random.Range(0, list.Count)];
			list.Remove(item);
			list.Add(item);
			movesLeft--;
		}
		return list;
	}

	/// <summary>
	/// Creates at most one balloon per identifier from the object pool and registers it under that
	/// identifier; an identifier that is already registered is ignored.
	/// </summary>
	public void CreateTutorialBalloon(string identifier, Vector3 position, string description, string animation, int xp, bool playSound = true)
	{
		if (!mBalloons.ContainsKey(identifier))
		{
			ObjectPool pool = ObjectPool.GetInstance();
			GameObject obj = pool.GetObject(ObjectPool.ObjectType.kBalloonTutorial, position: position);
			TutorialBalloon script = obj.GetComponent<TutorialBalloon>();
			script.InitData(identifier, description, animation, xp);
			if (playSound)
			{
				MasterAudio.PlaySound3DAtVector3AndForget("BalloonSpawn", position);
			}
			mBalloons.Add(identifier, obj);
		}
	}

	/// <summary>
	/// The isGemChallenge flag chooses both the pooled prefab and the script type that receives the
	/// data. An identifier that is already registered is ignored.
	/// </summary>
	public void CreateChallengeBalloon(string identifier, Vector3 position, string description, Sprite icon, Sprite overlayIcon, Color overlayColor,
		Resource resourceType, int resourceAmount, int targetAmount, int expAmount,
		Action callbackConfirm, Action callbackRemove, bool isGemChallenge, bool playSound = true)
	{
		if (!mBalloons.ContainsKey(identifier))
		{
			ObjectPool pool = ObjectPool.GetInstance();
			GameObject obj = pool.GetObject(isGemChallenge ? ObjectPool.ObjectType.kBalloonChallengeGem : ObjectPool.ObjectType.kBalloonChallenge, position: position);

			if (isGemChallenge)
			{
				// Gem Challenge
				ChallengeGemBalloon script = obj.GetComponent<ChallengeGemBalloon>();
				script.InitData(identifier, description, icon, overlayIcon, overlayColor, resourceType, targetAmount, resourceAmount, expAmount, callbackConfirm, callbackRemove);
			}
			else
			{
				// Normal Challenge
				ChallengeBalloon script = obj.GetComponent<ChallengeBalloon>();
				script.InitData(identifier, description, icon, overlayIcon, overlayColor, resourceType, targetAmount, resourceAmount, expAmount, callbackConfirm, callbackRemove);
			}

			if (playSound)
			{
				MasterAudio.PlaySound3DAtVector3AndForget("BalloonSpawn", position);
			}
			mBalloons.Add(identifier, obj);
		}
	}
	
	/// <summary>
	/// A window length in seconds: 10 * 3600 = 36000.
	/// </summary>
	public int GetGemChallengeDuration()
	{
		return HOURS_FOR_GEM_QUEST * 3600;
	}

	/// <summary>
	/// Seconds until slot 0's window ends, or 0 when no gem quest is running. It becomes negative
	/// after the end until the quest is removed.
	/// </summary>
	public int GetRemainingDurationGemChallenge()
	{
		if (currentGemQuest == null)
		{
			return 0;
		}
		return (int)(_gemQuestEndTimes[0] - DateTime.Now).TotalSeconds;
	}

	/// <summary>
	/// The entry is removed from the registry even if the object has no BalloonModule to destroy.
	/// </summary>
	public void DestroyBalloon(string identifier, bool success)
	{
		if (mBalloons.ContainsKey(identifier))
		{
			GameObject go = mBalloons[identifier];
			BalloonModule bm = go.GetComponent<BalloonModule>();
			if (bm != null)
			{
				bm.DestroyBallon(success);
			}
			mBalloons.Remove(identifier);
		}
	}

	/// <summary>
	/// Returns null when the identifier is not registered or the object lacks a component of type
	/// T.
	/// </summary>
	public T GetBalloon<T>(string identifier) where T : BalloonModule
	{
		if (mBalloons.ContainsKey(identifier))
		{
			T script = mBalloons[identifier].GetComponent<T>();
			return script;
		}
		return null;
	}

	/// <summary>
	/// Registers an existing balloon object. Null objects, empty identifiers and identifiers that
	/// are already registered are ignored, and objects without a BalloonModule are rejected with an
	/// error.
	/// </summary>
	public void AddBalloon(string identifier, GameObject balloon)
	{
		if (balloon == null || string.IsNullOrEmpty(identifier))
		{
			return;
		}

		if (balloon.GetComponent<BalloonModule>() != null)
		{
			if (!mBalloons.ContainsKey(identifier))
			{
				mBalloons.Add(identifier, balloon);
			}
		}
		else
		{
			Debug.LogError("Trying to add a GameObject, that has no BalloonModule Component. (" + balloon.name + ")");
		}
	}

	/// <summary>
	/// Checks the gem quest first, then the running normal challenges.
	/// </summary>
	public Challenge GetChallenge(Type challengeType)
	{
		if (currentGemQuest != null && currentGemQuest.GetType() == challengeType)
		{
			return currentGemQuest;
		}
		else if (mCurrentChallenges.ContainsKey(challengeType))
		{
			return mCurrentChallenges[challengeType];
		}
		return null;
	}

	/// <summary>
	/// A loaded gem quest whose slot 0 window has already ended is removed as failed before the
	/// windows are rescheduled.
	/// </summary>
	public void OnLoad()
	{
		// Check for gem quests
		if (currentGemQuest != null && _gemQuestEndTimes[0] < DateTime.Now)
		{
			RemoveCurrentChallenge(currentGemQuest.GetType(), false);
		}

		HandleGemQuestTimings();
	}
	
	public void OnCameraShotEnded(bool intoMenu)
	{
		// Gem quests are checked only when the camera shot leads into the game, not into the menu.
		if (!intoMenu)
		{
			HandleNewGemQuest();
		}
	}

	#region INotificationProvider Implementation

	/// <summary>
	/// For each slot, schedules up to two notifications: one at the window's start, and one an hour
	/// before its end. An end 5 hours away gives a delay of 14400 seconds. Empty slots produce
	/// negative delays and are skipped.
	/// </summary>
	public List<NotificationController.Notification> CreateNotifications()
	{
		List<NotificationController.Notification> result = new List<NotificationController.Notification>(_gemQuestEndTimes.Length*2);
		for (int i = 0; i < _gemQuestEndTimes.Length; i++)
		{
			double startInSeconds = (_gemQuestStartTimes[i] - DateTime.Now)
					.TotalSeconds;
			if (startInSeconds > 0)
			{
				result.Add(new NotificationController.Notification(galrerel.Language.Get("T_NOTIFICATION_BONUS_QUEST_START_TITLE"),
					galrerel.Language.GetStringWithParams("T_NOTIFICATION_BONUS_QUEST_START_DESC", "time", _gemQuestStartTimes[i].ToString("H:mm")),
					Convert.ToInt32(startInSeconds)));
			}

			double endInSeconds = (_gemQuestEndTimes[i] - DateTime.Now)
					.TotalSeconds - 3600;
			if (endInSeconds > 0)
			{
				result.Add(new NotificationController.Notification(galrerel.Language.Get("T_NOTIFICATION_BONUS_QUEST_END_TITLE"),
					galrerel.Language.GetStringWithParams("T_NOTIFICATION_BONUS_QUEST_END_DESC", "time", _gemQuestEndTimes[i].ToString("H:mm")),
					Convert.ToInt32(endInSeconds)));
			}
		}

		return result;
	}

	#endregion

	private void OnApplicationPause(bool pauseStatus)
	{
		// On resume, handles gem quests at once if the game state is active. Otherwise it waits
		// for the next switch into the game state.
		if (!pauseStatus && allowGemQuests)
		{
			if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
			{
				HandleNewGemQuest();
				HandleGemQuestTimings();
			}
			else
			{
				GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
			}
		}
	}

	private void OnGameStateChanged(StateHandler.State previous, StateHandler.State current)
	{
		if (allowGemQuests && current == StateHandler.State.Game)
		{
			HandleNewGemQuest();
			HandleGemQuestTimings();

			// Unsubscribes only after handling, so intermediate state changes keep the
			// subscription alive.
			GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
		}
	}

	/// <summary>
	/// A new window is needed when no slot has a future end time. If no gem quest is running, gem
	/// quests are allowed, and a window is open or needed, it opens a window starting now when
	/// needed, then picks, starts and shows a quest without a sheep.
	/// </summary>
	private void HandleNewGemQuest()
	{
		// Handle new gem quest, if end date passed
		bool newQuestsNeeded = true;
		for (int i = 0; i < _gemQuestEndTimes.Length; i++)
		{
			if (_gemQuestEndTimes[i] != DateTime.MinValue && _gemQuestEndTimes[i] > DateTime.Now)
			{
				newQuestsNeeded = false;
			}
		}

		if (currentGemQuest == null && (IsGemQuestCurrentlyActive() || newQuestsNeeded) && allowGemQuests)
		{
			if (newQuestsNeeded)
			{ 
				_gemQuestStartTimes[0] = DateTime.Now.AddMinutes(-1);
				_gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
			}
				
			// Not forced, so this succeeds only because the window checked or opened above
			// contains now.
			ChooseNextGemQuest();
			if (currentGemQuest != null)
			{
				currentGemQuest.StartChallenge();

				ShowGemPopup(null);
			}
		}
	}

	/// <summary>
	/// Reads currentGemQuest, so it must only run once a gem quest is set. Only a confirm callback
	/// is passed, and the countdown comes from slot 0's end time.
	/// </summary>
	private void ShowGemPopup(GameObject sheep)
	{
		PopupQueue.CreatePopup<PopupGemChallenge>(new PopupQueue.PopupGemChallengeParameters()
		{
			Description = currentGemQuest.GetChallengeDescription(),
			TargetIcon = currentGemQuest.GetChallengeIcon().Icon,
			OverlayIcon = currentGemQuest.GetChallengeIcon().OverlayIcon,
			OverlayColor = currentGemQuest.GetChallengeIcon().OverlayColor,
			TargetAmount = currentGemQuest.targetAmount,
			SolvedExpAmount = currentGemQuest.experience,
			SolvedResourceAmount = currentGemQuest.rewardAmount,
			ResourceType = Resource.Gem,
			CallbackConfirm = GetChallengeAcceptedCallback(currentGemQuest, sheep, true),
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			secondsLeft = GetRemainingDurationGemChallenge(),
			AddBackgroundPlane = true,
			Headline = "T_GEM_POPUP_HEADLINE"
		});
		
		mStartPopupIsOpen = true;
	}
	
	/// <summary>
	/// Only runs while gem quests are allowed. It clears expired slots and logs how many real
	/// windows ended unplayed. It then shifts later windows forward, opens a window now if slot 0
	/// is empty, and schedules empty later slots.
	/// </summary>
	private void HandleGemQuestTimings()
	{
		if (!allowGemQuests)
		{
			return;
		}

		int ignored = 0;
		for (int i = 0; i < _gemQuestEndTimes.Length; i ++)
		{
			// A slot that is already empty also satisfies MinValue < now. The MinValue check keeps
			// it out of the count.
			if (_gemQuestEndTimes[i] < DateTime.Now)
			{
				if (_gemQuestEndTimes[i] != DateTime.MinValue)
				{
					ignored ++;
				}
				_gemQuestEndTimes[i] = DateTime.MinValue;
				_gemQuestStartTimes[i] = DateTime.MinValue;
			}
		}
		
		if (ignored > 0)
		{
			GoogleAnalyticsHandler.LogEvent("SPECIAL_CHALLENGE_MISSED", "ignored challenges" , ignored );
		}

		// Move end dates to the next position after clearing an entry
		for (int i = 0; i < _gemQuestEndTimes.Length; i++)
		{
			if (_gemQuestEndTimes[i] == DateTime.MinValue && i < _gemQuestEndTimes.Length-1)
			{
				_gemQuestEndTimes[i] = _gemQuestEndTimes[i+1];
				_gemQuestStartTimes[i] = _gemQuestStartTimes[i+1];
				_gemQuestEndTimes[i+1] = DateTime.MinValue;
				_gemQuestStartTimes[i+1] = DateTime.MinValue;
			}
		}

		// No running gem quest
		if (_gemQuestStartTimes[0] == DateTime.MinValue)
		{
			_gemQuestStartTimes[0] = DateTime.Now;
			_gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
		}

		// Fill up with future gem quests
		for (int i = 0; i < _gemQuestEndTimes.Length; i++)
		{
			// Slot 0 is always filled by this point, so only later slots are set. Each starts at
			// 09:00:00 on slot 0's day plus 2*i days. For example, slot 0 starting at 14:25:30
			// gives 09:25:30 after -5 h, then 09:00:30, then 09:00:00, and then 2 days later; it
			// ends at 19:00.
			if (_gemQuestStartTimes[i] == DateTime.MinValue)
			{
				_gemQuestStartTimes[i] = _gemQuestStartTimes[0].AddHours(HOUR_OF_DAY_FOR_GEM_QUESTS - _gemQuestStartTimes[0].Hour);
				_gemQuestStartTimes[i] = _gemQuestStartTimes[i].AddMinutes(-_gemQuestStartTimes[i].Minute);
				_gemQuestStartTimes[i] = _gemQuestStartTimes[i].AddSeconds(-_gemQuestStartTimes[i].Second);
				_gemQuestStartTimes[i] = _gemQuestStartTimes[i].AddDays(DAYS_BETWEEN_GEM_CHALLENGES * i);
				_gemQuestEndTimes[i] = _gemQuestStartTimes[i].AddHours(HOURS_FOR_GEM_QUEST);
			}
		}
	}
}
