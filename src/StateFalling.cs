using UnityEngine;
using System.Collections.Generic;


/** sheep is falling state, this is the state that is activated after the sheep has been thrown towards a specific direction
	when contact is made with an object the sheep bounces of and will land slowly */
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateFalling")]
public class StateFalling : ISheepState
{
	/// <summary>
	/// Horizontal and vertical push applied each frame; y is consumed after one frame and x decays
	/// toward zero by 0.5 per second.
	/// </summary>
	public Vector3 force;

	//Flag if the sheep should guess its intention when it has landed
	public bool guessIntentionWhenLanded;

	// sheep mover component
	private SheepMover mMover;

	// input handler component
	private ModularInputHandler mInputHandler;

	// sheep child left ear
	private GameObject mSheepPartEarLeft;

	// sheep child right ear
	private GameObject mSheepPartEarRight;

	// last position of the sheep
	private Vector3 mLastPosition;

	// position when the sheep was thrown
	private Vector3 mStartPosition;

	// keep track of the y coord where the obstacle handling is done
	private float mObstacleY;

	// can be aborted forced or by input
	public override bool CanBeAborted(AbortType abortType)
	{
		if(abortType == AbortType.kAbortForced) return true;

		return abortType == AbortType.kAbortByInput;
	}

	/** set the energy factor */
	protected override void SetEnergyFactor()
	{
		mFlockSheep.energyFactor = 2;
	}

	/** initialize state */
	protected override void BeginState(ISheepState previousState)
	{
		mSheepAnimationController.ForcePlayAnimation(Animations.FullFalling);

		// get the mover component
		mMover = GetComponent<SheepMover>();

		// get sheep child GameObjects
		mSheepPartEarLeft = GetSheepPart<SheepPartEarLeft>();
		mSheepPartEarRight = GetSheepPart<SheepPartEarRight>();

		// store starting position
		mLastPosition = transform.position;
		mStartPosition = transform.position;

		// if no vertical momentum use minimal force
		// due to gravity the sheep would pop to the ground
		// this is a solution to make every object player crashable
		mMover.SetDirection(new Vector3(0.0f, 0.001f, 0.0f));

		//sign up for collision updates, needed for crashing other sheep
		this.GetComponent<SheepEventController>().OnCollisionUpdate += HandleCollisions;

		//cache the input handler component just to avoid overheading
		mInputHandler = GetComponent<ModularInputHandler>();

		GetComponent<CollisionController>().ActivateIncreasedCollider();
	}

	/** check current collisions and crash other sheep that are hit */
	private void HandleCollisions(List<CollisionInformation> collisions)
	{
		// check collisions of current frame for other sheep
		for(int i = 0; i < collisions.Count; ++i)
		{
			// if object has been hitted in this frame
			if(collisions[i].collisionState == CollisionInformation.CollisionState.kBegin ||
			   collisions[i].collisionState == CollisionInformation.CollisionState.kUpdate)
			{
				// check for SheepStateMachine
				SheepStateMachine sheepStateMachine = collisions[i].gameObject.GetComponentInParent<SheepStateMachine>();

				// if collider is a sheep
				if(sheepStateMachine != null)
				{
					// check if crashable
					ISheepState state = sheepStateMachine.GetCurrentState();
					// A null current state counts as crashable; sheep whose state refuses crashes,
					// including other falling sheep, are skipped.
					if(state == null || state.CanBeCrashed())
					{
						// get input handler to check if user is shooting with this sheep
						ModularInputHandler inputHandler = sheepStateMachine.gameObject.GetComponent<ModularInputHandler>();
						// A sheep the player is currently holding or throwing is never crashed by
						// this one.
						if(!inputHandler.HasUserInput())
						{
							GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepImpact>(1, true, ItemEnum.PlaceHolder, (transform.position + Checkmark.OFFSET_SHEEP));

							// cancel all states and set to crashed
							sheepStateMachine.ForceState(sheepStateMachine.gameObject.AddComponent<StateCrashed>());
						}
					}

				}
			}
		}
	}

	/** if the sheep is ended remove the collision side and reset values */
	protected override void EndState(ISheepState nextState)
	{
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectHappystarSingle>(1, true, ItemEnum.PlaceHolder, (transform.position + Checkmark.OFFSET_SHEEP));

		TutorialSystem.GetInstance().FinishTutorial<TutorialThrowSheep>(position:(transform.position + Checkmark.OFFSET_SHEEP));

		// Only a displacement over 3 units between throw and end counts as a throw; a short drop
		// does not progress the challenge.
		if(Vector3.Distance(mStartPosition, transform.position) > 3.0f) //throw
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeThrowSheep>(1, true, ItemEnum.PlaceHolder, (transform.position + Checkmark.OFFSET_SHEEP));

		SheepMover mover = GetComponent<SheepMover>();
		mover.StopMovement();
		// Force is cleared so a reused component does not start with the previous throw's
		// momentum.
		force = Vector3.zero;

		GetComponent<CollisionController>().DeactivateIncreasedCollider();

		//remove the collision update
		this.GetComponent<SheepEventController>().OnCollisionUpdate -= HandleCollisions;
	}

	/** check for collisions with objects */
	private bool CheckCollision()
	{
		Vector3 position = transform.position;
		Vector3 colliderSize = mInputHandler.colliderSize;
		// The collider center offset is mirrored when the sheep faces left (negative x scale) so
		// the probe stays in front of the sheep.
		float posX = transform.localScale.x > 0.0f ? mInputHandler.averageColliderCenter.x : -mInputHandler.averageColliderCenter.x;
		Vector3 forwardPosition = transform.position + new Vector3(posX, 0.0f, 0.0f);
		Collider[] colliders = Physics.OverlapSphere(forwardPosition, colliderSize.x, LayerMask.GetMask(new string[] { "CollisionObject3D" }));

		// Reset every frame; stays zero unless a standing ray hits an obstacle top, which also
		// lets LateUpdate allow landing.
		mObstacleY = 0.0f;

		for(int colIdx = 0; colIdx < colliders.Length; ++colIdx)
		{
			// check if sheep is landing on object			
			RaycastHit standingHit;

			// Rays start 2 units above the probe and are cast 2 units down, so only tops within
			// that band of the probe count as standing surfaces.
			Ray[] standingRays = new Ray[] 
			{
				// sheep should stand on the verge of object
				new Ray(forwardPosition + new Vector3( colliderSize.x * 0.5f, 2.0f, 0.0f), Vector3.down),
				new Ray(forwardPosition + new Vector3(-colliderSize.x * 0.5f, 2.0f, 0.0f), Vector3.down),
				// center
				new Ray(forwardPosition + new Vector3(0.0f, 2.0f, 0.0f), Vector3.down)
			};

			for(int i = 0; i < standingRays.Length; ++i)
			{
				if(colliders[colIdx].Raycast(standingRays[i], out standingHit, 2.0f))
				{
					// check if colliding object is trampoline, if it is a trampoline and it can be used, apply trampoline powers
					// or apply normal platform powers when it acts as a standard platform
					bool intersectsWithObstacle = HandleCollisionOnTopOfObstacle(standingHit, colliders[colIdx]);
					if(intersectsWithObstacle)
					{
						// A trampoline takeover has already forced a new state, so the rest of
						// this frame's handling is skipped.
						return true;
					}
				}
			}

			// if the sheep hits the edge of an object the sheep moves towards an other direction or stays still
			if(force.x != 0.0f)
			{
				// only sheep do edge collision
				Ray horizontalRay;
				if(force.x < 0.0f)
				{
					horizontalRay = new Ray(forwardPosition + new Vector3(-colliderSize.x * 0.25f, 0.25f, 0.0f), Vector3.left);
				}
				else
				{
					horizontalRay = new Ray(forwardPosition + new Vector3(colliderSize.x * 0.25f, 0.25f, 0.0f), Vector3.right);
				}

				RaycastHit sideHit;

				// reposition
				if(colliders[colIdx].Raycast(horizontalRay, out sideHit, colliderSize.x))
				{
					// only handle overlapped collisions
					if((force.x < 0.0f && sideHit.point.x > forwardPosition.x - colliderSize.x * 0.5f) ||
					   (force.x > 0.0f && sideHit.point.x < forwardPosition.x + colliderSize.x * 0.5f))
					{
						// Pushes the sheep back so its half-width edge touches the side hit point,
						// then stops horizontal motion against the wall.
						position.x = sideHit.point.x + (force.x < 0.0f ? colliderSize.x * 0.5f : -colliderSize.x * 0.5f);
						force.x = 0.0f;
					}
				}
			}
		}

		// set the sheep to the correct position and area after iterating all colliders
		position.y = Mathf.Max(position.y, mObstacleY);
		transform.position = position;

		return false;
	}

	/** bounce on top of obstacle  */
	private bool HandleCollisionOnTopOfObstacle(RaycastHit hit, Collider c)
	{			
		float verticalOffset = mSheepAnimationController.isBaby ? 0.0f : 0.2f;

		float groundHeight = GlobalGameObjects.WorldGenerator.GetGroundHeight(hit.point);
		// The offset is capped so the sheep never sinks below 0.05 above the ground; for example,
		// a hit at 0.15 over ground allows an offset of at most 0.1.
		verticalOffset = Mathf.Min(verticalOffset, hit.point.y - (groundHeight + 0.05f));

		mObstacleY = hit.point.y - verticalOffset;

		// check if sheep has been hit from above
		if(transform.position.y < mObstacleY && transform.position.y <= mObstacleY)
		{
			// move to correct position on the ground
			if(mObstacleY > transform.position.y)
			{
				transform.position = new Vector3(transform.position.x, mObstacleY, transform.position.z);
			}

			// check if sheep is hit upon trampoline
			TrampolineController trampoline = c.GetComponent<TrampolineController>();
			if(trampoline == null)
			{
				// item collider might be child of trampoline
				ItemCollider itemCollider = c.GetComponent<ItemCollider>();
				if(itemCollider != null && itemCollider.item != null)
				{
					trampoline = itemCollider.item as TrampolineController;
				}
			}
			if(trampoline != null && trampoline.CanBeUsed(transform.position))
			{
				// only use if sheep is not changing direction
				if(Mathf.Abs(force.x) < 1.5f && Mathf.Sign(force.x) == Mathf.Sign(trampoline.transform.position.x - transform.position.x))
				{
					StateUseTrampoline useTrampoline = gameObject.AddComponent<StateUseTrampoline>();
					useTrampoline.target = trampoline;
					mSheepStateMachine.ForceState(useTrampoline);
					
					return true;
				}
			}

			// bounce up if heading downwards
			if(mMover.direction.y < 0.0f || mMover.isGrounded)
			{
				// reset vertical mover momentum to get a stronger bounce
				mMover.ResetVelocity();

				// the hit was on top of an object adjust course to bounce and slow the force down
				force.y = Mathf.Max(3.0f, -mMover.direction.y * 0.4f);

				// bounce the trampoline if the sheep landed on one
				if(trampoline != null)
				{
					// start bounce effect
					trampoline.StartBounce();
				}
			}

			// reduce linear damping
			if(Mathf.Abs(force.x * 0.8f) < 1.5f)
			{
				// Horizontal speed never drops below 1.5 in magnitude on a bounce, so the sheep
				// keeps sliding off the obstacle; zero force goes left.
				force.x = force.x <= 0.0f ? -1.5f : 1.5f;
			}
			else
			{
				force.x *= 0.8f;
			}

			// challenge for babies younger than 5 sec
			if(trampoline != null && mFlockSheep.IsBaby() && mFlockSheep.GetLifeTime() < 5.0f)
			{
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBabyTrampoline>(1, true, ItemEnum.PlaceHolder, (transform.position + Checkmark.OFFSET_SHEEP));
			}
		}

		return false;
	}

	/** check for object collision, state changes and update of rotation */
	private void LateUpdate()
	{
		// check if state has ended
		if(HasEnded()) return;
		
		// check if there is a collision
		if(CheckCollision())
		{
			return;
		}

		// set next state
		if(mMover.groundDistance < 0.1f && mObstacleY <= 0.0f)
		{
			StateLanding stateLanding = gameObject.AddComponent<StateLanding>();
			stateLanding.forceX = force.x;
			stateLanding.guessIntentionWhenLanded = guessIntentionWhenLanded;
			mSheepStateMachine.ForceState(stateLanding);
			return;
		}

		// update ear rotation
		Vector2 direction = new Vector2(mLastPosition.x - transform.position.x, mLastPosition.y - transform.position.y);

		// direction on backwards facing sheep is reversed
		if(transform.localScale.x < 0.0f)
		{
			direction.x *= -1.0f;
		}

		// rotation is calculated in degrees within sprite 12 is then pointing 90° upwards from the sprite output
		float rotation = 90.0f + Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

		mSheepPartEarLeft.transform.rotation  = Quaternion.Euler(12.0f, 0.0f, rotation);
		mSheepPartEarRight.transform.rotation = Quaternion.Euler(12.0f, 0.0f, rotation);

		// update last position
		mLastPosition = transform.position;

		// update direction of horizontal force, when direction is 0 it is no longer necessary to dampen the direction
		if(force.x > 0.0f)
		{
			force.x -= Time.deltaTime * 0.5f;
			if(force.x < 0.0f) force.x = 0.0f;
		}
		else if(force.x < 0.0f)
		{
			force.x += Time.deltaTime * 0.5f;
			if(force.x > 0.0f) force.x = 0.0f;
		}

		// set direction of sheep
		mMover.SetDirection(force);
		// Vertical force is applied only for the single frame after a bounce or begin; clearing it
		// lets gravity take over.
		force.y = 0.0f; // the first movement should happen before the gravity is applied; otherwise the vertical force would disappear
	
		mSheepEventController.Throw("OnSheepFalling");
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}

	public override bool CanBeCrashed()
	{
		return false;
	}

	public override bool BounceOffTrampoline()
	{
		return false;
	}
}
