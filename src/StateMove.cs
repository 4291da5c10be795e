/*
 * Steers a sheep toward a ground target inside the world rectangle, and ends the state once its
 * horizontal squared distance to that target lies between minSqrDistanceToTarget and
 * maxSqrDistanceToTarget. BeginState picks or corrects the target and subscribes to collision
 * updates. Update recomputes the distance each frame and hands a normalized direction to
 * SheepMover. OnCollisionUpdate reads that stored distance and can insert a detour point, which
 * Update follows before going back to the main target. The detour count and the time of the latest
 * collision let Update give up, and EndState reports success or failure from the final distance.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
#pragma warning disable

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateMove")]
	///Handle the move state of a sheep
	public class StateMove : ISheepState
	{
		/// <summary>
		/// Records one object the sheep touched and when, in seconds since level load.
		/// OnCollisionUpdate treats a contact older than one second as new.
		/// </summary>
		private class CollisionHelper
		{
			public GameObject other { get; private set; }
			public float lastCollision { get; private set; }
			public CollisionHelper(GameObject _other)
			{
				this.other = _other;
				this.lastCollision = Time.timeSinceLevelLoad;
			}
			
			public void SetCollision()
			{
				this.lastCollision = Time.timeSinceLevelLoad;
			}
		}
		
		private Vector3 mDirection;
		
		///Target object
		public  GameObject targetObject;
	
		private Vector3 mTarget;
		private Vector3 mLookTarget;
		/// <summary>
		/// Set by the target setter. BeginState picks a random target only while this is false.
		/// </summary>
		private bool mHasTarget;
		private bool mHasLookTarget;
		
		
		private SheepMover mSheepMover;
		
		// world constraints
		
		private float xMin;
		private float xMax;
		private float zMin;
		private float zMax;
		
		/// <summary>
		/// While mAlternativeTarget is true, Update steers to mAlternativeTargetPosition instead of
		/// mTarget. mChangedTargetTimes counts detours; each new detour goes further, and more than
		/// five let Update end the state.
		/// </summary>
		private bool mAlternativeTarget = false;
		private Vector3 mAlternativeTargetPosition = Vector3.zero;
		private int mChangedTargetTimes = 0;
		/// <summary>
		/// Written by each Update and read by OnCollisionUpdate. It starts at float.MaxValue, so
		/// collisions before the first Update are not skipped as being close to the target.
		/// </summary>
		private float mSqrDistanceToTarget = float.MaxValue;
		
		private List<CollisionHelper> mLastSecondsCollisions;
		/// <summary>
		/// Measured with Time.realtimeSinceStartup, unlike the level-time stamps in
		/// CollisionHelper, so compare it only against that clock.
		/// </summary>
		private float mLatestCollisionTime = 0f;
		private Collider[] mTargetObjectCollider;
		/// <summary>
		/// Squared horizontal distances that bound the arrival band. With the defaults 0 and 0.01,
		/// the sheep arrives within 0.1 units of the target.
		/// </summary>
		public float minSqrDistanceToTarget;
		public float maxSqrDistanceToTarget = 0.01f;
		
		///Get or set the target position
		public Vector3 target {
			get {
				return mTarget;
			}
			set {
				mTarget = value;
				mHasTarget = true;
			}
		}
		
		///Get or set the look at position
		public Vector3 lookTarget {
			get {
				return mLookTarget;
			}
			set {
				mLookTarget = value;
				mHasLookTarget = true;
			}
		}
		
		
		/// <summary>
		/// Picks a new target when radius exceeds 3 or when the sheep, or a set target, lies
		/// outside the world rectangle (world y maps to z). Each axis offset is drawn between the
		/// clamped reachable extents, so near an edge it leans inward: at x = 4.5 with worldMax.x =
		/// 5 and radius 4, the x offset lies in [-4, 0.5]. Returns whether the target was replaced.
		/// </summary>
		public bool ClampTarget (float radius)
		{
			Vector2 worldMin = GlobalGameObjects.WorldConstraints.worldMin;
			Vector2 worldMax = GlobalGameObjects.WorldConstraints.worldMax;
			bool outOfBounds = this.transform.position.x > worldMax.x || this.transform.position.x < worldMin.x || this.transform.position.z > worldMax.y || this.transform.position.z < worldMin.y || (this.mHasTarget && (this.target.x > worldMax.x || this.target.x < worldMin.x || this.target.z > worldMax.y || this.target.z < worldMin.y));
			if (radius > 3 || outOfBounds) {
				float maxZMinus = Mathf.Clamp(this.transform.position.z - radius, worldMin.y, worldMax.y) - this.transform.position.z;
				float maxZPlus = Mathf.Clamp(this.transform.position.z + radius, worldMin.y, worldMax.y) - this.transform.position.z;
				float maxXMinus = Mathf.Clamp(this.transform.position.x - radius, worldMin.x, worldMax.x) - this.transform.position.x;
				float maxXPlus = Mathf.Clamp(this.transform.position.x + radius, worldMin.x, worldMax.x) - this.transform.position.x;
				Vector3 randomDirection = new Vector3(Mathf.Lerp(maxXMinus, maxXPlus, UnityEngine.Random.value), 0, Mathf.Lerp(maxZMinus, maxZPlus, UnityEngine.Random.value));
				// If both random offsets are near zero, the normalized vector is zero and the new
				// target lands on the sheep's own position.
				randomDirection.Normalize();
				if (outOfBounds) {
					randomDirection *= UnityEngine.Random.Range(1, 2);
				} else {
					randomDirection *= radius*UnityEngine.Random.Range(0.25f, 1);
				}
				randomDirection += this.transform.position;
				randomDirection.x = Mathf.Clamp(randomDirection.x, worldMin.x, worldMax.x);
				randomDirection.z = Mathf.Clamp(randomDirection.z, worldMin.y, worldMax.y);
				this.target = randomDirection;
				return true;
			}
			return false;
		}
		
		protected override void BeginState (ISheepState previousState)
		{
			this.mSheepMover = this.GetComponent<SheepMover>();
			this.mSheepEventController = this.GetComponent<SheepEventController>();
			this.mSheepEventController.OnCollisionUpdate += this.OnCollisionUpdate;
			this.mLastSecondsCollisions = new List<CollisionHelper>();
			this.mLatestCollisionTime = Time.realtimeSinceStartup;

			this.xMin = GlobalGameObjects.WorldConstraints.worldMin.x;
			this.xMax = GlobalGameObjects.WorldConstraints.worldMax.x;
			this.zMax = GlobalGameObjects.WorldConstraints.worldMax.y;
			this.zMin = GlobalGameObjects.WorldConstraints.worldMin.y;

			// Tries up to eight random points until a linecast on the Default layer is clear. If
			// all eight are blocked, the last one is kept anyway.
			if (!this.mHasTarget) {
				bool hasValidTarget = false;
				for (int i = 0; !hasValidTarget && i < 8; i++) {
					this.mTarget = new Vector3(UnityEngine.Random.Range(this.xMin, this.xMax), 0, UnityEngine.Random.Range(this.zMin, this.zMax));
					hasValidTarget = !Physics.Linecast(this.transform.position, this.mTarget, LayerMask.GetMask(new string[]{"Default"}));
				}
			} else {
				// A radius of 3 fails the greater-than-3 test, so this only replaces an
				// out-of-bounds target. If the replacement overlaps a CollisionObject3D within
				// half the plan's x size, the state ends at once.
				if (this.ClampTarget(3)) {
					PlanController planController = this.GetComponent<PlanController>();
					LayerMask layerMask = LayerMask.GetMask("CollisionObject3D");
					if (Physics.CheckSphere(this.target, planController.GetSize().x*0.5f, layerMask)) {
						this.mSheepStateMachine.EndState();
						return;
					}
				}
			}

			if (this.mHasLookTarget) {
				this.mSheepMover.SetTarget(this.mTarget, this.mLookTarget);
			}
			
			// Keeps the target object's colliders on sheep-colliding layers, so that
			// OnCollisionUpdate can ignore contact with the object the sheep walks to.
			if (this.targetObject != null) {
				int mask = LayerMask.GetMask(new string[]{"CollideWithSheep", "CollisionObject3D"});
				List<Collider> colliders = this.targetObject.GetComponentsInChildren<Collider>().ToList();
				for (int i = colliders.Count - 1; i >= 0; i--) {
					if ((1 << colliders[i].gameObject.layer & mask) == 0) {
						colliders.RemoveAt(i);
					}
				}
				
				if (colliders != null && colliders.Count > 0) {
					this.mTargetObjectCollider = colliders.ToArray();
				}
			}

			// sqrDistance is a plain distance here. It is compared with the midpoint of the square
			// roots of the band limits, which is 0.05 for 0 and 0.01, and a target closer than
			// that flips the direction away from it.
			this.mDirection = this.mTarget - this.transform.position;
			float sqrDistance = this.mDirection.magnitude;
			if (sqrDistance < (Mathf.Sqrt(this.minSqrDistanceToTarget) + Mathf.Sqrt(this.maxSqrDistanceToTarget)) * 0.5f) {
				this.mDirection *= -1f;
			}
			this.mDirection.Normalize();

			this.mSheepAnimationController.ForcePlayAnimation(Animations.BodyWalkingSeparated);
		}

		bool InRange(float sqrDistance)
		{
			if (sqrDistance <= this.maxSqrDistanceToTarget && sqrDistance >= this.minSqrDistanceToTarget) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Success is judged against mTarget on the horizontal plane, never against a detour point.
		/// Ending through Update's give-up path therefore reports failure unless the sheep happens
		/// to be inside the band.
		/// </summary>
		protected override void EndState (ISheepState nextState)
		{
			SheepMover sheepMover = this.GetComponent<SheepMover>();
			sheepMover.StopMovement();
			sheepMover.ResetTarget();

			if (this.mSheepEventController != null) {
				this.mSheepEventController.OnCollisionUpdate -= this.OnCollisionUpdate;
			}

			Vector3 diff = this.mTarget - this.transform.position;
			diff.y = 0f;
			if (this.InRange(diff.sqrMagnitude)) {
				if (this.OnStateSucceded != null) {
					this.OnStateSucceded();
				}
			} else {
				if (this.OnStateFailed != null) {
					this.OnStateFailed();
				}
			}
		}
		void OnDestroy ()
		{
			if (this.mSheepEventController != null) {
				this.mSheepEventController.OnCollisionUpdate -= this.OnCollisionUpdate;
			}
		}
		CollisionHelper GetCollision (GameObject other)
		{
			for (int i = 0; i < this.mLastSecondsCollisions.Count; i++) {
				if (this.mLastSecondsCollisions[i].other == other) {
					return this.mLastSecondsCollisions[i];
				}
			}

			return null;
		}
		/// <summary>
		/// Within one unit of the target, collisions cancel any detour so the sheep can finish its
		/// approach. A contact with a target-object collider, or a lone contact with the current
		/// interaction partner, discards the whole batch and leaves the latest collision time
		/// unchanged.
		/// </summary>
		void OnCollisionUpdate (List<CollisionInformation> collisions)
		{
			if (this.mEnded) {
				return;
			}
			if (this.mSqrDistanceToTarget < 1f) {
				this.mAlternativeTarget = false;
				return;
			}
			PlanController planController = this.GetComponent<PlanController>();
			PlanInteraction planInteraction = planController.GetCurrentPlan() as PlanInteraction;
			bool hasNewCollision = false;

			for (int i = 0; i < collisions.Count; i++) {
				
				if (this.mTargetObjectCollider != null && this.mTargetObjectCollider.Length > 0) {
					for (int j = 0; j < this.mTargetObjectCollider.Length; j++) {
						if (collisions[i].gameObject == this.mTargetObjectCollider[j].gameObject) {
							return;
						}
					}
				}

				if (planInteraction != null && collisions.Count == 1 && collisions[i].gameObject == planInteraction.GetOtherPartner()) {
					return;
				}

				// Objects not tracked, or last touched over a second ago, count as new; recent ones just stay in the list.
				CollisionHelper knownCollision = this.GetCollision(collisions[i].gameObject);
				if (knownCollision == null) {
					this.mLastSecondsCollisions.Add(new CollisionHelper(collisions[i].gameObject));
					hasNewCollision = true;
				} else if (knownCollision.lastCollision < Time.timeSinceLevelLoad - 1) {
					knownCollision.SetCollision();
					hasNewCollision = true;
				}
			}
			// Refreshed for every processed batch, even one with no new contact, so Update's
			// give-up timer cannot fire while contacts continue.
			this.mLatestCollisionTime = Time.realtimeSinceStartup;
			if (hasNewCollision) {
				Vector3 currentPos = this.transform.position;
				Vector3 collisionDiff = Vector3.zero;
				
				// Drops destroyed objects and contacts older than one second. For each remaining
				// object it adds a horizontal vector pointing away from it and refreshes its
				// timestamp.
				for (int i = this.mLastSecondsCollisions.Count-1; i >= 0; i--) {
					if (this.mLastSecondsCollisions[i].other == null) {
						this.mLastSecondsCollisions.RemoveAt(i);
					} else if (this.mLastSecondsCollisions[i].lastCollision < Time.timeSinceLevelLoad - 1) {
						this.mLastSecondsCollisions.RemoveAt(i);
					} else {
						Vector3 otherPos = this.mLastSecondsCollisions[i].other.transform.position;
						collisionDiff += new Vector3(currentPos.x-otherPos.x, 0, currentPos.z-otherPos.z);
						this.mLastSecondsCollisions[i].SetCollision();
					}
				}

				this.EvaluateCollisionAvoidanceDirection(ref collisionDiff);

				collisionDiff.Normalize();
				// After normalization the length is 1 or 0. This catches pushes that cancel out or
				// were zeroed by the bounds check, and puts a random unit direction in the ground
				// plane in their place.
				if (collisionDiff.sqrMagnitude < 0.5f) {
					float angle = UnityEngine.Random.value * Mathf.PI * 2;
					collisionDiff.x = Mathf.Cos(angle);
					collisionDiff.z = Mathf.Sin(angle);
				}

				collisionDiff = Extensions.RotateVectorAroundPivot(collisionDiff, Vector3.zero, new Vector3(0f, UnityEngine.Random.Range(-5f,5f), 0f));
				this.mChangedTargetTimes++;
				this.mAlternativeTarget = true;
				// Each detour reaches further: on the third detour, with Random.value 0.5, the
				// point lies 1 + 0.5 * 3 * 0.5 = 1.75 units from the sheep.
				this.mAlternativeTargetPosition = currentPos + collisionDiff * (1f + UnityEngine.Random.value * this.mChangedTargetTimes * 0.5f);
			}
		}
		/// <summary>
		/// Zeroes any axis of the unnormalized push that would carry the sheep past the world
		/// rectangle if added to its position.
		/// </summary>
		void EvaluateCollisionAvoidanceDirection (ref Vector3 direction)
		{
			Vector2 worldMin = GlobalGameObjects.WorldConstraints.worldMin;
			Vector2 worldMax = GlobalGameObjects.WorldConstraints.worldMax;
			if (this.transform.position.z + direction.z < worldMin.y) {
				direction.z = 0f;
			}
			if (this.transform.position.z + direction.z > worldMax.y) {
				direction.z = 0f;
			}
			if (this.transform.position.x + direction.x < worldMin.x) {
				direction.x = 0f;
			}
			if (this.transform.position.x + direction.x > worldMax.x) {
				direction.x = 0f;
			}
		}
		void Update ()
		{
			if (this.HasEnded()) {
				return;
			}
			// After more than five detours, the move is abandoned once a full real-time second
			// passes without a collision batch.
			if (this.mChangedTargetTimes > 5 && this.mLatestCollisionTime + 1f < Time.realtimeSinceStartup) {
				this.mSheepStateMachine.EndState();
				return;
			}


			
			if (this.mSheepMover == null) {
				this.mSheepMover = this.GetComponent<SheepMover>();
				if (this.mSheepMover == null) {
					return;
				}
			}

			if (this.mSheepStateMachine == null) {
				this.mSheepStateMachine = this.GetComponent<SheepStateMachine>();
				if (this.mSheepStateMachine == null) {
					return;
				}
			}


			Vector3 diff = this.mTarget - this.transform.position;
			diff.y = 0f;
			this.mSqrDistanceToTarget = diff.sqrMagnitude;
			
			// Steers to the detour point until within 0.1 units of it (squared 0.01).
			if (this.mAlternativeTarget) {
				diff = this.mAlternativeTargetPosition - this.transform.position;
				diff.y = 0f;
				Debug.DrawLine(this.transform.position, this.mAlternativeTargetPosition, Color.red, Time.deltaTime);
				Debug.DrawLine(this.mAlternativeTargetPosition, this.mTarget, Color.white, Time.deltaTime);

				if (diff.sqrMagnitude <= 0.01f) {
					this.mAlternativeTarget = false;
				}
			} else {
				// Inside the inner radius the direction reverses, so the sheep backs away into the
				// band.
				if (this.mSqrDistanceToTarget < this.minSqrDistanceToTarget) {
					diff *= -1f;
				}
				Debug.DrawLine(this.transform.position, this.transform.position + diff, Color.white, Time.deltaTime);
			}

			// Arrival is checked against the main target even during a detour.
			if (this.InRange(this.mSqrDistanceToTarget)) {
				this.mSheepStateMachine.EndState();
				return;
			}

			diff.Normalize();
			this.mSheepMover.SetDirection(diff);
			
			this.UpdateHeadAnimation();
		}

		public override bool SupportsSmoothFlip() { return true; }
	}
