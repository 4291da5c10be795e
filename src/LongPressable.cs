/*
 * Turns a press held in place into a long-press event: mouse button 0, the first touching finger,
 * or gamepad button A starts tracking, and each update adds that frame's movement and time. Once
 * the hold outlasts Config.LongPressDuration without drifting too far, callbackSuccess fires with
 * the screen position. A ring indicator created in Start follows the pointer and shows progress.
 * Filter components on the same object, an attached Dragable starting a drag, or the static switch
 * can fail a press. Ending the input fires callbackCancel or callbackInputEnd, depending on
 * whether the press triggered, and resets state for the next press.
 */
using UnityEngine;
using System.Collections.Generic;


public class LongPressable : IInputModule
{
	/// <summary>
	/// Receives the pointer's screen position at the moment the press triggered.
	/// </summary>
	public delegate void ActivateDelegate(Vector3 screenPos);
	public delegate void FingerLift();
	public ActivateDelegate callbackSuccess;
	/// <summary>
	/// callbackCancel fires when a press ends or drifts away before triggering; callbackInputEnd
	/// fires when a press that did trigger is lifted.
	/// </summary>
	public FingerLift callbackCancel;
	public FingerLift callbackInputEnd;
	
	/// <summary>
	/// Finger currently tracked; -1 means no touch is tracked, so TouchBegin adopts the next
	/// finger.
	/// </summary>
	private int mTouchId = -1;
	/// <summary>
	/// Seconds held so far; SetDelay can make it negative so the hold takes longer.
	/// </summary>
	private float mTimer;
	/// <summary>
	/// Movement summed since the press began, compared against maxMovementDelta.
	/// </summary>
	private Vector3 mDelta;
	private CooldownMeshGenerator mIndicator;
	private Vector3 mInputLocation;
	private Camera mCamera;
	private float mIndicatorDepth;
	private GameObject mCarrier;
	/// <summary>
	/// Set once callbackSuccess has fired, so it fires only once per press and OnInputEnded picks
	/// the right end callback.
	/// </summary>
	private bool mTriggered = false;
	private float mLastUpdateTime = 0.0f;
	/// <summary>
	/// Per-instance switch set by EnableLongpress; OnInputEnded sets it back to true.
	/// </summary>
	private bool mLongPressAllowed = true;
	/// <summary>
	/// While set, UpdateInput ignores input, so this press can no longer trigger; it is cleared
	/// when the input ends.
	/// </summary>
	private bool mLongPressFailed = false ;
	private	float mScaleFactor;

	private List<ILongPressFilter> mLongPressFilters;

	//if the longpress is moved (by wand tablet) accumulate error, and at this factor the max move delta is increased on the next attempt.
	public float dragToleranceFactorForNextLongPress = 1.0f;

	/// <summary>
	/// Shared by every LongPressable; while false, new presses are failed and WantsToClaim returns
	/// false.
	/// </summary>
	private static bool mLongPressActive = true;
	
	public static void SetLongpressActive(bool active)
	{
		mLongPressActive = active;
	}

	public override bool WantsToClaim()
	{
		return mLongPressAllowed && mLongPressActive;
	}

	private bool ShouldShowLongPressHint()
	{
		return isActiveAndEnabled && !string.IsNullOrEmpty(GetLongPressHint());
	}

	/// <summary>
	/// FlockSheep is checked first, so an object with both components gets the sheep key; neither
	/// gives an empty string, which makes ShouldShowLongPressHint false.
	/// </summary>
	private string GetLongPressHint()
	{
		if(GetComponent<FlockSheep>() != null)
		{
			return "T_GAMEPAD_HINT_LONGPRESS_SHEEP";
		}
		else if(GetComponent<PlaceableObjectData>() != null)
		{
			return "T_GAMEPAD_HINT_LONGPRESS_OBJECT";
		}
		return string.Empty;
	}

	/// <summary>
	/// Replaces base.Start: runs Init, sets the long-press priority and registers with the
	/// dispatcher itself.
	/// </summary>
	protected override void Start()
	{
		Init() ;
		priority = (int)InputPriorities.kPriorityLongpressable;
		AddToInputHandler();
		
		mCamera = GlobalGameObjects.UICamera;
		mIndicatorDepth = -1.0f;
	
		// Collects every component on this object implementing ILongPressFilter; CheckFilters
		// needs all of them to accept a position.
		mLongPressFilters = new List<ILongPressFilter>();
		MonoBehaviour[] mbs = GetComponents<MonoBehaviour>();
		foreach(MonoBehaviour mb in mbs){
			ILongPressFilter lpf= mb as ILongPressFilter;
			if (lpf != null){
				mLongPressFilters.Add(lpf);
			}
		}

		Dragable dragable = GetComponent<Dragable>();
		if(dragable != null)
		{
			// Starting a drag fails the current press through OnDrag.
			dragable.startedDraggingCallback += OnDrag;
		}

		// The indicator is a separate instantiated object on the UI layer, kept hidden until
		// IndicateLongPress shows it.
		GameObject go = GlobalGameObjects.PrefabPreloader.GetPrefab( "Prefabs/prefabLongPress" ) ;

		mCarrier = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
		mCarrier.layer = LayerMask.NameToLayer("UI");
		mIndicator = mCarrier.GetComponent<CooldownMeshGenerator>();
		mIndicator.Init();
		mIndicator.UpdateMesh(0.0f, 0.0f);
		mIndicator.mTurnDirection = CooldownMeshGenerator.TurnDirection.DirectionClockwise;
		mCarrier.SetActive(false);

		HandleCarrierScaling();
	}

	/// <summary>
	/// Cancels the press when dragging starts: timer and trigger reset and the press is failed; no
	/// callback fires here, and the failure holds until the input ends.
	/// </summary>
	private void OnDrag()
	{
		RemoveIndicator();

		mTimer = 0f;
		dragToleranceFactorForNextLongPress = 1.0f;
		mTriggered = false ;
		mLongPressFailed = true ;
	}
	
	public override bool MouseBegin(int mouseBtn)
	{
		// A press only counts if every filter accepts the mouse position and long presses are
		// globally active.
		if(mouseBtn == 0)
			mLongPressFailed =! CheckFilters(Input.mousePosition.x, Input.mousePosition.y) || !mLongPressActive;
		return false;
	}
	
	public override bool TouchBegin(int fingerId)
	{
		// Only one finger is tracked; later fingers are ignored until the tracked one ends. A
		// finger that can't be found fails the press.
		if(mTouchId == -1)
		{
			mTouchId = fingerId;
			Touch t;
			if( Helper.GetTouchByFingerId(fingerId, out t))
			{
				mLongPressFailed =! CheckFilters(t.position.x, t.position.y) || !mLongPressActive;
			}
			else
			{
				mLongPressFailed = true;
			}
		}
		return false;
	}
	
	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp) 
	{
		// Clearing the failure after OnInputEnded lets the next press start fresh.
		if( mTouchId == fingerId)
		{
			OnInputEnded();
			mLongPressFailed = false ;
		}
		return false;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		if(mouseBtn == 0)
		{
			OnInputEnded();
			mLongPressFailed = false ;
		}
		return false;
	}

	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		// Pressing A restarts the press from the cursor position, as gamepad input has no separate
		// begin handling here.
		if( gamePad.GetButtonDown(GamePadButton.kButtonA) )
		{
			mDelta = Vector3.zero;
			mTimer = 0f;
			dragToleranceFactorForNextLongPress = 1.0f;
			mTriggered = false;
			mLongPressFailed =! CheckFilters(gamePad.GetCursorScreenPosition(false).x, gamePad.GetCursorScreenPosition(false).y) || !mLongPressActive;
		}

		// Holding either upper shoulder button fails the press.
		if( gamePad.GetButton(GamePadButton.kButtonLeftShoulderUpper) || gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) )
		{
			mLongPressFailed = true;
		}

		if( gamePad.GetButton(GamePadButton.kButtonA) )
		{
			UpdateInput(movement, gamePad.GetCursorScreenPosition(false).x, gamePad.GetCursorScreenPosition(false).y);
		}

		// Releasing A or pressing B ends the press with the same callbacks as lifting a finger.
		if( gamePad.GetButtonUp(GamePadButton.kButtonA) || gamePad.GetButtonDown(GamePadButton.kButtonB) )
		{
			OnInputEnded();
			mLongPressFailed = false ;
		}

		if(mLongPressFailed)
			RemoveIndicator();
		
		return false;
	}
	
	
	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		if(fingerId == mTouchId) 
		{
			UpdateInput(movement, touch.position.x, touch.position.y);
		}
		return false;
	}
	
	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		// Dont just take the delta here, because if the fingerID differs, I loose deltas (because they're overwritten)
		// It's handled this way also on the touch level, for the very same reason
		if(btnId == 0 && Time.time != mLastUpdateTime) 
		{
			// mLastUpdateTime is set by UpdateInput, so if another input already advanced the
			// press at this Time.time, the mouse update is skipped and movement and time are not
			// counted twice.
			UpdateInput(movement, Input.mousePosition.x, Input.mousePosition.y);
		}
		return false;
	}
	
	private void UpdateInput(Vector3 movement, float screenPosX, float screenPosY)
	{
		if( !mLongPressFailed && mLongPressAllowed && mLongPressActive )
		{
			mLastUpdateTime = Time.time;
			
			mDelta += movement;
			mTimer += Time.deltaTime;
			
			// The UI camera converts the pointer to world space at depth -1, where the indicator
			// is placed.
			mInputLocation = mCamera.ScreenToWorldPoint(new Vector3(screenPosX, screenPosY, mIndicatorDepth));
			
			UpdateIndicator();
		}
	}
	
	private bool CheckFilters(float screenPosX, float screenPosY)
	{
		// Returns true when there are no filters.
		for (int i=0; i<mLongPressFilters.Count; ++i) {
			if(!mLongPressFilters[i].IsValidLongpressLocation(new Vector3(screenPosX, screenPosY)))
			{
				return false;
			}
		}
		return true;
	}
	
	
	/// <summary>
	/// The handler is looked up on this object only; ending the input here also fires the cancel or
	/// end callback.
	/// </summary>
	void OnDisable()
	{
		IInputModuleDispatcher dispatcher = GetComponent<InputHandler>() as IInputModuleDispatcher;
		if(dispatcher != null)
		{
			dispatcher.RemoveInputModule(this);
			OnInputEnded();
		}
	}
	
	void OnEnable()
	{
		// Re-registers with a dispatcher on this object only, matching OnDisable.
		IInputModuleDispatcher dispatcher = GetComponent<InputHandler>() as IInputModuleDispatcher;
		if(dispatcher != null)
		{
			dispatcher.AddInputModule(this);
		}
	}
	
	/// <summary>
	/// Exactly one of the two callbacks can fire, chosen by mTriggered. The reset also re-allows
	/// long presses after EnableLongpress(false) and discards any delay from SetDelay.
	/// </summary>
	private void OnInputEnded()
	{
		if (callbackCancel != null && !mTriggered) 
		{
			callbackCancel();
		}
		if(callbackInputEnd != null && mTriggered)
		{
			callbackInputEnd();
		}
		mDelta = Vector3.zero; 
		mTimer = 0f;
		dragToleranceFactorForNextLongPress = 1.0f;
		mTriggered = false;
		mLongPressAllowed = true;
		mTouchId = -1;
		
		RemoveIndicator();
	}
	
	private void UpdateIndicator()
	{
		if(NotMovedTooMuch())
		{
			// Example: with a 1 s duration and 0.5 s held, pct is 0.5 and the ring keeps filling;
			// past 1.0 the press triggers once.
			float pct = mTimer / Config.LongPressDuration;
			if(pct <= 1.0f) 
			{
				IndicateLongPress(pct);
				HandleCarrierScaling();
				PlaceCarrier(mInputLocation);
			}
			else if(!mTriggered) 
			{
				OnLongPress();
			}
		}
		else
		{
			// Drifting too far cancels the press at once and fails it for the rest of this input.
			if (callbackCancel != null && !mTriggered) 
			{
				callbackCancel();
			}
			mLongPressFailed = true ;
			RemoveIndicator();
		}
	}
	
	private bool NotMovedTooMuch()
	{
		// Squared lengths are compared to avoid a square root. Example: a 1080-pixel screen with
		// densityScale 1 and factor 1 gives 108, so the summed movement must stay shorter than
		// 108.
		float maxMove = maxMovementDelta * dragToleranceFactorForNextLongPress;
		return mDelta.sqrMagnitude < maxMove*maxMove;
	}
	
	public static float maxMovementDelta
	{
		get 
		{ 
			return Screen.height * 0.1f* ScreenData.densityScale;
		}
	}
	
	private void OnLongPress()
	{
		mTriggered = true;
		if (callbackSuccess != null) 
		{
			callbackSuccess( mCamera.WorldToScreenPoint(mInputLocation));
		}
		RemoveIndicator();
	}
	
	private void RemoveIndicator()
	{
		if(mCarrier != null && mCarrier.activeSelf)
		{
			mCarrier.SetActive(false);
		}
	}
	
	private void HandleCarrierScaling()
	{
		// Does nothing while the carrier is hidden.
		if(mCarrier.activeSelf)
		{
			// the indicator has a size of 2cm in diameter
			float indicatorSize = (ScreenData.dpi / 2.54f) * 2;
			// dpi / 2.54 is pixels per centimetre; dividing by pixelHeight and multiplying by the
			// orthographic view height turns pixels into world units. Example: dpi 254 gives 200
			// pixels; with pixelHeight 1000 and orthographicSize 5 that is 2 units.
			float unitSize = indicatorSize / mCamera.pixelHeight * mCamera.orthographicSize * 2;
			
			// Rescales relative to the renderer's current height, so a ring 1 unit tall at scale 1
			// becomes scale 2 for a 2-unit target.
			mScaleFactor = mCarrier.transform.localScale.y * (unitSize / mCarrier.GetComponent<Renderer>().bounds.size.y);
			mCarrier.transform.localScale = new Vector3(mScaleFactor, mScaleFactor, mScaleFactor);
		}
	}
	
	
	private void PlaceCarrier(Vector3 inputLocation)
	{
		if(mCarrier != null)
		{
			mCarrier.transform.position = inputLocation;
		}
	}
	
	private void IndicateLongPress(float percentage)
	{
		float overallPercentage = 0.25f;					//25% of time while nothing happens
		// The threshold is a fraction of the duration. Example: the ring stays hidden for the
		// first quarter of the hold.
		float threshold =  overallPercentage;
		if (percentage < threshold)
			return;
		
		if (!mCarrier.activeSelf)
			mCarrier.SetActive (true);
		
		// Maps the remaining three quarters of the hold onto 0..1. Example: 0.625 becomes 0.5,
		// giving UpdateMesh 0.5 and Clamp01(2.5) = 1; the second value reaches 1 once a fifth of
		// the visible span has passed.
		percentage = (percentage - threshold) / (1.0f - threshold);
		mIndicator.UpdateMesh(1.0f - percentage, Mathf.Clamp01(percentage * 5.0f));
		
		
		// Check if we're flipped
		if (Mathf.Sign(transform.localScale.x) == -1.0f)
		{
			// Mirrors the ring's x scale so its sign follows this object's x scale.
			Vector3 flip = mCarrier.transform.localScale;
			if (flip.x > 0)
			{
				flip.x *= -1;
				mCarrier.transform.localScale = flip;
			}
		}
		else if (Mathf.Sign(transform.localScale.x) == 1.0f)
		{
			Vector3 flip = mCarrier.transform.localScale;
			if (flip.x < 0)
			{
				flip.x *= -1;
				mCarrier.transform.localScale = flip;
			}
		}
	}
	
	/// <summary>
	/// The change lasts only until the current input ends, when OnInputEnded sets it back to true.
	/// </summary>
	public void EnableLongpress(bool enable)
	{
		mLongPressAllowed = enable;
	}
	
	/// <summary>
	/// Sets the delay until the longpress happens
	/// </summary>
	/// <param name="delay"></param>
	public void SetDelay(float delay)
	{
		// A negative timer extends the hold; example: SetDelay(0.5) with a 1 s duration needs 1.5
		// s of holding. Pressing gamepad A or ending an input resets it to zero.
		mTimer = -delay;
	}
}
