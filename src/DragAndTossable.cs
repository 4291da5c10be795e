/*
 * Lets the player drag an object with touch, mouse or gamepad and, on release, either throw it or
 * drop it, leaving what grabbing, throwing and dropping mean to subclasses. Each input source maps
 * its begin, update and end calls onto InputBegin, InputUpdate and InputEnd. InputBegin resets a
 * ring buffer of per-frame moves. InputUpdate turns the pointer into a world-space move using one
 * of three height modes, lifts the object onto any collider below it and records the move.
 * InputEnd sums the last 0.15 s of moves and chooses between a toss and a plain release;
 * InputBegin must come first, as it sets the offset and world bounds the others use.
 */
using UnityEngine;


public abstract class DragAndTossable : IInputModule, Highlightable
{
	/// <summary>
	/// One recorded frame of dragging: the world-space move that was applied and the frame time it
	/// took.
	/// </summary>
	protected struct MoveDelta
	{
		public Vector3 vector;

		public float time;
	}


	/// <summary>
	/// Capacity of the move ring buffer; at 60 frames per second, 50 entries cover about 0.83 s,
	/// well over the 0.15 s the throw looks back.
	/// </summary>
	protected const int PAST_ENTRIES = 50;

	/// <summary>
	/// How many seconds of the newest moves InputEnd sums to judge a throw.
	/// </summary>
	protected const float THROW_INPUT_TIME = 0.15f;

	private const float THROW_POWER_X = 1.3f;

	private const float THROW_POWER_Y = 1.3f;

	private const float MAX_THROW_FORCE_X = 8f;

	private const float MAX_THROW_FORCE_Y = 10f;


	protected WorldGenerator mWorldGen;

	protected ModularInputHandler mInputHandler;

	protected ShadowMeshGenerator mShadow;

	/// <summary>
	/// Ring buffer written by InputUpdate; mPastIndex points at the newest entry, and an entry with
	/// zero time marks the end of valid data.
	/// </summary>
	protected MoveDelta[] mPastMoves = new MoveDelta[PAST_ENTRIES];

	protected Vector3 mInputStart = Vector3.zero;

	/// <summary>
	/// Screen-space offset from the press point to the object's screen position, added to each
	/// later pointer position so the object keeps its place relative to the finger instead of
	/// jumping under it.
	/// </summary>
	protected Vector3 mTouchOffset = Vector3.zero;

	/// <summary>
	/// mMin and mMax are set at each grab from the world constraints, with the constraint's y
	/// mapped to world z and height allowed from 0 to 2000.
	/// </summary>
	protected Vector3 mMin = Vector3.zero;

	protected Vector3 mMax = Vector3.zero;

	protected int mPastIndex;

	protected float mInputDuration;

	protected bool mIsGamePad;

	/// <summary>
	/// heightChangeMin and depthChangeMax bound the vertical pointer speed, in screen heights per
	/// second, used by GetDeltaDynamic: below the first a vertical drag moves the object in depth,
	/// above the second it changes height, and in between the two blend.
	/// </summary>
	public float heightChangeMin = 0.1f;

	public float depthChangeMax = 0.15f;

	/// <summary>
	/// Height above the ground that a dragged object is kept at; it is also the ground reference
	/// for the toss test.
	/// </summary>
	public float minHeightOnDrag = 0.8f;

	/// <summary>
	/// Largest amount, in world units, that the dynamic mode lowers the object below the pointer;
	/// it caps a drop of one third of the height above the drag height.
	/// </summary>
	public float fingerOffset = 1.5f;


	protected override void Start()
	{
		base.Start();
		mInputHandler = GetComponent<ModularInputHandler>();
		// Flying objects set their handler priority to 100 instead.
		mInputHandler.SetPriority(1000.0f);
		mShadow = GetComponent<ShadowMeshGenerator>();
		mWorldGen = GlobalGameObjects.WorldGenerator;
	}


	public override bool WantsToClaim()
	{
		return true;
	}


	public override bool TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			// Touch positions are 2D, so z is set to 0 before the shared begin path.
			InputBegin(new Vector3(touch.position.x, touch.position.y, 0.0f));
		}
		return false;
	}


	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0.0f) + mTouchOffset, InputHandler.InputHeightMode.kModeDynamic);
		return false;
	}


	protected abstract void OnObjectGrabbed();

	protected abstract void OnObjectTossed(Vector3 force);

	protected abstract void OnObjectReleased();


	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return InputEnd(t.position);
	}


	public override bool MouseBegin(int buttonNumber)
	{
		return InputBegin(Input.mousePosition);
	}


	public override bool MouseUpdate(int mouseBtn, Vector3 movement)
	{
		return InputUpdate(movement, Input.mousePosition + mTouchOffset, InputHandler.InputHeightMode.kModeDynamic);
	}


	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return InputEnd(Input.mousePosition);
	}


	public override bool GamePadBegin(int number)
	{
		mIsGamePad = true;
		return InputBegin(Camera.main.WorldToScreenPoint(transform.position));
	}


	public override bool GamePadUpdate(
		GamePad gamePad,
		Vector3 movement)
	{
	    // A quick tap of A, released within 0.3 s of the grab, hands the controller input back.
	    if (gamePad.GetButtonUp(GamePadButton.kButtonA) && mInputDuration < 0.3f)
		{
		    mInputHandler.ReleaseControllerInput(gamePad.GetIndex());
		}
		// Holding the right shoulder button, or pressing its axis past the configured ratio,
		// selects fixed z so vertical stick movement changes height; otherwise fixed y moves the
		// object across the ground at its current height.
		if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) ||
			Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)
		{
			return InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixZ);
		}
		return InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixY);
	}


	public override bool GamePadEnd(int number, bool justCleanUp)
	{
		mIsGamePad = false;
		return InputEnd(Camera.main.WorldToScreenPoint(transform.position));
	}


	bool InputBegin(Vector3 screenPos, Vector3? touchOffset = null)
	{
		mInputStart = screenPos;
		mInputDuration = 0.0f;
		if (touchOffset == null)
		{
			// The default offset keeps the object where it was relative to the press; gamepad
			// begins pass the object's own screen position, which gives a zero offset.
			mTouchOffset = Camera.main.WorldToScreenPoint( transform.position ) - screenPos;
		}
		else
		{
			mTouchOffset = touchOffset.Value;
		}
		WorldConstraints worldConstraintsScript = GlobalGameObjects.WorldConstraints;
		mMin = new Vector3( worldConstraintsScript.worldMin.x, 0.0f, worldConstraintsScript.worldMin.y );
		mMax = new Vector3( worldConstraintsScript.worldMax.x, 2000.0f, worldConstraintsScript.worldMax.y );
		// Every entry must be cleared because InputEnd stops at the first entry with zero time, so
		// stale moves from an earlier drag cannot feed the throw.
		for (int i = 0; i < PAST_ENTRIES; i++)
		{
			mPastMoves[i].time = 0.0f;
			mPastMoves[i].vector.Set( 0.0f, 0.0f, 0.0f );
		}
		mPastIndex = 0;
		OnObjectGrabbed();
		return false;
	}
	
	
	private void OnDestroy()
	{
		RemoveFromInputHandler();
	}


	protected virtual bool InputUpdate(
		Vector3 delta,
		Vector3 screenPos,
		InputHandler.InputHeightMode heightMode)
	{
		// Skipped when no time passed this frame, for example while paused; GetDeltaDynamic
		// divides by the frame time.
		if (Time.deltaTime > 0.0f)
		{
			mInputDuration += Time.deltaTime;
			mInputHandler.SetHeightMode(heightMode);
			
			Ray screenRay = Camera.main.ScreenPointToRay(screenPos);
			if (heightMode == InputHandler.InputHeightMode.kModeFixZ)
			{
				delta = GetDeltaWithFixedZ(screenRay);
			}
			else if (heightMode == InputHandler.InputHeightMode.kModeFixY)
			{
				delta = GetDeltaWithFixedY(screenRay, delta);
			}
			else
			{
				delta = GetDeltaDynamic(screenRay ,delta);
			}
			
			// Apply delta and clamp the height.
			transform.position += delta;

			// Consider only objects that are in a lower height than this one and are right below it (speed optimization).
			Collider[] hitColliders = Physics.OverlapSphere(
				transform.position,
				GetComponent<Collider>().bounds.extents.x,
				LayerMask.GetMask(
					"CollisionObject3D"
				)
			);
			
			// For each hit collider, compute the height of its surface and the maximum of these heights will be our ground height.
			float tallestGroundHeight = 0;
			// Each collider is raycast from one unit above the object straight down, and only hits
			// count; the ground starts at 0, so it is never taken below 0.
			for (int i = 0; i < hitColliders.Length; i++)
			{
				Ray markerToGround = new Ray( transform.position + Vector3.up, Vector3.down );
				RaycastHit hit;
				if (hitColliders[i].Raycast( markerToGround, out hit, Mathf.Infinity ))
				{
					tallestGroundHeight = Mathf.Max( tallestGroundHeight, hit.point.y );
				}
			}
			
			// If we deteced ground height and the sheep is below, put it on the top (top of the bulding / table or floor).
			if (transform.position.y < tallestGroundHeight)
			{
				Vector3 fixedPosition = transform.position;
				fixedPosition.y = tallestGroundHeight;
				transform.position = fixedPosition;
			}
			// Otherwise the sheep is above everything and we can keep the current height and do nothing.

			if (mShadow != null)
			{
				mShadow.SetDirty();
			}

			// The index advances before writing, so it always points at the newest move; after a
			// grab the first move lands in slot 1, and slot 0 stays empty until the buffer wraps.
			++mPastIndex;
			if (mPastIndex >= PAST_ENTRIES)
			{
				mPastIndex = 0;
			}
			mPastMoves[mPastIndex].time = Time.deltaTime;
			mPastMoves[mPastIndex].vector = delta;
			
			mInputHandler.ApplyCameraScrolling(screenPos, mInputStart, true, false);
		}
		return false;
	}


	protected virtual bool InputEnd(Vector3 screenPos)
	{
		float time = 0.0f;
		Vector3 delta = Vector3.zero;
		// Walks back from the newest move until 0.15 s is gathered, the buffer runs out or an
		// empty slot is reached; only world x and y of each move are summed.
		for (int i = 0; i < PAST_ENTRIES && time < THROW_INPUT_TIME; i++)
		{
			// Wraps behind slot 0: with mPastIndex 2 and i 3, the index is 50 - 1 = 49.
			int index = mPastIndex - i >= 0? mPastIndex - i : PAST_ENTRIES - ( i - mPastIndex );
			if (mPastMoves[index].time <= 0)
			{
				break;
			}
			time += mPastMoves[index].time;
			delta += new Vector3(
				 mPastMoves[index].vector.x,
				 mPastMoves[index].vector.y,
				 0.0f);
		}

		// Height is measured above the ground plus minHeightOnDrag, so an object at that rest
		// height gives 0 and one below it gives a negative value.
		float groundHeight = (mWorldGen != null)? mWorldGen.GetGroundHeight( transform.position ) + minHeightOnDrag : minHeightOnDrag;
		float height = transform.position.y - groundHeight;

		if (ShouldToss( delta, time, height ))
		{
			OnObjectTossed( GetTossForce( delta, time ) );
		}
		else
		{
			OnObjectReleased();
		}
		return false;
	}
	
	
	/// <summary>
	/// Moves the object in the vertical plane at its current z: the pointer ray meets that plane,
	/// the point is raised to at least the drag height and kept on screen, and the current position
	/// is subtracted.
	/// </summary>
	Vector3 GetDeltaWithFixedZ(Ray screenRay)
	{
		// get the intersection point with the plane of the actual zposition
		float t = ( transform.position.z - screenRay.origin.z ) / screenRay.direction.z;
		Vector3 delta = screenRay.origin + t * screenRay.direction;
		 
		float groundHeight = (mWorldGen != null)? mWorldGen.GetGroundHeight( transform.position ) + minHeightOnDrag : minHeightOnDrag;
		
		//Prevent falling through the ground.
		delta.y = Mathf.Max( delta.y, groundHeight );
		// clamp to the screen
		delta = mInputHandler.ClampInScreenBounds( delta, true );
		
		return delta - transform.position;
	}
	
	
	/// <summary>
	/// Moves the object across the ground at its current height. The ray first meets the horizontal
	/// plane at the object's height, but each call may shift x and z by at most 0.1. z is then kept
	/// in bounds and the ray meets the plane of that z again. At a z bound, x is held unless the
	/// stick moves sideways.
	/// </summary>
	Vector3 GetDeltaWithFixedY(Ray screenRay, Vector3 movement)
	{
		float t = (transform.position.y - screenRay.origin.y) / screenRay.direction.y;
		Vector3 delta = screenRay.origin + t * screenRay.direction;
		
		const float MAX_DELTA = 0.1f;
		delta.x = transform.position.x + Mathf.Clamp(delta.x - transform.position.x, -MAX_DELTA, MAX_DELTA);
		delta.z = transform.position.z + Mathf.Clamp(delta.z - transform.position.z, -MAX_DELTA, MAX_DELTA);

		delta.z = Mathf.Clamp( delta.z, mMin.z, mMax.z );

		// get the intersection point with the plane of the clamped zposition
		t = ( delta.z - screenRay.origin.z ) / screenRay.direction.z;
		delta = screenRay.origin + t * screenRay.direction;

		float groundHeight = (mWorldGen != null)? mWorldGen.GetGroundHeight( transform.position ) + minHeightOnDrag : minHeightOnDrag;
		//Prevent falling through the ground.
		delta.y = Mathf.Max( transform.position.y, groundHeight );
		
		if (delta.z <= mMin.z + 0.01f || delta.z >= mMax.z - 0.01f)
		{
			if (Mathf.Abs( movement.x ) < 0.01f)
			{
				delta.x = transform.position.x;
			}
		}

		// clamp to the screen
		delta = mInputHandler.ClampInScreenBounds( delta, true );
		
		return delta - transform.position;
	}
	
	
	Vector3 GetDeltaDynamic(Ray screenRay, Vector3 screenDelta)
	{
		// determine the height switch factor
		float heightDelta = 0;
		// Vertical speed in screen heights per second; with the defaults a speed of 0.125 gives 1
		// - 0.025 / 0.05 = 0.5, so half of the depth change is applied.
		float deltaWeight = Mathf.Abs( screenDelta.y / Screen.height / Time.deltaTime );
		if (deltaWeight > depthChangeMax)
		{
			heightDelta = 0;
		}
		else if (deltaWeight < heightChangeMin)
		{
			heightDelta = 1;
		}
		else
		{
			heightDelta = 1f - (deltaWeight - heightChangeMin) / (depthChangeMax - heightChangeMin);
		}
		
		float zDelta = 0;
		// The pointer delta is added to the object's screen position, and that ray meets the
		// horizontal plane at the object's height; the z change found there, scaled by the weight,
		// sets the target depth.
		if (heightDelta > 0)
		{
			Vector3 actualScreenPos = Camera.main.WorldToScreenPoint( transform.position );
			actualScreenPos += screenDelta;
			Ray actualRay = Camera.main.ScreenPointToRay( actualScreenPos );
			
			// get the intersection point with the plane of the actual yzposition
			float t = ( transform.position.y - actualRay.origin.y ) / actualRay.direction.y;
			Vector3 actualVector = actualRay.origin + t * actualRay.direction;
			
			zDelta = ( actualVector.z - transform.position.z ) * heightDelta;
		}

		float maxZPos = transform.position.z + zDelta;
		maxZPos = Mathf.Clamp(maxZPos , mMin.z, mMax.z);


		// get the intersection point with the plane of the actual zposition
		float rayLength = ( maxZPos - screenRay.origin.z ) / screenRay.direction.z;
		Vector3 delta = screenRay.origin + rayLength * screenRay.direction;

		float groundHeight = (mWorldGen != null)? mWorldGen.GetGroundHeight( transform.position ) + minHeightOnDrag : minHeightOnDrag;

		//Prevent falling through the ground.
		if (delta.y < groundHeight)
		{
			float d = groundHeight - delta.y;
			delta.y += d;
			delta.z = Mathf.Max( delta.z - d, mMin.z );
		}
		
		float offsetHeight = delta.y - groundHeight;
		// Lowers the object by a third of its height above the drag height, capped at
		// fingerOffset; for a height of 3 it drops 1. The drop never exceeds that height, so this
		// step keeps the object at or above the drag height.
		float fingerOffsetScale = Mathf.Clamp( offsetHeight, 0, fingerOffset * 3 ) / 3;
		delta.y -= fingerOffsetScale;
		
		// clamp to the screen
		delta = mInputHandler.ClampInScreenBounds( delta, true );

		// return the result
		return delta - transform.position;
	}
	

	/// <summary>
	/// The last parameter receives the height from InputEnd, and heightModifier = min(0.1 + height,
	/// 1). A 0.5 flick at height 0.2 scores 0.15 and is released; at height 0.9 or more it scores
	/// 0.5 and is tossed. Any height below -0.1 always releases.
	/// </summary>
	protected bool ShouldToss(Vector3 delta, float time, float groundHeight)
	{
		delta.z = 0.0f;
		float length = delta.magnitude;
		float heightModifier = Mathf.Min( 0.1f + groundHeight, 1.0f );
		if (time <= 0.0f || length * heightModifier < 0.2f)
		{
			return false;
		}
		return true;
	}


	/// <summary>
	/// Speed is 5 for any summed move up to 25 units and grows beyond that, so 50 gives 10. x and y
	/// are then scaled by 1.3 and clamped to 8 and 10, so a move along (0.6, 0.8) gives (3.9, 5.2).
	/// </summary>
	Vector3 GetTossForce(Vector3 delta, float time)
	{
		Vector3 direction = delta.normalized;

		float tossForce = 5.0f;
		float trackForce = Mathf.Max( 1, delta.magnitude / 25 ) * tossForce;


		Vector3 force = direction * trackForce;
		force.x *= THROW_POWER_X;
		force.y *= THROW_POWER_Y;
		force.x = Mathf.Clamp( force.x, -MAX_THROW_FORCE_X, +MAX_THROW_FORCE_X );
		force.y = Mathf.Clamp( force.y, -MAX_THROW_FORCE_Y, +MAX_THROW_FORCE_Y );
		return force;
	}

	public bool HasInputs()
	{
        return mInputHandler.HasUserInput();
	}

	public int GetHighlightMask()
	{
		return HighlightProperties.HIGHLIGHT_PROPS;
	}
}
