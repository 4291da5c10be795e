using DarkTonic.MasterAudio;
using UnityEngine;

/** sheep creates a happyStar */
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateHappyStarGain")]
public class StateHappyStarGain : ISheepState
{
  // ground position
  private float mGroundY;

  // instance timer
  private float mTimer;

  // animation duration
  private float mAnimationDuration;

  // started spawning happy star
  private bool mHappyStarSpawned;

  // not aborted by state but input is disallowed in certain tutorial phases
  public override bool CanBeAborted(AbortType abortType)
  {
    // State transitions can never interrupt the jump; forced aborts always can.
    switch(abortType)
    {
      case AbortType.kAbortByState:
        return false;

      case AbortType.kAbortByInput:
      case AbortType.kAbortByShopItem:
        
        // Input and shop items are blocked between finishing the roll sheep tutorial and finishing
        // the play tutorial.
        TutorialSystem tutSystem = TutorialSystem.GetInstance();
        
        // block input after the roll sheep tutorial until the first happy star tutorial is done
        bool blockForRollSheepTutorial = (tutSystem.IsTutorialFinished<TutorialRollSheep>() && !tutSystem.IsTutorialFinished<TutorialFirstHappyStar>());

        // block input after the first happy star tutorial until the play tutorial is done
        bool blockForPlayTutorial = (tutSystem.IsTutorialFinished<TutorialFirstHappyStar>() && !tutSystem.IsTutorialFinished<TutorialPlay>());

        if (blockForRollSheepTutorial || blockForPlayTutorial)
        {
           return false;
        }
      
        return true;
        
      case AbortType.kAbortForced:
        return true;
      default:
        return false;
    }
  }

  /** set the energy factor */
  protected override void SetEnergyFactor()
  {
    mFlockSheep.energyFactor = 2.0f;
  }

  /** initialize states */
  protected override void BeginState(ISheepState previousState)
  {
    mSheepAnimationController.PlayAnimation(Animations.FullHappyStarGain);
        
    mAnimationDuration = mSheepAnimationController.GetAnimationDuration(Animations.FullHappyStarGain);
    mTimer = 0.0f;
    mGroundY = transform.position.y;
    // Sound delay matches when the jump starts in each animation.
    float animationOffset = mSheepAnimationController.isBaby ? 0.025f : 0.75f;
        
    this.GetComponent<SheepSoundController>().PlaySoundDelayed(SheepSoundController.SheepSoundType.kHappyStarGain, animationOffset);
  }

  /** reset state */
  protected override void EndState(ISheepState nextState)
  {
    if(!mHappyStarSpawned)
    {
      // An interrupted jump still yields its star, spawned 0.75 above the current position.
      SpawnHappyStar(transform.position.y + 0.75f);
    }

    // An end before the animation duration has elapsed reports failure; the timeout end reports
    // success.
    if(mTimer < mAnimationDuration)
    {
      // execute callback
      if(OnStateFailed != null)
      {
        OnStateFailed();
      }
    }
    else
    {
      // execute callback
      if(OnStateSucceded != null)
      {
        OnStateSucceded();
      }
    }
  }

  /** keep animating */
  private void LateUpdate()
  {
    // check for state ending
    if(HasEnded()) return;

    // update timer
    mTimer += Time.deltaTime;
    if(mTimer >= mAnimationDuration)
    {
      // new plan is activated in plan controller
      mSheepStateMachine.EndState();
      return;
    }

    // controll animation position
    bool baby = mSheepAnimationController.isBaby;
    // start of jump
    float animStart = baby ? 0.2f : 0.9f;
    // end of jump
    float animEnd = baby ? 1.0f : 1.6f;
    // height
    float animHeight = baby ? 0.5f : 0.65f;

    // The jump lasts from 0.9 to 1.6 seconds for adults (0.2 to 1.0 for babies) and follows a sine
    // arc peaking at 0.65 (0.5 for babies).
    if(mTimer >= animStart && mTimer <= animEnd)
    {
      float procent = (mTimer - animStart) / (animEnd - animStart);
      float yOffset = Mathf.Sin(procent * Mathf.PI) * animHeight;
      Vector3 pos = transform.position;
      pos.y = mGroundY + yOffset;
      transform.position = pos;

      // The star spawns once the jump passes its midpoint, at the top of the arc, so an adult
      // spawns it after 1.25 seconds.
      if(!mHappyStarSpawned && mTimer > (animStart + animEnd) * 0.5f)
      {
        SpawnHappyStar(pos.y + 0.75f);
      }
    }
  }

  /** spawns happyStar object */
  private void SpawnHappyStar(float height)
  {
    // Guard against spawning twice when both the jump and EndState try.
    if(mHappyStarSpawned) 
      return;

    mHappyStarSpawned = true;

    Vector3 position;
    Bounds bounds = GetComponent<Collider>().bounds;

    position = bounds.center;
    // randomize position a little
    position.x += Random.Range(-0.05f, 0.05f);
    position.y = height;
    position.z += 0.2f;

    // spawn HappyStar
    GameObject happyStar = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceStar, 1, false, true, position);

    // finish disrupt tutorial and show happy star tutorials
    TutorialSystem tutorial = TutorialSystem.GetInstance();
    tutorial.FinishTutorial<TutorialDisrupt>(position:(transform.position + Checkmark.OFFSET_SHEEP));
    tutorial.ShowTutorial<TutorialFirstHappyStar>(happyStar);
    tutorial.ShowTutorial<TutorialHappyStars>(happyStar);
  }
}
