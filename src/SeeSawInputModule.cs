/*
 * Connects a see-saw's tap handling and input claiming to its SeeSawController. Start registers
 * with ActivateOnTap and subscribes to the toy-free event, and OnDestroy undoes both. A successful
 * tap is forwarded with its screen position, while the back button or the see-saw becoming free
 * releases every input the shared handler holds.
 */
using UnityEngine;


public class SeeSawInputModule : IInputModule, Highlightable, IActivatableOnTap
{
	private SeeSawController mSeeSaw;
	private ModularInputHandler mInputHandler;

	protected override void Start()
	{
		base.Start();
		
		mInputHandler = GetComponent<ModularInputHandler>();

		mSeeSaw = GetComponent<SeeSawController>();

		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}

		mSeeSaw.OnToyFree += OnSeeSawBecameVacant;
	}

	void OnDestroy()
	{
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
		}

		if (mSeeSaw != null)
		{
			mSeeSaw.OnToyFree -= OnSeeSawBecameVacant;
		}
	}

    public override bool WantsToClaim()
    {
		return true;
    }
	
	private void OnTapped(Vector3 screenPosition)
	{
		// The false argument is passed for every tap this module forwards.
		mSeeSaw.OnTapped(screenPosition, false);
	}

	public int GetHighlightMask()
	{
		return HighlightProperties.HIGHLIGHT_PROPS;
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

	private void  OnSeeSawBecameVacant()
	{
		mInputHandler.ReleaseAllInputs(false);
	}

	#region IActivatebleOnTap

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	/// <summary>
	/// Cleanup passes are not treated as taps.
	/// </summary>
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
