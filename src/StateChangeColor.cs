using UnityEngine;

/**
 * This is a sheep state that controls the changes of the sheeps color
 */
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateChangeColor")]
public class StateChangeColor : ISheepState 
{
    /** The target sheep color, i.e. after the paining process */
    public SheepColor targetColor = SheepColor.kWhite;

    /** The time that is needed for color blending */
    private float mPaintDuration = 3.0f;
    
    /** The timer holding the current state time */
    private float mTimer;
    
    /** The change color animation duration */
    private float mDuration;
    
    /** The sheep color at the beginning */
    private SheepColor mStartColor = SheepColor.kWhite;

    public override bool CanBeAborted(AbortType abortType)
    {
        // Only input and forced aborts may stop the painting.
        if ( abortType == AbortType.kAbortByState || abortType == AbortType.kAbortByShopItem )
        {
            return false;
        }
        return true;
    }

    protected override void BeginState(ISheepState previousState)
    {       
        // Kind of a hack to set a sheep temporary into a
        // happy state
        float mood = mFlockSheep.mood;
        mFlockSheep.mood = 100.0f;

        if (mSheepAnimationController.isBaby == true) { 
            mSheepAnimationController.PlayAnimation(Animations.BabyFullColorize);
        } 
        else 
        {
            mSheepAnimationController.PlayAnimation(Animations.FullColorize);
        }

        // Store everything
        mStartColor = mSheepAnimationController.GetWoolColorType();

        // Recover the hack
        mFlockSheep.mood = mood;
    }
    
    /**
     * Called when the state has ended
     */
    protected override void EndState(ISheepState nextState)
    {
        // The target colour is set fully even when the state is aborted, and the challenge counts
        // either way.
        mSheepAnimationController.SetSheepColor(targetColor, true);	
		
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeMultiColor>(1, true, ItemEnum.PlaceHolder, 
		                                                                               transform.position + Checkmark.OFFSET_SHEEP);
		
        if ( mTimer >= mDuration )
        {
            if ( OnStateSucceded != null )
            {
                OnStateSucceded();
            }
        }       
        else
        {
            if ( OnStateFailed != null)
            {
                OnStateFailed();
            }
        }
    }
    
    /**
     * Update the color change process.
     */
    private void Update()
    {
        // The duration stays 0 until the brush effect's animator reports the named clip, so the
        // timer does not run before that.
        if ( mDuration == 0.0f )
        {
            // First frame this should occur
            ItemEffectController prefab = GetComponent<ItemEffectController>();
            GameObject instance = prefab.GetEffectInstance();
            
            AnimatorStateInfo info = instance.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            string name = (mSheepAnimationController.isBaby == true) ? "item_brush_baby" : "item_brush_man";
            
            if ( info.IsName(name) )
            {
                mDuration = info.length;
            }
        }
        else
        {
            mTimer += Time.deltaTime;
            // The fade runs over a fixed 3 s while the state ends at the clip length, so the fade
            // can stop short of or go past 1 depending on the clip.
            float lerpValue = mTimer / mPaintDuration;
            
            mSheepAnimationController.FadeSheepColor(mStartColor, targetColor, lerpValue, true);
            
            if ( mTimer >= mDuration )
            {
                mSheepStateMachine.EndState();
            }
        }
    }
}
