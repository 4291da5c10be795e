/*
 * Shows or hides a baby sheep's hat or helmet. On first Init it scans its children for
 * AnimatedBabySprite markers and caches eight SpriteRenderers, one for each mix of type (hat or
 * helmet), orientation (down for default, front for camera) and layout (front or back).
 * SetHatSprite hides all of them and the ears. For no hat it shows the ears again. Otherwise it
 * loads sprites from HatSpriteProvider into the four renderers of the chosen type and enables
 * them. Reset returns to no hat and white color.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu( "CloudsAndSheep/Animation/BabyAnimationController" )]
public class BabyAnimationController : BaseAnimationController, IResetable
{
	public GameObject earFront;
	public GameObject earBack;

	public SpriteRenderer cameraLookRenderer;
	public Sprite cameraLookSprite;

	private SpriteRenderer helmetDefaultFront;
	private SpriteRenderer helmetDefaultBack;

	private SpriteRenderer helmetCameraFront;
	private SpriteRenderer helmetCameraBack;

	private SpriteRenderer hatDefaultFront;
	private SpriteRenderer hatDefaultBack;

	private SpriteRenderer hatCameraFront;
	private SpriteRenderer hatCameraBack;
	
	/// <summary>
	/// Hats are cached before base initialization runs, and the early return skips both once
	/// mInitialized is set.
	/// </summary>
	protected override void Init()
	{
		if(mInitialized)
			return;

		InitializeHats();

		base.Init();
	}

	protected void InitializeHats()
	{
		// Passing true includes inactive children, so hat sprites that start disabled are still
		// found. Markers with kMiddle layout, or an orientation other than kDown or kFront, are
		// not cached. If two markers share a slot, the later one in the array wins.
		AnimatedBabySprite[] hats = GetComponentsInChildren< AnimatedBabySprite >( true );
		foreach(AnimatedBabySprite hat in hats)
		{
			if(hat.type == AnimatedBabySprite.HatType.kHelmet)
			{
				if(hat.orientation == HatSpriteAnimationData.HatOrientation.kDown)
				{
					if(hat.layout == AnimatedBabySprite.HatLayout.kFront)
						helmetDefaultFront = hat.GetComponent< SpriteRenderer >();
					else if(hat.layout == AnimatedBabySprite.HatLayout.kBack)
						helmetDefaultBack = hat.GetComponent< SpriteRenderer >();
				}
				else if(hat.orientation == HatSpriteAnimationData.HatOrientation.kFront)
				{
					if(hat.layout == AnimatedBabySprite.HatLayout.kFront)
						helmetCameraFront = hat.GetComponent< SpriteRenderer >();
					else if(hat.layout == AnimatedBabySprite.HatLayout.kBack)
						helmetCameraBack = hat.GetComponent< SpriteRenderer >();
				}
			}
			else if(hat.type == AnimatedBabySprite.HatType.kHat)
			{
				if(hat.orientation == HatSpriteAnimationData.HatOrientation.kDown)
				{
					if(hat.layout == AnimatedBabySprite.HatLayout.kFront)
						hatDefaultFront = hat.GetComponent< SpriteRenderer >();
					else if(hat.layout == AnimatedBabySprite.HatLayout.kBack)
						hatDefaultBack = hat.GetComponent< SpriteRenderer >();
				}
				else if(hat.orientation == HatSpriteAnimationData.HatOrientation.kFront)
				{
					if(hat.layout == AnimatedBabySprite.HatLayout.kFront)
						hatCameraFront = hat.GetComponent< SpriteRenderer >();
					else if(hat.layout == AnimatedBabySprite.HatLayout.kBack)
						hatCameraBack = hat.GetComponent< SpriteRenderer >();
				}
			}
		}
	}

	public override void SetHatSprite( HatSpriteProvider.Hat hat, AnimatedSprite.HatType type )
	{
		// Init runs first so the cached renderers exist. All eight are used below, so every slot
		// needs a matching marker in the hierarchy.
		Init();

		mHatType = type;
		mCurrentHat = hat;

		// Everything is hidden first, so only the set chosen below ends up visible.
		hatDefaultFront.enabled = false;
		hatDefaultBack.enabled = false;

		hatCameraFront.enabled = false;
		hatCameraBack.enabled = false;

		helmetDefaultFront.enabled = false;
		helmetDefaultBack.enabled = false;

		helmetCameraFront.enabled = false;
		helmetCameraBack.enabled = false;

		earFront.SetActive( false );
		earBack.SetActive( false );

		// Either a kNone type or a kHatNone hat counts as bare, and both fields are set to none so
		// they agree afterwards.
		if(mHatType == AnimatedSprite.HatType.kNone || mCurrentHat == HatSpriteProvider.Hat.kHatNone)
		{
			mHatType = AnimatedSprite.HatType.kNone;
			mCurrentHat = HatSpriteProvider.Hat.kHatNone;

			earFront.SetActive( true );
			earBack.SetActive( true );
		}
		else
		{
			Dictionary< HatSpriteAnimationData.HatOrientation, Sprite > front;
			Dictionary< HatSpriteAnimationData.HatOrientation, Sprite > back;

			// Each dictionary maps an orientation to a sprite. kDown feeds the default renderers
			// and kFront the camera ones, so both keys must be present or the indexer throws.
			HatSpriteProvider.GetBabyHatSprites( hat, out front, out back );

			if(mHatType == AnimatedSprite.HatType.kHat)
			{
				hatDefaultFront.sprite = front[ HatSpriteAnimationData.HatOrientation.kDown ];
				hatDefaultBack.sprite = back[ HatSpriteAnimationData.HatOrientation.kDown ];
				
				hatCameraFront.sprite = front[ HatSpriteAnimationData.HatOrientation.kFront ];
				hatCameraBack.sprite = back[ HatSpriteAnimationData.HatOrientation.kFront ];

				hatDefaultFront.enabled = true;
				hatDefaultBack.enabled = true;
				
				hatCameraFront.enabled = true;
				hatCameraBack.enabled = true;

				// Ears stay visible under a hat. In the helmet branch they stay hidden from the
				// reset above.
				earFront.SetActive( true );
				earBack.SetActive( true );
			}
			else
			{
				// Any type other than kNone and kHat, in practice kHelmet, lands here.
				helmetDefaultFront.sprite = front[ HatSpriteAnimationData.HatOrientation.kDown ];
				helmetDefaultBack.sprite = back[ HatSpriteAnimationData.HatOrientation.kDown ];
				
				helmetCameraFront.sprite = front[ HatSpriteAnimationData.HatOrientation.kFront ];
				helmetCameraBack.sprite = back[ HatSpriteAnimationData.HatOrientation.kFront ];

				helmetDefaultFront.enabled = true;
				helmetDefaultBack.enabled = true;

				helmetCameraFront.enabled = true;
				helmetCameraBack.enabled = true;
			}

		}

		// Runs after every change, including the bare case.
		CheckForAchievements();
	}

	public override bool IsLookingIntoCamera()
	{
		// True only when both references are set and the renderer currently shows exactly that
		// sprite.
		return cameraLookRenderer != null && cameraLookSprite != null && cameraLookRenderer.sprite == cameraLookSprite;
	}

	public void Reset()
	{
		SetHatSprite( HatSpriteProvider.Hat.kHatNone, AnimatedSprite.HatType.kNone );
		SetSheepColor( SheepColor.kWhite, true );
	}
}
