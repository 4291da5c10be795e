/*
 * Drives gamepad navigation over a UI built from child button, slider and toggle handlers.
 * Activate takes over each active pad, records which handler owned it so ReleaseInputs can hand it
 * back, saves each pad's cursor position and highlights a default handler. GamePadUpdate turns
 * D-pad or left-stick input into one move per repeat window, picking the next handler by direction
 * and distance, and the A button hits the highlighted one. The highlight is four corner sprites
 * under a carrier object parented to the UI camera; UpdateCursorHighlight keeps it on the current
 * handler every frame and wobbles it while a pad is claimed. Mouse or touch input releases the pad
 * and rebuilds a hidden highlight, and ReleaseInputs undoes Activate and restores the cursor
 * positions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GamepadUIBaseInputHandler : InputHandler
{
	/// <summary>
	/// Selectable handlers found by FindInputHandlers; both navigation and the fallback default
	/// draw only from this array.
	/// </summary>
	protected InputHandler[] mInputHandlers;
	protected InputHandler mHighlightedInputHandler;
	/// <summary>
	/// Set after a directional move and cleared by GamePadUpdate, so a held direction moves once
	/// per repeat window rather than every frame.
	/// </summary>
	protected bool mAlreadyMoved = false;
	protected float mTimeSinceLastMove = 0f;
	/// <summary>
	/// Index of the pad that made the last move; only that pad releasing both axes re-arms movement
	/// early.
	/// </summary>
	protected int mLastMovedGamePadIndex = -1;
	/// <summary>
	/// Cursor position per pad index, saved once in Activate and restored by ReleaseInputs.
	/// </summary>
	public Dictionary<int, Vector2> cursorScreenPositions;
	SpriteRenderer[] mHighlightCursorParts;
	protected GameObject mHighLightCursorCarrier;
	public InputHandler defaultInputHandler = null;
	Coroutine mCursorWobbleCoroutine;
	
	/// <summary>
	/// For each pad index, the handler that owned the pad before this one took it; ReleaseInputs
	/// gives inputs back to these. It is created in Start, so Activate must run after Start.
	/// </summary>
	protected Dictionary<int, InputHandler> mGamePadIndexToInitialClaimee;

	protected override void Start ()
	{
		base.Start ();
		mGamePadIndexToInitialClaimee = new Dictionary<int, InputHandler> ();
		gameObject.layer = LayerMask.NameToLayer ("UI");
	}

	public void Activate ()
	{
		GlobalGameObjects.InputMaster.ClaimInputHandler (this);
		SetupHighlighting ();
		if (cursorScreenPositions == null) {
			cursorScreenPositions = new Dictionary<int, Vector2> ();
			// Only pads 0 and 1 are covered. For a pad held by the shop handler, the position the
			// shop HUD stored before opening is used instead of the pad's current cursor position.
			for (int i = 0; i < 2; i++) {
				var gamePad = GamePadController.GetGamePad (i);
				if (gamePad.GetClaimee () is ShopGamePadInputHandler)
					cursorScreenPositions.Add (gamePad.GetIndex (), (Vector2)GlobalGameObjects.ShopHud.cursorScreenPositionBeforeOpeningShop [gamePad.GetIndex ()]);
				else
					cursorScreenPositions.Add (gamePad.GetIndex (), (Vector2)gamePad.GetCursorScreenPosition (true));
			}
		}

		for (int i = 0; i < 2; i++) {
			var gamepad = GamePadController.GetGamePad (i);
			// Pads that become active later are taken over by OnGamePadBecameActive; ReleaseInputs
			// removes this subscription.
			gamepad.becomeActiveCallback += this.OnGamePadBecameActive;		
		}


		
		foreach (GamePad gamePad in GamePadController.GetActiveGamePads ()) {
			if (gamePad.IsClaimed ()) {
				InputHandler initialClaimee = gamePad.GetClaimee ();
				// When the current owner is another instance of this class, that instance's
				// recorded owner is used, so nested menus chain back to the handler that held the
				// pad first and releasing returns the pad there rather than to the intermediate
				// menu.
				if (gamePad.GetClaimee () is GamepadUIBaseInputHandler
				    && (gamePad.GetClaimee () as GamepadUIBaseInputHandler).mGamePadIndexToInitialClaimee.ContainsKey (gamePad.GetIndex ()))
					initialClaimee = (gamePad.GetClaimee () as GamepadUIBaseInputHandler).mGamePadIndexToInitialClaimee [gamePad.GetIndex ()];
				// Add throws on a duplicate index, so ReleaseInputs must have cleared this map
				// before Activate runs again.
				mGamePadIndexToInitialClaimee.Add (gamePad.GetIndex (), initialClaimee);
				gamePad.GetClaimee ().GiveInputsToHandler (this);
			} else {
				// ClaimControllerInput also highlights defaultInputHandler, which may still be
				// null here; HighlightInputHandler ignores null.
				ClaimControllerInput (gamePad.GetIndex ());
			}
		}

		if (mClaimedControllerInput.Count > 0) {
			FindInputHandlers ();
			// Without an explicit default, the first handler found is used.
			if (defaultInputHandler == null && mInputHandlers.Length > 0) {
				defaultInputHandler = mInputHandlers [0];
			}
			HighlightInputHandler (defaultInputHandler);
		}

	}

	public void FindInputHandlers ()
	{
		// Keeps children, inactive ones included, whose own GameObject also carries a
		// ButtonInputHandler, SliderInputHandler or ToggleInputHandler; the gameObject comparison
		// drops matches found only on deeper children.
		mInputHandlers = GetComponentsInChildren<InputHandler> (true)
			.Where (x =>
		        x.GetComponentsInChildren<ButtonInputHandler> (true)
			.Where (y =>
		                y.gameObject == x.gameObject).ToArray ().Length > 0
				|| x.GetComponentsInChildren<SliderInputHandler> (true)
			.Where (y =>
		                y.gameObject == x.gameObject).ToArray ().Length > 0
				|| x.GetComponentsInChildren<ToggleInputHandler> (true)
			.Where (y =>
		                y.gameObject == x.gameObject).ToArray ().Length > 0).ToArray ();
	}

	/// <summary>
	/// Mouse use hands the pad back and replaces the carrier with a fresh one whose corners sit off
	/// view, so the highlight stays hidden until a pad highlights again.
	/// </summary>
	protected override void MouseBegin (int mouseBtn) {
		base.MouseBegin(mouseBtn);
		int index = GetClaimedGamepadIndex();
		if (index >= 0) {
			ReleaseControllerInput(index);
		}
		if (mCursorWobbleCoroutine != null)
			StopCoroutine(mCursorWobbleCoroutine);
		// Destroy takes effect at end of frame, but assigning the new carrier in SetupHighlighting
		// already ends the old carrier's UpdateCursorHighlight loop.
		Destroy (mHighLightCursorCarrier);
		SetupHighlighting ();
	}

	/// <summary>
	/// Same handover as MouseBegin, triggered by touch.
	/// </summary>
	protected override void TouchBegin(int fingerId){
		base.TouchBegin(fingerId);
		int index = GetClaimedGamepadIndex();
		if (index >= 0) {
			ReleaseControllerInput(index);
		}
		if (mCursorWobbleCoroutine != null)
			StopCoroutine(mCursorWobbleCoroutine);
		Destroy (mHighLightCursorCarrier);
		SetupHighlighting ();
	}

	public override void ClaimControllerInput(int number){
		base.ClaimControllerInput(number);
		// Highlighting right after a claim makes the cursor appear without waiting for movement.
		HighlightInputHandler(defaultInputHandler);
	}

	/// <summary>
	/// Unlike Activate, an existing entry is overwritten with the pad's current owner rather than
	/// following a chain of owners.
	/// </summary>
	protected virtual void OnGamePadBecameActive(){

		for (int i = 0; i < 2; i++) {
			var gamePad = GamePadController.GetGamePad (i);
			if (gamePad.IsActive () && !gamePad.IsClaimedBy (this)) {
				if (gamePad.GetClaimee () != null) {					
					if (mGamePadIndexToInitialClaimee.ContainsKey (i))
						mGamePadIndexToInitialClaimee [i] = gamePad.GetClaimee ();
					else
						mGamePadIndexToInitialClaimee.Add (i, gamePad.GetClaimee ());
					gamePad.GetClaimee ().GiveInputsToHandler (this);
				} else {
					ClaimControllerInput (gamePad.GetIndex ());
				}
			}
		}

		// Handlers are looked up here if Activate found no claimed pad; a Popup on the same object
		// may name the default, otherwise the first handler is used, which expects the array to be
		// non-empty.
		if (mInputHandlers == null) {			
			FindInputHandlers();
			Popup popup = GetComponent<Popup>();
			if(popup!=null){
				defaultInputHandler = popup.GetDefaultInputHandler();
			}
			if(defaultInputHandler == null){
				defaultInputHandler = mInputHandlers[0];
			}
		}
		HighlightInputHandler(defaultInputHandler);
	}

	protected override void OnDestroy(){
		if(!Config.applicationHasQuit)
			ReleaseInputs ();
	}

	public void ReleaseInputs ()
	{
		// Stops both the highlight loop and the wobble; DestroyImmediate removes the carrier at
		// once rather than at end of frame.
		StopAllCoroutines ();

		DestroyImmediate (mHighLightCursorCarrier);
		mCursorWobbleCoroutine = null;
	
		
		foreach (GamePad gamePad in GamePadController.GetActiveGamePads()) {
			// Each active pad goes back to the handler that owned it before Activate, but only
			// when the pad has a cursor input handler; anything still held afterwards is released
			// by ReleaseAllInputs.
			if (mGamePadIndexToInitialClaimee.Keys.Contains (gamePad.GetIndex ()) && gamePad.GetCursorInputHandler () != null) {
				GiveInputsToHandler (mGamePadIndexToInitialClaimee [gamePad.GetIndex ()]);
			}
		}							
		ReleaseAllInputs (false);
		// Cleared so a later Activate can add the same indices again.
		mGamePadIndexToInitialClaimee.Clear ();

		if (GlobalGameObjects.InputMaster != null)
			GlobalGameObjects.InputMaster.ReleaseClaimedInput (this);

		for (int i = 0; i < 2; i++) {
			var gamePad = GamePadController.GetGamePad (i);
			gamePad.becomeActiveCallback -= this.OnGamePadBecameActive;		
			// Pads without a saved position get the screen centre; Screen.width / 2 is integer
			// division, so a width of 1921 gives 960.
			if (cursorScreenPositions.Keys.Contains (gamePad.GetIndex ()))
				gamePad.SetCursorScreenPosition (cursorScreenPositions [gamePad.GetIndex ()], true);
			else
				gamePad.SetCursorScreenPosition (new Vector2 (Screen.width / 2, Screen.height / 2), true);
		}
	}

	public override void GiveInputsToHandler (InputHandler handler)
	{
		base.GiveInputsToHandler (handler);
		// Handing inputs to the shop copies the saved cursor positions into its HUD, which
		// Activate reads back when it later takes a pad from the shop.
		var shopGPIH = handler as ShopGamePadInputHandler;
		if(shopGPIH != null)		
			foreach(int padIndex in cursorScreenPositions.Keys){
				shopGPIH.GetShopHud().cursorScreenPositionBeforeOpeningShop[padIndex] = cursorScreenPositions[padIndex];
			}
	}

	protected void SetupHighlighting () {
		mHighLightCursorCarrier = new GameObject ("cursorCarrier");

		mHighLightCursorCarrier.transform.parent = GlobalGameObjects.UICamera.transform;
		mHighLightCursorCarrier.layer = LayerMask.NameToLayer ("UI");        

		mHighLightCursorCarrier.transform.localPosition = Vector3.zero;
		mHighLightCursorCarrier.transform.localScale = Vector3.one;

		mHighlightCursorParts = new SpriteRenderer[4];

		// This coroutine runs until the carrier is destroyed or replaced, so only the newest
		// carrier's loop keeps running.
		StartCoroutine (UpdateCursorHighlight ());
		

		// StartCoroutine runs UpdateCursorHighlight only up to its first yield, which comes before
		// it touches the parts, so filling the array after starting it is fine.
		for (int i = 0; i < 4; i++) {
			GameObject arrowCarrier = new GameObject ("arrowCarrier");
			// Each part is named by its index and sits under its own arrowCarrier at the carrier's
			// origin; AdjustHighlightingForSize later moves the parts to the corners.
			mHighlightCursorParts [i] = new GameObject (i.ToString ()).AddComponent<SpriteRenderer> ();
			// Sprite i of HighlightFrames goes to part i.
			mHighlightCursorParts [i].sprite = PopupConfiguration.HighlightFrames () [i];
			mHighlightCursorParts [i].gameObject.layer = LayerMask.NameToLayer ("UI");
            
			mHighlightCursorParts [i].gameObject.transform.parent = arrowCarrier.transform;
			mHighlightCursorParts [i].transform.localScale = Vector3.one * 0.2f;
			mHighlightCursorParts [i].transform.localPosition = Vector3.one * 100f; //Take out of Viewfield, to be brought back on screen once a Button containing this Highlight is highlighted
            
			arrowCarrier.transform.parent = mHighLightCursorCarrier.transform;
			arrowCarrier.transform.localPosition = Vector3.zero;
		}
	}

	protected void AdjustHighlightingForSize (Vector2 size) {
		//set positions of arrows
		mHighlightCursorParts [0].transform.localPosition = new Vector3 (-size.x / 2, size.y / 2, -0.1f);
		mHighlightCursorParts [1].transform.localPosition = new Vector3 (size.x / 2, size.y / 2, -0.1f);
		mHighlightCursorParts [2].transform.localPosition = new Vector3 (-size.x / 2, -size.y / 2, -0.1f);
		mHighlightCursorParts [3].transform.localPosition = new Vector3 (size.x / 2, -size.y / 2, -0.1f);
	}

	protected virtual void OnDirectionalInput(float x ,float y) {
		// Nothing moves for zero input, after a move until GamePadUpdate re-arms it, or when there
		// are no handlers.
		if ((x == 0 && y == 0) || mAlreadyMoved || mInputHandlers.Length == 0)
			return;

		// If no handler qualifies, the highlight stays put and mAlreadyMoved stays false, so the
		// next frame tries again.
		InputHandler nextHandler = GetInputHandlerWithGamepadInput(x,y);

		if ( nextHandler != null ){
			HighlightInputHandler(nextHandler);
			mAlreadyMoved = true;
		}
	}

	protected InputHandler GetInputHandlerWithGamepadInput (float x, float y) {
		//the plan:
		//iterate through all inputHandlers, take the one that yields the highest "preference"
		//preference is given to an ih that is closeby and in the direction of the joystickorDPadinput
		float maxPreference = 0;
		InputHandler bestInputHandler = null;
		// With nothing highlighted, distances are measured from the world origin.
		Vector3 currentHandlerCenter = (mHighlightedInputHandler != null ? mHighlightedInputHandler.GetComponent<Collider>().bounds.center : Vector3.zero);
		foreach (InputHandler gPInputHandler in mInputHandlers) {
			if (gPInputHandler == null
			    || gPInputHandler.isActiveAndEnabled == false
			    || !gPInputHandler.offerToGamepad) //disabled ones or ones not offered to the gamepad cannot be selected
				continue;

			// The Vector3 to Vector2 conversion drops z, so depth plays no part.
			Vector2 diffVector2 = gPInputHandler.GetComponent<Collider>().bounds.center - currentHandlerCenter;
			float preference = Vector2.Dot(new Vector2(x, y).normalized, diffVector2.normalized); //preference is highest when full x or y is given and inputhandler lies exactly on the x or y axis
			// Example with input (1, 0) from (0, 0): a handler at (2, 0) scores 1 squared over 2 =
			// 0.5, and one at (1, 1) scores 0.707 squared over 1.414 ≈ 0.354, so the straight one
			// wins. The 0.1 cutoff rejects handlers more than about 84 degrees off the input.
			if (preference > 0.1f && diffVector2.sqrMagnitude != 0.0f) { //inputHandler should lie roughly in the input direction, inputHandler should not be at same position
				preference *= preference; //when componentes are full y or x, we want to prefer diagonal IHs for half of a component over vertical lone and full IHs
				preference = preference / diffVector2.magnitude; //when diagonal, the longer vector should get penalized              
				// On a tie, the handler that came first in mInputHandlers is kept.
				if (preference > maxPreference) {
					maxPreference = preference;
					bestInputHandler = gPInputHandler;
				}
            
			}
             
		}
		return bestInputHandler;
	}

	public virtual void HighlightInputHandler (InputHandler ih) {
		// At least one active pad is required, so with none the highlight stays where it was.
		if (ih != null && ih.isActiveAndEnabled && GamePadController.GetActiveGamePads ().Count > 0) {
			// Rebuilds the carrier if it was destroyed, for example by ReleaseInputs.
			if (mHighLightCursorCarrier == null) {
				SetupHighlighting ();
			}

			// size goes to AdjustHighlightingForSize as a Vector2, dropping z.
			Vector3 size = ih.GetHighlightedSize ();
			Vector3 b = ih.GetHighlightedPosition ();

			AdjustHighlightingForSize (size);
			mHighLightCursorCarrier.transform.position = b;
			mHighLightCursorCarrier.transform.localScale = Vector3.one;


			mHighLightCursorCarrier.transform.rotation = ih.transform.rotation; //orient highlition according to ih

			mHighlightedInputHandler = ih;
		}
	}

	/// <summary>
	/// Loops only while the carrier captured at start is still current, so replacing or destroying
	/// the carrier ends it. At each end of frame it re-highlights the current handler so the
	/// corners follow it if it moves, and it starts the wobble once a pad is claimed.
	/// </summary>
	public IEnumerator UpdateCursorHighlight () {
		GameObject carrier = mHighLightCursorCarrier;
		while (carrier != null && carrier == mHighLightCursorCarrier) {

			yield return new WaitForEndOfFrame ();
			if (mHighlightedInputHandler != null) {
				HighlightInputHandler (mHighlightedInputHandler);
			}
			if (mCursorWobbleCoroutine == null && GetClaimedGamepadIndex () >= 0) {
				// Direction's values pick parts 1, 2, 3 and 0, in that order.
				var arrows = new SpriteRenderer[] {
					mHighlightCursorParts [(int)Direction.right],
					mHighlightCursorParts [(int)Direction.up],
					mHighlightCursorParts [(int)Direction.down],
					mHighlightCursorParts [(int)Direction.left]
				};
				mCursorWobbleCoroutine = StartCoroutine (CursorInputHandler.Wobble (arrows,true));
			}
		}
	}
	protected override void GamePadUpdate(GamePad gamePad, Vector3 movement){
		base.GamePadUpdate(gamePad,movement);

		// A move does not reset this timer; only the re-arm below does, so the first repeat can
		// come sooner than 0.3 seconds after a move.
		mTimeSinceLastMove += RealTimesystem.RealDeltaTime;		
		float maxAbsVal, maxAbsValup;
		float inputDPadX = gamePad.GetAxis(GamePadAxis.kAxisDPadX);
		float inputDPadY = gamePad.GetAxis(GamePadAxis.kAxisDPadY);
		float inputStickX = gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX);
		float inputStickY = gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY);


		// Per axis, the larger of D-pad and stick wins. For example, D-pad X 0 and stick X -0.6
		// give maxAbsVal 0.6, which differs from |0|, so -0.6 is passed on. On equal magnitude the
		// D-pad value is used.
		maxAbsVal = Mathf.Max (Mathf.Abs (inputDPadX), Mathf.Abs (inputStickX));
		maxAbsValup = Mathf.Max (Mathf.Abs (inputDPadY), Mathf.Abs (inputStickY));

		// Holding a direction repeats the move once more than 0.3 seconds have passed, and the pad
		// that moved last releasing both axes re-arms it at once.
		if ((maxAbsVal == 0 && maxAbsValup == 0 && gamePad.GetIndex () == mLastMovedGamePadIndex) || mTimeSinceLastMove > 0.3f) {
			mAlreadyMoved = false;
			mTimeSinceLastMove = 0;
		}
		if (!mAlreadyMoved) {		
			OnDirectionalInput(maxAbsVal == Mathf.Abs(inputDPadX) ? inputDPadX : inputStickX, maxAbsValup == Mathf.Abs(inputDPadY) ? inputDPadY : inputStickY);
			if (mAlreadyMoved)
				mLastMovedGamePadIndex = gamePad.GetIndex ();
		}
		// The pad's index is passed so the handler knows which pad pressed A.
		if (gamePad.GetButtonDown(GamePadButton.kButtonA) && mHighlightedInputHandler != null) {
			mHighlightedInputHandler.HitControllerInput(gamePad.GetIndex());
		}
	}

	protected override bool AllowScreenshot ()
	{
		return false;
	}

	public override bool WantsToClaim(){
		return true;
	}

	/// <summary>
	/// The values 0 to 3 index mHighlightCursorParts in UpdateCursorHighlight.
	/// </summary>
	protected enum Direction {
		left,
		right,
		up,
		down
	}
}
