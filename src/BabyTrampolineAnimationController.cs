/*
 * Trampoline variant that initializes straight away in Start. It sets up components, materials and
 * hats itself instead of calling the base Init, and it turns off late updates, highlighting and
 * achievement checks.
 */
using System.Collections;
using UnityEngine;

public class BabyTrampolineAnimationController : BabyAnimationController
{
	protected override IEnumerator Start ()
	{
		Init();

		yield break;
	}

	protected override void Init()
	{
		if(mInitialized)
			return;

		mInitialized = true;
		
		mFlockSheep = GetComponent< FlockSheep >();
		mSoundController = GetComponent< SheepSoundController >();
		mAnimator = GetComponent< Animator >();

		mSheepHead = GetComponentInChildren< SheepPartHead >().transform.GetChild( 0 );
		
		InitializeMaterials();
		InitializeHats();
	}

	protected override void LateUpdate() { }

	public override int GetHighlightMask() { return 0; }

	protected override void CheckForAchievements() { }
}
