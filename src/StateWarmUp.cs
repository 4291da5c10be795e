/*
 * Sends the sheep to lie down and warm up, then loops resting animations until heat returns, heat
 * drops, or WakeUpWhenReady asks for it. At that point it adds a StateWakeUp with the stand-up
 * clip and forces it. Update picks animations and checks the wake conditions, while LateUpdate,
 * for adults with wool, hides the wool overlays and swaps to the sleeping sprite once lying.
 * EndState reports success when heat is above zero, restores the awake look unless the next state
 * is a StateWakeUp, and hands any stored wake-up callback to the StateWakeUp on this GameObject.
 */
using System.Linq;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateWarmUp")]
public class StateWarmUp : ISheepState
{
    protected WoolSizeController mWoolSizeController;
	protected SpriteRenderer 	 mWoolRenderer;
	protected WoolSpriteProvider mWoolSpriteProvider;

    private WoolSizeController.WoolSize mCurrentWoolSize;

	private bool mShouldWakeUp = false;
	private StateWakeUp.WokeUp mWakeUpCallback;

	private bool mIsLying = false;
	private float mLieTimer = 0.0f;
	private float mDuration = 0;
	private bool mPartsDisabled = false;
	
	public override bool CanBeAborted (AbortType abortType)
	{
		// Forced, input and shop-item aborts go through; only aborts by another state are refused.
		if (abortType == AbortType.kAbortForced)
		{
			return true;
		}

        return abortType==AbortType.kAbortByInput || abortType==AbortType.kAbortByShopItem;
	}
	
	public override bool AllowThoughtBubble ()
	{
		return false;
	}

    protected override void SetEnergyFactor() 
	{
        mFlockSheep.energyFactor = 0.0f;
    }

    protected override void BeginState (ISheepState previousState)
	{
		if (!mSheepAnimationController.isBaby)
		{
			var woolParts = GetComponentsInChildren<SheepWoolPart>(true);
			// Single throws unless exactly one main wool part exists, counting inactive ones.
			var woolPart = woolParts.Where(x => x.woolPart == WoolSizeController.WoolPart.kPartWoolMain).Single();
			mWoolRenderer = woolPart.gameObject.GetComponent<SpriteRenderer>();
		}
		mWoolSizeController = GetComponent<WoolSizeController>();
		mWoolSpriteProvider = GlobalGameObjects.WoolSpriteProvider;

		mCurrentWoolSize = mWoolSizeController.GetWoolSize();

		AnimationData gotoWarmAnimation = null;
		if (mWoolSizeController.GetWoolSize() == WoolSizeController.WoolSize.kSizeNone)
		{
			gotoWarmAnimation = Animations.FullGotoWarmNaked;
		}
		else
		{
			gotoWarmAnimation = Animations.FullGotoWarmWool;
		}

		mSheepAnimationController.PlayAnimation(gotoWarmAnimation);
		mDuration = mSheepAnimationController.GetAnimationDuration(gotoWarmAnimation);
		// The first loop animation starts 0.1 s before the lie-down clip ends. heatUpMinTime is
		// the integer 1 or 2 because the int overload of Random.Range excludes its upper bound.
		timer = mDuration - 0.1f;
		lastHeat = mFlockSheep.heat.value;
		heatUpMinTime = Random.Range(1,3);
	}
	
	protected override void EndState (ISheepState nextState)
	{
		if (mFlockSheep.heat.value > 0)
		{
			if (OnStateSucceded != null)
			{
				OnStateSucceded();
			}
		}
		else
		{
			if (OnStateFailed != null)
			{
				OnStateFailed();
			}
		}

		
		// A following StateWakeUp restores body and sprite itself through EnableSheepParts, so the
		// restore here is skipped.
		if (!(nextState is StateWakeUp))
		{
			if (!mSheepAnimationController.isBaby)
			{
				Transform body = GetSheepPart<SheepPartBody>().transform;
				body.localPosition = Vector3.zero + new Vector3(0, 0, body.localPosition.z);
				WoolOverlays(true);
				mWoolRenderer.sprite = mWoolSpriteProvider.GetSpriteForWoolSize(mCurrentWoolSize);
			}
		}
		
		StateWakeUp stateWakeUp = gameObject.GetComponent<StateWakeUp>();
		if (stateWakeUp != null && mWakeUpCallback != null)
		{
			// StateWakeUp refuses input and shop-item aborts once this callback is attached.
			stateWakeUp.OnWokeUp += mWakeUpCallback;
		}
	}
	
	private void WoolOverlays (bool active)
	{
		SheepPartWoolOverlay[] sheepParts = GetComponentsInChildren<SheepPartWoolOverlay>(true);
		foreach (var sheepPart in sheepParts) 
		{
			sheepPart.gameObject.SetActive(active);
		}
	}

    float timer = 1.0f;
	float lastHeat = -100.0f; // ~ infinity
	float heatUpMinTime = 1.0f;

	void Update () 
	{
        if (HasEnded() || mWoolSizeController == null)
        {
            return;
        }

        bool changedWool = false;
        WoolSizeController.WoolSize newWoolSize = mWoolSizeController.GetWoolSize();
        if (newWoolSize != mCurrentWoolSize)
        {
            changedWool = true;
        }
        mCurrentWoolSize = newWoolSize;

        timer -= Time.deltaTime;
        // A wool size change restarts the loop at once, so the naked or wool variant matches the
        // new size.
        if (timer < 0 || changedWool)
        {
			mIsLying = true;

            float value = Random.value;
            AnimationData anim;
            // Three in four picks play the idle clip and the rest play the default one.
            if (value < 0.75f) 
            {
                anim = (mCurrentWoolSize == WoolSizeController.WoolSize.kSizeNone) ? Animations.FullWarmNakedIdle : Animations.FullWarmWoolIdle;
            }
            else 
            {
                anim = (mCurrentWoolSize == WoolSizeController.WoolSize.kSizeNone) ? Animations.FullWarmNakedDefault : Animations.FullWarmWoolDefault;
            }
            
            mSheepAnimationController.PlayAnimation(anim);
            timer = mSheepAnimationController.GetAnimationDuration(anim);
        }
		
		if (mIsLying) 
		{
			mLieTimer += Time.deltaTime;
			
			float heat = mFlockSheep.heat.value;
			
			if (mLieTimer > heatUpMinTime) 
			{
				// After the minimum lying time, the sheep wakes on positive heat, on heat lower
				// than in the last frame, or on request; lastHeat is updated every lying frame.
				if (heat > 0 || heat < lastHeat || mShouldWakeUp) 
				{
					StateWakeUp wakeupState = gameObject.AddComponent<StateWakeUp>();
					wakeupState.wakeUpAnimation = Animations.FullWarmStandUp;
					mSheepStateMachine.ForceState(wakeupState);
				}
			}
			
			lastHeat = heat;
		}
	}
	
    void LateUpdate () 
	{
		if (HasEnded())
		{
			return;
		}

		if (!mSheepAnimationController.isBaby && mCurrentWoolSize != WoolSizeController.WoolSize.kSizeNone) 
		{
			// Remaining lie-down time is timer plus 0.1, so this fires after about 12 percent of
			// the clip has played, e.g. 0.24 s of a 2 s clip. After the first swap, mPartsDisabled
			// keeps the overlays hidden every frame.
			if (mPartsDisabled || (timer + 0.1f) < (mDuration*0.88f)) 
			{
				// GetComponentInChildren skips inactive objects here, so a hidden left back leg
				// counts as absent.
				if (mIsLying || GetComponentInChildren<SheepPartLegLeftBack>() == null) 
				{
					WoolOverlays(false);
					if (!mPartsDisabled)
					{
						mPartsDisabled = true;
						mWoolRenderer.sprite = mWoolSpriteProvider.GetSleepingSpriteForWoolSize(mCurrentWoolSize);
					}
				}
			}
		}
	}
	
	public void WakeUpWhenReady (StateWakeUp.WokeUp wakeUpCallback) 
	{
		mShouldWakeUp = true;
		
		// A null callback keeps any callback stored earlier.
		if (wakeUpCallback != null)
		{
			mWakeUpCallback = wakeUpCallback;
		}
	}
}
