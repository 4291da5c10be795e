/*
 * A tappable tombstone that keeps a dead sheep's data (name, cause of death, hat, colour, wool
 * size, gender, lifetime) as save-game values and lets the player pay gems to bring the sheep
 * back. Tapping runs AskForRevive, whose confirm callback PayForRevive checks and spends the
 * stored cost and then calls StartResurrection. StartResurrection takes a pooled adult sheep,
 * forces it into a revive state and starts the ReviveSheep coroutine, which spawns the beam,
 * copies the stored data onto the sheep and attaches a Die component here. OnCreated must run
 * before any revive, since it is the only place that assigns mInputHandler. Init registers the
 * tombstone with ActivateOnTap, and OnDeactivated unregisters it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using galrerel;

public class Tombstone : MonoBehaviour, IActivatableOnTap, IPoolable, ISavegameSerializeable
{
	public enum CauseOfDeath
	{
		kStarvation = 0,
		kDehydration = 1,
		kLightning = 2,
		kPoisoning = 3,
		kHypothermia = 4
	}

	/// <summary>
	/// A value of -1 means no pool variation; OnLoad and OnDeactivated skip the manager for
	/// negative values.
	/// </summary>
	private int _poolVariation = -1;

	private bool _isSpecial;

	private string _sheepName;

	private int _sheepIconOnTomb;

	private FlockSheep.SheepGender _sheepGender;

	private float _statisticsLifetime;

	private HatSpriteProvider.Hat _sheepHat;

	private SheepColor _sheepColor;

	public AnimatedSprite.HatType _hatType;

	private int _woolSize;

	/// <summary>
	/// Kept as a plain int; Init uses it directly as an index into the manager's deathIcons.
	/// </summary>
	public int causeOfDeath;

	/// <summary>
	/// Guards the one-time setup in Init; OnActivated clears it so a reused object sets up again.
	/// </summary>
	private bool mInitialized;

	private SpriteRenderer mDeathRenderer;

	private SpriteRenderer mSheepRenderer;

	/// <summary>
	/// Set by AskForRevive and read by PayForRevive, so the prompt must have been shown before
	/// payment runs.
	/// </summary>
	private List<ShopItem.CurrencyPrices> mReviveCosts;

	public bool isFirstStart;

	private Die dieAction;

	private GameObject resurrectionBeam;

	private ModularInputHandler mInputHandler;

	private ShadowMeshGenerator mShadowGenerator;

	/// <summary>
	/// Set when ReviveSheep starts and cleared by Init's one-time setup; while true, Update shrinks
	/// the shadow.
	/// </summary>
	private bool mResurrecting;

	[SaveGameValue]
	public int poolVariation
	{
		get
		{
			return _poolVariation;
		}
		set
		{
			_poolVariation = value;
		}
	}

	[SaveGameValue]
	public bool isSpecial
	{
		get
		{
			return _isSpecial;
		}
		set
		{
			_isSpecial = value;
		}
	}

	[SaveGameValue]
	public string sheepName
	{
		get
		{
			return _sheepName;
		}
		set
		{
			_sheepName = value;
		}
	}

	[SaveGameValue]
	public int sheepIconOnTomb
	{
		get
		{
			return _sheepIconOnTomb;
		}
		set
		{
			_sheepIconOnTomb = value;
		}
	}

	[SaveGameValue]
	public int _saveSheepGender
	{
		get
		{
			return (int)_sheepGender;
		}
		set
		{
			_sheepGender = (FlockSheep.SheepGender)value;
		}
	}

	[SaveGameValue]
	public float _saveStatisticsLifetime
	{
		get
		{
			return _statisticsLifetime;
		}
		set
		{
			_statisticsLifetime = value;
		}
	}

	[SaveGameValue]
	public int _saveSheepHat
	{
		get
		{
			return (int)_sheepHat;
		}
		set
		{
			_sheepHat = (HatSpriteProvider.Hat)value;
		}
	}

	[SaveGameValue]
	public int _saveSheepColor
	{
		get
		{
			return (int)_sheepColor;
		}
		set
		{
			_sheepColor = (SheepColor)value;
		}
	}

	[SaveGameValue]
	public int hatType
	{
		get
		{
			return (int)_hatType;
		}
		set
		{
			_hatType = (AnimatedSprite.HatType)value;
		}
	}

	[SaveGameValue]
	public int woolSize
	{
		get
		{
			return _woolSize;
		}
		set
		{
			_woolSize = value;
		}
	}

	[SaveGameValue]
	public int _saveCauseOfDeath
	{
		get
		{
			return causeOfDeath;
		}
		set
		{
			causeOfDeath = value;
		}
	}

	/// <summary>
	/// The data fields are overwritten on every call. Icon sprites, tap registration, the shadow
	/// refresh and placement happen only while mInitialized is false. For example, cod 2 shows
	/// deathIcons[2] and sheepIcon 0 shows sheepIcons[0].
	/// </summary>
	public void Init(int cod, string name, int sheepIcon, int variation, bool special, int woolSize, HatSpriteProvider.Hat hat, AnimatedSprite.HatType hatType, SheepColor color, FlockSheep.SheepGender gender, float statisticsLifetime, Vector3? position)
	{
		poolVariation = variation;
		isSpecial = special;
		sheepName = name;
		causeOfDeath = cod;
		_sheepHat = hat;
		_hatType = hatType;
		_sheepColor = color;
		_sheepGender = gender;
		_woolSize = woolSize;
		_statisticsLifetime = statisticsLifetime;
		if (!mInitialized)
		{
			mInitialized = true;
			GetComponent<ActivateOnTap>().RegisterActivatable(this);
			// Renderers are found by child object name, including inactive children; each name
			// must exist, or indexing the empty result throws.
			mDeathRenderer = (from x in GetComponentsInChildren<SpriteRenderer>(true)
				where x.gameObject.name == "death.png"
				select x).ToArray()[0];
			mDeathRenderer.sprite = GlobalGameObjects.TombstoneManager.deathIcons[cod];
			mSheepRenderer = (from x in GetComponentsInChildren<SpriteRenderer>(true)
				where x.gameObject.name == "sheep.png"
				select x).ToArray()[0];
			mSheepRenderer.sprite = GlobalGameObjects.TombstoneManager.sheepIcons[sheepIcon];
			mShadowGenerator = GetComponent<ShadowMeshGenerator>();
			mShadowGenerator.SetDirty();
			mResurrecting = false;
			// Only a given position triggers placement, and OnLoad passes null, so loading never
			// relocates the tombstone.
			if (position.HasValue)
			{
				StartCoroutine(PlaceObject(position.Value));
			}
		}
	}

	private void Start()
	{
		// Scale is reset to one only when isFirstStart is unset; otherwise the current scale is
		// left as it is.
		if (!isFirstStart)
		{
			transform.localScale = Vector3.one;
		}
	}

	private void AskForRevive()
	{
		// If the flock is full, no price is set and the too-many-sheep popup shows instead.
		// Otherwise the cost is fixed at 25 gems, the title uses the localized name in upper case,
		// the text depends on gender, and cancel does nothing.
		if (GlobalGameObjects.FlockManager.IsNewSheepAllowed())
		{
			List<ShopItem.CurrencyPrices> prices = new List<ShopItem.CurrencyPrices>();
			prices.Add(new ShopItem.CurrencyPrices(Resource.Gem, 25));
			mReviveCosts = prices;
			PopupQueue.PopupYesNoPriceTextParameters popupYesNoPriceTextParameters = new PopupQueue.PopupYesNoPriceTextParameters();
			popupYesNoPriceTextParameters.CallbackCancel = null;
			popupYesNoPriceTextParameters.CallbackConfirm = PayForRevive;
			popupYesNoPriceTextParameters.Prices = prices.ToArray();
			popupYesNoPriceTextParameters.FlockSizeVisibility = PopupQueue.Visibility.kShow;
			popupYesNoPriceTextParameters.Title = galrerel.Language.GetStringWithParams("T_TOMBSTONE_HEADLINE", "name", galrerel.Language.Get(sheepName).ToUpper());
			if (_sheepGender == FlockSheep.SheepGender.Male)
			{
				popupYesNoPriceTextParameters.Text = galrerel.Language.Get("T_TOMBSTONE_MALE");
			}
			else
			{
				popupYesNoPriceTextParameters.Text = galrerel.Language.Get("T_TOMBSTONE_FEMALE");
			}
			GoogleAnalyticsHandler.LogView("REVIVE_POPUP");
			PopupQueue.CreatePopup<PopupYesNoPriceText>(popupYesNoPriceTextParameters);
		}
		else
		{
			GlobalGameObjects.FlockManager.ShowTooManySheepPopup();
		}
	}

	private void PayForRevive()
	{
		bool canAfford = true;
		for (int i = 0; i < mReviveCosts.Count; i++)
		{
			// With &=, canAfford stays true only if every price is covered, and nothing is spent
			// until all checks pass.
			canAfford &= GlobalGameObjects.ResourceManager.HasResource(mReviveCosts[i].resource, mReviveCosts[i].amount);
		}
		if (canAfford)
		{
			for (int j = 0; j < mReviveCosts.Count; j++)
			{
				GlobalGameObjects.ResourceManager.UseResource(mReviveCosts[j].resource, mReviveCosts[j].amount);
			}
			StartResurrection();
			return;
		}
		ShopItem.CurrencyPrices[] missingResources = ResourceManager.GetMissingResources(mReviveCosts);
		bool onlyGemsMissing = true;
		for (int k = 0; k < missingResources.Length; k++)
		{
			// This is also true when nothing is reported missing.
			onlyGemsMissing &= missingResources[k].resource == Resource.Gem;
		}
		if (onlyGemsMissing)
		{
			// Both cancel and success of the gem popup reopen the revive prompt, so the player
			// must confirm again.
			PopupQueue.CreatePopup<PopupGems>(new PopupQueue.PopupGemsParameters
			{
				CallbackCancel = delegate
				{
					AskForRevive();
				},
				CallbackSuccess = delegate
				{
					AskForRevive();
				},
				AddBackgroundPlane = true,
				ShopVisibility = PopupQueue.Visibility.kHide,
				ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
			});
		}
		else
		{
			// The gem price is the gem cost of the missing resources plus 25, and paying it starts
			// the resurrection directly.
			ResourceManager.CreatePayWithGemsPopup(StartResurrection, null, ResourceManager.GetGemCostForMissingResources(missingResources.ToList()) + 25, missingResources);
		}
	}

	private void StartResurrection()
	{
		// Input is released and blocked so no further taps reach the tombstone during the revive;
		// OnActivated lifts the block.
		mInputHandler.ReleaseAllInputs(false);
		mInputHandler.BlockInput(true);
		PlaceableObject placeableObject = GetComponent<PlaceableObject>();
		placeableObject.SetObjectHighlighting(false);
		SaveGameObjectPool saveGameObjectPool = GetComponent<SaveGameObjectPool>();
		// Clears the save flag on SaveGameObjectPool before the sheep appears.
		saveGameObjectPool.save = false;
		GameObject sheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepAdult);
		SheepStateMachine stateMachine = sheep.GetComponent<SheepStateMachine>();
		StateRevive stateRevive = sheep.AddComponent<StateRevive>();
		stateRevive.groundPosition = base.transform.position;
		// The revive state gets the tombstone's position as its ground position before being
		// forced, so the sheep starts there.
		stateMachine.ForceState(stateRevive);
		StartCoroutine(ReviveSheep(sheep));
	}

	private IEnumerator ReviveSheep(GameObject sheep)
	{
		// The timeline from here is: beam at 0 s, sheep data and Die at 0.75 s, tombstone effect
		// at 0.875 s, challenge progress and beam hand-off at 1.375 s, and the revive state ends
		// at 1.875 s.
		mResurrecting = true;
		// The beam stands on the ground height below the tombstone, not at its own y.
		Vector3 instantiatePosition = new Vector3(base.transform.position.x, GlobalGameObjects.WorldGenerator.GetGroundHeight(base.transform.position), base.transform.position.z);
		resurrectionBeam = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropResurrection, 0, false, true, instantiatePosition);
		resurrectionBeam.GetComponent<Animator>().Play("ResurrectionAppear");
		yield return new WaitForSeconds(0.75f);
		SetupSheep(sheep);
		dieAction = base.gameObject.AddComponent<Die>();
		// With these values, Die waits 5.75 s and then runs for 0.3 s.
		dieAction.delay = 5.75f;
		dieAction.duration = 0.3f;
		yield return new WaitForSeconds(0.125f);
		GameObject beamEnd = UnityEngine.Object.Instantiate(GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/tombstone/pref_TombstoneFX"));
		beamEnd.transform.position = base.transform.position;
		// The beam destroys this effect along with itself in its CleanUp.
		resurrectionBeam.GetComponent<ResurrectionBeam>().tombstoneFx = beamEnd;
		yield return new WaitForSeconds(0.5f);
		GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.Gem, "revive", 25L);
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeReviveSheep>(1, true, ItemEnum.PlaceHolder, base.transform.position + Checkmark.OFFSET_SHEEP);
		// Handing the sheep to the beam starts the beam's per-frame darkening of it.
		resurrectionBeam.GetComponent<ResurrectionBeam>().sheep = sheep;
		yield return new WaitForSeconds(0.5f);
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeNewSheep>(1, true);
		if (_sheepColor == SheepColor.kBlack)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBlackSheep>(1, true);
		}
		SheepStateMachine stateMachine = sheep.GetComponent<SheepStateMachine>();
		// The state is stopped only if the sheep is still in the revive state that
		// StartResurrection forced.
		StateRevive stateRevive = stateMachine.GetCurrentState() as StateRevive;
		if (stateRevive != null)
		{
			stateRevive.StopState();
		}
	}

	private void SetupSheep(GameObject sheep)
	{
		// Copies the stored data onto the pooled sheep; the hat is set only when a
		// SheepAnimationController is present.
		FlockSheep flockSheep = sheep.GetComponent<FlockSheep>();
		flockSheep.gender = _sheepGender;
		flockSheep.Name = sheepName;
		flockSheep.statisticsLifeTime = _statisticsLifetime;
		sheep.GetComponent<WoolSizeController>().SetWoolSize((WoolSizeController.WoolSize)woolSize, false);
		SheepAnimationController animationController = sheep.GetComponent<SheepAnimationController>();
		if (animationController != null)
		{
			animationController.SetHatSprite(_sheepHat, _hatType);
		}
		sheep.GetComponent<BaseAnimationController>().SetSheepColor(_sheepColor, true);
	}

	private IEnumerator PlaceObject(Vector3 location)
	{
		// Waits one frame, then tries up to 25 random spots around the location on a radius that
		// grows with each try. A spot is kept once every collider overlapping it is tagged Sheep.
		// If all tries fail, the last spot is used anyway.
		yield return null;
		Vector2 size = GetComponent<PlaceableObjectData>().size;
		float maxSize = Mathf.Max(size.x, size.y) * 2f;
		int tries = 0;
		int maxTries = 25;
		bool hasValidTarget = false;
		Vector3 targetPosition = location;
		do
		{
			// The radius is tries / 25 * 5: the first try uses the exact location, try 10 uses 2,
			// and the last try uses 4.8.
			float radius = (float)tries / (float)maxTries * 5f;
			float angle = UnityEngine.Random.value * (float)Math.PI * 2f;
			targetPosition = location + new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
			// Clamped to 1 unit inside the world bounds; the bounds' y component limits world z.
			targetPosition.x = Mathf.Clamp(targetPosition.x, GlobalGameObjects.WorldConstraints.worldMin.x + 1f, GlobalGameObjects.WorldConstraints.worldMax.x - 1f);
			targetPosition.z = Mathf.Clamp(targetPosition.z, GlobalGameObjects.WorldConstraints.worldMin.y + 1f, GlobalGameObjects.WorldConstraints.worldMax.y - 1f);
			targetPosition.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(targetPosition);
			// The check radius is twice the larger footprint side, so a 1 by 3 footprint checks a
			// radius of 6.
			Collider[] overlaps = Physics.OverlapSphere(targetPosition, maxSize, LayerMask.GetMask("CollisionObject3D", "CollideWithSheep"));
			hasValidTarget = true;
			for (int i = 0; i < overlaps.Length && hasValidTarget; i++)
			{
				if (!overlaps[i].CompareTag("Sheep"))
				{
					hasValidTarget = false;
				}
			}
			tries++;
		}
		while (tries < maxTries && !hasValidTarget);
		base.transform.position = targetPosition;
	}

	private void Update()
	{
		if (mResurrecting)
		{
			// The shadow is multiplied by the clamped x scale every frame, so at scale 0.5 it
			// halves each frame, and at scale 1 or more it stays the same.
			mShadowGenerator.shadowSize *= Mathf.Clamp01(base.transform.localScale.x);
			mShadowGenerator.SetDirty();
		}
	}

	public void OnLoad()
	{
		// Marks this variation as used again in the manager before Init rebuilds the visuals from
		// the saved fields.
		if (poolVariation >= 0)
		{
			GlobalGameObjects.TombstoneManager.SetVariationUsed(poolVariation, true, isSpecial);
		}
		Init(causeOfDeath, sheepName, sheepIconOnTomb, poolVariation, isSpecial, woolSize, _sheepHat, _hatType, _sheepColor, _sheepGender, _statisticsLifetime, null);
	}

	public void OnActivated()
	{
		// Lets the next Init redo the one-time setup and lifts the input block set by
		// StartResurrection.
		mInitialized = false;
		mInputHandler.BlockInput(false);
	}

	public void OnDeactivated()
	{
		// Undoes the registration made in Init and frees the variation that OnLoad marked as used.
		GetComponent<ActivateOnTap>().UnregisterActivatable(this);
		if (poolVariation >= 0)
		{
			GlobalGameObjects.TombstoneManager.SetVariationUsed(poolVariation, false, isSpecial);
		}
	}

	public void OnCreated()
	{
		mInputHandler = GetComponent<ModularInputHandler>();
	}

	public int GetPoolPriority()
	{
		return 1;
	}

	public int GetPriority()
	{
		return 0;
	}

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// Nothing happens on tap begin; the revive prompt opens only on tap success.
		return false;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUpActivatedByInputMethod, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		AskForRevive();
		return true;
	}

	public bool ReceiveHitEvents()
	{
		return true;
	}
}
