/*
 * Simulates one sheep's needs and mood each frame. Start collects sibling components, gathers the
 * need values into one array through InitSheepValues, and registers the sheep with the flock
 * manager. LateUpdate then adds up each value's mood, health and wool contributions, ticks every
 * value, applies the day and night heat and energy drains, and asks the flock manager for an
 * attention slot for the most critical need, which shows a thought bubble. Once health reaches -80
 * or lower, KillSheep waits until the current state can be aborted and then starts a dying plan.
 * The pool callbacks reassign gender and name and reset the values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/AI/Flock/FlockSheep")]
[RequireComponent(typeof(SheepEventController))]
public class FlockSheep : MonoBehaviour, IResetable, IPoolable
{
	/// <summary>
	/// LateUpdate never lets the accumulated wool field fall below WOOL_MIN.
	/// </summary>
	public const float WOOL_MIN = -15;
	public const float WOOL_MAX = 15;

	/// <summary>
	/// GrowUp sets mLifeTime to this value when it forces a baby to grow up.
	/// </summary>
	public const float BABY_TIME_UNTIL_GROW_UP = 300;

	public delegate void GenderChanged();
	/// <summary>
	/// The gender setter invokes this on every assignment, even when the gender does not change.
	/// </summary>
	public GenderChanged OnGenderChanged;
	
	public enum SheepGender
	{
		Male,
		Female,
	};

    /// <summary>
    /// InitSheepValues tags each SheepValue with one of these. kWool has no SheepValue of its own
    /// and is produced only by GetNeedsByImportance from the wool size.
    /// </summary>
    public enum Needs
    {
        kEat,
        kDrink,
        kLove,
        kHeat,
        kEnergy,
        kHealth,
        kPlay,
        kPoison,
        kWool
    }

	/// <summary>
	/// InitSheepValues orders these as food, water, heat, health, love, energy, poison, playValue.
	/// Food sits at index 0 and is LateUpdate's first candidate for the most critical value.
	/// </summary>
	public CriticalSheepValue food;
	public CriticalSheepValue water;
	public HeatSheepValue heat;
	public PoisonSheepValue poison;
	public HealthSheepValue health;
	public SheepValue love;
	public EnergySheepValue energy;
    public PlaySheepValue playValue;

	/// <summary>
	/// Wool growth accumulated by LateUpdate. It is zeroed whenever the wool size is at maximum.
	/// </summary>
	public float wool = 0.0f;
	/// <summary>
	/// LateUpdate clamps this to [-100, 100] every frame.
	/// </summary>
	public float mood = 0.0f;
    
    public const float MOOD_BONUS_FALLING = 10.0f;
    public const float MOOD_BONUS_ROLLING = 10.0f;
    public const float MOOD_BONUS_NEEDRESOLVED = 25.0f;
    /// <summary>
    /// Added to health only when a resolved need is released while health is below -60.
    /// </summary>
    public const float HEALTH_BONUS_NEEDRESOLVED = 15.0f;

	private GameObject mSheepPartHead;

	[NonSerialized]
	public SheepValue attentionValue;

	protected FlockManager mFlockManager;
	protected SheepEventController mSheepEventController;

	private SheepValue[] mSheepValues;
	private ThoughtBubble mThoughtBubble;

    /// <summary>
    /// Passed to every SheepValue.Update call and toggled by StopDecreasingValues and
    /// StartDecreasingValues.
    /// </summary>
    protected bool decreaseValues = true;

    /// <summary>
    /// These are the per-second mood rates for falling and rolling. They drain while the action
    /// lasts and recover in every LateUpdate, always clamped to [0, constant]. Example: two seconds
    /// of falling takes 10 down to 8, and recovery at 0.1 per second then needs 20 seconds to
    /// refill it.
    /// </summary>
    protected float moodBonusFalling = MOOD_BONUS_FALLING;
    protected float moodBonusRolling = MOOD_BONUS_ROLLING;
    
    public float moodBonusReductionFalling = 1.0f;
    public float moodBonusReductionRolling = 1.0f;
    public float moodBonusRecoveryFalling = 0.1f;
    public float moodBonusRecoveryRolling = 0.1f;
    public float heatDecreaseAtNightPerSecond = 1.5f;
    public float energyDecreaseAtNightPerSecond = 0.5f;
    public float energyDecreaseAtDayPerSecond = 0.1f;
    public float energyFactor = 1;

    //Is value > 0 the sheep will be in deep shit
    public float moodModified
    {
        get
        {
            // Positive mood is reported as 0 while health is important or the sheep is poisoned,
            // so mood 30 while poisoned reads as 0. Negative mood such as -20 passes through
            // unchanged.
            bool inDeepShit = mood > 0 && (health.IsImportant() || poison.isPoisoned);
            return inDeepShit ? 0 : mood;
        }
    }

	private SheepGender _gender;
	public SheepGender gender
	{
		get
		{
			return (_gender);
		}

		set
		{
			// Assigning any gender marks it as set, including the first assignment in OnActivated.
			isGenderSet = true;
			_gender = value;
			if(OnGenderChanged != null)
				OnGenderChanged();
		}
	}

	public bool isGenderSet = false;

	/// <summary>
	/// value is used to decrease wool size on plucking
	/// </summary>
	public float animationConsumeFactor;

	public ModularInputHandler GetInputHandler()
	{
		return mInputHandler;
	}

	public string Name
	{
		get
		{
			// Returns an empty string until a SheepNameDisplay is cached. The setter fetches that
			// component on demand.
			if(mSheepNameDisplay != null)
				return (mSheepNameDisplay.Name);
			else
				return (String.Empty);
		}

		set
		{
			if(mSheepNameDisplay == null)
				mSheepNameDisplay = GetComponent<SheepNameDisplay>();	// Not known; should never happen
			mSheepNameDisplay.Name = value;
		}
	}

	/// <summary>
	/// While this is true, LateUpdate requests no new attention slot.
	/// </summary>
	private bool mThoughtBubbleProhibited = false; //Are thought bubbles allowed at all?
	public bool wasKilledByFlash = false;
	protected SheepNameDisplay mSheepNameDisplay;
	protected WoolSizeController mWoolSizeController;
	protected ModularInputHandler mInputHandler;
	protected SheepStateMachine mStateMachine;
	protected BaseAnimationController mAnimationController;

	private float mThoughtBubbleTimer = 0;
	private bool mThoughtBubbleAllowed = false; //Are thought bubbles allowed at the moment? (Can override mThoughtBubbleProhibited value)

	/// <summary>
	/// mLifeTime counts scaled time since the last Reset. statisticsLifeTime counts the same way,
	/// except that it is pinned while the campfire tutorial is available.
	/// </summary>
	private float mLifeTime;
	public float statisticsLifeTime;

	/// <summary>
	/// Keeps a second KillSheep coroutine from proceeding while one is already pending.
	/// </summary>
	private bool mSheepIsAboutToDie = false;

	#region helper
	public bool IsBaby()
	{
		// Lazy lookup is needed because Start calls InitSheepValues, which reaches IsBaby through
		// ConstrainValues, before mAnimationController is assigned.
		if(mAnimationController == null)
			mAnimationController = GetComponent<BaseAnimationController>();

		return mAnimationController.isBaby;
	}

	public bool IsLookingIntoCamera()
	{
		if (mAnimationController == null)
			mAnimationController = GetComponent<BaseAnimationController>();

		return mAnimationController.IsLookingIntoCamera();
	}
	#endregion

    private void InitSheepValues()
    {
        // Builds the array only once and records each value's inspector rates as its defaults.
        // ConstrainValues still runs on every call.
        if(mSheepValues == null)
        {
            mSheepValues = new SheepValue[] { food, water, heat, health, love, energy, poison, playValue};
            food.need = Needs.kEat;
            water.need = Needs.kDrink;
            heat.need = Needs.kHeat;
            health.need = Needs.kHealth;
            love.need = Needs.kLove;
            energy.need = Needs.kEnergy;
            poison.need = Needs.kPoison;
            playValue.need = Needs.kPlay;
            for (int i = 0; i < mSheepValues.Length; i++)
            {
                mSheepValues[i].defaultSpeed = mSheepValues[i].speed;
                mSheepValues[i].defaultMoodChange = mSheepValues[i].moodChange;
                mSheepValues[i].defaultHealthChange = mSheepValues[i].healthChange;
                mSheepValues[i].defaultValueChangeOverTime = mSheepValues[i].valueChangeOverTime;
                mSheepValues[i].defaultValueChangeOverTimeTarget = mSheepValues[i].valueChangeOverTimeTarget;
                mSheepValues[i].defaultWoolChange = mSheepValues[i].woolChange;
            }
        }
        ConstrainValues();
    }

    public void ConstrainValues()
    {
        // Order matters here. Every value is first constrained until the cloud splitting tutorial
        // is done, and the lines after the loop then override energy, heat, health and love with
        // their own tutorials.
        bool isSplittingTutorialFinished = TutorialSystem.GetInstance().IsTutorialFinished<TutorialSplitClouds>();

        for (int i = 0; i < mSheepValues.Length; i++)
        {
            mSheepValues[i].constrainValue = !isSplittingTutorialFinished;
        }

        bool isLostAndLoneSheepFinished = TutorialSystem.GetInstance().IsTutorialFinished<TutorialTree>();
        energy.constrainValue = !isLostAndLoneSheepFinished;
        heat.constrainValue = !isLostAndLoneSheepFinished;
        
        // Babies always keep health and love constrained, whatever the tutorial state.
        if(IsBaby())
        {
            health.constrainValue = true;
            love.constrainValue = true;
        }
        else
        {
            health.constrainValue = !TutorialSystem.GetInstance().IsTutorialFinished<TutorialHeart>();
            love.constrainValue = !TutorialSystem.GetInstance().IsTutorialFinished<TutorialPlantFlowers>();
        }
    }

    private void Start()
    {
        InitSheepValues();

        mFlockManager = GlobalGameObjects.FlockManager;
        mSheepEventController = GetComponent<SheepEventController>();
        mSheepNameDisplay = GetComponent<SheepNameDisplay>();
        mWoolSizeController = GetComponent<WoolSizeController>();
		mInputHandler = GetComponent<ModularInputHandler>();
        mStateMachine = GetComponent<SheepStateMachine>();
        mAnimationController = GetComponent<BaseAnimationController>();

        mSheepEventController.OnSheepRolling += OnSheepRolling;
        mSheepEventController.OnSheepFalling += OnSheepFalling;

		// OnActivated registers again for pooled reuse, but only after Start has set
		// mFlockManager.
		mFlockManager.RegisterSheep(this);

		mSheepPartHead = GetComponentInChildren<SheepPartHead>().gameObject;
    }

    public WoolSizeController.WoolSize GetWoolSize()
    {
        return mWoolSizeController.GetWoolSize();
    }
    
    private bool IsSheepTroubled()
    {
        // Troubled means any critical value in a state other than Satisfied or Normal; such a sheep
        // gains no mood from rolling or falling.
        return mSheepValues.Any((x) => (x is CriticalSheepValue && ((CriticalSheepValue)x).state != CriticalSheepValue.State.Satisfied && ((CriticalSheepValue)x).state != CriticalSheepValue.State.Normal));
    }

	/// <summary>
	/// Scales by Time.deltaTime, so it acts as a per-frame rate while rolling. Example: with a
	/// bonus of 10, a reduction of 1 and a dt of 0.02, mood rises by 0.2 and the bonus falls to
	/// 9.98.
	/// </summary>
	private void OnSheepRolling()
    {
        if(!IsSheepTroubled())
        {   
            mood += moodBonusRolling * Time.deltaTime;
            moodBonusRolling -= moodBonusReductionRolling * Time.deltaTime;
            moodBonusRolling = Mathf.Clamp(moodBonusRolling,0,MOOD_BONUS_ROLLING);
        }
	}

	private void OnSheepFalling()
    {
        if(!IsSheepTroubled())
        {
            mood += moodBonusFalling * Time.deltaTime;
            moodBonusFalling -= moodBonusReductionFalling * Time.deltaTime;
            moodBonusFalling = Mathf.Clamp(moodBonusFalling, 0, MOOD_BONUS_FALLING);
        }
	}

	/// <summary>
	/// Releases the flock attention slot held by any value, so that the manager does not keep a
	/// slot for a destroyed sheep.
	/// </summary>
	private void OnDestroy()
	{
		StringBuilder stringBuilder = new StringBuilder(name + " got destroyed:");

		if(mSheepValues != null && mSheepValues.Length > 0)
			foreach(SheepValue sheepValue in mSheepValues)
			{
				stringBuilder.Append("\n" + sheepValue.ToString());
				if(sheepValue.hasAttentionSlot)
					ReleaseAttentionSlot(sheepValue);
			}
	}

	public void OnSheepDied()
	{
		mFlockManager.SheepDied(this);
		// Passes the negated statisticsLifeTime to the statistics manager under this sheep's name.
		GlobalGameObjects.StatisticsManager.UpdateSheepAge(Name, -statisticsLifeTime);
	}

	private void LateUpdate()
	{
		float posMood = 0.0f;
		float negMood = 0.0f;
		float posHealth = 0.0f;
		float negHealthMax = 0.0f;
		float negHealthMin = 0.0f;
		// This local shadows the wool field, which is why the field is written below as this.wool.
		float wool = 0.0f;

		SheepValue mostCriticalToUpdate = mSheepValues[0];
		// Acts as a time scale of 0.5 for values without a slot while any value holds attention.
		float critical = 1.0f;
		if(attentionValue != null)
			critical = 0.5f;

		for(int i = 0; i < mSheepValues.Length; i++)
		{
			SheepValue sheepValue = mSheepValues[i];

			// True only when the value rose since the last LateUpdate, for example while being
			// eaten or drunk. A rising value contributes no negative mood, health or wool change
			// and cannot become the attention candidate.
			bool hasChanged = sheepValue.value > sheepValue.valueInLastFrame;
			sheepValue.valueInLastFrame = sheepValue.value;

			float moodChange = sheepValue.moodChange;
			if(moodChange > 0)
			{
				posMood += moodChange;
			}
			else if(!hasChanged)
			{
				negMood += moodChange;
			}

			float healthChange = sheepValue.healthChange;
			if(healthChange > 0)
			{
				posHealth += healthChange;
			}
			else if(!hasChanged)
			{
				// Keeps only the two most negative health drains. Example: with drains -1, -3 and
				// -2 in that order, min becomes -3 and max -2, giving a total of -5. A third or
				// later drain is ignored.
				if(healthChange < negHealthMin)
				{
					negHealthMax = negHealthMin;
					negHealthMin = healthChange;
				}
				else if(healthChange < negHealthMax)
				{
					negHealthMax = healthChange;
				}
			}

			float woolChange = sheepValue.woolChange;
			// Positive wool changes always count. Negative ones count only while the value is not
			// rising.
			if(woolChange > 0 || !hasChanged)
				wool += woolChange;

			if(sheepValue.hasAttentionSlot)
				sheepValue.Update(Time.deltaTime, decreaseValues);
			else
			{
				sheepValue.Update(Time.deltaTime * critical, decreaseValues);
				// while(attentionValue != null) slow downs all other values
				// except health, since then health bar appears not to move
				// that seemed confusing
				if(attentionValue != null && attentionValue is CriticalSheepValue && sheepValue != health)
				{
					// Keeps values between -60 and 100 while a critical need holds attention.
					sheepValue.value = Mathf.Clamp(sheepValue.value, -60.0f, 100.0f);
				}
			}

			if(!hasChanged)
			{
                // A lower value replaces the candidate. A CriticalSheepValue below -50 also
                // replaces a candidate that is not critical, even if that candidate is lower.
                if (sheepValue.value < mostCriticalToUpdate.value || (sheepValue is CriticalSheepValue && !(mostCriticalToUpdate is CriticalSheepValue) && sheepValue.value < -50))
                {
                    mostCriticalToUpdate = sheepValue;
                }
            }

			// Gives the slot back once the need has recovered to -50 or above.
			if(sheepValue.hasAttentionSlot && sheepValue.value >= -50)
			{
				ReleaseAttentionSlot(this.attentionValue);
			}
		}

		// The two sums are equal only when both are zero. Mood then drifts toward 0 at 0.1 per
		// second, and the clamp stops it from overshooting.
		if(negMood == posMood)
		{
			if(mood > 0)
			mood -= Mathf.Clamp(0.1f * Time.deltaTime,0, mood); //Math prevents drop below 0
			else mood += Mathf.Clamp(0.1f * Time.deltaTime, 0, -mood);
		}
		// Any negative sum wins, and positive contributions are ignored that frame. Positive gains
		// are halved when mood is already positive, so posMood 4 at mood 10 adds 2 per second.
		if(negMood < 0)
		{
			mood += negMood * Time.deltaTime;
		}
		else if(posMood > 0)
		{
            if(mood > 0)
                posMood *= 0.5f;
			mood += posMood * Time.deltaTime;
		}

		mood = Mathf.Clamp(mood, -100.0f, 100.0f);
		
		WoolSizeController.WoolSize woolSize = mWoolSizeController.GetWoolSize();
		this.wool = this.wool + wool * Time.deltaTime;
		if(woolSize == WoolSizeController.WoolSize.kSizeMaximum)
			this.wool = 0;

		if(this.wool < WOOL_MIN)
			this.wool = WOOL_MIN;

		// Net health is the positive sum plus the two worst drains. A positive net also lifts
		// negative poison, and an exact zero net with health below -50 regenerates 0.5 per second.
		posHealth += negHealthMin + negHealthMax;
		health.value += posHealth * Time.deltaTime;
		if(posHealth > 0 && poison.value < 0)
		{
			poison.value += posHealth * Time.deltaTime;
		}
		if (posHealth == 0 && health.value < -50)
		{
			health.value += 0.5f * Time.deltaTime;
		}

		float heat = 0;
		int woolSizeIndex = (int)woolSize;
		// Heat gain comes from a table indexed by the wool size enum's integer. Night loss is
		// lerped from the full heatDecreaseAtNightPerSecond at dayTimeValue 0 down to none at 1.
		heat += HeatSheepValue.heatByWoolsize[woolSizeIndex];

		heat -= Mathf.Lerp(heatDecreaseAtNightPerSecond, 0, DayController.dayTimeValue);
		this.heat.value += heat * Time.deltaTime;

		float energy = 0;
		// At dayTimeValue 0.5 this is -(0.5+0.1)/2 = -0.3 per second. A baby gets -0.375, and both
		// are then scaled by energyFactor.
		energy -= Mathf.Lerp(energyDecreaseAtNightPerSecond, energyDecreaseAtDayPerSecond, DayController.dayTimeValue);
        if(IsBaby())
            energy *= 1.25f;
		this.energy.value += energyFactor * energy * Time.deltaTime;

		float loveFactor = Time.deltaTime * 0.25f;
		// Decays love toward 0 at 0.25 per second. It skips the step when |love| is no larger than
		// the step, to avoid overshooting, and when dt is zero.
		if(Mathf.Abs(love.value) > loveFactor && loveFactor > 0)
		{
			love.value -= Mathf.Sign(love.value) * loveFactor;
		}

		if(!mThoughtBubbleProhibited && mostCriticalToUpdate.value < -50 && !mostCriticalToUpdate.hasAttentionSlot)
		{
			// If another value already holds attention, only a need below -60 may compete for the
			// slot.
			if(attentionValue == null || mostCriticalToUpdate.value < -60)
				RequestAttentionSlot(mostCriticalToUpdate);
		}

        moodBonusFalling += moodBonusRecoveryFalling * Time.deltaTime;
        moodBonusFalling = Mathf.Clamp(moodBonusFalling, 0, MOOD_BONUS_FALLING);
        moodBonusRolling += moodBonusRecoveryRolling * Time.deltaTime;
        moodBonusRolling = Mathf.Clamp(moodBonusRolling, 0, MOOD_BONUS_ROLLING);

		mLifeTime += Time.deltaTime;

		if(TutorialSystem.GetInstance().GetTutorialState<TutorialCampfire>() == Tutorial.TutorialState.kStateAvailable)
			statisticsLifeTime = GlobalGameObjects.DayController.maxTutorialDayTime * GlobalGameObjects.DayController.dayDuration;
		else
			statisticsLifeTime += Time.deltaTime;

		// This runs every frame while health is -80 or lower. The mSheepIsAboutToDie guard keeps
		// repeat coroutines from acting.
		if(health.value <= -80)
		{
			StartCoroutine(KillSheep());
		}
	}
	public SheepValue[] GetSheepValues()
	{
		return mSheepValues;
	}

	public bool IsAboutToDie()
	{
		return mSheepIsAboutToDie;
	}

	/// <summary>
	/// After the end of the frame, polls every 2 seconds until the current state can be aborted.
	/// Health rising above -80 during that wait cancels the death. If the state is abortable at
	/// once, the dying plan starts without checking health again.
	/// </summary>
	private IEnumerator KillSheep()
	{
		if(IsAboutToDie())
			yield break;

		mSheepIsAboutToDie = true;

		yield return new WaitForEndOfFrame();

		// last chance to survive
		// wait until ongoing task is aborted or finished
		SheepStateMachine stateMachine = GetComponent<SheepStateMachine>();
		while(stateMachine.GetCurrentState() != null && !stateMachine.GetCurrentState().CanBeAborted(ISheepState.AbortType.kAbortByState))
		{
			yield return new WaitForSeconds(2);

			if(health.value > -80)
			{// too late to give up?
				mSheepIsAboutToDie = false;
				yield break;
			}
		}

		PlanController pc = GetComponent<PlanController>();
		pc.StartNewPlanWithState(typeof(StateDying));
	}

	private void RequestAttentionSlot(SheepValue sheepValue)
	{
		// The second argument marks the request as urgent when the value is below -60. The flock
		// manager decides whether to grant the slot.
		sheepValue.hasAttentionSlot = mFlockManager.RequestSlot(this, sheepValue.value < -60);
		if(sheepValue.hasAttentionSlot)
		{
			if(attentionValue != null)
				ReleaseAttentionSlot(attentionValue);

			this.attentionValue = sheepValue;

			CreateThoughtBubble(sheepValue.ThoughtBubbleSprite);

			if(sheepValue.tutorialType != null)
				TutorialSystem.GetInstance().ShowTutorial(sheepValue.tutorialType, gameObject);
            // The long-press tutorial is skipped for energy and love needs.
            if(sheepValue.need != Needs.kEnergy && sheepValue.need != Needs.kLove)
                TutorialSystem.GetInstance().ShowTutorial<TutorialLongpressSheep>(gameObject);
		}
	}

	private void ReleaseAttentionSlot(SheepValue sheepValue)
	{
		// Always frees the manager slot, even when sheepValue is null.
		mFlockManager.ReleaseSlot(this);

		if(sheepValue != null)
		{
			sheepValue.hasAttentionSlot = false;
			// A need that rose during this frame counts as resolved and adds 25 to mood. It also
			// adds 15 to health, but only when health is below -60.
			if(sheepValue.valueInLastFrame < sheepValue.value)
			{
				if(health.value < -60)
				{
					health.value += FlockSheep.HEALTH_BONUS_NEEDRESOLVED;
				}
				mood += FlockSheep.MOOD_BONUS_NEEDRESOLVED;
			}
		}

		this.attentionValue = null;

		if (mThoughtBubble != null)
		{
			Destroy(mThoughtBubble.gameObject);
		}
	}

    private void CreateThoughtBubble(Sprite sprite)
    {
        GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/prefab_thoughtBubble");
        GameObject thoughtBubble = Instantiate(prefab, transform.position, Quaternion.Euler(12, 0, 0)) as GameObject;
        // Parents the bubble under the scene object named "sheep", not under this sheep.
        // UpdateThoughtBubble moves it to the head instead.
        thoughtBubble.transform.parent = GameObject.Find("sheep").transform;
        mThoughtBubble = thoughtBubble.GetComponent<ThoughtBubble>();
        mThoughtBubble.Init(sprite);

        mThoughtBubbleAllowed = true;
        // The bubble is visible at once only if this object's ISheepState allows it. Otherwise the
        // bubble is rechecked after 2 seconds.
        ISheepState state = this.GetComponent<ISheepState>();
        if(state != null)
            mThoughtBubbleAllowed = state.AllowThoughtBubble();

        if(mThoughtBubbleAllowed)
        {
            mThoughtBubble.Show();
            mThoughtBubbleTimer = 10;
        }
        else
        {
            mThoughtBubbleTimer = 2;
        }
        StartCoroutine(UpdateThoughtBubble());
    }

    /// <summary>
    /// Runs every frame until the bubble is destroyed, keeping it on the head and mirroring the
    /// sheep's flip. The cycle is 10 seconds visible, then 15 to 20 seconds hidden, then shown
    /// again if allowed, or rechecked every 2 seconds if not.
    /// </summary>
    private IEnumerator UpdateThoughtBubble()
    {
        while(mThoughtBubble != null)
        {
            mThoughtBubble.SetPosition(mSheepPartHead.transform.position);
            mThoughtBubble.SetFlip(transform.localScale.x < 0);

            bool alarm = false;
            if (attentionValue != null)
            {
                // An alarm is raised when the attention need drains health and health is -50 or
                // lower.
                if (attentionValue.healthChange < 0 && health.value <= -50)
                {
                    if (!alarm)
                    {
                        alarm = true;
                        mThoughtBubble.SetAlarm(alarm);
                    }
                }
                else if (alarm)
                {
                    if (health.value > -50)
                    {
                        alarm = false;
                        mThoughtBubble.SetAlarm(alarm);
                    }
                }
            }

			mThoughtBubbleTimer -= Time.deltaTime;
			if(mThoughtBubbleTimer <= 0)
			{
				if(mThoughtBubble.IsVisible())
				{
					// hides thought bubble
                    if(alarm)
                    {
                        mThoughtBubbleTimer = 2;
                    }
                    else
                    {
                        mThoughtBubble.Hide();
                        mThoughtBubbleTimer = UnityEngine.Random.Range(15f, 20f);
                    }
				}
                else if(!mThoughtBubble.IsVisible() && mThoughtBubbleAllowed)
				{
                    mThoughtBubble.Show();
                    mThoughtBubbleTimer = 10;
				}
                else
                {
                    mThoughtBubbleTimer = 2;
                }
			}

			yield return null;
		}

		yield return null;
	}

	public void SetThoughtBubbleForbidden(bool isForbidden)
	{
		mThoughtBubbleProhibited = isForbidden;
        // Drops the current attention slot whether the flag is being set or cleared.
        if (attentionValue != null)
        {
            ReleaseAttentionSlot(attentionValue);
        }
	}

    public void SetThoughtBubbleVisibilty(bool visible)
    {
        mThoughtBubbleAllowed = visible;
        if(!mThoughtBubbleAllowed)
        {
            // Cuts the timer to at most half a second so that a visible bubble hides almost
            // immediately.
            mThoughtBubbleTimer = Mathf.Min(mThoughtBubbleTimer, 0.5f);
        }
    }

	private List<Helper.SortingHelper> sortingHelper = new List<Helper.SortingHelper>();
    /// <summary>
    /// Collects important values below limit with priority floor(value)*2, so a food value of -30.5
    /// becomes -62. Wool sizes above index 2 add kWool at -10 per index, so index 4 gives -40. The
    /// list is ordered by SortingHelper's comparison, each value field is cast back to Needs, and
    /// the method returns null when nothing qualifies.
    /// </summary>
    public List<Needs> GetNeedsByImportance(float limit = 0)
    {
		sortingHelper.Clear();
		for (int i = 0; i < mSheepValues.Length; i++)
        {
            SheepValue value = mSheepValues[i];
			if(value != null && value.IsImportant() && value.value < limit)
				sortingHelper.Add(new Helper.SortingHelper(Mathf.FloorToInt(value.value) * 2, value.need));
        }

        if(mWoolSizeController != null)
        {
            int woolSizeValue = (int)mWoolSizeController.GetWoolSize();
            if(woolSizeValue > 2) // sheeps with small wool are less likely to want to become sheared
            {
                int potentialSliceValue = (-10) * woolSizeValue;
                if (potentialSliceValue < limit)
                    sortingHelper.Add(new Helper.SortingHelper(potentialSliceValue, Needs.kWool));
            }
        }

		if(sortingHelper.Count > 0)
		{
			sortingHelper.Sort();
			return sortingHelper.Select(x => (Needs)(int)x.value).ToList();
		}

		return null;
    }

	public Tombstone.CauseOfDeath GetCauseOfDeath()
	{
		if(wasKilledByFlash)
			return Tombstone.CauseOfDeath.kLightning;

		// Picks the lowest of food, water, poison and heat. Ties keep the earlier one, and
		// starvation is the default. Example: food -90 and water -95 give dehydration.
		float minRating = float.MaxValue;
		Tombstone.CauseOfDeath reason = Tombstone.CauseOfDeath.kStarvation;
		if(food.value  < minRating)
		{
			minRating = food.value;
			reason = Tombstone.CauseOfDeath.kStarvation;
		}
		if(water.value  < minRating)
		{
			minRating = water.value;
			reason = Tombstone.CauseOfDeath.kDehydration;
		}
		if(poison.value  < minRating)
		{
			minRating = poison.value;
			reason = Tombstone.CauseOfDeath.kPoisoning;
		}
		if(heat.value  < minRating)
		{
			minRating = heat.value;
			reason = Tombstone.CauseOfDeath.kHypothermia;
		}
		return reason;
	}

	public bool CanSpawnHappyStar()
	{
		float minNeed = -50;
		// Love and play are not checked. Every other need must be at least -50 and mood above 50.
		return (mood > 50) && (food.value >= minNeed) && (water.value >= minNeed) && (heat.value >= minNeed) && (energy.value >= minNeed) && (poison.value >= minNeed) && (health.value >= minNeed);
	}

	public bool HasNeeds()
	{
		float minNeed = -50;
        // Unlike CanSpawnHappyStar, love counts here. Play does not.
        return (food.value < minNeed) || (water.value < minNeed) || (love.value < minNeed) || (heat.value < minNeed) || (energy.value < minNeed) || (poison.value < minNeed) || (health.value < minNeed);
	}

    public void StopDecreasingValues()
    {
        decreaseValues = false;
    }

    public void StartDecreasingValues()
    {
        decreaseValues = true;
    }

	public float GetLifeTime()
	{
		return mLifeTime;
	}

    /// <summary>
    /// The attention slot is released only when a bubble object still exists.
    /// </summary>
    public void Reset()
    {
		foreach(var sheepValue in mSheepValues)
			sheepValue.Reset();

		gameObject.GetComponent<BaseAnimationController>().HandleEffects();
		mSheepIsAboutToDie = false;
		mLifeTime = 0;
        statisticsLifeTime = 0;
		wasKilledByFlash = false;

        if (mThoughtBubble != null)
        {
            ReleaseAttentionSlot(attentionValue);
        }
    }

    private void OnDisable()
    {
        if (mThoughtBubble != null)
        {
            ReleaseAttentionSlot(attentionValue);
        }
    }

	public void OnActivated()
	{
		// Gender must be chosen before the name, because the unique name depends on it. Assigning
		// it also fires OnGenderChanged.
		gender = GlobalGameObjects.FlockManager.DecideGender();
		Name = GlobalGameObjects.FlockManager.GetUniqueSheepName(gender);
		this.wool = 0;
		this.mood = 0;

        if(mFlockManager != null)
            mFlockManager.RegisterSheep(this);
	}

	public void OnDeactivated()
	{
		if (mThoughtBubble != null)
		{
			Destroy(mThoughtBubble);
		}
		Reset();
	}

	/// <summary>
	/// Only babies are affected. The forced lifetime is followed by a grow-up plan.
	/// </summary>
	public void GrowUp()
	{
		if(IsBaby())
		{
			mLifeTime = BABY_TIME_UNTIL_GROW_UP;
			PlanController pc = GetComponent<PlanController>();
			pc.StartNewPlanWithState(typeof(StateGrowUpBaby));
		}
	}

	public void OnCreated()
	{
	}

	public int GetPoolPriority()
	{
		return 2;
	}
}
