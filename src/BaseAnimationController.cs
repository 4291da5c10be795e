/*
 * Drives a sheep's sprite animation through a Unity Animator. Callers request an AnimationData
 * through PlayAnimation or ForcePlayAnimation. SetAnimation swaps it for a baby or hat variant
 * when one is mapped, starts any mapped sound, notifies listeners and effects, and stores the
 * state name as dirty. LateUpdate then plays or cross-fades that name on the base layer, and after
 * 0.2 seconds retries the requested animation if a different one is showing. Three static tables
 * built in the first Awake are shared by every instance, and Init must run before most members are
 * used. The class also handles wool colour, poison and love particles, the highlight mask, debug
 * save-game values that freeze a sheep on a saved clip, and achievement checks tied to activation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class BaseAnimationController : MonoBehaviour, Highlightable, IPoolable, ISavegameSerializeable
{
	/// <summary>
	/// When true, Init picks a random wool colour through GetRandomLook instead of resetting the
	/// hat sprite.
	/// </summary>
	public bool randomizeOnStart;
	/// <summary>
	/// InitializeMaterials assigns this material to every SheepSprite renderer among the children.
	/// </summary>
	public Material sharedMaterial;
	/// <summary>
	/// Set by SetAnimation and consumed once by LateUpdate, which then issues Play or CrossFade for
	/// mNextAnimationName.
	/// </summary>
	bool mDirty;
	/// <summary>
	/// False when the request was forced or the head is flipped, so LateUpdate snaps to the new
	/// state instead of blending.
	/// </summary>
	bool mNextAnimationShouldCrossfade;
	/// <summary>
	/// For babies, SetAnimation replaces adult animations through babyAnimationMapping, and ignores
	/// adult animations that have no mapping.
	/// </summary>
	public bool isBaby;

	public delegate void AnimationChangedDelegate(AnimationData oldData, AnimationData newData);
	/// <summary>
	/// Invoked with the old and new data before currentAnim is replaced, so the first argument is
	/// still the outgoing animation.
	/// </summary>
	public AnimationChangedDelegate animationChangedCallback;
	/// <summary>
	/// Starts at float.MaxValue until the first SetAnimation sets it to the clip duration;
	/// LateUpdate then decrements it every unfrozen frame.
	/// </summary>
	protected float mRemainingTimeInCurrentAnimation = float.MaxValue;
	protected float mAnimationSpeed = 1.0f;

	/// <summary>
	/// Saved clip and time for debug save games; OnLoad passes each time to Animator.Play as a
	/// normalized time.
	/// </summary>
	[UnityEngine.HideInInspector] public UnityEngine.AnimationClip editorAnimationClip;
	[UnityEngine.HideInInspector] public float editorAnimationTime;
	[UnityEngine.HideInInspector] public UnityEngine.AnimationClip editorHeadAnimationClip;
	[UnityEngine.HideInInspector] public float editorHeadAnimationTime;
	/// <summary>
	/// While set, LateUpdate returns early, so no animation switches or timers advance, and OnLoad
	/// restores the saved clips.
	/// </summary>
	[UnityEngine.HideInInspector] public bool freezeSheep;
	
	[DebugSaveGameValue]
	public string saveEditorAnimationClip {
		get {
			// Caches the first clip playing on the base layer; if nothing is playing, the last
			// cached clip name is returned instead.
			var clipInfo = mAnimator.GetCurrentAnimatorClipInfo(BASE_ANIMATION_LAYER);
			if(clipInfo.Length > 0) {
				editorAnimationClip = clipInfo[0].clip;
			}
			return (editorAnimationClip == null) ? string.Empty : editorAnimationClip.name;
		}
		// The setter only stores the name; OnLoad plays it later, and only when freezeSheep is
		// set.
		set { clipName = value;}
	}
	
	[DebugSaveGameValue]
	public string saveEditorHeadAnimationClip {
		get {
			// The head layer is read only while its weight is above zero; otherwise the previously
			// cached head clip is reported.
			if(mAnimator.GetLayerWeight(HEAD_ANIMATION_LAYER) > 0) {
				var clipInfo = mAnimator.GetCurrentAnimatorClipInfo(HEAD_ANIMATION_LAYER);
				if(clipInfo.Length > 0) {
					editorHeadAnimationClip = clipInfo[0].clip;
				}
			}
			return (editorHeadAnimationClip == null) ? string.Empty : editorHeadAnimationClip.name;
		}
		// Unlike the base clip, the head clip is played immediately on the head layer at its
		// default start time.
		set { GetComponent<Animator>().Play(value, HEAD_ANIMATION_LAYER);}
	}
	
	[DebugSaveGameValue]
	public float saveEditorAnimationTime {
		get { return editorAnimationTime;}
		set { editorAnimationTime = value;}
	}
	
	[DebugSaveGameValue]
	public float saveEditorHeadAnimationTime {
		get { return editorHeadAnimationTime;}
		set { editorHeadAnimationTime = value;}
	}
	
	[DebugSaveGameValue]
	public bool flipSheep {	
		// A negative x scale counts as flipped. Setting true asks the first SheepMover found in
		// the children to turn around; setting false does nothing.
		get { return transform.localScale.x < 0; }
		set {
			if (value) {
				SheepMover[] movers = GetComponentsInChildren<SheepMover>(true);
				if (movers.Length > 0)
					movers[0].TurnAround(true, true, null);
			}
		}
	}
	
	[DebugSaveGameValue]
	public bool saveFreezeSheep {
		get { return freezeSheep;}
		set { freezeSheep = value;}
	}


	/// <summary>
	/// Filled by the saveEditorAnimationClip setter and played by OnLoad.
	/// </summary>
	private string clipName = string.Empty;
	private string headClipName = string.Empty;
	
	/// <summary>
	/// The animation actually shown, after any baby or hat remap; mTargetAnim holds the requested
	/// one before the remap, and LateUpdate compares the two.
	/// </summary>
	public AnimationData currentAnim { get; protected set; }
	protected AnimationData mTargetAnim;
	/// <summary>
	/// Seconds since the last accepted SetAnimation; LateUpdate waits until this passes 0.2 before
	/// retrying mTargetAnim.
	/// </summary>
	protected float mAnimDuration;
	
	protected Animator mAnimator;
	protected SheepStateMachine mStateMachine;
	protected FlockSheep mFlockSheep;
	protected SheepSoundController mSoundController;
	
	/// <summary>
	/// The particle object currently attached to the head, and which effect it represents.
	/// </summary>
	protected GameObject mAttachedEffect;
	protected SheepEffects mCurrentEffect;
	
	/// <summary>
	/// AddObserver keeps this list free of duplicates, so each listener is notified once per
	/// change.
	/// </summary>
	protected List<IAnimationListener> mAnimationListeners = new List<IAnimationListener>();
	protected SheepColor mWoolColor = SheepColor.kWhite;
	/// <summary>
	/// First child of the SheepPartHead; a negative x scale here turns cross-fading off.
	/// </summary>
	protected Transform mSheepHead;
	
	/// <summary>
	/// The Animator state name that LateUpdate keeps playing on the base layer.
	/// </summary>
	string mNextAnimationName = string.Empty;
	/// <summary>
	/// Makes Init run its body only once.
	/// </summary>
	protected bool mInitialized = false;
	
	protected Vector2 mCurrentHatOrientation = new Vector2(0, 0);
	protected HatSpriteProvider.Hat mCurrentHat = HatSpriteProvider.Hat.kHatNone;
	protected AnimatedSprite.HatType mHatType = AnimatedSprite.HatType.kNone;
	protected HatSpriteAnimationData.HatOrientation mOrientation;
	
	/// <summary>
	/// Layer indices in the Animator; layer 1 carries separate head animations.
	/// </summary>
	public const int BASE_ANIMATION_LAYER = 0;
    public const int HEAD_ANIMATION_LAYER = 1;
	
	/// <summary>
	/// Static tables are shared by all instances and built only while still null.
	/// </summary>
	static Dictionary<AnimationData, AnimationData> babyAnimationMapping = null;
	static Dictionary<AnimationData, AnimationData> hatAnimationMapping;
	
	/// <summary>
	/// Sound played when an animation starts. delayHappy and delayAngry replace delay when
	/// moodModified is above 50 or below -50; the default of -1 means there is no replacement.
	/// stopOnAnimationChange stops the sound when the sheep leaves this animation.
	/// </summary>
	private struct AnimationSound {
		public SheepSoundController.SheepSoundType soundType;
		public float delay;
		public float delayHappy;
		public float delayAngry;
		public bool stopOnAnimationChange;
		public string variation;
		
		public AnimationSound(SheepSoundController.SheepSoundType _soundType, float _delay, bool _stopOnAnimationChange,
								string _variation = "", float _delayHappy = -1, float _delayAngry = -1)
		{
			soundType = _soundType;
			delay = _delay;
			delayHappy = _delayHappy;
			delayAngry = _delayAngry;
			stopOnAnimationChange = _stopOnAnimationChange;
			variation = _variation;
		}
	};
	
	static Dictionary<AnimationData, AnimationSound> soundMapping;
	
	void Awake() 
	{
		// The mapping tables read static fields of Animations, so those must be initialized first.
		if (!Animations.isInitialized)
			Animations.Init();

		// Several adult animations share one baby clip; for example FullSniff, FullSniffShort,
		// FullInvestigate1 and FullInvestigate2 all map to BabyFullSniff.
		if(babyAnimationMapping == null) {
			babyAnimationMapping = new Dictionary<AnimationData, AnimationData>()
			{
				{Animations.BodyIdleSeparated, Animations.BabyBodyIdle},
				{Animations.BodyWalkingSeparated, Animations.BabyBodyWalk},
				{Animations.BodyCarry, Animations.BabyBodyCarry},
				{Animations.FullDrinking, Animations.BabyFullDrink},
				{Animations.FullEating, Animations.BabyFullEat},
				{Animations.FullEatingHeadUp, Animations.BabyFullEatHeadUp},
				{Animations.FullFalling, Animations.BabyFullFalling},
				{Animations.FullLanding, Animations.BabyFullLanding},
				{Animations.FullSheepCrash, Animations.BabyFullHit},
				{Animations.FullBahShort, Animations.BabyFullBahShort},
				{Animations.FullBahLong, Animations.BabyFullBahLong},
				{Animations.FullHappyStarGain, Animations.BabyFullHappyGain},
				{Animations.FullGotoSleepWool, Animations.BabyFullGotoSleep},
				{Animations.FullGotoWarmWool, Animations.BabyFullGotoWarm},
				{Animations.FullWarmStandUp, Animations.BabyFullWarmStandUp},
				{Animations.FullWarmWoolDefault, Animations.BabyFullWarm},
				{Animations.FullWarmWoolIdleBlinking, Animations.BabyFullWarmIdleBlinking},
				{Animations.FullWarmWoolIdleSnout, Animations.BabyFullWarmIdleBlinking},
				{Animations.FullWarmWoolIdleWatching, Animations.BabyFullWarmIdleBlinking},
				{Animations.FullSleepingWoolIdle, Animations.BabyFullSleepingIdle},
				{Animations.FullSleepingWoolDefault, Animations.BabyFullSleepingDefault},
				{Animations.FullSniff, Animations.BabyFullSniff},
				{Animations.FullSniffShort, Animations.BabyFullSniff},
				{Animations.FullInvestigate1, Animations.BabyFullSniff},
				{Animations.FullInvestigate2, Animations.BabyFullSniff},
				{Animations.FullWakeUp, Animations.BabyFullWakeUp},
				{Animations.FullSelectedTouch, Animations.BabyFullSelectedTouch},
				{Animations.FullSelectedWatching, Animations.BabyFullSelectedIdle},
				{Animations.FullSelectedBlinking, Animations.BabyFullSelectedBlinking},
				{Animations.BodySheepTurn01, Animations.BabyFullTurn01},
				{Animations.BodySheepTurn02, Animations.BabyFullTurn02},
				{Animations.FullInjectionSmile, Animations.BabyFullInjectionSmile},
				{Animations.FullInjectionAngry, Animations.BabyFullInjectionAngry},
				{Animations.FullWaterBucket, Animations.BabyFullWaterbucket},
				{Animations.FullMilkbottle, Animations.BabyFullMilkbottle},
				{Animations.FullWaterbottle, Animations.BabyFullWaterbottle},
				{Animations.FullSeesawBlend, Animations.BabyFullSeesaw},
				{Animations.FullSeesawJumpBlend, Animations.BabyFullSeesawJump},
				{Animations.FullRollCharge, Animations.BabyFullRollCharge},
				{Animations.FullRollChargeIdle, Animations.BabyFullRollChargeIdle},
				{Animations.FullRollChargeIdleBlinking, Animations.BabyFullRollChargeIdleBlinking},
			};
		}

		// Used only for non-baby sheep whose hat type is kHat.
		if (hatAnimationMapping == null)
		{
			hatAnimationMapping = new Dictionary<AnimationData, AnimationData>()
			{
				{Animations.FullColorize, Animations.FullColorize_Hat},
				{Animations.FullFreezingSneeze, Animations.FullFreezingSneeze_Hat},
				{Animations.FullLanding, Animations.FullLanding_Hat},
				{Animations.FullLandingLightning, Animations.FullLandingLightning_Hat},
				{Animations.FullMilkbottle, Animations.FullMilkbottle_Hat},
				{Animations.FullTiredYawn, Animations.FullTiredYawn_Hat},
				{Animations.FullWaterbottle, Animations.FullWaterbottle_Hat},
				{Animations.FullWaterBucket, Animations.FullWaterBucket_Hat}
			};
		}

		// Dictionary.Add throws on a repeated key, so each animation may appear only once.
		// Example: BabyFullBahShort waits 0.25 seconds by default, 0.83 when happy and 0.50 when
		// angry.
		if (soundMapping == null)
		{
			soundMapping = new Dictionary<AnimationData, AnimationSound>();
			soundMapping.Add(Animations.FullEating, new AnimationSound(SheepSoundController.SheepSoundType.kEating, 0.2f, false));
			soundMapping.Add(Animations.FullDrinking, new AnimationSound(SheepSoundController.SheepSoundType.kDrinking, 0.6f, false));
			soundMapping.Add(Animations.FullLoveMale, new AnimationSound(SheepSoundController.SheepSoundType.kLove, 3f, false));
			soundMapping.Add(Animations.FullLoveFemale, new AnimationSound(SheepSoundController.SheepSoundType.kLove, 1.25f, false));
			soundMapping.Add(Animations.BabyFullGrowUp, new AnimationSound(SheepSoundController.SheepSoundType.kGrow, 0.25f, false));
			soundMapping.Add(Animations.FullHappyWhistle, new AnimationSound(SheepSoundController.SheepSoundType.kWhistling, 1.3f, true));
			soundMapping.Add(Animations.BabyFullCry, new AnimationSound(SheepSoundController.SheepSoundType.kCrying, 3.5f, false));
			soundMapping.Add(Animations.FullGotoSleepWool, new AnimationSound(SheepSoundController.SheepSoundType.kStartSleeping, 0.5f, false));
			soundMapping.Add(Animations.FullGotoSleepNaked, new AnimationSound(SheepSoundController.SheepSoundType.kStartSleeping, 1f, false));
			soundMapping.Add(Animations.FullGotoWarmWool, new AnimationSound(SheepSoundController.SheepSoundType.kStartSleeping, 0.5f, false));
			soundMapping.Add(Animations.FullGotoWarmNaked, new AnimationSound(SheepSoundController.SheepSoundType.kStartSleeping, 1f, false));
			soundMapping.Add(Animations.FullWakeUp, new AnimationSound(SheepSoundController.SheepSoundType.kStopSleeping, 0f, false));
			soundMapping.Add(Animations.FullWarmStandUp, new AnimationSound(SheepSoundController.SheepSoundType.kStopSleeping, 0f, false));
			soundMapping.Add(Animations.BabyHeadTiredYawn, new AnimationSound(SheepSoundController.SheepSoundType.kYawning, 0.8f, false));
			soundMapping.Add(Animations.BabyFullDodgeLightning, new AnimationSound(SheepSoundController.SheepSoundType.kJump, 1.25f, false));
			soundMapping.Add(Animations.FullSheepCrash, new AnimationSound(SheepSoundController.SheepSoundType.kHurt, 0f, false));
			soundMapping.Add(Animations.FullSheepDie, new AnimationSound(SheepSoundController.SheepSoundType.kDying, 0f, false));
			soundMapping.Add(Animations.FullFalling, new AnimationSound(SheepSoundController.SheepSoundType.kFlying, 0f, false));
			soundMapping.Add(Animations.FullTiredYawn, new AnimationSound(SheepSoundController.SheepSoundType.kYawning, 3.2f, false));
			soundMapping.Add(Animations.BabyFullTiredYawn, new AnimationSound(SheepSoundController.SheepSoundType.kYawning, 3.5f, false));
			soundMapping.Add(Animations.HeadLoveTalkMale, new AnimationSound(SheepSoundController.SheepSoundType.kLove, 0.75f, false));
			soundMapping.Add(Animations.FullEatingHeadUp, new AnimationSound(SheepSoundController.SheepSoundType.kEatingItem, 0f, false));
			soundMapping.Add(Animations.FullWaterBucket, new AnimationSound(SheepSoundController.SheepSoundType.kDrinkingWater, 0f, true));
			soundMapping.Add(Animations.FullColorize, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 2.5f, false));
			soundMapping.Add(Animations.BabyFullColorize, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 2.8f, false));
			soundMapping.Add(Animations.FullSniff, new AnimationSound(SheepSoundController.SheepSoundType.kSniff, 0, true, "sfx_sniff_long"));
			soundMapping.Add(Animations.FullSniffShort, new AnimationSound(SheepSoundController.SheepSoundType.kSniff, 0, true, "sfx_sniff_short"));
			soundMapping.Add(Animations.FullInjectionAngry, new AnimationSound(SheepSoundController.SheepSoundType.kInjection, 0.67f, false));
			soundMapping.Add(Animations.FullInjectionSmile, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.6f, false));
			soundMapping.Add(Animations.BabyFullInjectionAngry, new AnimationSound(SheepSoundController.SheepSoundType.kInjection, 0.08f, false));
			soundMapping.Add(Animations.BabyFullInjectionSmile, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.8f, false));
			soundMapping.Add(Animations.FullCoffee, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 6.5f, false));
			soundMapping.Add(Animations.FullFreezingSneeze, new AnimationSound(SheepSoundController.SheepSoundType.kSneeze, 4.2f, false));
			soundMapping.Add(Animations.BabyFullSniff, new AnimationSound(SheepSoundController.SheepSoundType.kSniff, 0.2f, true));
			soundMapping.Add(Animations.FullAngrySnort, new AnimationSound(SheepSoundController.SheepSoundType.kSnort, 0.01f, true));
			soundMapping.Add(Animations.BabyFullBahShort, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.25f, false, "", 0.83f, 0.50f));
			soundMapping.Add(Animations.BabyFullBahLong, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalLong, 0.25f, false, "", 0.33f, 0.50f));
			soundMapping.Add(Animations.BabyHeadBahShort, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.25f, false, "", 0.33f, 0.33f));
			soundMapping.Add(Animations.BabyHeadBahLong, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalLong, 0.25f, false, "", 0.33f, 0.33f));
			soundMapping.Add(Animations.HeadBahShort, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.75f, false, "", 0.75f, 0.75f));
			soundMapping.Add(Animations.HeadBahLong, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalLong, 0.75f, false, "", 0.75f, 0.75f));
			soundMapping.Add(Animations.FullBahShort, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.5f, false, "", 1f, 1f));
			soundMapping.Add(Animations.FullBahLong, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalLong, 0.17f, false, "", 0.17f, 0.5f));
		}
	}
	
	/// <summary>
	/// Applies the stored wool colour again at the end of the first frame, after Init and the
	/// frame's other updates have run.
	/// </summary>
	protected virtual IEnumerator Start() 
	{
		Init();
		yield return new WaitForEndOfFrame();
		GetComponent<ColorizableSheep>().WoolColorChanged(CustomColor.GetColor(mWoolColor));
	}

	protected virtual void Init()
	{
		// SetAnimation also calls Init, so animations can be requested before Start runs; this
		// guard keeps the setup from repeating.
		if (mInitialized)
			return;
		mInitialized = true;

		mFlockSheep = GetComponent<FlockSheep>();
		mSoundController = GetComponent<SheepSoundController>();
		mAnimator = GetComponent<Animator>();
		mStateMachine = GetComponent<SheepStateMachine>();
		// Requires a SheepPartHead in the children that has at least one child; otherwise this
		// line throws.
		mSheepHead = GetComponentInChildren<SheepPartHead>().transform.GetChild(0);
		mHatType = AnimatedSprite.HatType.kNone;
		mCurrentHat = HatSpriteProvider.Hat.kHatNone;
		
		InitializeMaterials();

		// Make sure sheep gets an idle animation
		if (currentAnim == null && mTargetAnim == null)
			PlayAnimation(Animations.BodyIdleSeparated);
		
		// The random look stores its colour as the default, while the other branch resets the hat
		// sprite.
		if (randomizeOnStart)
			GetRandomLook();
		else
			SetHatSprite(HatSpriteProvider.Hat.kHatNone, AnimatedSprite.HatType.kNone);

	}

	protected void InitializeMaterials()
	{
		// Passing true includes inactive children, so hidden sprites also get the shared material.
		SheepSprite[] sprites = gameObject.GetComponentsInChildren<SheepSprite>(true);
		
		foreach (SheepSprite sprite in sprites)
		{
			sprite.spriteRenderer.sharedMaterial = sharedMaterial;
		}
	}
	
	protected virtual void GetRandomLook()	
	{
		// The upper bound is exclusive, so the value lies between 0 and 10. Values 0, 4, 5, 6 and
		// 8 fall to white, which gives white 5 of 11 chances.
		int patternNr = Random.Range(0, 11);
		switch (patternNr)
		{
		case 1:
			SetSheepColor(SheepColor.kDarkBrown, true);
			break;
		case 2:
			SetSheepColor(SheepColor.kBlack, true);
			// A black sheep also reports challenge progress, placed one unit above the sheep.
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBlackSheep>
				(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0, 1, 0));
			break;
		case 3:
			SetSheepColor(SheepColor.kBrightGrey, true);
			break;
		case 7:
			SetSheepColor(SheepColor.kBeige, true);
			break;
		case 9:
			SetSheepColor(SheepColor.kGrey, true);
			break;
		case 10:
			SetSheepColor(SheepColor.kBrightOrange, true);
			break;
		default:
			SetSheepColor(SheepColor.kWhite, true);
			break;
		}
	}
	
	protected void SetAnimation(AnimationData animData, bool forced = false)
	{
		// The sound is looked up by the requested animation, unless the baby replacement has its
		// own entry; FullBahShort on a baby becomes BabyFullBahShort and uses that entry's baby
		// timings.
		AnimationData animationSoundData = animData;

		// Babies drop adult animations that have no mapping. The method returns before mTargetAnim
		// changes, so the current animation keeps playing.
		if (isBaby && !animData.babyAnimation)
		{
			if (babyAnimationMapping.ContainsKey(animData))
			{
				mTargetAnim = animData;
				animData = babyAnimationMapping[animData];
				
				if (soundMapping.ContainsKey(animData))
					animationSoundData = animData;
			}
			else
			{
				return;
			}
		} 
		else if (!isBaby && mHatType == AnimatedSprite.HatType.kHat && hatAnimationMapping.ContainsKey(animData)) 
		{
			mTargetAnim = animData;
			animData = hatAnimationMapping[animData];
		}
		else
		{
			// In every accepted branch, mTargetAnim holds the requested animation as it was before
			// any remap.
			mTargetAnim = animData;
		}
		
		Init();
		// A repeated animation does nothing, and while poisoned only animations flagged
		// showPoisonEffect are accepted. mTargetAnim has already been updated, so LateUpdate keeps
		// retrying it.
		if (animData.Equals(currentAnim) || (mFlockSheep.poison.isPoisoned && !animData.showPoisonEffect))
			return;

		if (animationChangedCallback != null)
			animationChangedCallback(currentAnim, animData);

		// Must run before currentAnim is replaced, so the outgoing animation's
		// stopOnAnimationChange flag is still checked.
		PlaySoundForAnimation(animationSoundData, currentAnim);
		
		// Set animation data but wait for animation name update in LateUpdate()
		currentAnim = animData;
		string animName = GetAnimationName(animData);
		mRemainingTimeInCurrentAnimation = GetAnimationDuration(animData);
		mAnimDuration = 0;
		// Listeners receive the mood-dependent state name of the new currentAnim.
		OnAnimationChanged();

		// Layer 1 is the head layer; its weight becomes 1 for animations with a separate head
		// part, and 0 otherwise so the base layer moves the head.
		if (animData.separateHeadAnimation)
			mAnimator.SetLayerWeight(1, HEAD_ANIMATION_LAYER);
		else
			mAnimator.SetLayerWeight(1, 0);

		// The Animator call is deferred to LateUpdate; only the name and the blend choice are
		// stored here.
		mDirty = true;
		mNextAnimationName = animName;
		
		if (forced || mSheepHead.localScale.x < 0) // do not cross-fade on a flipped sheep
			mNextAnimationShouldCrossfade = false;
		else
			mNextAnimationShouldCrossfade = true;

		// Effects are re-evaluated on every accepted change.
		HandleEffects();
	}
	
	public void PlayAnimation(AnimationData animData)
	{
		SetAnimation(animData);
	}
	
	/// <summary>
	/// Disables every MonoBehaviour in the children except animation controllers and
	/// ShadowMeshGenerator, and sets the Animator speed to 0. Unfreezing enables all of them again,
	/// including any that were disabled before.
	/// </summary>
	public void FreezeSheep(bool freeze)
	{
		freezeSheep = freeze;
		MonoBehaviour[] scripts = GetComponentsInChildren<MonoBehaviour>(true);

		for (int i = 0; i < scripts.Length; ++i)
		{
			if ((scripts[i] is BaseAnimationController) || (scripts[i] is ShadowMeshGenerator))
				continue;

			scripts[i].enabled = !freezeSheep;
		}

		if (mAnimator != null)
			mAnimator.speed = freezeSheep ? 0 : 1;
	}
	
	public void ForcePlayAnimation(AnimationData animData)
	{
		SetAnimation(animData, true);
	}

	/// <summary>
	/// Plays at once on the head layer, bypassing the LateUpdate path and the baby and hat remap.
	/// Passing null as the current animation means no sound is stopped first.
	/// </summary>
	public void PlayHeadAnimation(AnimationData animData)
	{
		string animName = GetAnimationName(animData);
		mAnimator.Play(animName, HEAD_ANIMATION_LAYER);
		PlaySoundForAnimation(animData, null);
		HandleEffects();
	}
	
	public void AddObserver(IAnimationListener listener)
	{
		if (mAnimationListeners.Contains(listener))
			return;
		mAnimationListeners.Add(listener);
	}
	
	public void RemoveObserver(IAnimationListener listener)
	{
		mAnimationListeners.Remove(listener);
	}
	
	/// <summary>
	/// The name is computed inside the loop, so with no listeners nothing is computed.
	/// </summary>
	protected void OnAnimationChanged()
	{
		for (int i = 0; i < mAnimationListeners.Count; i++) 
		{
			string animState = GetAnimationName(currentAnim);
			mAnimationListeners[i].OnAnimationChanged(animState);
		}
	}

	public string GetAnimationName(AnimationData animData)
	{
		// The name depends on moodModified, so the same data can resolve to different Animator
		// states as mood changes.
		return animData.GetName(mFlockSheep.moodModified);
	}
	
	/// <summary>
	/// Repeats the remap from SetAnimation so the duration matches the clip that will actually
	/// play; it returns 0 for a baby animation with no mapping. It uses mood, not moodModified.
	/// </summary>
	public float GetAnimationDuration(AnimationData animData)
	{
		if (isBaby && !animData.babyAnimation)
		{
			if (babyAnimationMapping.ContainsKey(animData))
			{
				animData = babyAnimationMapping[animData];
			}
			else
			{
				return 0;;
			}
		} 
		else if (!isBaby && mHatType == AnimatedSprite.HatType.kHat && hatAnimationMapping.ContainsKey(animData))
		{
			animData = hatAnimationMapping[animData];
		}
		
		return animData.GetDuration(mFlockSheep.mood);
	}
	
	public void SetFloat(string name, float value)
	{
		mAnimator.SetFloat(name, value);
	}
	
	public float GetFloat(string name)
	{
		return mAnimator.GetFloat(name);
	}
	
	private void PlaySoundForAnimation(AnimationData newAnimationData, AnimationData currentAnimationData)
	{
		// The old animation's sound is stopped first only if its entry asks for that.
		if (currentAnimationData != null && soundMapping.ContainsKey(currentAnimationData))
		{
			if (soundMapping[currentAnimationData].stopOnAnimationChange)
				mSoundController.StopSound();
		}
		
		if (soundMapping.ContainsKey(newAnimationData))
		{
			AnimationSound soundData = soundMapping[newAnimationData];
			
			float delay = soundData.delay;
			float moodValue = mFlockSheep.moodModified;
			// Example: FullBahLong at moodModified 70 uses delayHappy 0.17, at -70 uses delayAngry
			// 0.5, and at 0 keeps the default 0.17.
			if (moodValue < -50f && soundData.delayAngry >= 0)
			{
				delay = soundData.delayAngry;
			}
			else if (moodValue > 50f && soundData.delayHappy >= 0)
			{
				delay = soundData.delayHappy;
			}

			// A delay of 0 plays the sound immediately instead of scheduling it.
			if (delay > 0)
				mSoundController.PlaySoundDelayed(soundData.soundType, delay, soundData.variation);
			else
				mSoundController.PlaySound(soundData.soundType, soundData.variation);
		}
	}
	
	/// <summary>
	/// The colour is always applied; only saveAsDefault stores it and re-checks achievements.
	/// </summary>
	public void SetSheepColor(SheepColor woolColor, bool saveAsDefault = false)
	{
		GetComponent<ColorizableSheep>().WoolColorChanged(CustomColor.GetColor(woolColor));
		if (saveAsDefault)
		{
			mWoolColor = woolColor;
			CheckForAchievements();
		}
	}

	/// <summary>
	/// Color.Lerp clamps percentage to 0..1, so 0.5 gives the midpoint colour. Unlike
	/// SetSheepColor, this never checks achievements.
	/// </summary>
	public void FadeSheepColor(SheepColor startColor, SheepColor targetColor, float percentage, bool saveTargetAsDefault = false)
	{
		Color start = CustomColor.GetColor(startColor);
		Color target = CustomColor.GetColor(targetColor);
		
		GetComponent<ColorizableSheep>().WoolColorChanged(Color.Lerp(start, target, percentage));
		
		if (saveTargetAsDefault)
		{
			mWoolColor = targetColor;
		}
	}
	
	public SheepColor GetWoolColorType() 
	{
		return mWoolColor;
	}
		
	public Color GetWoolColor()
	{
		return CustomColor.GetColor(mWoolColor);
	}
	
	public HatSpriteProvider.Hat GetHatSprite()
	{
		return mCurrentHat;
	}
	
	public AnimatedSprite.HatType GetHatType()
	{
		return mHatType;
	}
	
	public abstract void SetHatSprite(HatSpriteProvider.Hat hat, AnimatedSprite.HatType type);
	public abstract bool IsLookingIntoCamera();
	
	/// <summary>
	/// Poison takes precedence over love; the love effect shows when love.value is below -50, and
	/// otherwise any effect is removed.
	/// </summary>
	public void HandleEffects() 
	{
		if (mFlockSheep.poison.isPoisoned) 
		{
			PlayEffect(SheepEffects.kPoision);
		}
		else if (mFlockSheep.love.value < -50)
		{
			PlayEffect(SheepEffects.kLove);
		}
		else 
		{
			StopEffect();
		}
	}
	
	protected void PlayEffect(SheepEffects effect) 
	{
		// Requesting the same effect again keeps the existing particle object.
		if (mCurrentEffect == effect)
			return;

		mCurrentEffect = effect;

		if (mAttachedEffect != null)
			Destroy(mAttachedEffect);
		
		GameObject particleEffect = null;
		Transform parent = null;
		Vector3 localPosition = Vector3.zero;

		switch (effect) 
		{
		case SheepEffects.kPoision:
			particleEffect = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/poisonBubbleParticle");
			SheepPartHead head = GetComponentInChildren<SheepPartHead>();
			if (head != null)
			{
				parent = GetComponentInChildren<SheepPartHead>().transform.GetChild(0);
			}
			// Babies use a smaller vertical offset from the head for the bubbles.
			if (!isBaby) 
			{
				localPosition = new Vector3(-0.25f, -0.75f, -0.075f);
			}
			else 
			{
				localPosition = new Vector3(-0.25f, -0.2f, -0.1f);
			}
			break;
		case SheepEffects.kLove:
			particleEffect = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/heartParticle");
			SheepPartHead headMale = GetComponentInChildren<SheepPartHead>();
			if (headMale != null)
			{
				parent = GetComponentInChildren<SheepPartHead>().transform.GetChild(0);
			}
			localPosition = new Vector3(-0.125f, 0.35f, -0.1f);
			break;

		}
		
		// If the prefab or head parent is missing, mCurrentEffect resets to kNone so the next
		// request tries again.
		if (particleEffect != null && parent!=null)
		{
			// Spawned at the sheep position, then parented to the head and moved to the local
			// offset.
			GameObject particle = Instantiate(particleEffect, transform.position, Quaternion.identity) as GameObject;
			particle.transform.parent = parent;
			particle.transform.localPosition = localPosition;
			
			mAttachedEffect = particle;
		}
		else
		{
			mCurrentEffect = SheepEffects.kNone;
		}
	}
	
	public void StopEffect() 
	{
		// If no particle object exists, mCurrentEffect is left unchanged.
		if (mAttachedEffect != null)
		{
			Destroy(mAttachedEffect);
			mCurrentEffect = SheepEffects.kNone;
		}
	}

	protected virtual void LateUpdate() 
	{
		if(freezeSheep) {
			return;
		}
		
		if (mDirty) 
		{
			mDirty = false;

			// CrossFade takes a normalized duration, so 0.08 is divided by the current clip
			// length; a 2-second clip gives 0.04, which is about 0.08 seconds.
			if (mNextAnimationShouldCrossfade)
			{
				AnimatorStateInfo animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(BASE_ANIMATION_LAYER);
				float animationLenght = animatorInfo.length;
				float crossLength = 0.08f / animationLenght;
				mAnimator.CrossFade(mNextAnimationName, crossLength, BASE_ANIMATION_LAYER);
			} 
			else
			{
				mAnimator.Play(mNextAnimationName, BASE_ANIMATION_LAYER);
			}
		} 
		else if (!mAnimator.GetCurrentAnimatorStateInfo(BASE_ANIMATION_LAYER).IsName(mNextAnimationName)) 
		{
			mAnimator.Play(mNextAnimationName, BASE_ANIMATION_LAYER);
		}

		mRemainingTimeInCurrentAnimation -= Time.deltaTime;
		mAnimDuration += Time.deltaTime;
		
		if (mAnimDuration > 0.2f) 
		{
			// Turn animations are left to finish. For remapped animations, currentAnim never
			// equals mTargetAnim, so SetAnimation runs again and stops at its equality check when
			// the remap result is unchanged.
			if (currentAnim == null || !currentAnim.Equals(mTargetAnim)) 
			{
				if (currentAnim != Animations.BabyFullTurn01 && currentAnim != Animations.BodySheepTurn01)
				{
					SetAnimation(mTargetAnim);
				}
			}
		}
	}

	/// <summary>
	/// Toy states derived from StateUseToy get no highlight. Otherwise a mask applies only with no
	/// state or a state abortable by a shop item, and adults with wool add the hair bit.
	/// </summary>
	public virtual int GetHighlightMask()
	{
		int highlightMask = 0;
		
		ISheepState state = null;
		if (mStateMachine != null)
			state = mStateMachine.GetCurrentState();
		
		if (state != null)
		{
			if (state.GetType().IsSubclassOf(typeof(StateUseToy)))
				return highlightMask;
		}
		
		if (state == null || state.CanBeAborted(ISheepState.AbortType.kAbortByShopItem))
		{
			highlightMask = isBaby ? HighlightProperties.HIGHLIGHT_SHEEP_BABY : HighlightProperties.HIGHLIGHT_SHEEP_ADULT;
			
			if (!isBaby && mFlockSheep.GetWoolSize() != WoolSizeController.WoolSize.kSizeNone)
			{
				highlightMask |= HighlightProperties.HIGHLIGHT_SHEEP_WITH_HAIR;
			}
		}
		
		return highlightMask;
	}
	
	/// <summary>
	/// Only frozen sheep are restored. The saved clips are played at their saved normalized times,
	/// global time is stopped, and scripts are frozen once loading finishes.
	/// </summary>
	public void OnLoad()
	{
		if (freezeSheep) {
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += LoadFinished;
			
			if(mAnimator == null) {
				mAnimator = GetComponent<Animator>();
			}
			
			if(clipName != string.Empty) {
				mAnimator.Play(clipName, BASE_ANIMATION_LAYER, editorAnimationTime);
			}
			
			if(headClipName != string.Empty) {
				mAnimator.Play(headClipName, HEAD_ANIMATION_LAYER, editorHeadAnimationTime);
			}
			
			Time.timeScale = 0;
		}
	}
	
	private void LoadFinished()
	{
		// Re-applies the freeze after loading so scripts enabled during the load are disabled
		// again.
		FreezeSheep(freezeSheep);
	}

	protected virtual void CheckForAchievements()
	{
		// Needs the components gathered by Init.
		if (!mInitialized) 
			return;

		// Achievement progress needs a male with white wool wearing the hat that matches the
		// current environment.
		if (mFlockSheep.gender == FlockSheep.SheepGender.Male)
		{
			Environments currentEnv = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
			if (currentEnv == Environments.kPirate && mCurrentHat == HatSpriteProvider.Hat.kHatPirate && mWoolColor == SheepColor.kWhite)
			{
				GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.captainblackbaa", 1);
			}
			else if (currentEnv == Environments.kWildWest && mCurrentHat == HatSpriteProvider.Hat.kHatCowboy && mWoolColor == SheepColor.kWhite)
			{
				GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.billythesheep", 1);
			}
		}
	}


	
	public void OnActivated()
	{
		// only check for achievements when sheep is activated,
		// so it is not checked for hat sheep in editor or challenges.
		CheckForAchievements();
		// These subscriptions are undone by OnDeactivated; calling OnActivated twice without it
		// subscribes the handler twice.
		GlobalGameObjects.EnvironmentsManager.OnEnvironmentChanged += CheckForAchievements;
		GlobalGameObjects.AchievementManager.OnAchievementsReloaded += CheckForAchievements;
	}
	
	public void OnDeactivated()
	{
		GlobalGameObjects.EnvironmentsManager.OnEnvironmentChanged -= CheckForAchievements;
		GlobalGameObjects.AchievementManager.OnAchievementsReloaded -= CheckForAchievements;
	}
	
	public void OnCreated()
	{
	}
	
	/// <summary>
	/// A constant priority of 1 is reported to the pool.
	/// </summary>
	public int GetPoolPriority()
	{
		return 1;
	}
}
