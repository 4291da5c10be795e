using UnityEngine;

/** sheep is growing new wool state*/
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateGrowWool")]
public class StateGrowWool : ISheepState
{
	// reference of wool controller
	protected WoolSizeController mWoolSizeController;

	// instance timer
	private float mTimer;

	// was the wool already grown
	private bool mchangedWoolSize;

	// duration to wait
	private float mDuration;

	// growing sound timer
	private float mSoundTimer;

	// sound component
	private SheepSoundController mSound;

	// part of the animation after which the wool grows
	private float mGrowPercentage;

	// can be aborted by input or forced
	public override bool CanBeAborted(AbortType abortType)
	{
		if(abortType == AbortType.kAbortForced) return true;
		// Forced aborts are always accepted; otherwise only input or a shop item can interrupt.
		return (abortType == AbortType.kAbortByInput || abortType == AbortType.kAbortByShopItem);
	}

	/** set the energy factor */
	protected override void SetEnergyFactor()
	{
		mFlockSheep.energyFactor = 2.0f;
	}

	/** initialize state */
	protected override void BeginState(ISheepState previousState)
	{
		mFlockSheep = GetComponent<FlockSheep>();
		mWoolSizeController = GetComponent<WoolSizeController>();
		mSound = GetComponent<SheepSoundController>();

		mTimer = 0.0f;
		mSheepAnimationController.PlayAnimation(Animations.FullBodySize);
		mDuration = mSheepAnimationController.GetAnimationDuration(Animations.FullBodySize);

		mGrowPercentage = 0.33f;

		// Maximum wool cannot grow, so the state ends immediately and, in EndState, still reports
		// success.
		if(mWoolSizeController.GetWoolSize() == WoolSizeController.WoolSize.kSizeMaximum)
		{
			// wool can't grow any further, end current state
			mSheepStateMachine.EndState();
			return;
		}
	}

	/** reset state */
	protected override void EndState(ISheepState nextState)
	{
		if(!mchangedWoolSize)
		{	
			TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
			// wool tutorial becomes active after growing wool
			if(tutorialSystem.GetTutorialState<TutorialWool>() == Tutorial.TutorialState.kStateAvailable)
			{
				GrowWool();
			}
		}

		// execute callback
		if(OnStateSucceded != null)
		{
			OnStateSucceded();
		}
	}

	/** change wool somewhere in the middle of animation */
	private void GrowWool()
	{
		mchangedWoolSize = true;
		mWoolSizeController.SetWoolSize(mWoolSizeController.GetWoolSize() + 1, false);
		GlobalGameObjects.ChallengeController.OnFlockSizeChange();
		// reset wool to zero
		mFlockSheep.wool = 0.0f;

		//show Tutorial
		TutorialSystem.GetInstance().ShowTutorial<TutorialWool>(gameObject);	

		// The sound event name uses the new wool stage number, read after the size was increased.
		int stage = (int)mWoolSizeController.GetWoolSize();
		string soundEvent = string.Format("sfx_growing_wool_phase_{0}",stage);

		mSound.PlaySound(SheepSoundController.SheepSoundType.kGrow,soundEvent);
	}

	/** handle wool update */
	private void Update()
	{
		// check for ending
		if(mEnded) return;

		mTimer += Time.deltaTime;

		// check for timeout
		if(mTimer >= mDuration)
		{
			if(mSheepStateMachine != null)
			{
				mSheepStateMachine.EndState();
			}
			return;
		}

		// grow wool at correct frame
		if(!mchangedWoolSize && mTimer > mDuration * mGrowPercentage)
		{
			// Wool grows once, after 33% of the animation has passed.
			GrowWool();
		}
		else if(!mchangedWoolSize && mTimer < mDuration * (mGrowPercentage - 0.05f))
		{
			// play growing sound
			mSoundTimer -= Time.deltaTime;
			if(mSoundTimer <= 0.0f)
			{
				mSoundTimer = Random.Range(0.5f, 1.5f);
				mSound.PlaySound(SheepSoundController.SheepSoundType.kGrowBetween,string.Empty);
			}
		}
	}
}
