/*
 * Moves a sheep every frame. While the input handler reports user input, it applies the drag
 * offset stored by SetUserMovement. Otherwise it integrates gravity into the vertical part of the
 * stored direction and moves by that direction, with `speed` scaling the horizontal part. Every
 * move is clamped to the world generator's ground height, and after each Update ResolveCollisions
 * lifts the sheep onto the tops of the trigger colliders counted by OnTriggerEnter and
 * OnTriggerExit. Facing is flipped by negating localScale.x, either at once or through the
 * TurnAnimated coroutine, which blocks movement and drives the shadow mesh. CheckSortingOrder
 * swaps the renderers between the default and cloud sorting layers when the sheep crosses the
 * cloud layer height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepMover")]
public class SheepMover : MonoBehaviour, IAnimationListener, IResetable
{
	/// <summary>
	/// Distance the shadow anchor x sits from 0.5 when not mid-turn: 0.6 unflipped and 0.4 flipped.
	/// FlipShadowSmooth slides it to 0.5 and back during a turn.
	/// </summary>
	private const float SHADOW_MESH_OFFSET = 0.1f;
	/// <summary>
	/// Already squared (0.64, that is 0.8 units), so IsTurnAllowed can compare it with sqrMagnitude
	/// without a square root. Within this distance of the target the sheep keeps its facing.
	/// </summary>
	private const float MAX_BACKWARDS_DISTANCE_SQRT = 0.8f * 0.8f;
	/// <summary>
	/// Sentinel meaning "no target", compared by value in Update and IsTurnAllowed and restored by
	/// ResetTarget.
	/// </summary>
	private static readonly Vector3 NO_TARGET_VALUE = new Vector3( float.MaxValue, float.MaxValue, float.MaxValue );

	/// <summary>
	/// Speed presets; within this class only the instance field speed is read, where it multiplies
	/// horizontal movement.
	/// </summary>
	public static float MOVEMENT_SPEED_DEFAULT	= 1f;
	public static float MOVEMENT_SPEED_QUICK	= 1.4f;
	public static float MOVEMENT_SPEED_FAST		= 1.8f;

	public Transform legsRight;
	public float speed = 1;
	/// <summary>
	/// Scales gravity per wool size step in Update as 1 + (woolSize - 3) * factor. With factor 0.1,
	/// size 5 falls 1.2 times as fast and size 3 is unaffected; the default 0 disables the effect.
	/// </summary>
	public float sheepWoolThrowFactor = 0;
	public bool useGravity = true;
	[SerializeField]
	private ColliderData[] colliders;

	/// <summary>
	/// The setter goes through SetDirection(Vector3), so a value with y equal to 0 keeps the
	/// current vertical speed.
	/// </summary>
	public Vector3 direction
	{
		get
		{
			return mDirection;
		}
		set
		{
			SetDirection(value);
		}
	}

	/// <summary>
	/// Height of the pivot above the terrain raycast hit, or above the world generator's ground
	/// when the ray misses; float.MaxValue until the first Update.
	/// </summary>
	public float groundDistance
	{
		get;
		protected set;
	}

	/// <summary>
	/// Reset each ResolveCollisions to the world ground height, or raised to a collider top the
	/// sheep was lifted onto.
	/// </summary>
	public float groundHeight
	{
		get;
		protected set;
	}

	/// <summary>
	/// Needs both near-zero height and no upward motion, so a sheep given a positive y direction on
	/// the ground counts as airborne at once.
	/// </summary>
	public bool isGrounded
	{
		get
		{
			return groundDistance < 0.001f && mDirection.y < Mathf.Epsilon;
		}
	}

	protected Rigidbody mRigidBody;
	protected int mTerrainLayer;
	protected bool mIsTurning;
	protected bool mBlockMovement = false;
	protected string mLastAnimationPlayed = string.Empty;

	protected BaseAnimationController mAnimationController;
	protected InputHandler mInputHandler;

	private Vector3 mDirection = new Vector3();
	/// <summary>
	/// Drag offset stored by SetUserMovement, applied once in Update and then zeroed.
	/// </summary>
	private Vector3 mUserDelta = new Vector3();
	private bool mFlipped = false;
	private ShadowMeshGenerator mShadowMeshGenerator;
	private WorldGenerator mWorldGenerator;
	private SheepStateMachine mSheepStateMachine;
	/// <summary>
	/// Vertical acceleration accumulator; Update adds it into mDirection.y each frame, so
	/// mDirection.y acts as the actual fall speed.
	/// </summary>
	private float mVelocity = 0;
	private WoolSizeController mWoolSizeController = null;

	private PlanController mPlanController;

	private Vector3 mTarget = NO_TARGET_VALUE;
	private Vector3 mLookTarget = NO_TARGET_VALUE;

	/// <summary>
	/// Caches the last ForwardMovement value sent to the animator so SetFloat is only called when
	/// it changes.
	/// </summary>
	private bool mMovesForward = true;

	/// <summary>
	/// Captured in Init; immediate turns and StopTurn rebuild localScale from it.
	/// </summary>
	private Vector3 mDefaultScale = Vector3.zero;

	private float mGravityModifier = 1;

	//workaround for nested triggers. Unity Collider.OnTriggerEnter might not be called if of nested ones are until OnTriggerExit is called on parent.
	private List<CollisionHelper> mCollisions = new List<CollisionHelper>();
	/// <summary>
	/// Count starts at 1 because an entry is created on the first enter; several of this sheep's
	/// trigger boxes can overlap the same collider.
	/// </summary>
	public class CollisionHelper
	{
		public Collider collider;
		public int count;
		public CollisionHelper(Collider _collider)
		{
			this.collider = _collider;
			this.count = 1;
		}
	}

	/// <summary>
	/// Running TurnAnimated coroutine or null, kept so a new turn or StopTurn can stop it.
	/// </summary>
	private IEnumerator mTurnAction = null;

	/// <summary>
	/// Which side of the cloud layer CheckSortingOrder last sorted for; while true, Update applies
	/// gravity even when grounded.
	/// </summary>
	private bool mIsInSky;

	void Start()
	{
		Init();
	}
	
	private bool mInitialized = false;
	/// <summary>
	/// Guarded because TurnAround can call it before Start. Components are fetched before
	/// TurnAround(false, true) at the end, since that call uses the state machine, shadow generator
	/// and input handler.
	/// </summary>
	private void Init ()
	{
		if (mInitialized) return;

		mInitialized = true;

		mDirection = new Vector3();

		mShadowMeshGenerator = GetComponent<ShadowMeshGenerator> ();
		mWorldGenerator = GlobalGameObjects.WorldGenerator;
		mSheepStateMachine = GetComponent<SheepStateMachine>();
		mPlanController = GetComponent<PlanController>();
		mDefaultScale = transform.localScale;
		groundDistance = float.MaxValue;
		foreach( ColliderData data in colliders )
		{
			BoxCollider box = gameObject.AddComponent<BoxCollider>();
			box.center = data.center;
			box.size = data.size;
			box.isTrigger = true;
		}
		mInputHandler = GetComponent<InputHandler>();
		// A kinematic, fully frozen Rigidbody lets the trigger boxes report trigger events while
		// position is still set directly through transform.
		mRigidBody = gameObject.AddComponent<Rigidbody>();
		mRigidBody.useGravity = false;
		mRigidBody.isKinematic = true;
		mRigidBody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ);
		// Overwrites any inspector value with the parent of the SheepPartLegRightBack child;
		// LateUpdate shifts this transform.
		legsRight = GetComponentInChildren<SheepPartLegRightBack>().transform.parent;
		// Converts the layer index to a bit mask for Physics.Raycast.
		mTerrainLayer = (1 << LayerMask.NameToLayer( "Terrain" ));
		// Forces the immediate path so the initial facing and shadow anchor are applied whatever
		// the current state supports.
		TurnAround(false,true);
		mAnimationController = GetComponent<BaseAnimationController>();
		if (mAnimationController != null) {
			mAnimationController.AddObserver( this );
		}

		mWoolSizeController = GetComponent<WoolSizeController> ();
	}

	void OnDestroy()
	{
		if (mAnimationController != null) {
			mAnimationController.RemoveObserver(this);
		}
	}

	private void UpdateIsGrounded()
	{
		RaycastHit result;
		// The ray starts one unit above the pivot so terrain slightly above the feet is still hit.
		// Example: pivot y 2.0 and hit y 1.5 give groundDistance 0.5.
		if ( Physics.Raycast( transform.position + Vector3.up, Vector3.down, out result, 100f, mTerrainLayer ) )
		{
			groundDistance = transform.position.y - result.point.y;
		}
		else
		{
			groundDistance = transform.position.y - mWorldGenerator.GetGroundHeight( transform.position );
		}
	}
	
	/// <summary>
	/// Clears both the accumulated gravity and the vertical direction, so a fall stops at once.
	/// </summary>
	public void ResetVelocity()
	{
		mVelocity = 0;
		mDirection.y = 0f;
	}
	
	void Update()
	{
		UpdateIsGrounded();

		if (mInputHandler.HasUserInput())
		{
			// Reset falling velocity since the sheep is draged by the user at the moment.
			mDirection.y = 0f;
			mVelocity = 0;
			
			if (mUserDelta.sqrMagnitude > Mathf.Epsilon)
			{
				MoveSheepsPosition( mUserDelta );
				
				mShadowMeshGenerator.SetDirty();
				
				mUserDelta.Set( 0, 0, 0 );
				
				CheckSortingOrder();
			}
		}
		else 
		{
			// Parsed as (isGrounded && !mIsInSky) || !useGravity: gravity is off, or the sheep
			// stands on ground below the clouds.
			if (isGrounded && !mIsInSky || !useGravity)
			{
				mVelocity = 0;
			}
			else
			{ 
				// Example: wool size 5 and factor 0.25 give mod 1.5.
				float mod = 1f + ((int)mWoolSizeController.GetWoolSize () - 3) * sheepWoolThrowFactor;
				mVelocity += Physics.gravity.y  * mod * Time.deltaTime * mGravityModifier;
				// gravity.y is negative, so Max caps the fall speed at twice gravity, for example
				// -19.62 with gravity -9.81.
				mVelocity = Mathf.Max(mVelocity, Physics.gravity.y * 2f );
				mDirection.y += mVelocity * Time.deltaTime;
				CheckSortingOrder();
			}

			Vector2 movementDirectionXY = new Vector2(mDirection.x,mDirection.z);
			// While grounded, horizontal directions with sqrMagnitude up to 0.1 (about 0.316 units
			// per second) are ignored; in the air the whole vector moves.
			if (movementDirectionXY.sqrMagnitude > 0.1f || !isGrounded)
			{

				Vector3 movement = mDirection * Time.deltaTime;

				var currentState = mSheepStateMachine.GetCurrentState ();

				// While falling or landing, speed is not applied, so air motion uses the raw
				// direction.
				if (!(currentState is StateFalling || currentState is StateLanding)) {
					movement.x *= speed;
					movement.z *= speed;					
				}

				// While a turn blocks movement, MoveSheepsPosition is skipped, so vertical motion
				// stops as well.
				if (mBlockMovement)
				{
					movement.x = 0;
					movement.z = 0;
				}
				else
				{
					mShadowMeshGenerator.SetDirty();

					MoveSheepsPosition( movement );
				}

				// Invert the sheeps fur when walking in a different direction than initial.
				if( IsTurnAllowed())
				{
					// Positive x means moving right, which maps to faceRight; a turn starts only
					// if the sheep is not already flipped that way and no turn is running.
					if ( mDirection.x > 0 && !mFlipped && !mIsTurning )
					{
						TurnAround(true);
					}
					else if (mDirection.x < 0 && mFlipped && !mIsTurning)
					{
						TurnAround(false);
					}
				}

				if ( !mAnimationController.isBaby )
				{
					// determine if sheep back- or forwards
					if ( mTarget != NO_TARGET_VALUE )
					{
						// A positive scale faces left. A positive dot means walking the way the
						// sheep faces, which sets ForwardMovement to 0; otherwise it is set to 1.
						// Example: scale 1 and direction (-1,0,0) give dot 1, which is forward.
						Vector3 forward = transform.localScale.x > 0 ? Vector3.left : Vector3.right;
						float dot = Vector3.Dot( direction, forward );
						if ( dot > 0 && !mMovesForward )
						{
							mMovesForward = true;
							mAnimationController.SetFloat( "ForwardMovement",0 );
						}
						else if ( dot <= 0 && mMovesForward )
						{
							mMovesForward = false;
							mAnimationController.SetFloat( "ForwardMovement",1 );
						}
					}
					else if ( !mMovesForward )
					{
						// Without a target the sheep always counts as moving forward.
						mMovesForward = true;
						mAnimationController.SetFloat( "ForwardMovement",0 );
					}
				}
			}
		} 
		
		// Runs every frame after the movement, whether the sheep is dragged or not.
		ResolveCollisions();
	}

	void LateUpdate()
	{
		// Dividing by scale y converts the world-space offset to local space. The clamp only
		// lowers the leg, by at most 0.035, when the ground 0.15 further along z is below the
		// body.
		float legOffset = Mathf.Clamp( GetRightLegOffset() / transform.localScale.y, -0.035f, 0 );
		legsRight.localPosition += new Vector3( 0, legOffset, 0 );
	}

	/// <summary>
	/// In the air, turning is allowed only in the falling state. With a target, turning is allowed
	/// when the look target lies along the chosen axis vector (positive dot), or else when farther
	/// than 0.8 units from the target. With no target it is always allowed.
	/// </summary>
	private bool IsTurnAllowed()
	{
		if (!isGrounded)
		{
			return mSheepStateMachine.GetCurrentState() is StateFalling;
		}
		else if ( mTarget != NO_TARGET_VALUE )
		{
			float distance = (mTarget - transform.position).sqrMagnitude;
			if( mLookTarget == NO_TARGET_VALUE)
			{
				// Let next TOWARDS action figure out direction.
				return distance > MAX_BACKWARDS_DISTANCE_SQRT;
			}
			
			Vector3 directionToPosition = mLookTarget - transform.position;
			Vector3 forward = transform.localScale.x < 0 ? Vector3.left : Vector3.right;

			if( Vector3.Dot( directionToPosition , forward ) > 0 )
			{
				return true;
			}
			return distance > MAX_BACKWARDS_DISTANCE_SQRT;
		}
		return true;
	}

	/// <summary>
	/// The smooth path needs no force flag and a state that supports it, and runs only when the
	/// scale sign shows a flip is needed; it restarts any running turn. The immediate path rebuilds
	/// the scale from mDefaultScale and then resizes the input collider.
	/// </summary>
	public void TurnAround(bool faceRight, bool forceImmediate = false, AnimationData animData = null)
	{
		if(!mInitialized)
		{
			Init();
		}

		var state = mSheepStateMachine.GetCurrentState();
		if (!forceImmediate && state != null && state.SupportsSmoothFlip())
		{
			if ((faceRight && transform.localScale.x > 0) || (!faceRight && transform.localScale.x < 0))
			{
				if( mTurnAction  != null)
				{
					StopCoroutine( mTurnAction );
				}
				mTurnAction = TurnAnimated( animData ) ;
				StartCoroutine( mTurnAction );
			}
		}
		else
		{
			if (faceRight)
			{
				if (transform.localScale.x > 0)
				{
					mFlipped = true;
					mShadowMeshGenerator.SetFlipped( true );
					mShadowMeshGenerator.shadowAnchor.x = 0.4f;
					transform.localScale = new Vector3 (-mDefaultScale.x, mDefaultScale.y, mDefaultScale.z);
				}
			}
			else
			{
				if (transform.localScale.x < 0)
				{
					mFlipped = false;
					mShadowMeshGenerator.SetFlipped( false );
					mShadowMeshGenerator.shadowAnchor.x = 0.6f;
					transform.localScale = mDefaultScale;
				}
			}
			mInputHandler.RecalculateColliderSize();
		}
	}

	/// <summary>
	/// Plays turn part one while the shadow rotates out, flips the scale at the midpoint, then
	/// plays part two while the shadow rotates back. t is clamped to duration so the last progress
	/// is exactly 1.
	/// </summary>
	private IEnumerator TurnAnimated( AnimationData animData )
	{
		var data = animData == null ? Animations.BodyIdleSeparated : animData;
		mBlockMovement = true;
		mIsTurning = true;
		mAnimationController.ForcePlayAnimation ( Animations.BodySheepTurn01 );
		float t = 0f;
		float duration = mAnimationController.GetAnimationDuration ( Animations.BodySheepTurn01 );
		while ( t < duration )
		{
			t = Mathf.Min( t + Time.deltaTime, duration );
			FlipShadowSmooth( t / duration, false);
			yield return null;
		}

		// Flip sheep by scale.
		transform.localScale = new Vector3( -transform.localScale.x,
		                           transform.localScale.y,
		                           transform.localScale.z);
		mFlipped = transform.localScale.x < 0;
		mShadowMeshGenerator.SetFlipped( mFlipped );

		mAnimationController.ForcePlayAnimation ( Animations.BodySheepTurn02 );
		t = 0f;
		duration = mAnimationController.GetAnimationDuration ( Animations.BodySheepTurn02 );
		while ( t < duration )
		{
			t = Mathf.Min( t + Time.deltaTime, duration );
			FlipShadowSmooth( t / duration, true );
			yield return null;
		}

		// Switches to walking when an idle clip was chosen and x is nonzero, or whenever z is
		// nonzero, whatever clip was passed.
		if( (data == Animations.BodyIdleSeparated && Mathf.Abs( mDirection.x ) > 0 )
		   || ( Mathf.Abs (mDirection.z) > 0 ) )
		{
			data = Animations.BodyWalkingSeparated;
		}
		mAnimationController.PlayAnimation( data );
		mPlanController.SetMinimumDelayUntilNextPlan( 2.5f );
		mIsTurning = false;
		mBlockMovement = false;

		mTurnAction = null;
	}

	/// <summary>
	/// The y clamp keeps the sheep on or above world ground. Example: a motion ending at y 0.2 over
	/// ground 0.5 places it at 0.5.
	/// </summary>
	private void MoveSheepsPosition( Vector3 motion )
	{
		Vector3 currentPos = transform.position + motion;
		currentPos.y = Mathf.Max(currentPos.y, mWorldGenerator.GetGroundHeight(currentPos));
		transform.position = currentPos;
	}

	/// <summary>
	/// Converts the ground normal's angle in the XY plane to a Z rotation; a straight-up normal
	/// (0,1,0) gives 90 - 90 = 0 degrees.
	/// </summary>
	private Quaternion GetGroundRotation()
	{
		var normal = mWorldGenerator.GetNormal( transform.position );
		var radian = Mathf.Atan2( normal.y, normal.x );
		return Quaternion.Euler( 0, 0, radian * Mathf.Rad2Deg - 90 );
	}

	/// <summary>
	/// Ground height at z + 0.15 minus body height plus 0.0075. Example: ground 0.02 below the
	/// pivot gives -0.0275.
	/// </summary>
	private float GetRightLegOffset()
	{
		Vector3 ownTargetPoint = transform.position;
		ownTargetPoint.z += 0.15f;
		float ownAnchor = 0.0075f;
		float ownBodyHeight = transform.position.y + ownAnchor;

		float collisionHeight = mWorldGenerator.GetGroundHeight( ownTargetPoint );

		return -ownBodyHeight + collisionHeight;
	}

	public void StopMovement()
	{
		mDirection.x = 0;
		mDirection.z = 0;
	}
	
	/// <summary>
	/// The scale flips at the turn's midpoint, so stopping in the first half keeps the old facing
	/// and stopping in the second half keeps the new one.
	/// </summary>
	public void StopTurn()
	{
		if( mTurnAction != null )
		{
			StopCoroutine( mTurnAction );
			mTurnAction = null;
		}
		mBlockMovement = false;
		mIsTurning = false;
		mFlipped = transform.localScale.x < 0;
		mShadowMeshGenerator.SetFlipped( mFlipped );
		mShadowMeshGenerator.shadowAnchor.x = mFlipped ? 0.4f : 0.6f;
		mShadowMeshGenerator.SetTurnAngle( 0 );
		transform.localScale = new Vector3( mFlipped ?  -mDefaultScale.x : mDefaultScale.x,
		                          		    mDefaultScale.y,
		                          		    mDefaultScale.z );
		mInputHandler.RecalculateColliderSize();
	}

	public bool IsFlipped()
	{
		return mFlipped;
	}

	/// <summary>
	/// A y of 0 leaves the vertical speed untouched, so horizontal commands do not cancel a fall; a
	/// nonzero y overwrites it.
	/// </summary>
	public void SetDirection( Vector3 direction )
	{
		mDirection.x = direction.x;
		mDirection.y = (direction.y != 0 ? direction.y : mDirection.y);
		mDirection.z = direction.z;
	}
	
	/// <summary>
	/// Maps the 2D y to world z and never changes the vertical speed.
	/// </summary>
	public void SetDirection( Vector2 direction )
	{
		mDirection.x = direction.x;
		mDirection.z = direction.y;
	}
	
	public void SetUserMovement( Vector3 delta )
	{
		mUserDelta = delta;
	}
	
	/// <summary>
	/// True for either turn clip name, using the baby clips when the controller is a baby.
	/// </summary>
	private bool AnimationPreventsMoving( string animation )
	{
		var turn = (mAnimationController.isBaby ? Animations.BabyFullTurn01 : Animations.BodySheepTurn01);
		if ( animation.Equals( mAnimationController.GetAnimationName(turn) ) )
			return true;
		turn = (mAnimationController.isBaby ? Animations.BabyFullTurn02 : Animations.BodySheepTurn02);
		if ( animation.Equals( mAnimationController.GetAnimationName(turn) ) )
			return true;
		return false;
	}
	
	/// <summary>
	/// During a turn, any clip other than the two turn clips cancels it through StopTurn, which
	/// snaps to the current scale sign.
	/// </summary>
	public void OnAnimationChanged( string animation )
	{
		if (mIsTurning)
		{
			string turn1,turn2;
			if(!mAnimationController.isBaby)
			{
				turn1 = mAnimationController.GetAnimationName (Animations.BodySheepTurn01);
				turn2 = mAnimationController.GetAnimationName (Animations.BodySheepTurn02);
			}
			else
			{
				turn1 = mAnimationController.GetAnimationName (Animations.BabyFullTurn01);
				turn2 = mAnimationController.GetAnimationName (Animations.BabyFullTurn02);
			}

			if (!animation.Equals (turn1) &&
			    !animation.Equals (turn2))
			{
				StopTurn();
			}
		}
	}

	/// <summary>
	/// Progress 0 to 1 moves the shadow angle from 0 to ±π/2 and the anchor from 0.6 or 0.4 to 0.5;
	/// turnToCenter runs this in reverse. Example: unflipped at progress 0.5 gives anchor 0.55 and
	/// angle π/4.
	/// </summary>
	protected void FlipShadowSmooth( float progress, bool turnToCenter )
	{
		float rotation = Mathf.PI / 2;
		if (mShadowMeshGenerator.IsFlipped())
		{
			rotation *= -1;
		}

		progress = turnToCenter ? 1 - progress : progress;
		mShadowMeshGenerator.shadowAnchor.x = mShadowMeshGenerator.IsFlipped() ? 0.5f - SHADOW_MESH_OFFSET * (1f - progress) : 0.5f + SHADOW_MESH_OFFSET * (1f - progress);
		mShadowMeshGenerator.SetTurnAngle( progress * rotation );
	}

	/// <summary>
	/// Multiplies gravity in Update; 0 stops further acceleration but keeps the current fall speed.
	/// </summary>
	public void SetGravityModifier(float value)
	{
		mGravityModifier = value;
	}

	/// <summary>
	/// The target and look target drive IsTurnAllowed and the forward/backward animation choice in
	/// Update.
	/// </summary>
	public void SetTarget( Vector3 target, Vector3 lookTarget )
	{
		mTarget = target;
		mLookTarget = lookTarget;
	}

	public void ResetTarget()
	{
		mTarget = NO_TARGET_VALUE;
		mLookTarget = NO_TARGET_VALUE;
	}

	/// <summary>
	/// A repeat enter from another of this sheep's boxes only raises the count.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == LayerMask.NameToLayer("CollisionObject3D")) {
			for (int i = 0; i < mCollisions.Count; i++)
			{
				if (mCollisions[i].collider == other)
				{
					mCollisions[i].count++;
					return;
				}
			}
			mCollisions.Add(new CollisionHelper(other));
		}
	}

	/// <summary>
	/// The entry is dropped once every box that entered the collider has exited.
	/// </summary>
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("CollisionObject3D")) {
			for (int i = mCollisions.Count - 1; i >= 0; i--)
			{
				if (mCollisions[i].collider == other)
				{
					mCollisions[i].count--;
					if (mCollisions[i].count <= 0)
					{
						mCollisions.RemoveAt(i);
					}
				}
			}
		}
	}

	/// <summary>
	/// Skipped while falling or on a trampoline. Casts down from 2 units above at three x
	/// positions: a quarter width right, a quarter width left, then the center. The origin is
	/// shifted by the average collider center, mirrored by facing, and half the depth along z. The
	/// first hit that lies above the sheep lifts it there and stops the fall. Entries whose
	/// collider was destroyed are removed.
	/// </summary>
	private void ResolveCollisions()
	{
		groundHeight = mWorldGenerator.GetGroundHeight(transform.position);
		if(mSheepStateMachine.GetCurrentState() != null)
		{
			if(mSheepStateMachine.GetCurrentState() is StateFalling ||
			   mSheepStateMachine.GetCurrentState() is StateUseTrampoline)
			{
				return;
			}
		}

		RaycastHit hit;

		ModularInputHandler mod = GetComponent<ModularInputHandler>();

		Vector3 halfCollierSizeHalf = mod.colliderSize * 0.5f;

		float offset = transform.localScale.x > 0 ? mod.averageColliderCenter.x : -mod.averageColliderCenter.x;

		Vector3 startPosition = transform.position + new Vector3(offset, 0, halfCollierSizeHalf.z);

		for (int i = mCollisions.Count - 1; i >= 0; i--) {
			if (mCollisions[i] != null && mCollisions[i].collider != null) {
				var colliderHeight = transform.position.y;
				
				if(mCollisions[i].collider.Raycast(new Ray(startPosition + new Vector3(halfCollierSizeHalf.x * 0.5f, 2f, 0), Vector3.down), out hit, 100f))
				{
					colliderHeight = System.Math.Max(hit.point.y, colliderHeight);
				}
				else if(mCollisions[i].collider.Raycast(new Ray(startPosition + new Vector3(-halfCollierSizeHalf.x * 0.5f, 2f, 0), Vector3.down), out hit, 100f))
				{
					colliderHeight = System.Math.Max(hit.point.y, colliderHeight);
				}
				else if(mCollisions[i].collider.Raycast(new Ray(startPosition + new Vector3(0, 2f, 0), Vector3.down), out hit, 100f))
				{
					colliderHeight = System.Math.Max(hit.point.y, colliderHeight);
				}
				if (colliderHeight > transform.position.y)
				{
					groundHeight = colliderHeight;
					transform.position = new Vector3(transform.position.x, colliderHeight, transform.position.z);
					mVelocity = 0;
				}
			} else {
				mCollisions.RemoveAt(i);
			}
		}		
	}

	/// <summary>
	/// The threshold is the cloud layer height at the sheep's z minus 0.5. It switches only when
	/// crossing away from the stored side. Entering the sky moves all child renderers, including
	/// inactive ones, to the cloud layer; leaving moves them back to "default" with order 0.
	/// </summary>
	private void CheckSortingOrder()
	{
		bool tmpIsInSky = false;
		float cloudBuffer = 0.5f;
		var height = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(transform.position.z) - cloudBuffer;
		if (mIsInSky) {
			tmpIsInSky = (transform.position.y) < height;
		} else {
			tmpIsInSky = (transform.position.y) > height;
		}
		if (tmpIsInSky) {
			Renderer[] renderes = GetComponentsInChildren<Renderer>(true);
			string foreground = "default";
			int order = 0;
			for (int i = 0; i < renderes.Length; i++) {
				Renderer renderer = renderes[i];
				renderer.sortingLayerName = mIsInSky ? foreground : Cloud.CloudMaster.SORTING_LAYER_CLOUD_NAME;
				renderer.sortingOrder = mIsInSky ? order : Cloud.CloudMaster.SORTING_LAYER_CLOUD_ORDER;
			}	
			mIsInSky = !mIsInSky;
		}
	}

	public bool IsTurning ()
	{
		return mIsTurning;
	}

	/// <summary>
	/// Brings the sprite back into the foreground layer when it left the sky, then clears the
	/// in-sky state and sorts it again for where the sheep is now.
	/// </summary>
	public void Reset ()
	{
		CheckSortingOrder ();
		mIsInSky = false;
		CheckSortingOrder ();
	}
}
