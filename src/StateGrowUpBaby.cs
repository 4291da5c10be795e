using UnityEngine;
using DarkTonic.MasterAudio;

public class StateGrowUpBaby : ISheepState
{
	// reference sheep
	private GameObject mAdultSheep;

	// instance animation duration
	private float mTimer;

	private bool mStartedSpawning;

	public StateGrowUpBaby()
	{
	}

	public override bool CanBeAborted(ISheepState.AbortType abortType)
	{
		// Once the adult has started spawning the baby can no longer be interrupted.
		if(!mStartedSpawning)
		{
			if(abortType == AbortType.kAbortByInput || abortType == AbortType.kAbortByShopItem)
			{
				// feeding is not allowed when the love tutorial is active
				if(TutorialSystem.GetInstance().IsTutorialFinished<TutorialLove>())
				{
					return true;
				}
			}
		}

		return false;
	}

	/** initialize states */
	protected override void BeginState(ISheepState previousState)
	{
		// set sheep face animation
		mSheepAnimationController.PlayAnimation(Animations.BabyFullGrowUp);
		mTimer = mSheepAnimationController.GetAnimationDuration(Animations.BabyFullGrowUp);
		// end slightly early
		mTimer -= 0.1f;

		MasterAudio.PlaySound3DAtVector3AndForget("SheepGrowing",transform.position,1.0f,null,0.0f,"sfx_baby_grow_up");
	}

	/** reset state */
	protected override void EndState(ISheepState nextState)
	{
		if(mTimer <= 0.0f)
		{
			if(OnStateSucceded != null)
			{
				OnStateSucceded();
			}
		}
		else
		{
			if(OnStateFailed != null)
			{
				OnStateFailed();
			}
		}

		// Any end of the state, including an abort, replaces the baby with an adult.
		CreateAdultSheep();
	}

	private void Update()
	{
		mTimer -= Time.deltaTime;
		if(mTimer <= 0.0f && !mStartedSpawning)
		{
			mStartedSpawning = true;
			CreateAdultSheep();
		}
	}

	private void CreateAdultSheep()
	{
		// Negative x scale means the baby faces left; the adult is offset 0.1 in that direction
		// and turned to match.
		bool intention = transform.localScale.x < 0.0f;
		float adjustmentX = intention ? -0.1f : 0.1f;

		// spawn adult sheep
		Vector3 position = transform.position + Vector3.right * adjustmentX;
		mAdultSheep = GlobalGameObjects.SheepSpawner.SpawnSheep(position, false);
		
		// get adult sheep animation controller
		SheepAnimationController adultController = mAdultSheep.GetComponent<SheepAnimationController>();
		adultController.SetSheepColor(mSheepAnimationController.GetWoolColorType(), true);
		adultController.SetHatSprite(mSheepAnimationController.GetHatSprite(), mSheepAnimationController.GetHatType());

		// spawn small grow up particle
		GameObject particle = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/prefabGrowUpParticle");
		Instantiate(particle, position - new Vector3(0.0f, -1.0f, 0.05f), Quaternion.identity);
	
		// set position to baby position
		mAdultSheep.transform.position = position;

		// turn around the sheep
		mAdultSheep.GetComponent<SheepMover>().TurnAround(intention, true);

		// get flock sheep, copy values
		FlockSheep adultSheep = mAdultSheep.GetComponent<FlockSheep>();
		adultSheep.Name = mFlockSheep.Name;
		adultSheep.gender = mFlockSheep.gender;

		// Needs, health and mood carry over so growing up does not reset the sheep's condition.
		adultSheep.food.value     = mFlockSheep.food.value;
		adultSheep.water.value    = mFlockSheep.water.value;
		adultSheep.energy.value   = mFlockSheep.energy.value;
		adultSheep.love.value     = mFlockSheep.love.value;
		adultSheep.heat.value     = mFlockSheep.heat.value;
		adultSheep.poison.value   = mFlockSheep.poison.value;
		adultSheep.health.value   = mFlockSheep.health.value;
		adultSheep.playValue.value = mFlockSheep.playValue.value;
		adultSheep.mood           = mFlockSheep.mood;

		// copy statistical life time
		adultSheep.statisticsLifeTime = mFlockSheep.statisticsLifeTime;

		// add grow up adult state
		SheepStateMachine adultStateMachine = mAdultSheep.GetComponent<SheepStateMachine>();
		StateGrowUpAdult state = mAdultSheep.AddComponent<StateGrowUpAdult>();
		// Forcing the adult into its grow up state keeps it from acting until its own animation
		// ends.
		adultStateMachine.ForceState(state);

		// parent takes over controlling tutorial bubble
		TutorialSystem.GetInstance().OnObjectRemoved(gameObject, mAdultSheep);

		// unregister this sheep
		GlobalGameObjects.FlockManager.UnregisterSheep(mFlockSheep);

		// destroy this baby sheep
		ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kSheepBaby);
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
