using UnityEngine;
using System.Collections;

/// <summary>
/// State which triggers the idle animation.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateIdle")]
public class StateIdle : ISheepState
{
	private float mAnimationTimer = 0.0f;
	private float mCollisionTimer = 0.25f;

	/// <summary>
	/// Assigns the next animation to play when starting the state.
	/// </summary>
	/// <remarks>
	/// Cannot be done in Start() because PlanController might not get awaken.
	/// </remarks>
	protected override void BeginState(ISheepState previousState)
	{
		// The countdown starts from the last head animation's length, so an idle re-entered from
		// idle waits for that head animation before choosing a new one.
		mAnimationTimer = mHeadAnimationTime;

		// The body idle restarts only when coming from another state, so idle-to-idle keeps the
		// running body loop without a visible reset.
		if (!(previousState is StateIdle))
		{
			mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
		}

		mSheepEventController.OnCollisionUpdate += CollisionUpdate;
	}

	/// <summary>
	/// EndState may never run if the object is destroyed mid-state, so the collision handler is
	/// unsubscribed here too; the cached controller can still be unset when BeginState never ran.
	/// </summary>
	void OnDestroy()
	{
		if (mSheepEventController == null)
		{
			mSheepEventController = this.GetComponent<SheepEventController>();
		}

		if (mSheepEventController != null)
		{
			mSheepEventController.OnCollisionUpdate -= CollisionUpdate;
		}
	}

	/// <summary>
	/// Cleans up the callback at the end of the state.
	/// </summary>
	protected override void EndState (ISheepState nextState)
	{
		mSheepEventController.OnCollisionUpdate -= CollisionUpdate;

		if (OnStateSucceded != null)
			OnStateSucceded();
	}

	/// <summary>
	/// Counts down the timers and chooses a new idle animation when the current one is over.
	/// </summary>
	protected virtual void Update ()
	{
		if (this.HasEnded()) return;

		// The 0.25 s start delay keeps the sheep from dodging contacts it already had when it
		// entered idle; once below zero the timer stops counting.
		if (mCollisionTimer >= 0.0f)
		{
			mCollisionTimer -= Time.deltaTime;
		}

		mAnimationTimer -= Time.deltaTime;

		// Chance to do idle animation.
		if (mAnimationTimer <= 0.0f)
		{
			// Normal sheep.
			if (mSheepAnimationController != null &&
			    !mSheepAnimationController.isBaby)
			{
				GetNewIdleAnimation();
			}
			// Baby sheep.
			else
			{
				GetNewIdleAnimationBaby();
			}
		}
	}

	/// <summary>
	/// Whether the state can be aborted when playing a given animation.
	/// </summary>
	public override bool CanBeAborted (ISheepState.AbortType abortType)
	{
		return true;
	}

	public void ResetAnimationTimer()
	{
		// A zero timer makes the next Update pick a new idle animation at once.
		mAnimationTimer = 0.0f;
	}

	protected virtual void CollisionUpdate(System.Collections.Generic.List<CollisionInformation> collisions)
	{
		if (mCollisionTimer <= 0.0f)
		{
			float distance = float.MaxValue;
			Vector3 closestObject = Vector3.zero;

			// Interacting with another sheep should stay on the spot, so the partner is ignored.
			PlanController planController = GetComponent<PlanController>();
			PlanInteraction interaction = planController.GetCurrentPlan() as PlanInteraction;

			for (int cIdx = 0; cIdx < collisions.Count; ++cIdx)
			{
				// Objects on the CollisionObject3D layer are never dodged; only other bodies such
				// as sheep count.
				if (collisions[cIdx].gameObject.layer != LayerMask.NameToLayer("CollisionObject3D"))
				{
					if (interaction == null || collisions[cIdx].gameObject != interaction.GetOtherPartner())
					{
						Vector3 objectPosition = collisions[cIdx].gameObject.transform.position;
						float sqrDistance = (transform.position - objectPosition).sqrMagnitude;

						// Squared distances are compared, which keeps the same nearest object
						// without a square root.
						if (sqrDistance < distance)
						{
							distance = sqrDistance;
							closestObject = objectPosition;
						}
					}
				}
			}

			// Move away from the closest object.
			if (distance < float.MaxValue)
			{
				Vector3 direction = transform.position - closestObject;
				direction.y = 0.0f;
				direction.Normalize();

				// Sanity: The new position should not be just a few centimeters away, but more than that!
				if (direction.sqrMagnitude < 0.5f)
				{
					float angle = Random.value * Mathf.PI * 2.0f;

					direction.x = Mathf.Cos(angle);
					direction.z = Mathf.Sin(angle);
				}

				// The step is 1 to 1.5 units, for example 1.2 units along (0.6, 0, 0.8) gives an
				// offset of (0.72, 0, 0.96), then the height snaps to the ground.
				Vector3 targetPosition = transform.position + direction * Random.Range(1.0f, 1.5f);
				targetPosition.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(targetPosition);

				StartCoroutine(StartMoveState(targetPosition));
			}
		}
	}

	private IEnumerator StartMoveState(Vector3 target)
	{
		// Wait a frame so we don't alter USPP variables while step is running...
		yield return null;

		StateMove move = gameObject.AddComponent<StateMove>();
		move.target = target;
		mSheepStateMachine.ForceState(move);
	}

	/// <summary>
	/// Chooses new animation to play.
	/// </summary>
	private void GetNewIdleAnimation()
	{
		if (mFlockSheep == null) return;
		
		AnimationData targetAnimation = null;
		// Used for body animations.
		float durationFactor = 1.0f;
		float r2 = Random.value;

		// Only needs below -50 count; the list order sets which need is tried first.
		System.Collections.Generic.List<FlockSheep.Needs> neededNeeds = mFlockSheep.GetNeedsByImportance(-50.0f);

		// Has at least one need which is neglected?
		if (neededNeeds != null && neededNeeds.Count > 0)
		{
			// The chance drops by 0.3 / count per need, so with two needs it is 0.4 then 0.25, and
			// at most 0.1 for the last need. A later need can overwrite an animation picked for an
			// earlier one.
			float prob = 0.4f;

			for (int n = 0; n < neededNeeds.Count; ++n)
			{
				switch (neededNeeds[n])
				{
					case FlockSheep.Needs.kEnergy:
					{
						if (r2 < prob * 0.5f)
						{
							targetAnimation = Animations.FullTiredYawn;
						}
						else if (r2 < prob)
						{
							targetAnimation = Animations.FullTiredDozeoff;
						}
						
						break;
					}
					
					case FlockSheep.Needs.kHeat:
					{
						if (r2 < prob * 0.5f)
						{
							targetAnimation = Animations.FullFreezingSneeze;
						}
						else if (r2 < prob)
						{
							targetAnimation = Animations.FullFreezingShivering;
						}
						
						break;
					}
					
					case FlockSheep.Needs.kPoison:
					{
						if (r2 < prob * 0.5f)
						{
							targetAnimation = Animations.FullPoisonedBarf;
						}
						else if (r2 < prob)
						{
							targetAnimation = Animations.FullPoisonedHiccup;
						}
						
						break;
					}
				}

				// Choose next need if the sheep did not play the full animation on the outer body.
				r2 = Random.value;
				// Increase the chance that no need-specific animation will be played.
				prob -= 0.3f / neededNeeds.Count;
			}

			// No full animation found for the needs, query head animation.
			if (targetAnimation == null)
			{
				GetHeadAnimationByNeed(neededNeeds, ref targetAnimation, ref durationFactor);

				if (targetAnimation != null)
				{
					this.PlayHeadAnimation(targetAnimation, durationFactor);
					
					return;
				}
			}
		}
		
		if (targetAnimation == null)
		{
			// In a happy mood?
			if (mFlockSheep.mood > 50.0f)
			{
				if (r2 < 0.05f)
				{
					targetAnimation = Animations.FullHappyWhistle;
				}
			}
			// In an angry mood?
			else if (mFlockSheep.mood < -50.0f)
			{
				if (r2 < 0.2f)
				{
					targetAnimation = Animations.FullAngryScream;
				}
				else if (r2 < 0.4f)
				{
					targetAnimation = Animations.FullAngrySnort;
				}
			}
		}
		
		// Found a suitable full animation? Otherwise play a default head animation.
		if (targetAnimation != null)
		{
			// A full-body animation fills the whole timer, so the next pick waits until it has
			// finished.
			mAnimationTimer = mSheepAnimationController.GetAnimationDuration(targetAnimation);

			mSheepAnimationController.PlayAnimation(targetAnimation);
		}
		else
		{
            // With no full animation, the default head animation is always played.
            GetHeadAnimationDefault(ref targetAnimation, ref durationFactor);
			this.PlayHeadAnimation(targetAnimation, durationFactor);
			
			return;
		}
	}

	/// <summary>
	/// Chooses new animation to play for babies.
	/// </summary>
	private void GetNewIdleAnimationBaby()
	{
		if (mFlockSheep == null) return;
		
		AnimationData targetAnimation = null;
		// Used for body animations.
		float durationFactor = 1.0f;
		float r2 = Random.value;

		System.Collections.Generic.List<FlockSheep.Needs> neededNeeds = mFlockSheep.GetNeedsByImportance(-50.0f);

		// Has at least one need which is neglected?
		if (neededNeeds != null && neededNeeds.Count > 0)
		{
			// Babies have only tired and poisoned full animations; other needs fall through to the
			// head animations.
			float prob = 0.4f;

			for (int n = 0; n < neededNeeds.Count; ++n)
			{
				switch (neededNeeds[n])
				{
					case FlockSheep.Needs.kEnergy:
					{
						if (r2 < prob)
						{
							targetAnimation = Animations.BabyFullTiredYawn;
						}
						
						break;
					}
					
					case FlockSheep.Needs.kPoison:
					{
						if (r2 < prob)
						{
							targetAnimation = Animations.BabyFullPoisonedHiccup;
						}

						break;
					}
				}

				// Choose next need if the sheep did not play the full animation on the outer body.
				r2 = Random.value;
				// Increase the chance that no need-specific animation will be played.
				prob -= 0.3f / neededNeeds.Count;
			}

			// Crying needs a neglected need, a roll above 0.9 and a mood below -50.
			if (targetAnimation == null &&
				r2 > 0.9f &&
			    mFlockSheep.mood < -50.0f)
			{
				targetAnimation = Animations.BabyFullCry;
			}

			// No full animation found for the needs, query head animation.
			if (targetAnimation == null)
			{
				GetBabyHeadAnimationByNeed(neededNeeds, ref targetAnimation, ref durationFactor);

				if (targetAnimation != null)
				{
					this.PlayHeadAnimation(targetAnimation, durationFactor);

					return;
				}
			}
		}

		// Babies have no happy full animation; only an angry snort at a 20% chance.
		if (targetAnimation == null &&
		    mFlockSheep.mood < -50.0f &&
		    r2 < 0.2f)
		{
			targetAnimation = Animations.BabyFullAngrySnort;
		}

		// Found a suitable full animation? Otherwise play a default head animation.
		if (targetAnimation != null)
		{
			mAnimationTimer = mSheepAnimationController.GetAnimationDuration(targetAnimation);

			mSheepAnimationController.PlayAnimation(targetAnimation);
		}
		else
		{
            GetBabyHeadAnimationDefault(ref targetAnimation, ref durationFactor);
			this.PlayHeadAnimation(targetAnimation, durationFactor);
			
			return;
		}
	}

	/// <summary>
	/// Plays a head animation.
	/// </summary>
	private void PlayHeadAnimation(AnimationData targetAnimation, float timeModifier)
	{
		mHeadAnimationTime = mSheepAnimationController.GetAnimationDuration(targetAnimation) * timeModifier;
		// Ending 0.1 s early starts the next pick during the cross-fade, so the fade is not cut
		// off. A head clip under 0.1 s gives a negative timer and a new pick on the next frame.
		mHeadAnimationTime -= 0.1f;
		// -0.1f is used to secure cross-fading between head and default animation and so it is not interrupted.

		mAnimationTimer = mHeadAnimationTime;
		
		// Idle animation is already playing, so just add a new head animation.
		mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
		mSheepAnimationController.PlayHeadAnimation(targetAnimation);
	}
}
