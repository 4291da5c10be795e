/*
 * Exposes a sheep's saved state as properties marked SaveGameValue. Each getter reads a sibling
 * component on the same GameObject, and each setter writes back into it. Stat setters copy fields
 * into the FlockSheep's existing value objects. Wool color, hat and wool size are applied by
 * coroutines after a one-frame wait. The running plan is restarted only once the save game manager
 * reports that loading has finished. SaveLoadSheepComponent adds wool size to the same set.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Saves/Loads Baby Sheep related values.
/// </summary>
public class SaveLoadLanneRixComponent : MonoBehaviour, ISavegameSerializeable
{
	/// <summary>
	/// Cached FlockSheep of this GameObject, filled by GetFlockSheepComponent on first use; read it
	/// only after that call.
	/// </summary>
	protected FlockSheep mFlockSheep = null;
	
	/// <summary>
	/// Gates the hat coroutines; this class never sets it to true, so each hat setter starts its
	/// own SetSheepHatDelayed.
	/// </summary>
	private bool mHatLoading;
	/// <summary>
	/// Hat and hat type are buffered here because SetSheepHatDelayed reads both only after its
	/// one-frame wait, so setting both properties in the same frame applies them as one pair.
	/// </summary>
	private HatSpriteProvider.Hat mCurrentHat;
	private AnimatedSprite.HatType mCurrentHatType;

	[SaveGameValue]
	public Vector3 SheepPosition
	{
		get { return transform.position; }
		set { transform.position = value; }
	}
	
	[SaveGameValue]
	public string SheepName
	{
		get
		{
			return GetComponent<SheepNameDisplay>().Name;
		}
		set
		{
			SheepNameDisplay component = GetComponent<SheepNameDisplay>();
			component.Name = value;
		}
	}

	/// <summary>
	/// Age of the sheep.
	/// </summary>
	[SaveGameValue]
	public float SheepAge
	{
		// Age is stored as the FlockSheep lifetime statistic, fetched through GetComponent rather
		// than the cached mFlockSheep.
		get { return GetComponent<FlockSheep>().statisticsLifeTime; }
		set { GetComponent<FlockSheep>().statisticsLifeTime = value; }
	}
	
	[SaveGameValue]
	public SheepColor WoolColor
	{
		get
		{
			BaseAnimationController animComponent = GetComponent<BaseAnimationController>();
			return animComponent.GetWoolColorType();
		}
		
		set
		{
			// The color is applied a frame later by SetSheepColorDelayed, so reading WoolColor in
			// the same frame still returns the old color.
			StartCoroutine(SetSheepColorDelayed(value));
		}
	}
	
	[SaveGameValue]
	public FlockSheep.SheepGender Gender
	{
		get
		{
			GetFlockSheepComponent();
			return mFlockSheep.gender;
		}
		
		set
		{
			GetFlockSheepComponent();
			mFlockSheep.gender = value;
		}
	}

	[SaveGameValue]
	public CriticalSheepValue foodValue
	{
		get
		{
			GetFlockSheepComponent();
			return mFlockSheep.food;
		}
		
		set
		{
			GetFlockSheepComponent();
			// The saved object's fields are copied into the FlockSheep's own food value instead of
			// replacing it: the level goes through setValue, and the rate, target and health, mood
			// and wool effects are copied directly. The water, health, love, heat, sleep and
			// poison setters follow the same pattern.
			mFlockSheep.food.setValue(value.value);
			mFlockSheep.food.valueChangeOverTime = value.valueChangeOverTime;
			mFlockSheep.food.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget;
			mFlockSheep.food.healthChange = value.healthChange;
			mFlockSheep.food.moodChange = value.moodChange;
			mFlockSheep.food.woolChange = value.woolChange;
		}
	}
	
	[SaveGameValue]
	public CriticalSheepValue waterValue
	{
		get
		{
			GetFlockSheepComponent();
			return mFlockSheep.water;
		}
		
		set
		{
			GetFlockSheepComponent();
			mFlockSheep.water.setValue(value.value);
			mFlockSheep.water.valueChangeOverTime = value.valueChangeOverTime;
			mFlockSheep.water.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget;
			mFlockSheep.water.healthChange = value.healthChange;
			mFlockSheep.water.moodChange = value.moodChange;
			mFlockSheep.water.woolChange = value.woolChange;
		}
	}
	
	[SaveGameValue]
	public SheepValue healthValue
	{
		get
		{
			GetFlockSheepComponent();
			return mFlockSheep.health;
		}
		
		set
		{
			GetFlockSheepComponent();
			mFlockSheep.health.setValue(value.value);
			mFlockSheep.health.valueChangeOverTime = value.valueChangeOverTime;
			mFlockSheep.health.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget;
			mFlockSheep.health.healthChange = value.healthChange;
			mFlockSheep.health.moodChange = value.moodChange;
			mFlockSheep.health.woolChange = value.woolChange;
		}
	}
	
	[SaveGameValue]
	public SheepValue loveValue
	{
		get
		{
			GetFlockSheepComponent();
			return mFlockSheep.love;
		}
		
		set
		{
			GetFlockSheepComponent();
			mFlockSheep.love.setValue(value.value);
			mFlockSheep.love.valueChangeOverTime = value.valueChangeOverTime;
			mFlockSheep.love.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget;
			mFlockSheep.love.healthChange = value.healthChange;
			mFlockSheep.love.moodChange = value.moodChange;
			mFlockSheep.love.woolChange = value.woolChange;
		}
	}
	
	[SaveGameValue]
	public HeatSheepValue heatValue
	{
		get
		{
			GetFlockSheepComponent();
			return mFlockSheep.heat;
		}
		
		set
		{
			GetFlockSheepComponent();
			mFlockSheep.heat.setValue(value.value);
			mFlockSheep.heat.valueChangeOverTime = value.valueChangeOverTime;
			mFlockSheep.heat.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget;
			mFlockSheep.heat.healthChange = value.healthChange;
			mFlockSheep.heat.moodChange = value.moodChange;
			mFlockSheep.heat.woolChange = value.woolChange;
		}
	}
	
	[SaveGameValue]
	public EnergySheepValue sleepValue
	{
		get
		{
			GetFlockSheepComponent();
			// sleepValue is backed by the FlockSheep energy value.
			return mFlockSheep.energy;
		}
		
		set
		{
			GetFlockSheepComponent();
			mFlockSheep.energy.setValue(value.value);
			mFlockSheep.energy.valueChangeOverTime = value.valueChangeOverTime;
			mFlockSheep.energy.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget;
			mFlockSheep.energy.healthChange = value.healthChange;
			mFlockSheep.energy.moodChange = value.moodChange;
			mFlockSheep.energy.woolChange = value.woolChange;
		}
	}
	
	[SaveGameValue]
	public PoisonSheepValue poisonValue
	{
		get
		{
			GetFlockSheepComponent();
			return mFlockSheep.poison;
		}
		
		set
		{
			GetFlockSheepComponent();
			mFlockSheep.poison.setValue(value.value);
			mFlockSheep.poison.valueChangeOverTime = value.valueChangeOverTime;
			mFlockSheep.poison.valueChangeOverTimeTarget = value.valueChangeOverTimeTarget;
			mFlockSheep.poison.healthChange = value.healthChange;
			mFlockSheep.poison.moodChange = value.moodChange;
			mFlockSheep.poison.woolChange = value.woolChange;
		}
	}
	
	[SaveGameValue]
	public float mood
	{
		get
		{
			GetFlockSheepComponent();
			return mFlockSheep.mood;
		}
		
		set
		{
			GetFlockSheepComponent();
			mFlockSheep.mood = value;
		}
	}
	
	[SaveGameValue]
	public float wool
	{
		get
		{
			GetFlockSheepComponent();
			return mFlockSheep.wool;
		}
		
		set
		{
			GetFlockSheepComponent();
			mFlockSheep.wool = value;
		}
	}
	
	[SaveGameValue]
	// type of current sheep plan in its plan controller
	public System.Type CurrentSheepPlan
	{
		get
		{
			PlanController planController = GetComponent<PlanController>();
			Plan plan = planController.GetCurrentPlan();
			
			// IsSubclassOf is false for PlanInteraction itself, so only derived interaction plans
			// are saved as PlanGuessIntention; an exact PlanInteraction keeps its own type.
			if(plan == null || plan.GetType().IsSubclassOf(typeof(PlanInteraction)))
			{
				//consider null plans or plans controlled by challenges to look like they were guessing
				return typeof(PlanGuessIntention);
			}
			else
			{
				return plan.GetType();
			}
		}
		
		set
		{
			// A null type or PlanSingleState starts no plan.
			if(value != null && value != typeof(PlanSingleState))
			{
				StartCoroutine(StartPlanDelayed(value));
			}
		}
	}
	
	[SaveGameValue]
	public HatSpriteProvider.Hat CurrentHat
	{
		get
		{
			BaseAnimationController animComponent = GetComponent<BaseAnimationController>();
			return animComponent.GetHatSprite();
		}
		
		set
		{
			mCurrentHat = value;

			if(mHatLoading == false)
			{
				StartCoroutine(SetSheepHatDelayed());
			}
		}
	}
	
	[SaveGameValue]
	public AnimatedSprite.HatType CurrentHatType
	{
		get
		{
			BaseAnimationController animComponent = GetComponent<BaseAnimationController>();
			return animComponent.GetHatType();
		}

		set
		{
			mCurrentHatType = value;

			if(mHatLoading == false)
			{
				StartCoroutine(SetSheepHatDelayed());
			}
		}
	}
	
	/// <summary>
	/// Calls GetComponent only while the cache is null; every stat property calls this first so
	/// mFlockSheep is set before use.
	/// </summary>
	private void GetFlockSheepComponent()
	{
		if(mFlockSheep == null)
		{
			mFlockSheep = GetComponent<FlockSheep>();
		}
	}
	
	private IEnumerator SetSheepColorDelayed(SheepColor woolColor)
	{
		//wait one frame as we need to make sure that this value is set AFTER the Awake() stage of the sheep
		yield return null;
		
		BaseAnimationController animController = GetComponent<BaseAnimationController>();
		animController.SetSheepColor(woolColor, true);
	}
	
	private IEnumerator StartPlanDelayed(System.Type planType)
	{
		// Polls once per frame, so a plan set early in the load starts only after loading
		// completes.
		while(GlobalGameObjects.SaveGameManager.FinishedLoading() == false)
		{
			yield return null;
		}
		
		// The plan starts only if a SheepStateMachine exists and has no current state, so a state
		// already set during loading is not replaced.
		SheepStateMachine ssm = GetComponent<SheepStateMachine>();
		
		//if the referenced state machine does not have an initialized state then start the plan
		if(ssm != null && ssm.GetCurrentState() == null)
		{
			PlanController pc = GetComponent<PlanController>();
			pc.StartNewPlan(planType, false);
		}
	}
	
	/// <summary>
	/// We must do hat changing delayed as we need to wait for the sheep to be animated before we can start changing the hat.
	/// </summary>
	private IEnumerator SetSheepHatDelayed()
	{
		//wait one frame as we need to make sure that this value is set AFTER the Awake() stage of the sheep
		yield return null;
		
		BaseAnimationController animController = GetComponent<BaseAnimationController>();
		animController.SetHatSprite(mCurrentHat, mCurrentHatType);
	}
	
	/// <summary>
	/// Required by ISavegameSerializeable; all restoring happens in the property setters and their
	/// coroutines.
	/// </summary>
	public void OnLoad() { }

}

/// <summary>
/// Adds the wool size from WoolSizeController to the base component's saved values.
/// </summary>
public class SaveLoadSheepComponent : SaveLoadLanneRixComponent
{

	[SaveGameValue]
	public WoolSizeController.WoolSize WoolSize
	{
		get
		{
			WoolSizeController wsc = GetComponent<WoolSizeController>();
			return wsc.GetWoolSize();
		}
		
		set
		{
			// Like wool color, the size is applied one frame late, with false passed as
			// SetWoolSize's second argument.
			StartCoroutine(SetWoolSizeDelayed(value));
		}
	}
	
	private IEnumerator SetWoolSizeDelayed(WoolSizeController.WoolSize ws)
	{
		yield return null;
		
		WoolSizeController wsc = GetComponent<WoolSizeController>();
		wsc.SetWoolSize(ws, false);
	}
}
