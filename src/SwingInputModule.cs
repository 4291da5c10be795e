/*
 * Connects a swing's taps and gamepad input to its SwingController. Start registers with
 * ActivateOnTap, subscribes to the toy-free event and caches an optional LongPressable. OnDestroy
 * undoes the registration and the subscription, and long press is re-enabled when the swing
 * becomes free. Taps push the swing as a new press, while gamepad input pushes every frame a
 * direction or A is held, marking only the first such frame as new. The back button and the swing
 * becoming free release every claimed input.
 */
using UnityEngine;


public class SwingInputModule : IInputModule, Highlightable, IActivatableOnTap
{
	private SwingController mSwing;
	private ModularInputHandler mInputHandler;
	private LongPressable mLongPressable;

	protected override void Start()
	{
		base.Start();
		
		mInputHandler = GetComponent<ModularInputHandler>();

		mSwing = GetComponent<SwingController>();

		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}

		mSwing.OnToyFree += OnSwingBecameVacant;

        LongPressable lp = GetComponent<LongPressable>();
        if(lp != null)
        {
            mLongPressable = lp;
        }
    }

    void OnDestroy()
    {
        ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
        if(activateOnTap != null)
        {
            activateOnTap.UnregisterActivatable(this);
        }

        if (mSwing != null)
        {
            mSwing.OnToyFree -= OnSwingBecameVacant;
        }
    }

    public override bool WantsToClaim()
    {
        return true;
    }
	
	private void OnTapped(Vector3 screenPosition)
	{
        // The screen position is ignored; a tap always counts as a new push.
        mSwing.OnTapped(true);
	}

    /// <summary>
    /// True until the first frame of a held gamepad push has been sent, then false until input
    /// returns to neutral.
    /// </summary>
    private bool newControllerInput = true;

    public int GetHighlightMask()
    {
        return HighlightProperties.HIGHLIGHT_PROPS;
    }

    public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        base.GamePadUpdate(gamePad, movement);
        // Holding A where the swing cannot be used from this position turns long press off;
        // OnSwingBecameVacant turns it back on.
        if(gamePad.GetButton(GamePadButton.kButtonA) && !mSwing.CanBeUsed(transform.position) && mLongPressable != null)
        {
            mLongPressable.EnableLongpress(false);
        }
        // Opposing inputs cancel: stick left (-1) with A held (+1) sums to zero, which counts as
        // neutral and re-arms newControllerInput.
        int sign = System.Math.Sign(gamePad.GetAxis(GamePadAxis.kAxisDPadX) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX));
        sign += gamePad.GetButton(GamePadButton.kButtonA) ? 1 : 0;
        if (sign != 0)
        {
            mSwing.OnTapped(newControllerInput);
            if (newControllerInput) newControllerInput = false;
        }
        else
        {
            newControllerInput = true;
        }
        return false;
    }

    #region Back Button 
    public override void OnBackButtonPressed ()
	{
		mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
		// The gamepad cursor is cleared only when a pad is claimed; -1 means none is.
		int index = mInputHandler.GetClaimedGamepadIndex();
		if (index != -1)
		{
			GamePadController.GetGamePad(index).SetCursorOver(null);
		}
		mInputHandler.ReleaseAllInputs(false);
	}
    #endregion

	private void  OnSwingBecameVacant()
	{
        if (mLongPressable != null)
        {
            mLongPressable.EnableLongpress(true);
        }
		mInputHandler.ReleaseAllInputs (false);
    }

    #region IActivatebleOnTap

    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        return false;
    }

    public bool OnTapSuccess (Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (!justCleanUp)
        {
            OnTapped(screenPosition);
        }
        return false;
    }

    public int GetPriority ()
    {
        return 0;
    }

    public bool ReceiveHitEvents ()
    {
        return false;
    }
    #endregion
}
