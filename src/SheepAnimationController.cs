/// @file SheepAnimationController.cs

using UnityEngine;
using System.Collections.Generic;

/// \class SheepAnimationController
/// Controls sheep animations and other visuals.
/// Handles initialization of material, sprites and all sheep animations
[AddComponentMenu("CloudsAndSheep/Animation/SheepAnimationController")]
public class SheepAnimationController : BaseAnimationController, IResetable
{
	/// Orientation of the hat on the sheep
	[HideInInspector]
	public Vector2 hatOrientation;

	public SpriteRenderer earFront;	///< Front mask for ear sprite
	public SpriteRenderer earBack;	///< Back mask for ear sprite

	protected GameObject mFemaleEyes;	///< Default sprites for female eyes
	protected GameObject mMaleEyes;		///< Default sprites for male eyes

	/// Animation data for each layer of hat sprites
	private HatSpriteAnimationData helmetFront = new HatSpriteAnimationData();
	private HatSpriteAnimationData helmetBack = new HatSpriteAnimationData();
	private HatSpriteAnimationData hatFront = new HatSpriteAnimationData();
	private HatSpriteAnimationData hatMiddle = new HatSpriteAnimationData();
	private HatSpriteAnimationData hatBack = new HatSpriteAnimationData();
	private HatSpriteAnimationData hatFlyingFront = new HatSpriteAnimationData();
	private HatSpriteAnimationData hatFlyingMiddle = new HatSpriteAnimationData();
	private HatSpriteAnimationData hatFlyingBack = new HatSpriteAnimationData();

	/// Check flag if the sheep is looking into camera
	/// \return Returns true if sheep is looking into camera
	public override bool IsLookingIntoCamera()
	{
		return (mOrientation == HatSpriteAnimationData.HatOrientation.kFront);
	}

	/// Initializes hats, base controller and eyes.
	protected override void Init()
	{
		if (mInitialized) return;
		
		InitializeHats();
		
		// Seeds the last applied orientation so the first LateUpdate only reacts to a real change.
		mCurrentHatOrientation = hatOrientation;
		
		base.Init();
		
		// Without randomizing, the sheep starts bare-headed with ears shown.
		if (!randomizeOnStart)
			SetHatSprite(HatSpriteProvider.Hat.kHatNone, AnimatedSprite.HatType.kNone);
		
		// Subscribed here and removed in OnDestroy so a destroyed controller is not called on a
		// gender change.
		mFlockSheep.OnGenderChanged += new FlockSheep.GenderChanged(OnGenderChanged);
		HandleEyes();
	}

	/// Handles eye state based on sheep gender
	protected void HandleEyes()
	{
		// Babies have no eye parts to switch; the eye objects are looked up once and cached.
		if (!isBaby)
		{
			if (mMaleEyes == null) mMaleEyes = GetComponentInChildren<SheepPartEyesMale>().gameObject;
			if (mFemaleEyes == null) mFemaleEyes = GetComponentInChildren<SheepPartEyesFemale>().gameObject;

			if (mFlockSheep.gender == FlockSheep.SheepGender.Male)
			{
				mMaleEyes.SetActive(true);
				mFemaleEyes.SetActive(false);
			}
			else
			{
				mMaleEyes.SetActive(false);
				mFemaleEyes.SetActive(true);
			}
		}
	}

	/// Chooses randomized hat sprite and color
	protected override void GetRandomLook()
	{
		// Range(0, 10) yields 0 to 9, so 0 and 9 fall to the default and give no hat in two of ten
		// cases.
		int rand = Random.Range(0, 10);
		switch (rand)
		{
			case 1: SetHatSprite(HatSpriteProvider.Hat.kHatFootball, AnimatedSprite.HatType.kHelmet); break;
			case 2: SetHatSprite(HatSpriteProvider.Hat.kHatCowboy, AnimatedSprite.HatType.kHat); break;
			case 3: SetHatSprite(HatSpriteProvider.Hat.kHatZylinder, AnimatedSprite.HatType.kHat); break;
			case 4: SetHatSprite(HatSpriteProvider.Hat.kHatBasecap, AnimatedSprite.HatType.kHat); break;
			case 5: SetHatSprite(HatSpriteProvider.Hat.kHatBeret, AnimatedSprite.HatType.kHat); break;
			case 6: SetHatSprite(HatSpriteProvider.Hat.kHatChinese, AnimatedSprite.HatType.kHat); break;
			case 7: SetHatSprite(HatSpriteProvider.Hat.kHatSombrero, AnimatedSprite.HatType.kHat); break;
			case 8: SetHatSprite(HatSpriteProvider.Hat.kHatViking, AnimatedSprite.HatType.kHat); break;
			default: SetHatSprite(HatSpriteProvider.Hat.kHatNone, AnimatedSprite.HatType.kNone); break;
		}
		
		// Random hats always start facing down.
		SetHatOrientation(HatSpriteAnimationData.HatOrientation.kDown);

		// Range(0, 11) yields 0 to 10; values 0, 4, 5, 6 and 8 fall to the default, so white comes
		// up five times in eleven.
		rand = Random.Range(0, 11);
		switch (rand)
		{
			case 1: SetSheepColor(SheepColor.kDarkBrown, true); break;
			case 2: SetSheepColor(SheepColor.kBlack, true); break;
			case 3: SetSheepColor(SheepColor.kBrightGrey, true); break;
			case 7: SetSheepColor(SheepColor.kBeige, true); break;
			case 9: SetSheepColor(SheepColor.kGrey, true); break;
			case 10: SetSheepColor(SheepColor.kBrightOrange, true); break;
			default: SetSheepColor(SheepColor.kWhite, true); break;
		}
	}

	/// React to gender change
	private void OnGenderChanged()
	{
		HandleEyes();
	}

	/// Unsubscribe events on destory
	private void OnDestroy()
	{
		if (mFlockSheep != null)
			mFlockSheep.OnGenderChanged -= OnGenderChanged;
	}

	/// Goes through all children in the prefab to find the animated hat sprites
	protected void InitializeHats()
	{
		AnimatedSprite[] sprites = GetComponentsInChildren<AnimatedSprite>();
		foreach (AnimatedSprite sprite in sprites)
		{
			if (sprite.type == AnimatedSprite.HatType.kHelmet)
			{
				switch (sprite.layout)
				{
					case AnimatedSprite.HatLayout.kBack: helmetBack.Init(sprite.gameObject, sharedMaterial); break;
					case AnimatedSprite.HatLayout.kFront: helmetFront.Init(sprite.gameObject, sharedMaterial); break;
				}
			}
			else if (sprite.type == AnimatedSprite.HatType.kHat) 
			{
				switch (sprite.usage)
				{
					case AnimatedSprite.HatUsage.kDefault:
						switch (sprite.layout)
						{
							case AnimatedSprite.HatLayout.kBack: hatBack.Init(sprite.gameObject, sharedMaterial); break;
							case AnimatedSprite.HatLayout.kMiddle: hatMiddle.Init(sprite.gameObject, sharedMaterial); break;
							case AnimatedSprite.HatLayout.kFront: hatFront.Init(sprite.gameObject, sharedMaterial); break;
						}
						break;
					// Any usage other than standard is routed to the flying layers.
					default:
						switch (sprite.layout)
						{
							case AnimatedSprite.HatLayout.kBack: hatFlyingBack.Init(sprite.gameObject, sharedMaterial); break;
							case AnimatedSprite.HatLayout.kMiddle: hatFlyingMiddle.Init(sprite.gameObject, sharedMaterial); break;
							case AnimatedSprite.HatLayout.kFront: hatFlyingFront.Init(sprite.gameObject, sharedMaterial); break;
						}
						break;
				}
			}
		}
	}
	
	/// Set hat variation, f.e. which of the available sprites are shown
	/// \param newOrientation New orientation for the hat sprites
	/// \param forced Apply the orientation even if it did not change
	public void SetHatOrientation(HatSpriteAnimationData.HatOrientation newOrientation, bool forced = false)
	{
		if (mOrientation == newOrientation && !forced)
			return;

		mOrientation = newOrientation;
		switch (mHatType)
		{
			case AnimatedSprite.HatType.kHat:
				hatFront.SetOrientation(newOrientation);
				hatMiddle.SetOrientation(newOrientation);
				hatBack.SetOrientation(newOrientation);

				if (hatFlyingFront != null)
					hatFlyingFront.SetOrientation(newOrientation);
				if (hatFlyingMiddle != null)
					hatFlyingMiddle.SetOrientation(newOrientation);
				if (hatFlyingBack != null)
					hatFlyingBack.SetOrientation(newOrientation);
				break;
			case AnimatedSprite.HatType.kHelmet:
				helmetFront.SetOrientation(newOrientation);
				helmetBack.SetOrientation(newOrientation);
				break;
		}
	}
	
	/// Choose the hat sprite to use
	/// \param hat Enum for the type of hat to use
	/// \param type Enum for the rendering type (helmet head piece or hat head piece)
	public override void SetHatSprite(HatSpriteProvider.Hat hat, AnimatedSprite.HatType type)
	{
		// Init runs first so the hat layers are bound before they are switched; its own guard
		// makes repeat calls cheap.
		Init();
		
		mHatType = type;
		mCurrentHat = hat;

		hatFront.SetActive(false);
		hatMiddle.SetActive(false);
		hatBack.SetActive(false);

		if (hatFlyingFront != null)
			hatFlyingFront.SetActive(false);
		if (hatFlyingMiddle != null)
			hatFlyingMiddle.SetActive(false);
		if (hatFlyingBack != null)
			hatFlyingBack.SetActive(false);

		helmetFront.SetActive(false);
		helmetBack.SetActive(false);
		
		// Ears start hidden and are re-enabled for no hat or a regular hat; only a helmet leaves
		// them masked off.
		earFront.enabled = false;
		earBack.enabled = false;
		
		if (mHatType == AnimatedSprite.HatType.kNone)
		{
			earFront.enabled = true;
			earBack.enabled = true;
		}
		else
		{
			Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> regularFront;
			Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> regularMiddle;
			Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> regularBack;
			
			HatSpriteProvider.GetHatSprites(hat, out regularFront, out regularMiddle, out regularBack);
			
			if (mHatType == AnimatedSprite.HatType.kHat)
			{
				hatFront.SetSprites(regularFront);
				hatMiddle.SetSprites(regularMiddle);
				hatBack.SetSprites(regularBack);

				if (hatFlyingFront != null)
					hatFlyingFront.SetSprites(regularFront);
				if (hatFlyingMiddle != null)
					hatFlyingMiddle.SetSprites(regularMiddle);
				if (hatFlyingBack != null)
					hatFlyingBack.SetSprites(regularBack);

				hatFront.SetActive(true);
				hatMiddle.SetActive(true);
				hatBack.SetActive(true);

				if (hatFlyingFront != null)
					hatFlyingFront.SetActive(true);
				if (hatFlyingMiddle != null)
					hatFlyingMiddle.SetActive(true);
				if (hatFlyingBack != null)
					hatFlyingBack.SetActive(true);

				earFront.enabled = true;
				earBack.enabled = true;
			}
			else
			{
				helmetFront.SetSprites(regularFront);
				helmetBack.SetSprites(regularBack);
				helmetFront.SetActive(true);
				helmetBack.SetActive(true);
			}
		}
		// Forced so the freshly set sprites pick up the current orientation even when it did not
		// change.
		SetHatOrientation(mOrientation, true);
		
		// Invoke achievements
		CheckForAchievements();
	}

	/// After all updated have been done for this frame
	protected override void LateUpdate()
	{
		// Rounding keeps small animated drifts of hatOrientation from flipping the hat every
		// frame; only a change of the rounded value reapplies it.
		Vector2 orientation = new Vector2(Mathf.Round(hatOrientation.x), Mathf.Round(hatOrientation.y));
		if (orientation != mCurrentHatOrientation)
		{
			mCurrentHatOrientation = orientation;
			// Maps the rounded vector to an enum index as x + 2*y, e.g. (1,1) gives 3 and (0,1)
			// gives 2; the enum order must match this layout.
			int index = (int)mCurrentHatOrientation.x + 2 * (int)mCurrentHatOrientation.y;
			SetHatOrientation((HatSpriteAnimationData.HatOrientation)index);
		}
		base.LateUpdate();
	}

	/// Reactivate all child gameobjects and reset hat and color
	public virtual void Reset()
	{
		// Turns every child back on, including both eye sets, so HandleEyes must run afterwards to
		// hide one of them.
		Transform[] transforms = GetComponentsInChildren<Transform>();
		foreach (Transform childTransform in transforms)
			childTransform.gameObject.SetActive(true);
	
		HandleEyes();
		SetHatSprite(HatSpriteProvider.Hat.kHatNone, AnimatedSprite.HatType.kNone);
		SetSheepColor(SheepColor.kWhite, true);
	}
}
