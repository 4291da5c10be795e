/*
 * Rolls a sheep along the x axis after a drag, showing a roll prefab in place of its body until
 * the state ends. BeginState builds and tints the prefab and turns the drag length into a starting
 * force. LateUpdate pushes the mover with that force, decays it, and records recent x movement in
 * a ten-slot ring buffer. HandleCollisions and LateUpdate set mCrashed, and LateUpdate then forces
 * a StateLanding that carries the remaining force. EndState removes the prefab, restores the body
 * and the collider, and reports the roll to challenges, the tutorial, play value and the need
 * handler.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
#pragma warning disable

[AddComponentMenu ("CloudsAndSheep/Sheep/States/StateRoll")]
	///Handle the Roll state of a sheep
	public class StateRoll : ISheepState
	{
		/// <summary>
		/// One frame's x displacement and its duration, stored in the ring buffer that
		/// GetMovementDelta reads.
		/// </summary>
		private struct MovementDelta
		{
			public float deltaX;
			public float time;
			public MovementDelta(float _d, float _t)
			{
				this.deltaX = _d;
				this.time = _t;
			}
		}
		
		private MovementDelta[] mDelta = new MovementDelta[10];
		private float mLastPosX = 0f;
		/// <summary>
		/// Counts down one second of rolling, then reports ChallengeFarRoll once.
		/// </summary>
		private float mFarRollTimer = 1f;

		private SheepMover mSheepMover;
		private GameObject mRollSheep;
		
		public Vector3 force = new Vector3();
		private const float PLAY_VALUE_CHANGE = 5f;

		private const float MINIMUM_FORCE = 6f;
		private const float MAXIMUM_FORCE = 9f;
		private const float MIN_SPEED = 5f;
		private const float SPEED_DECREASE_VALUE = 3f;
		private int mDeltaIndex = 0;
		private int mTrackedFrames = 0;
		private SheepSprite[] mSheepSprite;
		private GameObject mChild;

		private ColorizableSheep mColorizableSheep;
		private bool mCrashed;
		private float mMovedDistance;

		/// <summary>
		/// Only forced or input-driven aborts may stop a roll. State and shop-item aborts, and any
		/// other type, are refused.
		/// </summary>
		public override bool CanBeAborted (ISheepState.AbortType abortType)
		{
			switch (abortType) {
				case AbortType.kAbortByState:
				case AbortType.kAbortByShopItem:
					return false;
				case AbortType.kAbortForced:
				case AbortType.kAbortByInput:
					return true;
			}
			return false;
		}

		protected override void SetEnergyFactor ()
		{
			this.mFlockSheep.energyFactor = 2f;
		}

		protected override void BeginState (ISheepState previousState) 
		{
			this.mSheepMover = this.GetComponent<SheepMover>();

			// The normal body stays hidden while the roll prefab stands in for it. LateUpdate
			// keeps it hidden and EndState shows it again.
			this.mChild = this.GetComponentInChildren<SheepPartBody>().gameObject;
			this.mChild.SetActive(false);

			this.mColorizableSheep = this.GetComponent<ColorizableSheep>();

			this.GetComponent<SheepEventController>().OnCollisionUpdate += this.HandleCollisions;

			if (this.mSheepAnimationController.isBaby) {
				GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Sheep/prefab_sheep_baby_roll");
				this.mRollSheep = GameObject.Instantiate(prefab, this.transform.position, Quaternion.Euler(12, 0, 0)) as GameObject;
			} else {
				GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Sheep/prefab_sheep_man_roll");
				this.mRollSheep = GameObject.Instantiate(prefab, this.transform.position, Quaternion.Euler(12, 0, 0)) as GameObject;
			}
 			this.mRollSheep.transform.parent = this.transform;
 			this.mRollSheep.transform.localScale = Vector3.one;
			
			WoolSizeController woolSizeController = this.gameObject.GetComponent<WoolSizeController>();
			WoolSizeController.WoolSize currentWoolSize = woolSizeController.GetWoolSize();
			Animator animator = this.mRollSheep.GetComponent<Animator>();
			if (this.mSheepAnimationController.isBaby) {
				animator.Play("babyanimation_roll");
			} else {
				WoolSpriteProvider woolSpriteProvider = GlobalGameObjects.WoolSpriteProvider;
				SheepPartBody sheepPartBody = this.mRollSheep.GetComponentInChildren<SheepPartBody>();
				SpriteRenderer renderer = sheepPartBody.GetComponent<SpriteRenderer>();
				renderer.sprite = woolSpriteProvider.GetRollSpriteForWoolSize(currentWoolSize);
				// A naked sheep's body sprite gets the default type, so SetColor leaves it
				// untinted. A wooled sheep's body sprite gets the wool type and is tinted.
				if (currentWoolSize == WoolSizeController.WoolSize.kSizeNone) {
					sheepPartBody.GetComponent<SheepSprite>().spriteType = SheepSprite.SheepSpriteType.kDefault;
				} else {
					sheepPartBody.GetComponent<SheepSprite>().spriteType = SheepSprite.SheepSpriteType.kWool;
				}
				
				if (currentWoolSize != WoolSizeController.WoolSize.kSizeNone) {
					animator.Play("man_roll_wooled");
					renderer.transform.Translate(0f, 0f, -0.0001f);
				} else {
					animator.Play("roll_naked");
				}
			}

			foreach (SheepSprite sheepSprite in this.mRollSheep.GetComponentsInChildren<SheepSprite>()) {
				sheepSprite.spriteRenderer.sharedMaterial = this.mSheepAnimationController.sharedMaterial;	
			}
			// Cached before SetColor, which reads this array.
			this.mSheepSprite = this.mRollSheep.GetComponentsInChildren<SheepSprite>();

			this.SetColor();

			StateUserInputRoll sheepRollUserInput = previousState as StateUserInputRoll;
			// The drag length, as a fraction of the previous input state's maximum, picks the
			// force between 6 and 9, and Mathf.Lerp clamps the fraction to [0, 1]. A drag of half
			// the maximum gives 7.5. Without that input state the reference length is 1, and a
			// zero drag counts as rightward.
			float referenceDistance = sheepRollUserInput != null ? sheepRollUserInput.GetMaxDragLength() : 1f;
			float forceDir = this.force.x < 0f ? -1f : 1f;
			float distance = Mathf.Abs(this.force.x) / referenceDistance;
			this.force.x = forceDir * Mathf.Lerp(MINIMUM_FORCE, MAXIMUM_FORCE, distance);
			this.force.y = 0f;
			this.force.z = 0f;
			// The animation speed uses the unclamped fraction, so a half-length drag plays at 1.5.
			animator.speed = 1.25f + distance * 0.5f;
			this.mLastPosX = this.transform.position.x;

			// Clearing the buffer keeps movement from an earlier roll out of the speed average.
			for (int i = 0; i < this.mDelta.Length; i++) {
				this.mDelta[i] = new MovementDelta(0f, 0f);
			}

			this.mColorizableSheep.UpdateSprites();

			this.GetComponent<SheepSoundController>().PlaySound(SheepSoundController.SheepSoundType.kRolling, string.Empty);

			// Paired with DeactivateIncreasedCollider in EndState.
			this.GetComponent<CollisionController>().ActivateIncreasedCollider();
		}
		
		/// <summary>
		/// Runs at every end, crashed or not, so each roll counts toward the roll challenges and
		/// adds PLAY_VALUE_CHANGE to play value.
		/// </summary>
		protected override void EndState (ISheepState nextState) 
		{
			TutorialSystem.GetInstance().FinishTutorial<TutorialRollSheep>(0, false, (this.transform.position + Checkmark.OFFSET_SHEEP));
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepRoll>(1, true, ItemEnum.PlaceHolder, (this.transform.position + Checkmark.OFFSET_SHEEP));
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectHappystarSingle>(1, true, ItemEnum.PlaceHolder, (this.transform.position + Checkmark.OFFSET_SHEEP));
			GameObject.Destroy(this.mRollSheep);
			this.mChild.SetActive(true);
			
			this.GetComponent<SheepEventController>().OnCollisionUpdate -= this.HandleCollisions;

			this.mSheepMover.StopMovement();
			this.force = Vector3.zero;
			this.mLastPosX = 0f;

			this.GetComponent<FlockSheep>().playValue.value += PLAY_VALUE_CHANGE;

			ModularInputHandler modularInputHandler = this.GetComponent<ModularInputHandler>();
			// Clears the input mode only when no user input is active.
			if (modularInputHandler != null && !modularInputHandler.HasUserInput()) {
				modularInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
			}

			this.mColorizableSheep = this.GetComponent<ColorizableSheep>();
			this.mColorizableSheep.UpdateSprites();

			this.GetComponent<SheepSoundController>().StopSound();

			this.GetComponent<CollisionController>().DeactivateIncreasedCollider();

			// Tell need handler that sheep has rolled!
			SheepNeedHandler needHandler = this.GetComponent<SheepNeedHandler>();
			if (needHandler != null) {
				needHandler.OnNeedSolved(SheepNeedSolution.Solution.kRoll);
			}
		} // method end

		void LateUpdate()
		{
			// Skipped while time is paused, which also keeps zero-length frames out of the buffer.
			if (this.HasEnded() || Time.deltaTime == 0f) {
				return;
			}

			if (this.mFarRollTimer > 0f) {
				this.mFarRollTimer -= Time.deltaTime;
				if (this.mFarRollTimer <= 0f) {
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeFarRoll>(1, true, ItemEnum.PlaceHolder, this.transform.position + new Vector3(0f, 1f, 0f));
				}
			}

			this.mChild.SetActive(false);
			
			this.mSheepMover.SetDirection(this.force / this.mSheepMover.speed);
			// The force decays by 3 units per second toward zero without crossing it, so a full
			// force of 9 lasts 3 seconds.
			if (this.force.x > 0f) {
				this.force.x -= SPEED_DECREASE_VALUE * Time.deltaTime;
				this.force.x = Mathf.Max(this.force.x, 0f);
			} else if (this.force.x < 0f) {
				this.force.x += SPEED_DECREASE_VALUE * Time.deltaTime;
				this.force.x = Mathf.Min(this.force.x, 0f);
			}
			
			this.mSheepEventController.Throw("OnSheepRolling");
			
			// Average x speed over the buffered frames, computed before this frame is recorded.
			float delta = this.GetMovementDelta();
			
			// Past a world edge while still heading outward, the roll crashes and only a fifth of
			// the force carries into the landing.
			if ((this.transform.position.x < GlobalGameObjects.WorldConstraints.worldMin.x && this.force.x < 0f)||
				(this.transform.position.x > GlobalGameObjects.WorldConstraints.worldMax.x && this.force.x > 0f)) {
				this.mCrashed = true;
				this.force.x *= 0.2f;
			}
			
			// Once more than ten frames are tracked, so every slot holds real data, an average
			// speed below MIN_SPEED in either direction counts as a crash.
			if (this.mTrackedFrames > this.mDelta.Length && Mathf.Abs(delta) < MIN_SPEED) {
				this.mCrashed = true;
			}
			
			// On a crash, the landing state receives the remaining signed force. Otherwise this
			// frame's displacement and duration go into the ring buffer, and the index wraps from
			// 9 to 0.
			if (this.mCrashed) {
				StateLanding landing = this.gameObject.AddComponent<StateLanding>();
				landing.forceX = this.force.x;
				this.mSheepStateMachine.ForceState(landing);
			} else {
				float diff = this.transform.position.x - this.mLastPosX;
				this.mMovedDistance += Mathf.Abs(diff);
				this.mDelta[this.mDeltaIndex] = new MovementDelta(diff, Time.deltaTime);
				this.mDeltaIndex = this.mDeltaIndex == this.mDelta.Length - 1 ? 0 : this.mDeltaIndex + 1;
				this.mLastPosX = this.transform.position.x;
				this.mTrackedFrames += 1;
			}
		} // method end

		/// <summary>
		/// A contact counts only if the object is on the CollisionObject3D layer or the sheep has
		/// moved more than 0.15 units, so other contacts at the start are ignored. A crash happens
		/// when contact begins, or during an ongoing contact while the sheep is still on the
		/// approach side of the object's x extent. For example, rolling right at x = 1.2 into an
		/// object centred at 2 with width 1 (left edge 1.5) crashes. The loop continues after a
		/// crash, so several objects in one batch can each be hit.
		/// </summary>
		private void HandleCollisions(List<CollisionInformation> collisions)
		{
			if (this.mCrashed) { 
				return;
			}

			for (int i = 0; i < collisions.Count; i++) {
				if (collisions[i].gameObject.layer == LayerMask.NameToLayer("CollisionObject3D") || this.mMovedDistance > 0.15f) {
					bool shouldCrash = false;
					if (collisions[i].collisionState == CollisionInformation.CollisionState.kBegin) {
						shouldCrash = true;
					}

					if (collisions[i].collisionState == CollisionInformation.CollisionState.kUpdate && 
						((this.force.x > 0f && this.transform.position.x < collisions[i].center.x - (collisions[i].size.x * 0.5f)) ||
						(this.force.x < 0f && this.transform.position.x > collisions[i].center.x + (collisions[i].size.x * 0.5f)))) {
						shouldCrash = true;
					}

					if (shouldCrash) {
						this.mCrashed = true;
						this.force.x = 0f;

						// A struck sheep is crashed only if its current state allows it and no
						// user input is active on it.
						SheepStateMachine sheepStateMachine = collisions[i].gameObject.GetComponentInParent<SheepStateMachine>();
						if (sheepStateMachine != null && sheepStateMachine.GetCurrentState().CanBeCrashed()) {
							ModularInputHandler modularInputHandler = sheepStateMachine.gameObject.GetComponent<ModularInputHandler>();
							if (!modularInputHandler.HasUserInput ()) {
								GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeHitSheep>(1, true, ItemEnum.PlaceHolder, (this.transform.position + Checkmark.OFFSET_SHEEP));
								sheepStateMachine.ForceState(sheepStateMachine.gameObject.AddComponent<StateCrashed>());
							}
						}

						Prop p = collisions[i].gameObject.GetComponentInParent<Prop>();
						if (p != null) {
							InteractiveProp interactiveProp = p.GetComponentInChildren<InteractiveProp>();
							BounceOnTap bounceOnTap = p.GetComponentInChildren<BounceOnTap>();
							
							// An interactive prop takes priority over a bounce.
							if (interactiveProp != null) {
								interactiveProp.OnTapped();
							} else if (bounceOnTap != null) {
								bounceOnTap.TriggerBounce(false, 0.25f, 1.1f);
							}

							if (p.poolType == ObjectPool.ObjectType.kPropParrot) {
								GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeParrotRoll>(1, true, ItemEnum.PlaceHolder, (this.transform.position + Checkmark.OFFSET_SHEEP));
							} else if (p.poolType == ObjectPool.ObjectType.kPropPinwheel) {
								GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.sheephitthefan", 1); 
							}
						}
					}
				}
			}
		} // method end

		
		private void SetColor()
		{
			Color color = this.mSheepAnimationController.GetWoolColor();

			for (int j = 0; j < this.mSheepSprite.Length; j++) {
				if (this.mSheepSprite[j].spriteType == SheepSprite.SheepSpriteType.kWool) {
					this.mSheepSprite[j].spriteRenderer.color = color;
				}
			}
		} // method end

		/// <summary>
		/// Divides the sum of displacements by the sum of durations: ten frames of 0.3 units at
		/// 0.02 s give 3 / 0.2 = 15. Returns 0 while no time has been recorded.
		/// </summary>
		private float GetMovementDelta()
		{
			float delta = 0f;
			float t = 0f;
			
			for (int i = 0; i < this.mDelta.Length; i++) {
				delta += this.mDelta[i].deltaX;
				t += this.mDelta[i].time;
			}

			if (t > 0f) {
				delta /= t;
			}

 			return delta;
		}

		public override bool AllowThoughtBubble ()
		{
			return false;
		}
	}
