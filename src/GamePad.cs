/*
 * Wraps one InControl device slot, chosen by index, as a player gamepad with its own on-screen
 * cursor. Button and axis queries read InputManager.Devices at that index and return neutral
 * values when the slot is empty. A query that detects input marks the pad active and resets its
 * idle timer. Activation is mirrored into GamePadController's active list and into the cursor's
 * highlight requests, and deactivation clears the hovered handler. Claiming routes focus through
 * the cursor handler and InputMaster, and each claim or hover change rebuilds the on-screen button
 * hints from attributes on the focused handler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class GamePad
{
	public delegate void BecomeActiveCallback();
	public delegate void BecomeInactiveCallback();

	/// <summary>
	/// Position in InControl.InputManager.Devices that every query reads; each query first checks
	/// the device count against it, so an empty slot yields zero or false instead of an index
	/// error.
	/// </summary>
	private int mIndex = -1;
	/// <summary>
	/// Claim flag stored apart from the claiming handler; GamePadController reads it to decide
	/// whether the pad may time out.
	/// </summary>
	private bool mClaimed = false;
	private bool mActive = false;
	private bool mBlockCursorPosition = false;
	private CursorInputHandler mCursorHandler = null;
	private Dictionary<GamePadButton, string> mButtonToString = new Dictionary<GamePadButton, string>();
	private Dictionary<GamePadAxis, string> mAxisToString = new Dictionary<GamePadAxis, string>();

	/// <summary>
	/// Handler currently under the cursor; when set it takes precedence over the claimee in
	/// choosing which button hints are shown.
	/// </summary>
	private InputHandler mCursorOver = null;

	public BecomeActiveCallback becomeActiveCallback = null;
	public BecomeInactiveCallback becomeInactiveCallback = null;

    /// <summary>
    /// Seconds accumulated since the last detected input, compared with
    /// GamePadController.TIME_TO_INACTIVITY in UpdateLastInputTime.
    /// </summary>
    private float mLastInputTime = 0.0f;
    private bool mIsOccupied = false;

	/// <summary>
	/// Each pad creates its own GameObject carrying a CursorInputHandler and passes itself to it.
	/// The index is assigned first because the identifier tables embed it in their names.
	/// </summary>
	public GamePad(int index)
	{
		mIndex = index;

		InitButtonIdentifier();
		InitAxisIdentifier();

		GameObject cursorObject = new GameObject();
		mCursorHandler = cursorObject.AddComponent<CursorInputHandler>();
		mCursorHandler.Init(this);
	}

	public bool IsClaimed()
	{
		return mClaimed;
	}

	public bool IsActive()
	{
		return mActive;
	}

	public bool IsOccupied()
	{
		return mIsOccupied;
	}

	public void SetIsOccupied(bool val)
	{
		mIsOccupied = val;
	}

	/// <summary>
	/// Stores the flag, passes the handler to the cursor and to InputMaster, then refreshes hints
	/// to match the new focus. The flag and the handler are set separately, so callers must keep
	/// them consistent; GetClaimee reports whatever the cursor handler recorded.
	/// </summary>
	public void SetIsClaimed(bool claimed, InputHandler ih = null)
	{
		mClaimed = claimed;
		mCursorHandler.SetIsClaimed(ih);

        GlobalGameObjects.InputMaster.ClaimInputHandler(ih);
		UpdateGamePadHints();
	}

	public InputHandler GetClaimee()
	{
		return mCursorHandler.ClaimedBy;
	}

	/// <summary>
	/// Repeated calls with the same value return early, so the callbacks, list updates and
	/// highlight changes below run once per transition. Any change resets the idle timer and shows
	/// or hides the cursor.
	/// </summary>
	public void SetIsActive(bool active)
	{
		if (active == mActive)
		{
			return;
		}

		mActive = active;
		mCursorHandler.SetIsVisible(active, false);
        mLastInputTime = 0.0f;

        // On activation the pad joins the controller's active list before the callback runs, so
        // the callback already sees it there.
        if (active)
		{
			GamePadController.AddActiveGamePad(this);

			if (becomeActiveCallback != null)
			{
				becomeActiveCallback();
			}

			//Add on an extra highlight requester if the cursor is the claimer
			if (GetClaimee() == mCursorHandler)
			{
				GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(mCursorHandler);
			}
		}
		else
		{
			// On deactivation the callback runs while the pad is still in the active list, and the
			// cursor's highlight request is withdrawn regardless of who holds the claim.
			if (becomeInactiveCallback != null)
			{
				becomeInactiveCallback();
			}

			GamePadController.RemoveActiveGamePad(this);

			GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(mCursorHandler);
		}

		// Clearing the hovered handler also rebuilds the hints, so an inactive pad stops showing
		// hints for what its cursor was over.
		if (!active)
		{
			SetCursorOver(null);
		}
	}

	public int GetIndex()
	{
		return mIndex;
	}

	public bool IsCursorBlocked()
	{
		return mBlockCursorPosition;
	}

	/// <summary>
	/// Blocking withdraws the cursor's highlight request; unblocking restores it unless the claimee
	/// is a GamepadUIBaseInputHandler.
	/// </summary>
	public void SetCursorBlocked(bool blocked)
	{
		mBlockCursorPosition = blocked;

		if (mBlockCursorPosition) 
		{
			GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(mCursorHandler);
		}
        else if (GetClaimee() == null || !(GetClaimee() is GamepadUIBaseInputHandler))
        {
			GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(mCursorHandler);
		}
	}

	public InputHandler GetCursorOver()
	{
		return mCursorOver;
	}

	public CursorInputHandler GetCursorInputHandler()
	{
		return mCursorHandler;
	}

	/// <summary>
	/// Resets the timer on any held button, then adds this frame's Time.deltaTime, so right after a
	/// press the value is one frame's time rather than zero. Returns true once more than
	/// TIME_TO_INACTIVITY (5 s) has passed; at a steady 60 fps that takes about 300 frames with no
	/// button held. Stick motion resets the timer only when GetAxis is called.
	/// </summary>
	public bool UpdateLastInputTime()
	{
		if (GetAnyButtonPressed())
		{
			mLastInputTime = 0.0f;
		}

		mLastInputTime += Time.deltaTime;

		return mLastInputTime > GamePadController.TIME_TO_INACTIVITY;
	}

	/// <summary>
	/// Records the hovered handler and rebuilds the hints, because UpdateGamePadHints prefers the
	/// hovered handler over the claimee.
	/// </summary>
	public void SetCursorOver(InputHandler handler)
	{
		mCursorOver = handler;
		UpdateGamePadHints();
	}

	/// <summary>
	/// True when the button's value is above zero and InControl flags it as changed since its last
	/// update, which is the press edge. A detected press activates the pad and resets the idle
	/// timer.
	/// </summary>
	public bool GetButtonDown(GamePadButton button)
	{
        bool pressed = InControl.InputManager.Devices.Count > mIndex && 
			GamePadButtonToDevice(button) > 0 && GamePadButtonToDeviceNow(button);

        if (pressed)
        {
            SetIsActive(true);
            mLastInputTime = 0.0f;
        }

        return pressed;
	}

	/// <summary>
	/// Returns the mapped control's current value through InControl's conversion of a control to
	/// float. Select and Start map to no control and return 0, so they never read as pressed; empty
	/// slots also give 0.
	/// </summary>
	private float GamePadButtonToDevice(GamePadButton button)
	{
		if (InControl.InputManager.Devices.Count > mIndex)
		{
			switch (button)
			{
			case GamePadButton.kButtonA:
				return InControl.InputManager.Devices[mIndex].Action1;
			case GamePadButton.kButtonB:
				return InControl.InputManager.Devices[mIndex].Action2;
			case GamePadButton.kButtonX:
				return InControl.InputManager.Devices[mIndex].Action4;
			case GamePadButton.kButtonY:
				return InControl.InputManager.Devices[mIndex].Action3;
			case GamePadButton.kButtonRightShoulderUpper:
				return InControl.InputManager.Devices[mIndex].RightBumper;
			case GamePadButton.kButtonLeftShoulderUpper:
				return InControl.InputManager.Devices[mIndex].LeftBumper;
			case GamePadButton.kButtonSelect: return 0;
			case GamePadButton.kButtonStart: return 0;
			case GamePadButton.kButtonPushAnalogRight: return InControl.InputManager.Devices[mIndex].RightStickButton;
			case GamePadButton.kButtonPushAnalogLeft: return InControl.InputManager.Devices[mIndex].LeftStickButton;
			}
		}

		return 0;
	}

	/// <summary>
	/// Same mapping as GamePadButtonToDevice but returns InControl's HasChanged flag; GetButtonDown
	/// and GetButtonUp combine the two to detect edges.
	/// </summary>
	private bool GamePadButtonToDeviceNow(GamePadButton button)
	{
		if (InControl.InputManager.Devices.Count > mIndex)
		{
			switch (button)
			{
			case GamePadButton.kButtonA:
				return InControl.InputManager.Devices[mIndex].Action1.HasChanged;
			case GamePadButton.kButtonB:
				return InControl.InputManager.Devices[mIndex].Action2.HasChanged;
			case GamePadButton.kButtonX:
				return InControl.InputManager.Devices[mIndex].Action4.HasChanged;
			case GamePadButton.kButtonY:
				return InControl.InputManager.Devices[mIndex].Action3.HasChanged;
			case GamePadButton.kButtonRightShoulderUpper:
				return InControl.InputManager.Devices[mIndex].RightBumper.HasChanged;
			case GamePadButton.kButtonLeftShoulderUpper:
				return InControl.InputManager.Devices[mIndex].LeftBumper.HasChanged;
			case GamePadButton.kButtonSelect: return false;
			case GamePadButton.kButtonStart: return false;
			case GamePadButton.kButtonPushAnalogRight: return InControl.InputManager.Devices[mIndex].RightStickButton.HasChanged;
			case GamePadButton.kButtonPushAnalogLeft: return InControl.InputManager.Devices[mIndex].LeftStickButton.HasChanged;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the InControl device name, or an empty string when no device occupies this slot.
	/// </summary>
	public string GetName()
	{
		if (InControl.InputManager.Devices.Count > mIndex)
		{
			return InControl.InputManager.Devices[mIndex].Name;
		}

		return string.Empty;
	}

	/// <summary>
	/// Release edge: the value is zero and it changed since the last InControl update. An empty
	/// slot gives a false change flag, so it never reports a release.
	/// </summary>
	public bool GetButtonUp(GamePadButton button)
	{
        bool pressed = GamePadButtonToDevice(button) == 0 && GamePadButtonToDeviceNow(button);

        if (pressed)
        {
            SetIsActive(true);
            mLastInputTime = 0.0f;
        }

        return pressed;
	}

	/// <summary>
	/// Level check, true on every update in which the value is above zero. It marks the pad active
	/// on each held frame, which keeps the idle timer from growing.
	/// </summary>
	public bool GetButton(GamePadButton button)
	{
		bool isSet = GamePadButtonToDevice(button) > 0;

		if (isSet)
		{
			SetIsActive(true);
            mLastInputTime = 0.0f;
		}

		return isSet;
    }

	/// <summary>
	/// Polls the buttons in a fixed order and stops at the first held one. Each GetButton call
	/// already activates the pad, so GamePadController's activation of an idle pad happens here
	/// first.
	/// </summary>
	public bool GetAnyButtonPressed()
	{
		if (GetButton(GamePadButton.kButtonA))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		if (GetButton(GamePadButton.kButtonB))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		if (GetButton(GamePadButton.kButtonX))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		if (GetButton(GamePadButton.kButtonY))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		if (GetButton(GamePadButton.kButtonLeftShoulderUpper))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		if (GetButton(GamePadButton.kButtonRightShoulderUpper))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		if (GetButton(GamePadButton.kButtonStart))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		if (GetButton(GamePadButton.kButtonPushAnalogLeft))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		if (GetButton(GamePadButton.kButtonPushAnalogRight))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		if (GetButton(GamePadButton.kButtonSelect))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		if (GetButton(GamePadButton.kButtonStart))
		{
			mLastInputTime = 0.0f;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reports motion on either stick or the D-pad by comparing each vector with Vector2.zero;
	/// unlike GetAxis it neither activates the pad nor resets the timer.
	/// </summary>
	public bool GetAnyAxisMoved()
	{
        if(InControl.InputManager.Devices.Count-1 >= mIndex)
        {
            if(InControl.InputManager.Devices[mIndex].LeftStickVector == Vector2.zero &&
                InControl.InputManager.Devices[mIndex].RightStickVector == Vector2.zero &&
                InControl.InputManager.Devices[mIndex].DPadVector == Vector2.zero)
            {
                return false;
            }
            return true;
        }
        
		return false;
    }

	/// <summary>
	/// Empty slots return 0. Sticks and triggers read the control's Value while the D-pad axes use
	/// the control's float conversion. Any non-zero reading resets the timer and activates the pad.
	/// </summary>
	public float GetAxis(GamePadAxis axis)
	{
		if (InControl.InputManager.Devices.Count < mIndex+1)
		{
			return 0.0f;
		}

		float value = 0.0f;

		switch (axis)
		{
		case GamePadAxis.kAxisRightAnalogX:
			value = InControl.InputManager.Devices[mIndex].RightStickX.Value;
			break;
		case GamePadAxis.kAxisRightAnalogY:
			value = InControl.InputManager.Devices[mIndex].RightStickY.Value;
			break;
		case GamePadAxis.kAxisDPadX:
			value = InControl.InputManager.Devices[mIndex].DPadX;
			break;
		case GamePadAxis.kAxisDPadY:
			value = InControl.InputManager.Devices[mIndex].DPadY;
			break;
		case GamePadAxis.kAxisLeftAnalogX:
			value = InControl.InputManager.Devices[mIndex].LeftStickX.Value;
			break;
		case GamePadAxis.kAxisLeftAnalogY:
			value = InControl.InputManager.Devices[mIndex].LeftStickY.Value;
			break;
		case GamePadAxis.kAxisShoulderLeft:
			value = InControl.InputManager.Devices[mIndex].LeftTrigger.Value;
			break;
		case GamePadAxis.kAxisShoulderRight:
			value = InControl.InputManager.Devices[mIndex].RightTrigger.Value;
			break;
		}

		if (value != 0.0f)
		{
			mLastInputTime = 0.0f;
			SetIsActive(true);
		}

		return value;
    }

	/// <summary>
	/// While the shop HUD is on screen and not moving, returns the shop's highlighted element
	/// position in place of the cursor; onlyCursorPosition forces the cursor's own position.
	/// GamePadController casts its collection ray from this result.
	/// </summary>
	public Vector3 GetCursorScreenPosition(bool onlyCursorPosition = false)
	{
		if (GlobalGameObjects.ShopHud.IsShopOnScreen() && !GlobalGameObjects.ShopHud.IsShopMoving() && !onlyCursorPosition)
		{
			return GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition();
        }
        return mCursorHandler.GetScreenPosition();
    }

	public void SetCursorScreenPosition(Vector2 screenPos, bool instant = false)
	{
		mCursorHandler.SetScreenPosition(screenPos, instant);
	}

	public bool IsClaimedBy(InputHandler handler)
	{
		return mCursorHandler.ClaimedBy == handler;
	}

	/// <summary>
	/// Builds names that embed the pad index, e.g. index 1 gives "Controller1ButtonBottom" for A.
	/// Dictionary.Add throws on a repeated key, so each button may be listed only once.
	/// </summary>
	private void InitButtonIdentifier ()
	{
		string prefix = "Controller" + mIndex;

		mButtonToString.Add(GamePadButton.kButtonA, prefix + "ButtonBottom");
		mButtonToString.Add(GamePadButton.kButtonB, prefix + "ButtonRight");
		mButtonToString.Add(GamePadButton.kButtonX, prefix + "ButtonLeft");
		mButtonToString.Add(GamePadButton.kButtonY, prefix + "ButtonTop");
		mButtonToString.Add(GamePadButton.kButtonLeftShoulderUpper, prefix + "Button4");
		mButtonToString.Add(GamePadButton.kButtonRightShoulderUpper, prefix + "Button5");
		mButtonToString.Add(GamePadButton.kButtonPushAnalogLeft, prefix + "Button8");
		mButtonToString.Add(GamePadButton.kButtonPushAnalogRight, prefix + "Button9");
		mButtonToString.Add(GamePadButton.kButtonSelect, prefix + "Button6");
		mButtonToString.Add(GamePadButton.kButtonStart, prefix + "Button7");
    }

	/// <summary>
	/// Same scheme for axes, e.g. index 0 gives "Controller0AxisLeftX" for the left stick's X axis.
	/// </summary>
	private void InitAxisIdentifier()
	{
		string prefix = "Controller" + mIndex;

		mAxisToString.Add(GamePadAxis.kAxisDPadX, prefix + "AxisDPadX");
		mAxisToString.Add(GamePadAxis.kAxisDPadY, prefix + "AxisDPadY");
		mAxisToString.Add(GamePadAxis.kAxisLeftAnalogX, prefix + "AxisLeftX");
		mAxisToString.Add(GamePadAxis.kAxisLeftAnalogY, prefix + "AxisLeftY");
		mAxisToString.Add(GamePadAxis.kAxisRightAnalogX, prefix + "AxisRightX");
		mAxisToString.Add(GamePadAxis.kAxisRightAnalogY, prefix + "AxisRightY");
		mAxisToString.Add(GamePadAxis.kAxisShoulderLeft, prefix + "ShoulderBottomLeft");
		mAxisToString.Add(GamePadAxis.kAxisShoulderRight, prefix + "ShoulderBottomRight");
	}

	/// <summary>
	/// Public entry to the same hint rebuild that claim and hover changes trigger.
	/// </summary>
	public void ForceHintUpdate()
    {
		UpdateGamePadHints();
	}

	/// <summary>
	/// Picks the hovered handler, else the claimee, gathers the RegisterButtonCombination
	/// attributes on its runtime type (inherited ones too, via GetCustomAttributes(true)) and keeps
	/// those CheckIfButtonCombiAllowed accepts. With neither handler the hints are cleared with an
	/// empty array and a null owner.
	/// </summary>
	public void UpdateGamePadHints()
	{
		InputHandler handledHandler = (mCursorOver != null) ? mCursorOver : GetClaimee();

		if (handledHandler != null)
		{
			List<RegisterButtonCombination> currentAttributes = handledHandler.GetType ().GetCustomAttributes (true).OfType<RegisterButtonCombination> ()
				.Where(x => RegisterButtonCombination.CheckIfButtonCombiAllowed(x, handledHandler)).ToList();

			// A handler that dispatches to modules adds each module's allowed attributes, checked
			// against the module rather than the handler; GamePadHints receives the handler's
			// entries first, then the modules' in dispatch order.
			IInputModuleDispatcher dispatcher = handledHandler as IInputModuleDispatcher;

			if (dispatcher != null)
			{
				// retrieve the attributes of modules
				foreach (var module in dispatcher.GetModules())
                {
					currentAttributes.AddRange(module.GetType().GetCustomAttributes(true).OfType<RegisterButtonCombination>()
						.Where(x => RegisterButtonCombination.CheckIfButtonCombiAllowed(x, module)));         
				}
			}
			
			GlobalGameObjects.GamePadHints.SetHints(currentAttributes.ToArray(), handledHandler);
		}
		else
		{
			GlobalGameObjects.GamePadHints.SetHints(new RegisterButtonCombination[0], null);
		}
	}
}
