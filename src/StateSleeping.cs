/*
 * Keeps a sheep asleep. It plays a go-to-sleep clip, then loops random sleeping clips while energy
 * refills at two units per second and the flock's decreasing values are paused. For adult sheep
 * with wool, LateUpdate hides the wool overlays and swaps the main wool sprite to a sleeping one,
 * and EndState restores both unless the next state is StateWakeUp. Update adds and forces a
 * StateWakeUp once energy passes a day-dependent threshold, once WakeUpWhenReady was called, or
 * once the sheep is no longer grounded. A callback passed to WakeUpWhenReady is attached to that
 * state's OnWokeUp in EndState.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// State for the sleeping sheep.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateSleeping")]
public class StateSleeping : ISheepState
{
	protected WoolSizeController mWoolSizeController;
	protected SpriteRenderer mWoolRenderer;
	protected WoolSpriteProvider mWoolSpriteProvider;
	
	private WoolSizeController.WoolSize mCurrentWoolSize;
	private float timer = 1;
	private bool mShouldWakeUp;
	private StateWakeUp.WokeUp mWakeUpCallback;
	
	private bool mIsAsleep;
	private float mAsleepTimer;
	private float mDuration;
	private bool mPartsDisabled;
	
	private float mSoundTimer;
	private SheepSoundController mSound;
	private SheepMover mMover;
	
	/// <summary>
	/// Returns true if the state can be aborted in general.
	/// </summary>
	public override bool CanBeAborted(AbortType abortType)
	{
		// Forced, input and shop-item aborts end the sleep; aborts by other states are refused.
		if (abortType == AbortType.kAbortForced)
		{
			return true;
		}
		return abortType == AbortType.kAbortByInput || abortType == AbortType.kAbortByShopItem;
	}
	
	public override bool AllowThoughtBubble()
	{
		return false;
	}
	
	protected override void SetEnergyFactor()
	{
		mFlockSheep.energyFactor = 0.0f;
	}
	
	/// <summary>
	/// Overrides the begin state function.
	/// </summary>
	protected override void BeginState(ISheepState previousState)
	{
		mSound = GetComponent<SheepSoundController>();
		
		if (!mSheepAnimationController.isBaby)
		{
			var woolParts = GetComponentsInChildren<SheepWoolPart>(true);
			// Single throws unless exactly one child part is the main wool part.
			var woolPart = woolParts.Where(x => x.woolPart == WoolSizeController.WoolPart.kPartWoolMain).Single();
			mWoolRenderer = woolPart.gameObject.GetComponent<SpriteRenderer>();
		}

		mMover = GetComponent<SheepMover>();
		mWoolSizeController = GetComponent<WoolSizeController>();
		mWoolSpriteProvider = GlobalGameObjects.WoolSpriteProvider;
		mCurrentWoolSize = mWoolSizeController.GetWoolSize();
		
		if (mWoolSizeController.GetWoolSize() == WoolSizeController.WoolSize.kSizeNone)
		{
			mSheepAnimationController.PlayAnimation(Animations.FullGotoSleepNaked);
			mDuration = mSheepAnimationController.GetAnimationDuration(Animations.FullGotoSleepNaked);
		}
		else
		{
			mSheepAnimationController.PlayAnimation(Animations.FullGotoSleepWool);
			mDuration = mSheepAnimationController.GetAnimationDuration(Animations.FullGotoSleepWool);
		}
		
		mSoundTimer = 0f;
		
		// Starting 0.1 s before the go-to-sleep clip ends lets Update switch to a sleeping loop
		// just before that clip finishes.
		timer = mDuration-0.1f;
		mFlockSheep.StopDecreasingValues();
	}
	
	/// <summary>
	/// Overrides the end state function.
	/// </summary>
	protected override void EndState(ISheepState nextState)
	{
		// Sleep counts as succeeded whenever any energy remains, however the state ended.
		if (mFlockSheep.energy.value > 0.0f)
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

		if (!(nextState is StateWakeUp) && !mSheepAnimationController.isBaby)
		{
			Transform partBody = GetSheepPart<SheepPartBody>().transform;
			partBody.localPosition = Vector3.zero + new Vector3(0, 0, partBody.localPosition.z);
			
			WoolOverlays(true);
			mWoolRenderer.sprite = mWoolSpriteProvider.GetSpriteForWoolSize(mCurrentWoolSize);
		}
		
		mFlockSheep.StartDecreasingValues();
		
		GetComponent<ItemEffectController>().StopItemEffect();
		
		StateWakeUp wakeUpState = base.gameObject.GetComponent<StateWakeUp>();
		if (wakeUpState != null && mWakeUpCallback != null)
		{
			wakeUpState.OnWokeUp += mWakeUpCallback;
		}
	}
	
	private void WoolOverlays(bool active)
	{
		SheepPartWoolOverlay[] woolOverlays = GetComponentsInChildren<SheepPartWoolOverlay>(true);
		foreach (SheepPartWoolOverlay part in woolOverlays) 
		{
			part.gameObject.SetActive(active);
		}
	}
	
	/// <summary>
	/// Update each frame.
	/// </summary>
	private void Update()
	{
		if (HasEnded() || mWoolSizeController == null)
			return;
		
		bool forceUpdate = false;
		WoolSizeController.WoolSize currentWoolSize = mWoolSizeController.GetWoolSize();
		// A wool size change during sleep forces an immediate reselection, so the loop matches the
		// naked or woolly look.
		if( currentWoolSize != mCurrentWoolSize )
			forceUpdate = true;
		
		mCurrentWoolSize = currentWoolSize;
		
		timer -= Time.deltaTime;
		if(timer < 0 || forceUpdate)
		{
			if( !mIsAsleep ) 
			{
				// The zzz effect is picked by facing, from the sign of localScale.x, and played
				// only on the first switch into a sleeping loop. Babies use a smaller offset.
				string particleName = transform.localScale.x > 0 ? "fx_zzz_left" : "fx_zzz_right";
				if (mSheepAnimationController.isBaby)
				{
					GetComponent<ItemEffectController>().PlayItemEffect(particleName, new Vector3(-0.4f, 0.25f, 0.0f), true);
				}
				else
				{
					GetComponent<ItemEffectController>().PlayItemEffect(particleName, new Vector3(-1f, 0.5f, 0.0f), true);
				}
			}
			mIsAsleep = true;
			var rnd = Random.value;
			
			AnimationData anim;
			// About one loop in three is the idle variant and the rest are the default one. timer
			// is then set to that clip's length.
			if(rnd < 0.33f)
			{
				anim = mCurrentWoolSize == WoolSizeController.WoolSize.kSizeNone ? Animations.FullSleepingNakedIdle : Animations.FullSleepingWoolIdle;
			}
			else
			{
				anim = mCurrentWoolSize == WoolSizeController.WoolSize.kSizeNone ? Animations.FullSleepingNakedDefault : Animations.FullSleepingWoolDefault;
			}
			mSheepAnimationController.PlayAnimation(anim);
			
			timer = mSheepAnimationController.GetAnimationDuration(anim);
		}
		
		mFlockSheep.energy.value += 2.0f * Time.deltaTime;
		
		if (mIsAsleep)
		{
			mAsleepTimer += Time.deltaTime;
			
			mSoundTimer -= Time.deltaTime;
			// mSoundTimer starts at zero, so the first sleeping sound plays as soon as the sheep
			// is asleep, then again every 4 to 8 seconds.
			if (mSoundTimer <= 0.0f)
			{
				PlaySleepingSound();
			}
		}
		
		// The energy threshold falls as DayController.dayTimeValue rises: 0.5 gives 25 and 1 gives
		// 0. A wake-up request waits until 0.25 s of actual sleep have passed.
		if ((mFlockSheep.energy.value > 50.0f - 50.0f * DayController.dayTimeValue || (mAsleepTimer > 0.25f && mShouldWakeUp)) || !mMover.isGrounded)
		{
			StateWakeUp wakeUpState = base.gameObject.AddComponent<StateWakeUp>();
			mSheepStateMachine.ForceState(wakeUpState);
		}
	}
	
	private void PlaySleepingSound()
	{
		mSoundTimer = Random.Range(4.0f,8.0f);
		mSound.PlaySound(SheepSoundController.SheepSoundType.kSleeping);
	}
	
	private void LateUpdate()
	{
		if (HasEnded())
			return;
		
		if (!mSheepAnimationController.isBaby && mCurrentWoolSize != WoolSizeController.WoolSize.kSizeNone)
		{
			// The sprite swap starts once 12% of the go-to-sleep clip has run, since timer + 0.1
			// starts at mDuration; for a 2 s clip that is after 0.24 s. mPartsDisabled keeps this
			// branch open after timer is reset for the sleeping loops.
			if (mPartsDisabled || timer + 0.1f < mDuration * 0.88f)
			{
				if (mIsAsleep || GetComponentInChildren<SheepPartLegLeftBack>() == null) 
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
	
	public void WakeUpWhenReady(StateWakeUp.WokeUp wakeUpCallback)
	{
		mShouldWakeUp = true;
		// A null callback keeps whatever callback an earlier call stored.
		if (wakeUpCallback != null)
		{
			mWakeUpCallback = wakeUpCallback;
		}
	}
}
