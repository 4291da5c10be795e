using UnityEngine;
using System.Linq;

/// <summary>
/// State which moves the player in midair after a new direction has been set. Lateron, plays an animation and waits for collisions.
/// If a ground-collision is detected, the given time is adjusted to that.
/// AFTER EVERYTHING HAS BEEN SOLVED, THE SHEEP SHOULD GO INTO A NEW STATE FOR TEMPORARY-STRUCKING.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateLanding")]
public class StateLanding : ISheepState
{
	private const float PLAY_VALUE_CHANGE = 2.5f;

	/// <summary>
	/// force on the sheep in x direction during the jump
	/// </summary>
	public float forceX = 0.0f;

	/// <summary>
	/// Transits to the guess intention-plan if the sheep has finished.
	/// </summary>
	public bool guessIntentionWhenLanded = false;

	/// <summary>
	/// Whether to play the alternative animation with the lightning animation.
	/// </summary>
	public bool playLightningAnimation = false;

	/// <summary>
	/// Force that has been assigned on the beginning of the state. Used for interpolation of forceX.
	/// </summary>
	private float mStartForce;

	private SheepMover mMover;
	private float mTimer;
	private float mDuration;
	private ModularInputHandler mInputHandler;
	private Vector3 mDefaultbodyPosition = Vector3.zero;

	/// <summary>
	/// Indicates whether the state can be aborted.
	/// </summary>
	public override bool CanBeAborted (ISheepState.AbortType abortType)
	{
		// Other states can never interrupt a landing; input, forced and shop-item aborts can.
		switch (abortType)
		{
			case ISheepState.AbortType.kAbortByState:
				return false;
			case ISheepState.AbortType.kAbortByInput:
			case ISheepState.AbortType.kAbortForced:
			case ISheepState.AbortType.kAbortByShopItem:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Sets the energy factor.
	/// </summary>
	protected override void SetEnergyFactor ()
	{
		mFlockSheep.energyFactor = 2.0f;
	}

	/// <summary>
	/// Initializes the state and negates any rigidbody force.
	/// </summary>
	protected override void BeginState(ISheepState previousState)
	{
		mMover = this.transform.GetComponent<SheepMover>();

		// Start the actual landing animation
		if (playLightningAnimation)
		{
			mSheepAnimationController.ForcePlayAnimation(Animations.FullLandingLightning);
			mDuration = mSheepAnimationController.GetAnimationDuration(Animations.FullLandingLightning);
		}
		else
		{
			mSheepAnimationController.ForcePlayAnimation(Animations.FullLanding);
			mDuration = mSheepAnimationController.GetAnimationDuration(Animations.FullLanding);
		}

		// Small fix. 
		// A "NumberOverflow" problem might occur because the duration is negative or so.
		// This way, we end the state a bit early.
		mDuration -= 0.1f;

		// visual feedback
		GameObject dustParticlePrefab = null;
		if(mSheepAnimationController.isBaby)
		{
			dustParticlePrefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/dustParticle_baby");
		}
		else
		{
			dustParticlePrefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/dustParticle_sheep");
		}
		Vector3 dustPosition = transform.position;
		// Dust is shifted along the throw, 0.1 per unit of forceX for adults and 0.05 for babies;
		// forceX 4 moves an adult's dust 0.4 units.
		dustPosition.x += (mSheepAnimationController.isBaby ? 0.05f : 0.1f) * forceX;
		dustPosition.y += 0.15f;
		dustPosition.z -= 0.05f;
		GameObject.Instantiate(dustParticlePrefab, dustPosition, Quaternion.identity);

		// Slow down the movement forward.
		mStartForce = forceX * 0.5f;

		// Reset the body's position because it might be still be the position from falling down with squash'n'stretch.
		SheepPartBody body = GetComponentInChildren<SheepPartBody>();
		// The body's local position is stored here and restored in EndState, undoing any offset
		// left from the fall.
		mDefaultbodyPosition = body.transform.localPosition;


		mInputHandler = GetComponent<ModularInputHandler>();

		PlanController planController = GetComponent<PlanController>();
		if (planController != null)
		{
			foreach (PlanController controllerAround in planController.FindAvailableController(2.0f, transform.position))
			{
				// Nearby sheep whose facing sign differs from the sign of this offset laugh and
				// gain 5 mood.
				float dot = transform.position.x - controllerAround.transform.position.x;
				if (Mathf.Sign(controllerAround.transform.localScale.x) != Mathf.Sign(dot))
				{
					controllerAround.InterruptPlan(typeof(StateLaughing));
					FlockSheep flockSheep = controllerAround.GetComponent<FlockSheep>();
					if (flockSheep != null)
					{
						flockSheep.mood += 5.0f;
					}
				}
			}
		}

		// The sound depends on what state the sheep was in before->Sheep were flying, throwing or just falling down.
		if (previousState is StateRoll)
		{
			GetComponent<SheepSoundController>().PlaySound(SheepSoundController.SheepSoundType.kRollImpact, string.Empty);
		}
		else
		{
			GetComponent<SheepSoundController>().PlaySound(SheepSoundController.SheepSoundType.kLanded, string.Empty);

			if (previousState is StateFalling)
			{
				// Reaching Achievement "Sheepimpact!"! Sheep fell off the map.
				GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.sheepimpact", 1);
			}
		}


	}

	/// <summary>
	/// Cleans up anything.
	/// </summary>
	protected override void EndState (ISheepState nextState)
	{
		bool solvedHappyStarsState = false;

		PlanController planController = GetComponent<PlanController>();

		// The tutorial is checked before the callbacks run, so they cannot change the result.
		if (TutorialSystem.GetInstance().GetTutorialState<TutorialHappyStars>() == Tutorial.TutorialState.kStateAvailable)
		{
			solvedHappyStarsState = true;
		}

		GetComponent<FlockSheep>().playValue.value += PLAY_VALUE_CHANGE;
		// Set the body's position to its initial position.
		SheepPartBody body = GetComponentInChildren<SheepPartBody>();
		body.transform.localPosition = mDefaultbodyPosition;

		if (OnStateSucceded != null)
		{
			OnStateSucceded();
		}

		if(solvedHappyStarsState)
		{
			planController.ResetTimeToNextPlan();
		}

		SheepNeedHandler need = GetComponent<SheepNeedHandler>();
		if (need != null)
		{
			need.OnNeedSolved(SheepNeedSolution.Solution.kThrow);
		}
	}

	/// <summary>
	/// Checks if a thrown sheep touches something, stops moving and stops the state.
	/// </summary>
	private void CheckCollision()
	{
		// Only a sheep still moving sideways is tested against CollisionObject3D colliders.
		if (forceX != 0)
		{
			Collider[] colliders = Physics.OverlapSphere(transform.position, GetComponent<Collider>().bounds.size.x, LayerMask.GetMask("CollisionObject3D"));

			for(int i = 0; i < colliders.Length; ++i)
			{
				
				Vector3 size = mInputHandler.colliderSize * 0.5f;

				float mod = transform.localScale.x > 0 ? mInputHandler.averageColliderCenter.x : - mInputHandler.averageColliderCenter.x;
				Vector3 position = transform.position + new Vector3(mod, 0.0f, size.z);
				
				Ray ray;

				if(forceX < 0)
				{
					ray = new Ray(position + new Vector3(-size.x * 0.5f, 0.25f, 0.0f), Vector3.left);
				}
				else
				{
					ray = new Ray(position + new Vector3( size.x * 0.5f, 0.25f, 0.0f), Vector3.right);
				}

				RaycastHit hit;
				if (colliders[i].Raycast(ray, out hit, size.x * 2.0f))
				{
					// On a hit within the half-width, the sheep is placed that far from the hit
					// point and all sideways force is cleared, so Lerp keeps it stopped.
					if (forceX < 0 && hit.point.x > position.x - size.x || forceX > 0 && hit.point.x < position.x + size.x)
					{
						Vector3 newPosition = transform.position;
						newPosition.x = hit.point.x + (forceX < 0 ? size.x : - size.x);
						transform.position = newPosition;
						mStartForce = 0;
						forceX = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void LateUpdate()
	{
		if (this.HasEnded() || this == null) return;
		
		// if the mover was null all of a sudden, retry assignement. Fixes a bug with references in the cutscene.
		if (mMover == null)
		{
			mMover = GetComponent<SheepMover>();
		}

		CheckCollision();

		// Linear slow-down of the new forward velocity.
		forceX = Mathf.Lerp(mStartForce, 0.0f, mTimer);
		mMover.SetDirection(new Vector3(forceX, 0.0f, 0.0f));

		mTimer += Time.deltaTime;

		// End the state if the animation finished playing.
		if (mTimer >= mDuration)
		{
			// A sheep that lands outside the world bounds on x starts a random move instead of
			// ending normally.
			if ((transform.position.x < GlobalGameObjects.WorldConstraints.worldMin.x) || 
			    (transform.position.x >= GlobalGameObjects.WorldConstraints.worldMax.x))
			{
				PlanController planController = GetComponent<PlanController>();
				planController.StartNewPlan<PlanMoveRandomly>(false);
			}
			else if (guessIntentionWhenLanded)
			{
				PlanController planController = GetComponent<PlanController>();
				planController.StartGuessIntention(null);
			}
			else
			{
				mSheepStateMachine.EndState();
			}
		}
	}

	/// <summary>
	/// Returns whether the landing state should allow thought bubbles to be initiated by other goals.
	/// </summary>
	/// <returns></returns>
	public override bool AllowThoughtBubble()
	{
		return false;
	}

	public override bool BounceOffTrampoline()
	{
		return false;
	}
}
