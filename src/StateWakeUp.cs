/*
 * Plays a wake-up animation and ends the state itself after the clip length minus 0.1 s, keeping
 * the wool overlays active every frame in the meantime. EnableSheepParts restores an adult's body
 * position, main wool sprite and colour at both start and end. Reaching the end of the timer
 * reports success and passes the sheep's InputHandler to any OnWokeUp subscribers; ending earlier
 * reports failure.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateWakeUp")]
public class StateWakeUp : ISheepState
{
    public delegate void WokeUp(InputHandler handler);
    /// <summary>
    /// Subscribers are called once the wake-up finishes on time; having any subscriber also blocks
    /// input and shop-item aborts.
    /// </summary>
    public WokeUp OnWokeUp;

	public AnimationData wakeUpAnimation = Animations.FullWakeUp;

    private float mDuration = 0;
    private float mTimer = 0;
		
	// -------------------------------------------------------- CAN_BE_ABORTED
		
	public override bool CanBeAborted (AbortType abortType)
	{
        // Interruptible only by input or shop item, and only while no OnWokeUp subscriber is
        // waiting; forced and state aborts are refused.
        return (abortType == AbortType.kAbortByInput || abortType == AbortType.kAbortByShopItem) && OnWokeUp == null;
	}
		
		
	// -------------------------------------------------- SET_ENERGY_FACTOR
	protected override void SetEnergyFactor () 
	{
        mFlockSheep.energyFactor = 0.0f;
    }
	

	// -------------------------------------------------- BEGIN_STATE	
	protected override void BeginState (ISheepState previousState)
	{
		mSheepAnimationController.PlayAnimation(wakeUpAnimation);
		mDuration = mSheepAnimationController.GetAnimationDuration(wakeUpAnimation) - 0.1f;
		mTimer = mDuration;
		
		EnableSheepParts();
	}

	// -------------------------------------------------- END_STATE
	protected override void EndState (ISheepState nextState)
	{
		EnableSheepParts();
		WoolOverlays(true);
		
		if (mTimer <= 0) 
		{
			if (OnStateSucceded != null)
			{
				OnStateSucceded();
			}

            if (OnWokeUp != null)
            {
                OnWokeUp(GetComponent<InputHandler>());
            }
		}
		else 
		{
			if (OnStateFailed != null)
			{
				OnStateFailed();
			}
		}
	}
	
	// ---------------------------------------------------- LATE_UPDATE
	void LateUpdate () 
	{
		if (HasEnded())
		{
			return;
		}
		
		mTimer -= Time.deltaTime;
		
		WoolOverlays(true);
		
		if (mTimer <= 0)
		{	
            // The state machine is fetched from this GameObject when the field is still unset.
            if (mSheepStateMachine == null)
            {
                mSheepStateMachine = GetComponent<SheepStateMachine>();
            }
			mSheepStateMachine.EndState();
		}
	}
	
	// ------------------------------------------------ ENABLE_SHEEP_PARTS
	private void EnableSheepParts ()
	{
		if (!mSheepAnimationController.isBaby) 
		{
			WoolSizeController woolSizeController = GetComponent<WoolSizeController>();
			
			// Naked sheep keep their body and sprite. With wool, the body is recentred on x and y
			// while keeping its depth, and the first main wool part gets the awake sprite for the
			// current size.
			if (woolSizeController.GetWoolSize() > 0) 
			{
				Transform body = GetSheepPart<SheepPartBody>().transform;
				body.localPosition = new Vector3(0, 0, body.localPosition.z);
				
				SheepWoolPart[] sheepWoolParts = GetComponentsInChildren<SheepWoolPart>();
				for (int i = 0; i < sheepWoolParts.Length; i++) 
				{
					if (sheepWoolParts[i].woolPart == WoolSizeController.WoolPart.kPartWoolMain) 
					{
						SpriteRenderer renderer = sheepWoolParts[i].GetComponent<SpriteRenderer>();
						renderer.sprite = GlobalGameObjects.WoolSpriteProvider.GetSpriteForWoolSize(woolSizeController.GetWoolSize());
						break;
					}
				}
			}
			
			GetComponent<ColorizableSheep>().UpdateColor(true);
		}
	}
	
	// ------------------------------------------------- WOOL_OVERLAYS
	private void WoolOverlays (bool active)
	{
		SheepPartWoolOverlay[] sheepParts = GetComponentsInChildren<SheepPartWoolOverlay>(true);
		foreach (var sheepPart in sheepParts) 
		{
			sheepPart.gameObject.SetActive(active);
		}
	}
}
