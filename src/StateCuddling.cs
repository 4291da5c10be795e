/*
 * Plays a gender-specific full-body love animation and counts its length down in Update, ending
 * the state through the state machine when it runs out. A heart is spawned at most once, and only
 * for a female sheep: either in Update once less than 2 seconds remain, or in EndState if the
 * state stops before that point. EndState resets love to zero, reports the cuddle need as solved,
 * finishes the partner and love tutorials, and raises failure if animation time was left or
 * success otherwise.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateCuddling")]
public class StateCuddling : ISheepState {
	
	/// <summary>
	/// Seconds left of the love animation. It is set in BeginState and reduced in Update, and a
	/// value still above zero in EndState means the state was cut short.
	/// </summary>
	float mTimer;

	public Vector3 heartSpawnPosition = Vector3.zero;

	bool mSpawnedHeart = false;

	/// <summary>
	/// Only an interruption by another state is refused; every other abort type is allowed.
	/// </summary>
	public override bool CanBeAborted(AbortType abortType)
	{
		switch(abortType)
		{
		case AbortType.kAbortByState: 	return false;
		}
		return true;
	}

	public override bool AllowThoughtBubble() {
		return false;
	}

	protected override void SetEnergyFactor()
	{
		mFlockSheep.energyFactor = 4f;
	}
	
	protected override void BeginState(ISheepState previousState)
	{
		if(mFlockSheep.gender == FlockSheep.SheepGender.Female){
			mSheepAnimationController.PlayAnimation(Animations.FullLoveFemale);
			mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullLoveFemale);
		}else{
			mSheepAnimationController.PlayAnimation(Animations.FullLoveMale);
			mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullLoveMale);
		}
		// A male is marked as having spawned already, so neither Update nor EndState spawns a
		// heart for it.
		mSpawnedHeart = mFlockSheep.gender == FlockSheep.SheepGender.Male;
	}

	protected override void EndState(ISheepState nextState)
	{	
		mFlockSheep.love.value = 0;
		SheepNeedHandler needHandler = GetComponent<SheepNeedHandler>();
		if(needHandler != null)
			needHandler.OnNeedSolved(SheepNeedSolution.Solution.kCuddle);
			
		TutorialSystem.GetInstance().FinishTutorial<TutorialPartnerMale>(0,false, transform.position + Checkmark.OFFSET_SHEEP);
		TutorialSystem.GetInstance().FinishTutorial<TutorialPartnerFemale>(0,false, transform.position + Checkmark.OFFSET_SHEEP);
		TutorialSystem.GetInstance().FinishTutorial<TutorialLove>(0,false, transform.position + Checkmark.OFFSET_SHEEP);

		// A female stopped before the 2-second mark still gets her heart here.
		if(!mSpawnedHeart)
			SpawnHeart();

		//successful state
		if(mTimer > 0)
		{
			//Blubb, did not finish animation?
			if(OnStateFailed != null)
				OnStateFailed();
		}
		else
		{
			if(OnStateSucceded != null)
				OnStateSucceded();
		}
	}

	void SpawnHeart()
	{
		// The flag is set first so that Update and EndState cannot spawn a second heart.
		mSpawnedHeart = true;
		GameObject heart = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepHeart, 0, false, true, heartSpawnPosition);

		if(TutorialSystem.GetInstance().GetTutorialState<TutorialHeart>() == Tutorial.TutorialState.kStateAvailable) {
			TutorialSystem.GetInstance().ShowTutorial<TutorialHeart>(heart);
			LoveHeartController loveHeart = heart.GetComponent<LoveHeartController>();
			// While the heart tutorial points at this heart, auto-removal is turned off so the
			// heart stays visible.
			if(loveHeart != null)
				loveHeart.autoRemove = false;
		}

		Vector3 pos = heart.transform.position;
		MasterAudio.PlaySound3DAtVector3("BirthHeartAppears", pos, 1, null, 0);
	}

	void Update () 
	{
		if(HasEnded())
			return;

		//timeout state!
		mTimer-=Time.deltaTime;
		// For example, with a 5 s animation the heart appears on the first frame after about 3 s,
		// once mTimer drops below 2.
		if(!mSpawnedHeart && mTimer < 2f)
		{
			SpawnHeart();
		}
		
		if(mTimer <= 0)
		{
			mSheepStateMachine.EndState();
		}
	}
}
