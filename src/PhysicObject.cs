/*
 * Moves an object by its own velocity each frame instead of through a rigidbody. Update applies
 * drag and gravity, spins the first child, and calls MovePosition, which shifts the transform and
 * samples the world generator's ground height into mGroundY. CheckCollision then uses that height
 * against obstacles on the CollisionObject3D layer, so the two calls must stay in that order.
 * Ground contact then decides friction, bouncing and sleep. Once asleep nothing moves until WakeUp
 * runs through AddForce, an obstacle trigger or Reset.
 */
using UnityEngine;

/** 
 *  Represents an physical object in the world.
 */
public class PhysicObject : MonoBehaviour, IResetable
{
	public float friction = 1f;
	public float drag = 1f;
	public float gravityScale = 0.25f;
	public bool allowRotation = true;
	public float bounciness = 0.33f;
	public float bounceThreshold = -2f;
	public bool mSleeping;

	private Vector3 mVelocity = Vector3.zero;
	private WorldGenerator mWorldGenerator;
	private ShadowMeshGenerator mShadow;
	private bool mPerformUpdate = true;
	private float mGroundY;
	private float mObstacleY;
	private int mObstacleCount;
	private bool mAddedForceThisTick;

	public bool isSleeping {
		get {
			// Counts only horizontal speed, so a grounded object with leftover z motion still
			// reports sleeping.
			return isGrounded && Mathf.Abs (mVelocity.x) < Mathf.Epsilon;
		}
	}

	public bool isGrounded {
		get;
		private set;
	}

	private void Start ()
	{
		mWorldGenerator = GlobalGameObjects.WorldGenerator;
		mShadow = GetComponent<ShadowMeshGenerator> ();
	}

	public void PerformUpdate (bool performUpdate)
	{
		mPerformUpdate = performUpdate;
	}

	private void CheckCollision ()
	{
		mObstacleY = 0f;
		var collider = GetComponent<Collider> ();
		// The search radius is the collider's full width, not half of it.
		var obstacles = Physics.OverlapSphere (transform.position, collider.bounds.size.x, LayerMask.GetMask ("CollisionObject3D"));
		var tentativePosition = transform.position;

		for (int i = 0; i < obstacles.Length; i++) {
			RaycastHit hit;
			// Casts down from 2 units above the collider centre, 4 units long, to find an
			// obstacle's top; when several are hit, the last one in the array wins.
			var upRay = new Ray (collider.bounds.center + new Vector3 (0f, 2f, 0f), Vector3.down);
			if (obstacles [i].Raycast (upRay, out hit, 4f)) {
				mObstacleY = hit.point.y;
			}

			Ray sideRay;
			if (mVelocity.x < 0f) {
				sideRay = new Ray (collider.bounds.center + new Vector3 (collider.bounds.extents.x, 0f, 0f), Vector3.left * collider.bounds.size.x * 2f);
			} else {
				sideRay = new Ray (collider.bounds.center - new Vector3 (collider.bounds.extents.x, 0f, 0f), Vector3.right * collider.bounds.size.x * 2f);
			}

			if (obstacles [i].Raycast (sideRay, out hit, 2f)) {
				// Skips hits whose surface is not yet inside the leading edge; otherwise the body
				// is pushed back flush and bounced, e.g. vx -4 with bounciness 0.33 becomes 1.32.
				if (!((mVelocity.x < 0f && hit.point.x > collider.bounds.center.x - collider.bounds.extents.x) ||
				   (mVelocity.x > 0f && hit.point.x < collider.bounds.center.x + collider.bounds.extents.x))) {
					continue;
				}

				tentativePosition.x = hit.point.x + (mVelocity.x < 0f ? collider.bounds.extents.x : -collider.bounds.extents.x);
				mVelocity.x *= -bounciness;
			}
		}

		// Only an obstacle top higher than the ground counts; an object below it is lifted on top
		// with vy at least 4 and |vx| at least 1.5, e.g. vy -2 gives max(1.5, 4) = 4.
		if (mObstacleY > mGroundY) {
			if (transform.position.y < mObstacleY) {
				tentativePosition.y = mObstacleY;
				isGrounded = false;
				mVelocity.y = Mathf.Max (mVelocity.y * -0.75f, 4f);

				if (Mathf.Abs (mVelocity.x) < 1.5f) {
					mVelocity.x = (mVelocity.x <= 0f) ? -1.5f : 1.5f;
				}
			}
		} else if (transform.position.y < mGroundY) {
			tentativePosition.y = mGroundY;
		}

		transform.position = tentativePosition;
	}

	private void Update ()
	{
		if (mPerformUpdate && !mSleeping) {
			ReduceMotion (drag);

			if (!isGrounded) {
				mVelocity.y += Physics.gravity.y * gravityScale * Time.deltaTime;
				// Caps falling speed at one second of scaled gravity, e.g. -9.81 * 0.25 = -2.45.
				mVelocity.y = Mathf.Max (mVelocity.y, Physics.gravity.y * gravityScale);
			}

			if (allowRotation) {
				// Needs at least one child; the rotation goes on child 0 so the root's position
				// math is untouched.
				transform.GetChild (0).Rotate (0f, 0f, -mVelocity.x * Time.deltaTime * 60f);
			}

			var prevPosition = transform.position;
			MovePosition (mVelocity * Time.deltaTime);
			CheckCollision ();

			if (isGrounded) {
				ReduceMotion (friction);

				// A landing faster than bounceThreshold bounces, e.g. vy -3 becomes 0.99 and
				// leaves the ground; slower landings stop dead.
				if (mVelocity.y < bounceThreshold) {
					mVelocity.y *= -bounciness;
					isGrounded = false;
				} else {
					mVelocity.y = 0f;
				}
			}

			if (mShadow != null)
				mShadow.SetDirty ();

			// Check if we're sleeping
			if (isGrounded) {
				// Sleeps only when the object moved under about 0.001 units, no obstacle trigger
				// overlaps it and no force arrived this frame.
				if ((transform.position - prevPosition).sqrMagnitude < 1.0000001e-06f && mObstacleCount == 0 && !mAddedForceThisTick) {
					Sleep ();
				}
			}

			mAddedForceThisTick = false;
		}
	}

	private void ReduceMotion (float value)
	{
		var velocity2D = new Vector2 (mVelocity.x, mVelocity.z);
		// Removes a deltaTime * value fraction of horizontal speed, about 1.7% per frame at 60 fps
		// with value 1; components under 0.001 snap to zero.
		velocity2D = Vector3.Lerp (velocity2D, Vector2.zero, Time.deltaTime * value);
		velocity2D.x = (Mathf.Abs (velocity2D.x) < 0.001f) ? 0f : velocity2D.x;
		velocity2D.y = (Mathf.Abs (velocity2D.y) < 0.001f) ? 0f : velocity2D.y;
		mVelocity.x = velocity2D.x;
		mVelocity.z = velocity2D.y;
	}
		
	private void MovePosition (Vector3 motion)
	{
		var tentativePosition = transform.position + motion;
		mGroundY = mWorldGenerator.GetGroundHeight (tentativePosition);
		transform.position = tentativePosition;

		CheckIsGrounded (transform.position);
	}

	private void CheckIsGrounded (Vector3 position)
	{
		// Grounded means within 0.001 of the higher of ground and obstacle top.
		isGrounded = position.y - Mathf.Max (mGroundY, mObstacleY) < 0.001f;
	}

	public void Sleep ()
	{
		mSleeping = true;
		mVelocity = Vector3.zero;
	}
	public void WakeUp ()
	{
		CheckIsGrounded (transform.position);
		mSleeping = false;
	}
		
	public void AddForce (Vector3 force)
	{
		// Checks the isSleeping property, not the mSleeping flag.
		if (isSleeping) {
			WakeUp ();
		}

		mVelocity += force;
		mAddedForceThisTick = true;
	}

	private void OnTriggerEnter (Collider other)
	{
		// Check if the object is an obstacle
		if (other.gameObject.layer == LayerMask.NameToLayer ("CollisionObject3D")) {
			++mObstacleCount;
			if (isSleeping) {
				WakeUp ();
			}
		}
	}

	private void OnTriggerExit (Collider other)
	{
		// Check if the object is an obstacle
		if (other.gameObject.layer == LayerMask.NameToLayer ("CollisionObject3D")) {
			// Clamped so extra exit events never drive the count below zero.
			mObstacleCount = Mathf.Max (mObstacleCount - 1, 0);
		}
	}

	public Vector3 GetVelocity ()
	{
		return mVelocity;
	}

	public void Reset ()
	{
		WakeUp ();
		PerformUpdate (true);
	}
}
