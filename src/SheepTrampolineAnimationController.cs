/// @file SheepTrampolineAnimationController.cs

using System.Collections;
using UnityEngine;

/// \class SheepTrampolineAnimationController
/// Derived animation controller for sheep in the trampoline game
public class SheepTrampolineAnimationController : SheepAnimationController
{

	protected override IEnumerator Start()
	{
		Init();

		yield break;
	}

	/// <summary>
	/// Sets the flag itself and does not call the base Init, so no gender-change subscription or
	/// automatic eye setup happens here; SetEyes covers the eyes.
	/// </summary>
	protected override void Init()
	{
		if (mInitialized)
			return;
		mInitialized = true;

		mFlockSheep = GetComponent<FlockSheep>();
		mSoundController = GetComponent<SheepSoundController>();
		mAnimator = GetComponent<Animator>();
		mSheepHead = GetComponentInChildren<SheepPartHead>().transform.GetChild(0);

		InitializeMaterials();
		InitializeHats();
	}

	/// <summary>
	/// Works like HandleEyes but takes the gender from the caller instead of from mFlockSheep;
	/// babies are left unchanged.
	/// </summary>
	public void SetEyes(FlockSheep.SheepGender gender)
	{
		if (!isBaby)
		{
			if (mMaleEyes == null)
				mMaleEyes = GetComponentInChildren<SheepPartEyesMale>().gameObject;
			if (mFemaleEyes == null)
				mFemaleEyes = GetComponentInChildren<SheepPartEyesFemale>().gameObject;
			
			if (gender == FlockSheep.SheepGender.Male)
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

	public override void Reset()
	{
	}

	/// <summary>
	/// Left empty, so changes to hatOrientation are not applied to the hat sprites.
	/// </summary>
	protected override void LateUpdate()
	{
	}

	public override int GetHighlightMask()
	{
		return 0;
	}

	/// <summary>
	/// Left empty, so SetHatSprite triggers no achievement checks here.
	/// </summary>
	protected override void CheckForAchievements()
	{
	}
}
