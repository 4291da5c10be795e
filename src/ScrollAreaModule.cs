/*
 * Drags a transform along one axis with mouse or touch input, then lets it coast and rubber-band
 * back into range. Init must run before input arrives: it records the transform's position as the
 * default and the scrollable size. While input is held, each update's delta is applied directly in
 * LateUpdate and stored in a ring buffer; on release the last 0.2 s of deltas become a decaying
 * momentum. LateUpdate keeps the target within the default position plus size and overshoot, eases
 * it back inside, updates an optional Scrollbar and writes the target to the transform.
 */
using UnityEngine;

public class ScrollAreaModule : IInputModule
{
	
	// the object to move
	private Transform mScrollTransform;
	
	private ScrollDirection mScrollDirection;
	public enum ScrollDirection{
		kScrollHorizontal,
		kScrollVertical
	}
	
	/// <summary>
	/// How far past either end the content may go before being clamped hard.
	/// </summary>
	private float mMaxOvershoot = 1.0f;
	// the size for the bounce back back
	private float mSize;
	
	/// <summary>
	/// While held, the latest movement; after release, the momentum, in world units.
	/// </summary>
	private Vector3 mDelta = Vector3.zero;
	
	/// <summary>
	/// Position written to the scroll transform every LateUpdate.
	/// </summary>
	private Vector3 mTarget = Vector3.zero;
	private Vector3 mDefaultPosition = Vector3.zero;
	
	private ModularInputHandler mInputHandler;
	
	private bool mHasInput = false;
	
	/// <summary>
	/// Ring buffer of recent deltas; mTrackedIndex is the next slot to write.
	/// </summary>
	private TrackDelta[] mTrackedDelta = new TrackDelta[50];
	private int mTrackedIndex = 0;
	// Factor that reduces the momentum "drag"
	private float mScrollReduceFactor = 0.065f;

	/// <summary>
	/// Scales the summed release deltas into the starting momentum.
	/// </summary>
	private float mScrollStartFactor = 0.025f;
	
	// whether forcing the position from the outside or not
	private bool mForced = false;
	/// <summary>
	/// While set, LateUpdate does nothing unless a position is forced; a new press clears it.
	/// </summary>
	private bool mPauseUpdate = false;
	
	private Scrollbar mScrollbar = null;
	
	protected override void Start()
	{
		base.Start();
		mInputHandler = GetComponent<ModularInputHandler>();
		// Sets the handler's own priority, separate from this module's priority.
		mInputHandler.SetPriority( 12000.0f );
	}
	
	/// <summary>
	/// An overload, not the Init called from Start. Must be called before any input or LateUpdate,
	/// since both use mScrollTransform; the transform's current position becomes the start of the
	/// scroll range.
	/// </summary>
	public void Init(Transform scrollTransform, ScrollDirection scrollDirection, float maxOvershoot, float size, GameObject sBar = null)
	{
		mScrollTransform = scrollTransform;
		mScrollDirection = scrollDirection;
		mMaxOvershoot = maxOvershoot;
		mSize = size;
		if (sBar != null) {
			mScrollbar = sBar.GetComponent<Scrollbar>();
		}
		mDefaultPosition = mScrollTransform.position;
		mTarget = mDefaultPosition;
	}
	
	/// <summary>
	/// Moves the start of the range and snaps the target there; the transform follows on the next
	/// LateUpdate.
	/// </summary>
	public void SetDefaultPosition(Vector3 defaultPosition)
	{
		mDefaultPosition = defaultPosition;
		mTarget = defaultPosition;
	}
	
	public override bool WantsToClaim()
	{
		return true;
	}
	
	/// <summary>
	/// Keeps scrolling responsive while the game is paused; all timing here uses
	/// RealTimesystem.RealDeltaTime.
	/// </summary>
	public override bool ContinueOnPause()
	{
		return true;
	}
	
	public override float GetInputValue(Vector3 screenPosition)
	{
		return 1.0f;
	}
	
	public override bool MouseBegin(int mouseBtn)
	{
		InputBegin();
		return base.MouseBegin(mouseBtn);
	}
	
	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		InputUpdate(movement);
		return base.MouseUpdate(btnId, movement);
	}
	
	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		InputEnd();
		return base.MouseEnded(mouseBtn, justCleanUp);
	}
	
	public override bool TouchBegin(int fingerId)
	{
		InputBegin();
		return base.TouchBegin(fingerId);
	}
	
	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		InputUpdate(movement);
		return base.TouchUpdate(fingerId, movement, touch);
	}
	
	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		InputEnd();
		return base.TouchEnded(fingerId, t, justCleanUp);
	}
	
	private void InputBegin()
	{
		mHasInput = true;
		mPauseUpdate = false;
		mDelta = Vector3.zero;
		// Starting from the transform's actual position cancels any momentum in progress.
		mTarget = mScrollTransform.position;
		mTrackedIndex = 0;
	}
	
	private void InputUpdate(Vector3 movement)
	{
		TrackDelta td = new TrackDelta(movement, RealTimesystem.RealDeltaTime, true);
		mDelta = td.worldDelta;
		
		ClampDelta();
		
		mTrackedDelta[mTrackedIndex] = td;
		// Wraps after slot 49 back to 0, overwriting the oldest delta.
		mTrackedIndex = mTrackedIndex == mTrackedDelta.Length - 1 ? 0 : mTrackedIndex + 1;
	}
	
	private void InputEnd()
	{
		mHasInput = false;
		mDelta = Vector3.zero;
		float duration = 0;
		for(int i = 0; i < mTrackedDelta.Length; ++i)
		{
			// Starts at mTrackedIndex, then goes to the newest entry and backward, wrapping below
			// zero. Example: with mTrackedIndex 3, i = 5 reads slot 50 - 2 = 48.
			int curIndx = mTrackedIndex - i < 0 ? mTrackedDelta.Length - (i - mTrackedIndex) : mTrackedIndex - i;
			// Deltas are summed until 0.2 s is covered, and the entry that crosses 0.2 s is still
			// included; every slot is cleared either way.
			if(duration < 0.2f)
			{
				mDelta += mTrackedDelta[curIndx].worldDelta;
				duration += mTrackedDelta[curIndx].deltaTime;
			}
			mTrackedDelta[curIndx] = new TrackDelta();
		}
		
		// Example: 20 units summed over the last 0.2 s give a momentum of 0.5.
		mDelta *= mScrollStartFactor;
		
		ClampDelta();
	}

	private void ClampDelta()
	{
		if(mScrollDirection == ScrollDirection.kScrollVertical)
		{
			mDelta.x = 0;
		}
		else if(mScrollDirection == ScrollDirection.kScrollHorizontal)
		{
			mDelta.y = 0;
		}
		mDelta.z = 0;
	}

	
	private void LateUpdate()
	{
		// A forced position is still applied while paused.
		if(mPauseUpdate && !mForced)
			return;
		
		if(!mForced)
		{
			if(!mHasInput)
			{
				if(mScrollDirection == ScrollDirection.kScrollHorizontal)
				{
					// For any speed of about 0.032 or more the cosine term is 1, so the speed
					// falls by a flat 0.065 per second; below that the drop is gentler, e.g. at
					// 0.01 it is about 0.77 of that.
					if(mDelta.x > 0)
					{
						// The speed falls by cos(max(0, 1 - min(1, 10·v)·π))·dt·0.065 each frame and is
						// clamped at zero so it never changes sign.
						mDelta.x = Mathf.Max(0, mDelta.x - Mathf.Cos(Mathf.Max(0, 1 - Mathf.Min(1, mDelta.x * 10) * Mathf.PI)) * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
					}
					else if(mDelta.x < 0)
					{
						// Mirror of the branch above for leftward speed, clamped at zero from
						// below.
						mDelta.x = Mathf.Min(0, mDelta.x + Mathf.Cos(Mathf.Max(0, 1 - Mathf.Min(1, mDelta.x * -10) * Mathf.PI)) * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
					}
				}
				else
				{
					if(mDelta.y > 0)
					{
						mDelta.y = Mathf.Max(0, mDelta.y - Mathf.Cos(Mathf.Max(0, 1 - Mathf.Min(1, mDelta.y * 10) * Mathf.PI)) * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
					}
					else if(mDelta.y < 0)
					{
						mDelta.y = Mathf.Min(0, mDelta.y + Mathf.Cos(Mathf.Max(0, 1 - Mathf.Min(1, mDelta.y * -10) * Mathf.PI)) * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
					}
				}
				
				// ? It just works with the 300 factor... dirty
				mTarget += mDelta * RealTimesystem.RealDeltaTime * 300;
			}
			else
			{
				// While held, the delta is applied as is, once per LateUpdate; after release,
				// momentum is scaled by frame time, e.g. 0.5 at 1/60 s moves 2.5 units per frame.
				mTarget += mDelta;
			}
			if(mScrollDirection == ScrollDirection.kScrollHorizontal)
			{
				CheckHorizontalBounds();
			}
			else
			{
				CheckVerticalBounds();
			}
			if (mScrollbar) {
				// Uses the y offset: at the default position the value is 1, at default plus size
				// it is 0; ForcePosition uses the inverse mapping.
				mScrollbar.SetValue(1.0f - (mTarget.y - mDefaultPosition.y) / mSize, true);
			}
		}
		// Also runs for a forced frame, which skips momentum and bounds; mForced lasts one frame.
		mScrollTransform.position = mTarget;
		mForced = false;
	}
	
	private void CheckHorizontalBounds()
	{
		// Past the overshoot limit the target snaps to it and momentum stops; the snap also resets
		// y and z to the default.
		if(mTarget.x > mDefaultPosition.x + mMaxOvershoot)
		{
			mTarget = new Vector3(mDefaultPosition.x + mMaxOvershoot, mDefaultPosition.y, mDefaultPosition.z);
			mDelta = Vector3.zero;
		}
		// Once released, a target right of the default eases back by RealDeltaTime times 8 of the
		// gap per frame, about 13% at 60 fps.
		if(!mHasInput && mTarget.x > mDefaultPosition.x)
		{
			mTarget = Vector3.Lerp(mTarget, mDefaultPosition, RealTimesystem.RealDeltaTime * 8);
		}
		// The left end of the range is the default minus mSize.
		if(mTarget.x < mDefaultPosition.x - mSize - mMaxOvershoot)
		{
			mTarget = new Vector3(mDefaultPosition.x - mSize - mMaxOvershoot, mDefaultPosition.y, mDefaultPosition.z);
			mDelta = Vector3.zero;
		}
		if(!mHasInput && mTarget.x < mDefaultPosition.x - mSize)
		{
			mTarget = Vector3.Lerp(mTarget, new Vector3(mDefaultPosition.x - mSize, mDefaultPosition.y, mDefaultPosition.z), RealTimesystem.RealDeltaTime * 8);
		}
	}
	
	private void CheckVerticalBounds()
	{
		// Vertically the range runs upward, from the default y to default y plus mSize, with the
		// same overshoot and easing rules as horizontally.
		if(mTarget.y < mDefaultPosition.y - mMaxOvershoot)
		{
			mTarget = new Vector3(mDefaultPosition.x, mDefaultPosition.y - mMaxOvershoot, mDefaultPosition.z);
			mDelta = Vector3.zero;
		}
		if(!mHasInput && mTarget.y < mDefaultPosition.y)
		{
			mTarget = Vector3.Lerp(mTarget, mDefaultPosition, RealTimesystem.RealDeltaTime * 8);
		}
		if(mTarget.y > mDefaultPosition.y + mSize + mMaxOvershoot)
		{
			mTarget = new Vector3(mDefaultPosition.x, mDefaultPosition.y + mSize + mMaxOvershoot, mDefaultPosition.z);
			mDelta = Vector3.zero;
		}
		if(!mHasInput && mTarget.y > mDefaultPosition.y + mSize)
		{
			mTarget = Vector3.Lerp(mTarget, new Vector3(mDefaultPosition.x, mDefaultPosition.y + mSize, mDefaultPosition.z), RealTimesystem.RealDeltaTime * 8);
		}
	}
	
	public void MoveOnScreen(InputHandler handler, float padding)
	{
		// The collider centre's x is mirrored when the handler is flipped horizontally.
		float xBoundary = handler.transform.localScale.x > 0 ? handler.averageColliderCenter.x : - handler.averageColliderCenter.x;
		float yBoundary = handler.averageColliderCenter.y;
		Vector3 border = handler.transform.position + new Vector3(xBoundary, yBoundary, 0);
		Vector3 inputSize = handler.colliderSize;
		
		Vector3 upRight = ScreenHelper.GetScreenUpperRightCorner(false);
		Vector3 lowLeft = ScreenHelper.GetScreenLowerLeftCorner(false);
		if(mScrollDirection == ScrollDirection.kScrollHorizontal)
		{
			// Shifts the target by how far the padded collider edge sticks out. Example: a right
			// edge at 10.5 with the screen edge at 10 moves the target 0.5 left. The next unforced
			// LateUpdate still applies the bounds.
			if(border.x + inputSize.x * 0.5f + padding > upRight.x)
			{
				mTarget.x += upRight.x - (border.x + inputSize.x * 0.5f + padding);
			}
			else if(border.x - inputSize.x * 0.5f - padding < lowLeft.x)
			{
				mTarget.x += lowLeft.x - (border.x - inputSize.x * 0.5f - padding);
			}
		}
		else
		{
			if(border.y + inputSize.y * 0.5f + padding > upRight.y)
			{
				mTarget.y += upRight.y - (border.y + inputSize.y * 0.5f + padding);
			}
			else if(border.y - inputSize.y * 0.5f - padding < lowLeft.y)
			{
				mTarget.y += lowLeft.y - (border.y - inputSize.y * 0.5f - padding);
			}
		}
	}
	
	public void ForcePosition(float percent)
	{
		if(mScrollTransform != null)
		{
			mForced = true;
			// percent 1 gives the default position and 0 gives the far end, the inverse of the
			// scrollbar value set in LateUpdate.
			mTarget = new Vector3(mDefaultPosition.x, mDefaultPosition.y + mSize * (1.0f - percent), mDefaultPosition.z);
		}
	}
	
	public void PauseUpdate(bool pause)
	{
		mPauseUpdate = pause;
	}
	
	public Transform GetScrollTransform()
	{
		return mScrollTransform;
	}
	
	public bool IsValidInputPosition(Vector3 screenPosition)
	{
		// Projects the collider's extents around the transform position to screen space and tests
		// the point against that rectangle; edges count as inside.
		Vector3 size = GetComponent<Collider>().bounds.extents;
		Vector3 position = GlobalGameObjects.UICamera.WorldToScreenPoint(transform.position - size);
		Vector3 position2 = GlobalGameObjects.UICamera.WorldToScreenPoint(transform.position + size);
		if(screenPosition.x < position.x)
			return false;
		if(screenPosition.x > position2.x)
			return false;
		if(screenPosition.y < position.y)
			return false;
		if(screenPosition.y > position2.y)
			return false;
		return true;
	}

	public void ClaimMouse(int mouseBtn)
	{
		// Claims on this object's handler and registers that handler with the input master; each
		// Release method undoes the matching claim.
		mInputHandler.ClaimMouseInput(mouseBtn);
		GlobalGameObjects.InputMaster.ClaimInputHandler(mInputHandler);
	}
	
	public void ReleaseMouse(int mouseBtn)
	{
		mInputHandler.ReleaseMouseInput(mouseBtn);
		GlobalGameObjects.InputMaster.ReleaseClaimedInput(mInputHandler);
	}
	
	public void ClaimTouch(Touch touch)
	{
		mInputHandler.ClaimTouch(touch);
		GlobalGameObjects.InputMaster.ClaimInputHandler(mInputHandler);
	}
	
	public void ReleaseTouch(int fingerId)
	{
		mInputHandler.ReleaseTouchInput(fingerId);
		GlobalGameObjects.InputMaster.ReleaseClaimedInput(mInputHandler);
	}
}
