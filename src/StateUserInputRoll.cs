/*
 * Drives the sheep while the player pulls its tail back to charge a roll. SetTailPosition turns
 * successive world drag positions into two local tail targets, one clamped and one unclamped
 * running target. LateUpdate places the tail at the clamped target, then stretches and rotates the
 * tail source toward it. It also bends the head, body and legs by how far the tail is pulled,
 * while cycling charge, idle and blinking animations. ShouldBeReleased and ShouldBeRolled judge
 * the unclamped target against the limits set in BeginState, and EndState returns the moved parts
 * to the poses BeginState recorded.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateUserInputRoll")]
public class StateUserInputRoll : ISheepState
{
	public Transform tail;
	[HideInInspector]
	public bool isSnappingBack = false;
	
	private Transform  mTailSource;
	
	/// <summary>
	/// Drag limits in tail-local units. BeginState overwrites them for adults (length 0.1 to 3.5,
	/// height -0.85 to 1.3) and for babies (length 0.1 to 1.75, height -0.6 to 0.6).
	/// </summary>
	private float mMaxDragLength = 1.0f;
	private float mMinDragLength = 1.0f;
	
	private float mMaxDragHeight = 1.0f;
	private float mMinDragHeight = 1.0f;
	
	/// <summary>
	/// Margin beyond the drag limits that the unclamped target must pass before ShouldBeReleased or
	/// ShouldBeRolled report true.
	/// </summary>
	private float mAutoReleaseOffset = 1.0f;
	
	private Vector3 mOffset = Vector3.zero;
	
	private Vector3 mTailOrigin = Vector3.zero;
	private float mDefaultRotation = 0;

	private Quaternion mCurrentHeadRotation = Quaternion.identity;
	private Quaternion mHeadRotationDefault = Quaternion.identity;

	private float mAnimationTimer = 0;
	private bool mBlinking = false;
	
	private Vector3 mTarget = Vector3.zero;
    private Vector3 mLocalTarget = Vector3.zero;
    /// <summary>
    /// Running sum of scaled drag deltas with no clamping, so it can leave the drag area;
    /// mLocalTarget holds the clamped version that is actually shown.
    /// </summary>
    private Vector3 mLocalTargetAbsolute = Vector3.zero;
	
	private GameObject mSheepPartBody;
	private Vector3 mBodyPositionDefault = Vector3.zero;

	private GameObject mSheepPartLegRightBack;
	private GameObject mSheepPartLegRightFront;
	private GameObject mSheepPartLegLeftBack;
	private GameObject mSheepPartLegLeftFront;
	private Quaternion mLegRotationDefault = Quaternion.identity;
	
	private GameObject mSheepPartHead;
	
	private GameObject[] mSheepPartOverlay;
	private GameObject[] mSheepPartFoot;
	
	/// <summary>
	/// Only a forced abort may interrupt the charge; state, input and shop-item aborts are refused.
	/// </summary>
	public override bool CanBeAborted (ISheepState.AbortType   abortType) 
	{
		switch (abortType) {
		case AbortType.kAbortByState: return false;
		case AbortType.kAbortByInput: return false;
		case AbortType.kAbortForced: return true;
		case AbortType.kAbortByShopItem: return false;
		
		default : return false;
		}
	}

	// ------------------------------------------------------------------------ BEGIN_STATE
	protected override void BeginState (ISheepState previousState)
	{
		mSheepAnimationController.ForcePlayAnimation(Animations.FullRollCharge);
		// The first switch to the idle cycle happens 0.1 s before the charge animation ends.
		mAnimationTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullRollCharge) - 0.1f;
		
		// Tail offset from the sheep in world space, added to each drag position so that the
		// pointer and the tail start in step.
		mOffset = tail.position - transform.position;
		
		mTailOrigin = tail.localPosition;
		
		mTailSource = tail.parent.GetComponentInChildren<SheepPartTailSource>().transform;
		mLocalTarget = tail.localPosition;
		mLocalTargetAbsolute = mLocalTarget;
		mDefaultRotation = mTailSource.localRotation.eulerAngles.z;
		
		mSheepPartBody = GetSheepPart<SheepPartBody>();
		if (mSheepAnimationController.isBaby) 
		{
			// since we store relatively to transform position now
			mSheepPartBody = mSheepPartBody.transform.parent.gameObject;
			mMinDragLength = 0.1f;
			mMaxDragLength = 1.75f;
			mMinDragHeight = -0.6f;
			mMaxDragHeight = 0.6f;
			mAutoReleaseOffset = 1.0f;
		} 	
		else 
		{
			mMinDragLength = 0.1f;
			mMaxDragLength = 3.5f;
			mMinDragHeight = -0.85f;
			mMaxDragHeight = 1.3f;
			mAutoReleaseOffset = 1.5f;
		}
		
		mSheepPartLegRightBack = GetSheepPart<SheepPartLegRightBack>();
		mSheepPartLegRightFront = GetSheepPart<SheepPartLegRightFront>();
		mSheepPartLegLeftBack = GetSheepPart<SheepPartLegLeftBack>();
		mSheepPartLegLeftFront = GetSheepPart<SheepPartLegLeftFront>();
		
		mSheepPartHead = GetSheepPart<SheepPartHead>();
		
		// Wool overlays and feet are fetched only for adults, and ModifySheepParts reads them only
		// under the same check, so both tests must change together.
		if (!mSheepAnimationController.isBaby) 
		{
			mSheepPartOverlay = GetSheepParts<SheepPartWoolOverlay>();
			mSheepPartFoot = GetSheepParts<SheepPartFoot>();
		}
		
		mCurrentHeadRotation = mSheepPartHead.transform.localRotation;
		mHeadRotationDefault = mCurrentHeadRotation;
		
		// Read after the baby case swaps in the body's parent, so EndState restores the same
		// object that ModifySheepParts moves.
		mBodyPositionDefault = mSheepPartBody.transform.localPosition;
		
		mLegRotationDefault = Quaternion.identity;
	}
	
	// ------------------------------------------------------------------- END_STATE
	protected override void EndState (ISheepState nextState)
	{
		// we have to reset the parts position and rotation (this is a workaround, search for TailWorkaround)
		mSheepPartBody.transform.localPosition = mBodyPositionDefault;
		tail.localPosition = mTailOrigin;
		mTailSource.localRotation = Quaternion.Euler(0, 0, mDefaultRotation);
		mTailSource.localScale = Vector3.one;
		mSheepPartHead.transform.localRotation = mHeadRotationDefault;
	}
	
	// ------------------------------------------------------------------- LATE_UPDATE
	void LateUpdate ()
	{
		if (HasEnded())
		{
			return;
		}
		
		// The tail is placed first because SetTailSoruce and the head rotation read its world
		// position in this frame.
		tail.localPosition = mLocalTarget;
		
		SetTailSoruce();
		ModifySheepParts();
	
		mAnimationTimer -= Time.deltaTime;
		if (mAnimationTimer <= 0) 
		{
			if (mBlinking) 
			{
				mBlinking = false;
				mSheepAnimationController.PlayAnimation(Animations.FullRollChargeIdle);
				// Idle lasts one to three plays of its clip, e.g. a 1 s clip holds for 1 to 3 s,
				// before a single blinking play follows.
				mAnimationTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullRollChargeIdle)*Random.Range(1.0f, 3.0f);
			} 
			else 
			{
				mBlinking = true;
				mSheepAnimationController.PlayAnimation(Animations.FullRollChargeIdleBlinking);
				mAnimationTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullRollChargeIdleBlinking);
			}
		}
	}
	
	// ------------------------------------------------------------------ SET_TAIL_SOURCE
	void SetTailSoruce()
	{
		if (mTailSource == null) 
		{
			mTailSource = tail.parent.GetComponentInChildren<SheepPartTailSource>().transform;
		}
		
		float angleRad = 0;
		
		// bugfix for sheeps looking right instead of left
		if (transform.localScale.x < 0) 
		{
			// The x difference is reversed for a mirrored sheep because its negative x scale flips
			// the local rotation on screen.
			angleRad = Mathf.Atan2(tail.position.y - mTailSource.position.y, mTailSource.position.x - tail.position.x);
		}
		else 
		{
			angleRad = Mathf.Atan2(tail.position.y - mTailSource.position.y, tail.position.x - mTailSource.position.x);
		}
		
		mTailSource.localRotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg*angleRad);
		
		float distance = Vector3.Distance(mTailSource.position, tail.position);
		float tailLengthScale = mSheepAnimationController.isBaby ? 15.5f : 4.5f;
		// Stretches the tail source along x to match the tail's distance: a distance of 0.4 gives
		// an x scale of 1.8 for an adult and 6.2 for a baby.
		mTailSource.localScale = new Vector3(distance*tailLengthScale, 1, 1);
	}
	
	// ---------------------------------------------------------------- MODIFY_SHEEP_PARTS
	private void ModifySheepParts ()
	{
		// Pull as a fraction of the maximum: an adult pulled 1.75 along x gives 1.75/3.5 = 0.5.
		// The Lerp calls below clamp it to 0..1.
		float dragLength = Mathf.Abs(GetPullValue().x/mMaxDragLength);
		
		// head
		{
			float angleRad = 0;
			
			if (transform.localScale.x > 0) 
			{
				angleRad = Mathf.Atan2(tail.position.y - mSheepPartHead.transform.position.y, tail.position.x - mSheepPartHead.transform.position.x);
			}
			else 
			{
				angleRad = Mathf.Atan2(tail.position.y - mSheepPartHead.transform.position.y, mSheepPartHead.transform.position.x - tail.position.x);
			}
			
			Quaternion rotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg*angleRad);
			// Eases toward the target angle instead of snapping; at 60 fps each frame covers about
			// 4/60, roughly 7 percent, of the remaining turn.
			mCurrentHeadRotation = Quaternion.Slerp(mCurrentHeadRotation, rotation, Time.deltaTime*4.0f);
			
			mSheepPartHead.transform.localRotation = mCurrentHeadRotation;
		}
		
		// body
		{
			// At a dragLength of 0.5, bodyPosition is -0.4, so an adult body moves +0.12 along
			// local x from its default (a baby moves 0.03).
			float bodyPosition = Mathf.Lerp(0.2f, -1.0f, dragLength);
			float distanceScale = mSheepAnimationController.isBaby ? 0.075f : 0.3f;
			mSheepPartBody.transform.localPosition = mBodyPositionDefault + new Vector3(bodyPosition, 0, 0)*-distanceScale;
		}
		
		// legs
		{
			Vector3 rotation = mLegRotationDefault.eulerAngles;
			// Leg tilt runs from +8 degrees at rest to -25 at full pull, so at 0.5 it is -8.5.
			// Feet get the opposite angle.
			float legAngle = Mathf.Lerp(8.0f, -25.0f, dragLength);
			Quaternion legRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z + legAngle);
			Quaternion legMirroredRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z - legAngle);
			
			mSheepPartLegLeftBack.transform.localRotation = legRotation;
			mSheepPartLegLeftFront.transform.localRotation = legRotation;
	
			mSheepPartLegRightBack.transform.localRotation = legRotation;
			mSheepPartLegRightFront.transform.localRotation = legRotation;
			
			if (!mSheepAnimationController.isBaby) 
			{
				for (int i = 0; i < mSheepPartOverlay.Length; i++) 
				{
					mSheepPartOverlay[i].transform.localRotation = legRotation;
				}
				
				for (int i = 0; i < mSheepPartFoot.Length; i++) 
				{
					mSheepPartFoot[i].transform.localRotation = legMirroredRotation;
				}
			}
		}
	}
	
	// ------------------------------------------------------------------ SET_TAIL_POSITION
	public Vector3 SetTailPosition (Vector3 worldPos)
	{
		Vector3 target = worldPos + mOffset;
		
		// While mTarget is still zero, as on the very first call, the position is only recorded;
		// after that only the change since the previous call moves the tail.
		if (mTarget != Vector3.zero)
		{
			Vector3 delta = target - mTarget;
			{
				// tilt squeaky-devil-fix: factor depends on resolution as not multiplying anymore deltas
				delta *= 1.75f;
			}
			
			delta.x *= Mathf.Sign(transform.localScale.x); // TailWorkaround due to mirrored sheep & tail parent
			
			mLocalTargetAbsolute += delta;
			
			Vector3 localWorkingPos = mLocalTargetAbsolute - mTailOrigin;
			
			// Clamps relative to the origin: x may not fall below the minimum drag length, and y
			// stays between 0.3 above the minimum height and the maximum height.
			localWorkingPos.x = Mathf.Max(localWorkingPos.x, mMinDragLength - mTailOrigin.x);
			localWorkingPos.y = Mathf.Clamp(localWorkingPos.y, mMinDragHeight - mTailOrigin.y + 0.3f, mMaxDragHeight - mTailOrigin.y);
			
			float length = localWorkingPos.magnitude;
			// Only the x/y length is tested. Beyond the maximum the direction is kept and the
			// length is set to the maximum, e.g. an adult offset of (3.6, 1.05), length 3.75,
			// becomes (3.36, 0.98).
			if (((Vector2)localWorkingPos).sqrMagnitude > mMaxDragLength*mMaxDragLength)
			{
				length = mMaxDragLength;
			}
			
			mLocalTarget = mTailOrigin + localWorkingPos.normalized*length;
		}
		
		mTarget = target;
		
		// Returns worldPos up to floating-point rounding, since target adds mOffset and this
		// subtracts it.
		return mTarget - mOffset;
	}
	
	// ------------------------------------------------------------ SHOULD_BE_RELEASED
	public bool ShouldBeReleased ()
	{
		// For an adult the drag releases once the running target reaches y 2.8 or above, y -2.35
		// or below, or x -1.4 or below.
		if (mLocalTargetAbsolute.y >= mMaxDragHeight + mAutoReleaseOffset ||
			mLocalTargetAbsolute.y <= mMinDragHeight - mAutoReleaseOffset ||
			mLocalTargetAbsolute.x <= mMinDragLength - mAutoReleaseOffset)
		{
			return true;
		}
		
		return false;
	}
	
	// -------------------------------------------------------------- SHOULD_BE_ROLLED
	public bool ShouldBeRolled ()
	{
        // Rolls once the running target lies at least max length plus margin from the origin: 5.0
        // for an adult, 2.75 for a baby.
        Vector3 delta = mTailOrigin-mLocalTargetAbsolute;
		float length = delta.magnitude;
		
		float maxDragLengthWithOffset = mMaxDragLength + mAutoReleaseOffset;
		
		if (length >= maxDragLengthWithOffset)
		{
			return true;
		}
		
        return false;
	}
	
	// ----------------------------------------------------------- GET_PULL_VALUE
	public Vector3 GetPullValue () 
	{
		// Flips the sign for an unmirrored sheep so the pull is reported in one direction
		// whichever way the sheep faces.
		float scale = (transform.localScale.x < 0) ? 1.0f : -1.0f;
		return (mLocalTarget - mTailOrigin) * scale;
	}

	// ------------------------------------------------- METHOD IMPLEMENTATIONS
	public override bool AllowThoughtBubble ()
	{
		return false;
	}
	
	public override bool CanBeCrashed ()
	{
		return false;
	}

	public override bool BounceOffTrampoline ()
	{
		return false;
	}

    public float GetMaxDragLength()
    {
        return mMaxDragLength;
    }
}
