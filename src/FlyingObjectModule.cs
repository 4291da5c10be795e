/*
 * Moves an object along a sloped layer whose height is gradient * z + base, both read from the
 * world constraints. While the object is held, each pointer position is projected onto that layer,
 * and the pointer's world movement over the last 0.2 s is buffered. On release the buffered
 * movement becomes a sideways drift force. Update acts only when no input is held: it lets the
 * drift decay and raises the object back to the layer height. Init runs once per object, and
 * InputBegin calls it if it has not run yet.
 */
using System.Collections.Generic;
using UnityEngine;


public class FlyingObjectModule : IInputModule, Highlightable, IResetable
{
	/// <summary>
	/// Scales both the drift speed and how fast the force decays each second.
	/// </summary>
	protected const float DRAG_FORCE_MODIFIER = 2.0f;
	
	
	protected Vector3 mForce = Vector3.zero;
	protected bool mAtHighestPoint;
	protected bool mHasInput;
	protected float mPositionZ;
	/// <summary>
	/// Layer height at the current z, which Update rises toward.
	/// </summary>
	protected float mMinPosY;
	/// <summary>
	/// Multiplier on the rise speed that subclasses can change.
	/// </summary>
	protected float mSpeedFactor = 1.0f;

	protected Vector3 mDelta = Vector3.zero;
	protected InputHandler mHandler;
	protected ShadowMeshGenerator mShadow;
	protected WorldConstraints mConstraints;
	
	
	private bool mReady;
	private float mLayerBase;
	private float mLayerGradient;
	protected float mInputTimer;
	
	
	private Vector3 mInputOffset = Vector3.zero;

	private Vector3 mInputStart = Vector3.zero;

	/// <summary>
	/// Recent TrackDelta entries; mDragTimer holds the sum of their frame times.
	/// </summary>
	private Queue<TrackDelta> mDragBuffer = new Queue<TrackDelta>();
	private float mDragTimer;
	
	
	protected override void Start()
	{
		base.Start();
		mHandler.SetPriority(100.0f);
	}


	public override bool WantsToClaim()
    {
        return true;
    }


	protected override void Init()
	{
		if (!mReady)
		{
			mReady = true;
			mHandler = GetComponent<InputHandler>();
			mShadow = GetComponent<ShadowMeshGenerator>();
			mConstraints = GlobalGameObjects.WorldConstraints;
			mLayerBase = mConstraints.GetCloudLayerBase();
			mLayerGradient = mConstraints.GetCloudLayerGradient();
			mMinPosY = mLayerGradient * transform.position.z + mLayerBase;
			mPositionZ = transform.position.z;
		}
	}
	
	
	public override bool MouseBegin(int mouseBtn)
	{
		InputBegin(Input.mousePosition);
		return false;
	}


	public override bool GamePadBegin(int index)
	{
	    InputBegin(GamePadController.GetGamePad(index).GetCursorScreenPosition(), true);
		return false;
	}


	public override bool TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			InputBegin(touch.position);
		}
		else
		{
			Debug.LogError("Touch with index (" + fingerId + ") not found in class: " + this);
		}
		return false;
	}


	protected virtual void InputBegin(Vector3 screenPos, bool isGamePad = false)
	{
		if (!mReady)
		{
			Init();
		}
		
		mInputTimer = 0;

		// A gamepad drives a cursor, so it keeps a zero offset instead of one taken from the press
		// point.
		if (!isGamePad)
		{
			Vector3 originalPosition = Camera.main.WorldToScreenPoint(transform.position);
			mInputOffset = originalPosition - screenPos;
		}
		mInputStart = screenPos;
		mHasInput = true;
		mDragBuffer.Clear();
		mDragTimer = 0;
		mForce = Vector3.zero;
		mDelta = Vector3.zero;
	}


	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		InputUpdate(Input.mousePosition + mInputOffset, movement);
		return false;
	}
	
	
	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		InputUpdate(new Vector3( touch.position.x, touch.position.y, 0.0f) + mInputOffset, movement);
		return false;
	}


	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);
		
		movement.y *= 0.6f;
		movement.x *= 1.3f;

		InputUpdate(Camera.main.WorldToScreenPoint(transform.position) + movement, movement);

		if (gamePad.GetButtonUp(GamePadButton.kButtonA))
		{
		    ReleaseControllerInput(gamePad.GetIndex());
		}
		return false;
	}


	protected virtual void InputUpdate(Vector3 screenPosition, Vector3 delta)
	{
		// Unity compares a destroyed component equal to null, so input arriving after destruction
		// is ignored.
		if (this == null)
		{
			return;
		}
		
		mInputTimer += Time.deltaTime;


		// pick a position on the given layer
		Ray screenRay = Camera.main.ScreenPointToRay(screenPosition);
		// The ray is written as y = m z + n in the y-z plane; equating it with the layer y =
		// gradient z + base gives z = (base - n) / (m - gradient). When the two are parallel there
		// is no crossing, and the move is skipped.
		float m = screenRay.direction.y / screenRay.direction.z;
		float n = screenRay.origin.y - screenRay.origin.z * m;
		
		if (m - mLayerGradient != 0)
		{
			float resultZ = (mLayerBase - n) / (m - mLayerGradient);
			
			if (resultZ > mConstraints.worldMax.y)
			{
				resultZ = mConstraints.worldMax.y;
			}
			if (resultZ < mConstraints.worldMin.y)
			{
				resultZ = mConstraints.worldMin.y;
			}
			
			// With z clamped to the world's constraint range (its y values), the point on the ray
			// at that z becomes the new position.
			float t = (resultZ - screenRay.origin.z) / screenRay.direction.z;
			Vector3 delta3 = screenRay.origin + t * screenRay.direction;
			
			// when at the end of the layer, don't fly out of the level, stick to the layer
			if (resultZ >= mConstraints.worldMax.y)
			{
				delta3.y = mLayerGradient * resultZ + mLayerBase;
			}
			
			// when z is close to zero, start to fly (could hit the bottom)
			if (resultZ <= mConstraints.worldMin.y && delta3.y < 1)
			{
				delta3.y = 1;
			}
			
			// clamp on x axis
			delta3 = mHandler.ClampInScreenBounds( delta3, true );
			
			// save data
			mDelta = delta3 - transform.position;
			
			transform.position = delta3;
			mPositionZ = transform.position.z;
		}

		// Only about the last 0.2 s is kept: the oldest entries are dropped while the summed time
		// exceeds 0.2.
		mDragBuffer.Enqueue(new TrackDelta(delta, Time.deltaTime));
		mDragTimer += Time.deltaTime;
		while (mDragTimer > 0.2f)
		{
			TrackDelta oldestEntry = mDragBuffer.Dequeue();
			mDragTimer -= oldestEntry.deltaTime;
		}

		if (mShadow != null)
		{
			mShadow.SetDirty();
		}
		
		// Camera scrolling uses the pointer position with the grab offset removed again.
		mHandler.ApplyCameraScrolling(screenPosition - mInputOffset, mInputStart, false, false);
	}
	
	
	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		InputEnd();
		return false;
	}


	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		InputEnd();
		return false;
	}


	public override bool GamePadEnd(int index, bool justCleanUp)
	{
		InputEnd();
		return false;
	}

	protected virtual void InputEnd()
	{
		if (this != null)
		{
			mHasInput = false;
			mAtHighestPoint = false;
			
			// The rest height is taken from where the object was let go.
			mMinPosY = mLayerGradient * transform.position.z + mLayerBase;
			mPositionZ = transform.position.z;

			mDelta = Vector3.zero;
			mInputOffset = Vector3.zero;

			Vector3 trackedDelta = Vector3.zero;
			int bufferCount = mDragBuffer.Count;
			// Drains the whole buffer and sums its world deltas; Update uses only the x of this
			// force for drift.
			for (int i = bufferCount - 1; i >= 0; i--)
			{
				TrackDelta delta = mDragBuffer.Dequeue();
				trackedDelta += delta.worldDelta;
			}
			mForce = trackedDelta;
		}
	}


	protected virtual void Update()
	{
		if (!mHasInput)
		{
			Vector3 position = transform.position;
			bool pleaseUpdate = false;

			// Drift moves x by force * dt * 2 each frame while the force is lerped toward 0 by dt
			// * 2; values under 0.001 snap to 0, so the drift ends.
			if (Mathf.Abs(mForce.x) > 0)
			{
				pleaseUpdate = true;
				position.x += mForce.x * Time.deltaTime * DRAG_FORCE_MODIFIER;
				mForce.x = Mathf.Lerp(mForce.x, 0, Time.deltaTime * DRAG_FORCE_MODIFIER);
				mForce.x = Mathf.Abs(mForce.x) < 0.001f ? 0 : mForce.x;
			}
			if (!mAtHighestPoint)
			{
				mMinPosY = mLayerBase + transform.position.z * mLayerGradient;
				mPositionZ = transform.position.z;

				pleaseUpdate = true;
				float distance = mMinPosY - transform.position.y;
				const float MAX_SPEED = 1.5f;
				const float MIN_SPEED = 0.3f;
				// Rise speed is 1.5 when the object is a unit or more below the layer and falls to
				// 0.3 as it arrives; at 0.5 below it is 0.9. An object above the layer is snapped
				// down to it by the clamp.
				float speed = Mathf.Lerp(MAX_SPEED, MIN_SPEED, Mathf.Clamp01(1.0f - distance));
				position.y += Time.deltaTime * speed * mSpeedFactor;
				if (position.y > mMinPosY)
				{
					position.y = mMinPosY;
					distance = 0;
				}
				mAtHighestPoint = distance < 0.01f;
			}

			if (pleaseUpdate)
			{
				transform.position = position;
				
				if (mShadow != null)
				{
					mShadow.SetDirty();
				}
			}
		}
	}

	public Vector3 GetInputOffset()
	{
		return mInputOffset;
	}

	public InputHandler GetHandler()
	{
		return mHandler;
	}

	public int GetHighlightMask()
	{
		return HighlightProperties.HIGHLIGHT_CLOUD;
	}

	/// <summary>
	/// Stops any drift and lets Update bring the object back up to its layer.
	/// </summary>
	public void Reset()
	{
		mForce = Vector3.zero;
		mAtHighestPoint = false;
	}
}
