/*
 * Drives a decorative menu sheep. At creation it gets a random wool size, eye set, facing and
 * matching shadow. Once activated it runs a chain of coroutines in which Idle waits 5 to 10 real
 * seconds, then either eats grass nearby or walks to a random point inside the menu controller's
 * bounds, and each branch starts Idle or MoveRandomly again. Touching another sheep while walking
 * stops the chain and restarts it with a new walk. Deactivation stops every coroutine and resets
 * the animator to the idle pose.
 */
using UnityEngine;
using System.Collections;

public class MainMenuSheep : MonoBehaviour, IMenuBackgroundObject
{
	Animator mAnimator;
	ShadowMeshGenerator mShadow;
	/// <summary>
	/// The walk area, taken from the scene's MainMenuController and sampled by FindTargetPosition.
	/// </summary>
	ObjectBounds mBounds;
	
	SpriteRenderer mMainRenderer;
	/// <summary>
	/// The main wool sprite is kept so LateUpdate can set it again each frame after animation has
	/// run.
	/// </summary>
	Sprite mMainSprite;
	
	bool mIsWalking;
	
	void SetRandomWoolsize () 
	{
		// Only medium or maximum is ever rolled, so the parts that need kSizeNone below end up
		// disabled.
		WoolSizeController.WoolSize woolSize = Random.value < 0.5f ? WoolSizeController.WoolSize.kSizeMedium : WoolSizeController.WoolSize.kSizeMaximum;
		
		SheepWoolSprite[] sheepWoolSprites = GetComponentsInChildren<SheepWoolSprite>();
		
		// A wool sprite shows when its size matches, and big sprites also show under maximum, so
		// maximum is drawn as big plus its own layer.
		for(int i = 0; i < sheepWoolSprites.Length; i++)
			sheepWoolSprites[i].spriteRenderer.enabled = (sheepWoolSprites[i].woolSize == woolSize || 
			                                              (sheepWoolSprites[i].woolSize == WoolSizeController.WoolSize.kSizeBig && woolSize == WoolSizeController.WoolSize.kSizeMaximum));
		
		SheepWoolPart[] sheepWoolParts = GetComponentsInChildren<SheepWoolPart>(true);
		
		for(int i = 0; i < sheepWoolParts.Length; i++)
		{
			if(sheepWoolParts[i].woolPart == WoolSizeController.WoolPart.kPartWoolMain)
			{
				sheepWoolParts[i].spriteRenderer.sprite = GlobalGameObjects.WoolSpriteProvider.GetSpriteForWoolSize(woolSize);
				
				mMainRenderer = sheepWoolParts[i].spriteRenderer;
				mMainSprite = sheepWoolParts[i].spriteRenderer.sprite;
			}
			
			if(sheepWoolParts[i].woolPart == WoolSizeController.WoolPart.kPartWool1 ||
			   sheepWoolParts[i].woolPart == WoolSizeController.WoolPart.kPartWool2 ||
			   sheepWoolParts[i].woolPart == WoolSizeController.WoolPart.kPartWool3)
				sheepWoolParts[i].spriteRenderer.enabled = (woolSize == WoolSizeController.WoolSize.kSizeMaximum);
			
			if(sheepWoolParts[i].woolPart == WoolSizeController.WoolPart.kPartNeck ||
			   sheepWoolParts[i].woolPart == WoolSizeController.WoolPart.kPartShoulder ||
			   sheepWoolParts[i].woolPart == WoolSizeController.WoolPart.kPartBody)
				sheepWoolParts[i].spriteRenderer.enabled = (woolSize == WoolSizeController.WoolSize.kSizeNone);
			
			if(sheepWoolParts[i].woolPart == WoolSizeController.WoolPart.kPartLegLeftBackThigh ||
			   sheepWoolParts[i].woolPart == WoolSizeController.WoolPart.kPartLegLeftFrontThigh)
				sheepWoolParts[i].spriteRenderer.enabled = ((int)woolSize <= (int)WoolSizeController.WoolSize.kSizeMaximum);
		}
	}
	
	void DisableHat()
	{
		AnimatedSprite[] animatedSprites = GetComponentsInChildren<AnimatedSprite>();
		for(int i = 0; i < animatedSprites.Length; i++)
			animatedSprites[i].GetComponent<SpriteRenderer>().enabled = false;
	}

    IEnumerator Idle()
    {
        // Full weight on layer 1 lets the head animation play over the body clip.
        mAnimator.SetLayerWeight(1, 1.0f);
        mAnimator.CrossFade("body_idle_default", 0.1f);
        mAnimator.Play("head_happy_default", 1);

        yield return StartCoroutine(Helper.WaitForRealSeconds(Random.Range(5.0f, 10.0f)));

        Transform targetTransform = null;

        if(Random.value < 0.5f)
        {
            // Half the time the sheep looks for grass within 2 units, and the loop condition stops
            // at the first collider tagged Grass.
            Collider[] hits = Physics.OverlapSphere(transform.position, 2.0f);
            for (int i = 0; i < hits.Length && targetTransform == null; ++i)
            {
                if (hits[i].CompareTag("Grass"))
                {
                    targetTransform = hits[i].transform;
                }
            }
        }

        if (targetTransform != null)
        {
            StartCoroutine(EatGrass(targetTransform));
        }
        else
        {
            StartCoroutine(MoveRandomly());
        }
	}
	
    IEnumerator MoveToTarget(Vector3 target)
    {
        mIsWalking = true;
		// A turn is needed when the target lies on the same x side as the sign of localScale.x.
		// With scale.x = 1 and the target to the right, the sheep turns before walking.
		if (Mathf.Sign ((target - transform.position).x) == Mathf.Sign (transform.localScale.x))
        {
			yield return StartCoroutine(TurnAround());
		}

        mAnimator.SetLayerWeight(1, 1.0f);
        mAnimator.CrossFade("body_walking_default", 0.1f, 0);
        mAnimator.Play("head_happy_default", 1);

        // Walking ends within sqrt(0.05) ≈ 0.22 units of the target, moving 0.5 units per real
        // second. Each step's height is snapped to the ground, and the target height was snapped
        // the same way.
        while ((target - transform.position).sqrMagnitude > 0.05f)
        {
            Vector3 direction = (target - transform.position).normalized;

            Vector3 stepTarget = transform.position + direction * 0.5f * RealTimesystem.RealDeltaTime;

            stepTarget.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(stepTarget);

            transform.position = stepTarget;

            if(mShadow != null)
                mShadow.SetDirty();

            yield return null;
        }
		
		mIsWalking = false;
	}

    IEnumerator MoveRandomly()
    {
		yield return StartCoroutine(MoveToTarget(FindTargetPosition()));
		StartCoroutine(Idle());
	}

    IEnumerator EatGrass(Transform targetTransform)
    {
        // The sheep stops 0.75 units on its own side of the grass, so coming from the left with
        // grass at x = 3 it aims for x = 2.25.
        Vector3 offset = new Vector3(transform.position.x < targetTransform.position.x ? -0.75f : 0.75f, 0, 0);
        Vector3 target = targetTransform.position + offset;
			
		target.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(target);

        yield return StartCoroutine(MoveToTarget(target));

		// After arriving, the sheep turns again if needed so it faces the grass.
		if (Mathf.Sign ((targetTransform.position - transform.position).x) == Mathf.Sign (transform.localScale.x))
        {
			yield return StartCoroutine(TurnAround());
		}

        // Dropping the head layer's weight lets the full-body eating clip play alone.
        mAnimator.SetLayerWeight(1, 0.0f);
        mAnimator.CrossFade("animation_eating2_happy", 0.1f);

        // The wait is shortened by the 0.1 s crossfade before walking away.
        yield return StartCoroutine(Helper.WaitForRealSeconds(AnimationLoader.GetAnimationDuration("animation_eating2_happy") - 0.1f));

        StartCoroutine(MoveRandomly());
    }

    IEnumerator TurnAround()
    {
        // The turn has two halves. During body_turn_01 the shadow swings toward a quarter turn,
        // the sheep is then mirrored, and during body_turn_02 the shadow swings back. Clamping t
        // makes the last progress exactly 1.
        mAnimator.SetLayerWeight(1, 0.0f);
        mAnimator.CrossFade("body_turn_01", 0.1f);

        float t = 0;
        float duration = AnimationLoader.GetAnimationDuration("body_turn_01");
        while(t < duration)
        {
            t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);

            if(mShadow != null)
                FlipShadowSmooth(t / duration);

            yield return null;
        }

        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);

        // The shadow's flipped state must follow the new facing before the second half, because
        // FlipShadowSmooth reads it.
        if(mShadow != null)
            mShadow.SetFlipped(transform.localScale.x < 0);

        mAnimator.CrossFade("body_turn_02", 0.1f);

		t = 0;
		duration = AnimationLoader.GetAnimationDuration("body_turn_02");
		while(t < duration)
		{
			t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
			
			if(mShadow != null)
                FlipShadowSmooth(t / duration, true);
			
			yield return null;
		}
    }
	
	/// <summary>
	/// The turn angle is progress × ±π/2, with the sign set by the flip state, and the anchor moves
	/// from 0.5 ± 0.1 at progress 0 to 0.5 at progress 1. turnToCenter reverses progress. For
	/// example, 0.25 unflipped gives an anchor of 0.575 and an angle of about 0.39 rad, and the end
	/// of a turn leaves the rest pose of 0.6 and 0.
	/// </summary>
	protected void FlipShadowSmooth(float progress, bool turnToCenter = false)
	{
		float targetTurnAngle = Mathf.PI / 2;
		if(mShadow.IsFlipped())
			targetTurnAngle = -targetTurnAngle;
		
		progress = turnToCenter ? 1.0f - progress : progress;

		mShadow.shadowAnchor.x = mShadow.IsFlipped() ? 0.5f - 0.1f * (1.0f - progress) : 0.5f + 0.1f * (1.0f - progress);
		mShadow.SetTurnAngle(progress * targetTurnAngle);
	}
	
	void LateUpdate()
	{
		mMainRenderer.sprite = mMainSprite;
	}
	
	Vector3 FindTargetPosition()
	{
        // Random x and z are taken inside the bounds, and y is set to the ground height there.
        Vector3 target = new Vector3(Random.Range(mBounds.minX, mBounds.maxX), 0.0f, Random.Range(mBounds.minZ, mBounds.maxZ));

        target.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(target);
		return target;
	}
    void OnTriggerEnter(Collider other)
    {
        // StopAllCoroutines also ends the outer MoveRandomly or EatGrass waiting on this walk, so
        // only the new walk chain keeps running.
        if (other.CompareTag("Sheep") && mIsWalking)
        {
            StopAllCoroutines();
            StartCoroutine(MoveRandomly());
        }
    }
	public void CreatedBackgroundObject()
	{
		mAnimator = GetComponent<Animator>();
		mShadow = GetComponent<ShadowMeshGenerator>();
        mBounds = FindObjectOfType<MainMenuController>().bounds;

		SetRandomWoolsize();
		DisableHat();
		
        // Half the sheep hide the male eye renderer and are mirrored, and the rest hide the female
        // one.
        if (Random.value < 0.5f)
        {
            GetComponentInChildren<SheepPartEyesMale>().GetComponent<Renderer>().enabled = false;
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
        else
		{
            GetComponentInChildren<SheepPartEyesFemale>().GetComponent<Renderer>().enabled = false;
        }
		
		if (mShadow != null) 
		{
			// The shadow's flip follows the facing, and FlipShadowSmooth(0) puts it in the same
			// rest pose that a finished turn leaves.
			mShadow.flip = (transform.localScale.x < 0);
			mShadow.SetFlipped(mShadow.flip);
			
			FlipShadowSmooth(0);
			
			mShadow.SetDirty();
		}
    }

    public void ActivateBackgroundObject()
    {
        enabled = true;

        // Start behaviour
        if (Random.value < 0.5f)
        {
            StartCoroutine(Idle());
        }
		else
		{
			StartCoroutine(MoveRandomly());
		}
    }

    public void DeactivateBackgroundObject()
    {
        enabled = false;
        // Stopping every coroutine ends the whole behaviour chain, and the animator is put back
        // into the idle pose with the head layer on.
        StopAllCoroutines();

        mAnimator.SetLayerWeight(1, 1.0f);
        mAnimator.Play("body_idle_default", 0);
        mAnimator.Play("head_happy_default", 1);
    }
}
