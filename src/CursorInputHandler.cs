/*
 * Drives one on-screen cursor from one gamepad. Init binds the pad, hooks its activate and
 * deactivate callbacks, places the instance under a shared "GamePad_Cursors" object on the UI
 * camera and spawns the cursor prefab. Each LateUpdate adds the stick movement stored by
 * GamePadUpdate to a clamped screen position, or snaps it to the handler the cursor is locked on,
 * and moves the display there. Coroutines animate four corner arrows: they pulse while
 * highlighting, spread around a locked handler, fade in and out, and wobble. An optional
 * CursorInteractModule, set through SetInteractModule, changes what the A and X buttons, the back
 * button and the highlight mask do.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/CursorInputHandler")]
public class CursorInputHandler : InputHandler, IBackButtonReceiver, IHighlightRequester
{
    /// <summary>
    /// Starts true so that the SetIsVisible(false, true) call at the end of Init gets past its
    /// early return and really hides the cursor.
    /// </summary>
    protected bool mIsVisible = true;
    protected GamePad mGamePad;

    private const float DEFAULT_DISTANCE = 1f;

    /// <summary>
    /// Stick movement stored by GamePadUpdate. LateUpdate consumes it and resets it to zero, so
    /// each movement is applied once.
    /// </summary>
    private Vector2 mCursorDirection;
    /// <summary>
    /// Cursor position in screen pixels, kept within [0, Screen.width] x [0, Screen.height].
    /// </summary>
    private Vector2 mScreenPosition;

    private GameObject mCursorDisplay;
    /// <summary>
    /// Alpha shared by the instant path of SetIsVisible and by FadeCursor, so a new fade continues
    /// from the current value.
    /// </summary>
    private float mCurrentCursorAlpha;

    private Camera mUiCamera;

    protected CursorInteractModule mCursorInteractModule;

    /// <summary>
    /// Static, so every cursor instance shares one parent object. The first Init creates it under
    /// the UI camera.
    /// </summary>
    private static GameObject CursorParent = null;

    private InputHandler _claimedBy;
    /// <summary>
    /// The setter shows the open interact module only while the cursor is unclaimed or claimed by
    /// itself. It hides the module, without destroying it, while another handler holds the claim.
    /// </summary>
    public InputHandler ClaimedBy
    {
        get { return _claimedBy; }
        set
        {
            _claimedBy = value;
            this.SetInteractModuleActive(value == null || value == this);
        }
    }
    /// <summary>
    /// Seconds that something has been highlighted while an interact module is open. It resets to 0
    /// when nothing is highlighted.
    /// </summary>
    private float mHighlightedTime;
    /// <summary>
    /// Extra outward spread of the corner arrows in local units. UpdateCursorAnimation keeps it
    /// between 0 and 1.
    /// </summary>
    private float mCursorArrowOffset;

    protected override void OnDestroy()
    {
        // Unregistering is skipped entirely once Config.applicationHasQuit is set.
        if (!Config.applicationHasQuit)
        {
            // Depending on the destroy order this might not be set anymore
            if (GlobalGameObjects.InputMaster != null)
                GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);

            ObjectHighlightHandler ohh = GlobalGameObjects.ObjectHighlightHandler;
            if (ohh != null)
                ohh.RemoveHighlightRequester(this);
        }
    }
    public override bool WantsToClaim()
    {
        // Never getting deactivated instead the InputHandler are checking if the gamepad is active
        return true;
    }

    public GameObject GetCursorGameObject()
    {
        return this.mCursorDisplay;
    }

    public GamePad GetGamePad()
    {
        return this.mGamePad;
    }

    /// <summary>
    /// Reverses OnGamePadBecameActive: input is released, the display is hidden and the cursor
    /// stops requesting highlights. An open module is closed through SetInteractModule(null), which
    /// runs its abortCallback and destroys it, and the shop is moved back on screen.
    /// </summary>
    protected void OnGamePadBecameInactive()
    {
        this.ReleaseAllInputs(false);

        this.mCursorDisplay.SetActive(false);

        // deactivate the cursor in the highlight handler
        GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);

        // close the interact module if there is one
        if (this.mCursorInteractModule != null)
        {
            this.SetInteractModule(null);
            GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
        }
    }

    /// <summary>
    /// Claims the pad's own index, shows the display and starts requesting highlights again.
    /// </summary>
    protected void OnGamePadBecameActive()
    {
        this.ClaimControllerInput(this.mGamePad.GetIndex());

        this.mCursorDisplay.SetActive(true);

        // activate the cursor in the highlight handler
        GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
    }

    /// <summary>
    /// Must run before the cursor is used. LateUpdate, SetScreenPosition and SetIsVisible all rely
    /// on mGamePad, mUiCamera and mCursorDisplay set here, so the prefab is instantiated before the
    /// closing SetIsVisible call.
    /// </summary>
    public void Init(GamePad gamePad)
    {
        this.mUiCamera = GlobalGameObjects.UICamera;
        this.mGamePad = gamePad;
        gamePad.becomeActiveCallback += this.OnGamePadBecameActive;
        gamePad.becomeInactiveCallback += this.OnGamePadBecameInactive;

        // Init the screen pos
        this.mScreenPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);

        // init the hirachy
        if (CursorParent == null)
        {
            CursorParent = new GameObject("GamePad_Cursors");
            CursorParent.transform.parent = this.mUiCamera.transform;
        }
        this.transform.parent = CursorParent.transform;
        // The name uses the one-based pad index padded to two digits. Index 0 gives "Cursor_01"
        // and index 11 gives "Cursor_12".
        this.transform.name = String.Format("Cursor_{0:00}", this.mGamePad.GetIndex() + 1);

        // create the mouse cursor gameobject
        GameObject tempMouseCursor = (GameObject)Instantiate(GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/GamepadCursor"), Vector3.zero, Quaternion.identity);

        // init the mouse and the hirachy
        tempMouseCursor.transform.parent = this.transform;
        tempMouseCursor.transform.localPosition = Vector3.zero;
        this.mCursorDisplay = tempMouseCursor;

        // Both coroutines loop forever for the life of the component. The wobble is started with
        // shouldBeTimeIndependent false, so it advances with Time.deltaTime.
        this.StartCoroutine(this.UpdateCursorAnimation());

        // Wobble effect
        this.StartCoroutine(CursorInputHandler.Wobble(tempMouseCursor.GetComponentsInChildren<SpriteRenderer>(true), false));

        // hide cursor
        this.SetIsVisible(false, true);
    }

    public override Camera GetReferenceCamera()
    {
        return GlobalGameObjects.UICamera;
    }

    /// <summary>
    /// Changes the offset only while an interact module is open. Otherwise mCursorArrowOffset keeps
    /// its last value.
    /// </summary>
    protected virtual IEnumerator UpdateCursorAnimation()
    {
        while (true)
        {
            if (this.mCursorInteractModule != null)
            {
                InputHandler highlightedInput = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);
                if (highlightedInput != null)
                {
                    this.mHighlightedTime += Time.deltaTime;

                    // Movement
                    float pulsesPerSecond = 2f;
                    float distance = 0.5f;
                    // Gives one full pulse per second between 0 and 1. At 0.25 s, sin(0.5π) = 1
                    // and the offset is 1. At 0.75 s, sin(1.5π) = -1 and the offset is 0.
                    this.mCursorArrowOffset = distance + Mathf.Sin(this.mHighlightedTime * pulsesPerSecond * Mathf.PI) * distance;
                }
                else
                {
                    // Reset
                    this.mCursorArrowOffset = 0;
                    this.mHighlightedTime = 0;
                }
            }
            // Runs once per frame, after rendering.
            yield return new WaitForEndOfFrame();
        }
    }

    protected override void GamePadEnd(int index)
    {
        base.GamePadEnd(index);

        GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
    }

    /// <summary>
    /// Stores the movement for LateUpdate instead of moving here, so position is applied once per
    /// frame after all input.
    /// </summary>
    protected override void GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        base.GamePadUpdate(gamePad, movement);

        this.mCursorDirection = (Vector2)movement;

        // A triggers the module only while the pad is claimed.
        if (this.mCursorInteractModule != null && gamePad.IsClaimed() && this.mGamePad.GetButtonDown(GamePadButton.kButtonA))
        {
            this.mCursorInteractModule.OnTriggered();
        }

        // X only acts while a module is open. OnBackButtonPressed closes it and also unregisters
        // the back-button receiver.
        if (gamePad.GetButtonDown(GamePadButton.kButtonX) && this.mCursorInteractModule != null)
        {
            // Close the interact module
            this.OnBackButtonPressed();

            // In some cases the GamePadHandler still tries to forward the arrow keys which results in an unwanted movemnet of object in the shophud. So lets cancel this.
            GlobalGameObjects.ShopHud.GetGamePadInputHandler().IgnoreInputForTheRestOfTheFrame();
        }
    }

    // Do only controller like input
    protected override void UpdateTouches()
    {
        // Do Nothing
    }

    protected override void UpdateMouse()
    {
        // Do Nothing
    }

    /// <summary>
    /// Example: a position of (100, 100) plus a direction of (5, -3) gives (105, 97). That is then
    /// clamped, or replaced by a lock target.
    /// </summary>
    protected override void LateUpdate()
    {
        if (this.mGamePad != null && this.mGamePad.IsActive())
        {
            // If we are not claimed yet. Claim
            if (!this.mGamePad.IsClaimed())
                this.ClaimControllerInput(this.mGamePad.GetIndex());

            this.mScreenPosition += this.mCursorDirection;
            // Example: (-10, 50) clamps to (0, 50).
            this.mScreenPosition = this.mScreenPosition.Clamp(0f, Screen.width, 0f, Screen.height);

            // Default case
            InputHandler lockedCursor = this.mGamePad.GetCursorOver();

            // if we are the locked cursor ignore it
            if (lockedCursor == null)
                lockedCursor = this.ClaimedBy == this ? null : this.ClaimedBy;


            if (lockedCursor != null)
            {
                // The handler from GetCursorOver takes precedence over ClaimedBy. The lock point
                // is the handler's position plus its averageColliderCenter, projected through that
                // handler's own reference camera.
                mScreenPosition = lockedCursor.GetReferenceCamera().WorldToScreenPoint(lockedCursor.transform.position + lockedCursor.averageColliderCenter);
            }

            this.SetScreenPosition(this.mScreenPosition);

            // Without this reset, a frame with no GamePadUpdate would repeat the last movement.
            this.mCursorDirection = Vector2.zero;
        }
    }

    /// <summary>
    /// Converts the screen point to world space through the UI camera at depth 0.1 and clamps it
    /// into screen bounds. With instant, the four arrows snap to their target corners instead of
    /// waiting for the lerp in UpdateCursorPosition.
    /// </summary>
    public void SetScreenPosition(Vector2 screenPos, bool instant = false)
    {
        this.mScreenPosition = screenPos;
        if (this.mCursorDisplay != null)
        {
            this.mCursorDisplay.transform.position = this.ClampInScreenBounds(this.GetReferenceCamera().ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0.1f)), true, true);

            if (instant)
            {
                // update lerp
                SpriteRenderer[] cursorArrows = mCursorDisplay.GetComponentsInChildren<SpriteRenderer>();
                // Corners sit at ±(1 + offset). With an offset of 0.5, the upper-right arrow goes
                // to (1.5, 1.5).
                Vector3 targetUpperRightArrowPos = new Vector3(1 + this.mCursorArrowOffset, 1 + this.mCursorArrowOffset, 0.005f);
                Vector3 targetLowerLeftArrowPos = new Vector3(-1 - this.mCursorArrowOffset, -1 - this.mCursorArrowOffset, 0.005f);
                Vector3 targetLowerRightArrowPos = new Vector3(1 + this.mCursorArrowOffset, -1 - this.mCursorArrowOffset, 0.005f);
                Vector3 targetUpperLeftArrowPos = new Vector3(-1 - this.mCursorArrowOffset, 1 + this.mCursorArrowOffset, 0.005f);

                // The renderers are assumed to be in the order upper right, lower left, lower
                // right, upper left. Fewer than four renderers leaves the arrows untouched.
                if (cursorArrows.Length > 3)
                {
                    cursorArrows[0].transform.localPosition = targetUpperRightArrowPos;
                    cursorArrows[1].transform.localPosition = targetLowerLeftArrowPos;
                    cursorArrows[2].transform.localPosition = targetLowerRightArrowPos;
                    cursorArrows[3].transform.localPosition = targetUpperLeftArrowPos;
                }
            }
        }
    }

    public Vector2 GetScreenPosition()
    {
        return this.mScreenPosition;
    }

    /// <summary>
    /// Does nothing if the state does not change. That also stops UpdateCursorPosition from being
    /// started twice.
    /// </summary>
    public void SetIsVisible(bool visible, bool instant = false)
    {
        if (visible == this.mIsVisible) return;

        this.mIsVisible = visible;
        // Unity's StopCoroutine(string) only stops coroutines started by name, which is why
        // FadeCursor and UpdateCursorPosition are started with strings.
        StopCoroutine("FadeCursor");

        if (instant)
        {
            SpriteRenderer[] cursorArrows = this.mCursorDisplay.GetComponentsInChildren<SpriteRenderer>();
            Color clr = Color.white;
            clr.a = this.mIsVisible ? 1f : 0f;
            this.mCurrentCursorAlpha = clr.a;
            foreach (SpriteRenderer mCursorArrow in cursorArrows)
                mCursorArrow.color = clr;
        }
        else
        {
            this.StartCoroutine("FadeCursor");
        }

        if (this.mIsVisible)
        {
            this.StartCoroutine("UpdateCursorPosition");
        }
        else
        {
            this.StopCoroutine("UpdateCursorPosition");
        }
    }

    /// <summary>
    /// Marks the pad occupied whenever a module is set. A replaced module gets its abortCallback
    /// and is destroyed immediately. The cursor registers as a back-button receiver only when there
    /// was no previous module. Clearing the module here does not unregister it; OnBackButtonPressed
    /// does that itself.
    /// </summary>
    public void SetInteractModule(CursorInteractModule cim)
    {
        CursorInteractModule prevModule = this.mCursorInteractModule;
        this.mCursorInteractModule = cim;
        this.mGamePad.SetIsOccupied(this.mCursorInteractModule != null);

        if (prevModule != null)
        {
            if (prevModule.abortCallback != null)
                prevModule.abortCallback();

            DestroyImmediate(prevModule.gameObject);
        }
        else
            GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
    }

    /// <summary>
    /// Only toggles the active state of the module's GameObject. The reference is kept, so the
    /// module reappears once the claim returns to null or this.
    /// </summary>
    private void SetInteractModuleActive(bool value)
    {
        // Do the same as in SetInteractModule but only hide it
        if (this.mCursorInteractModule != null)
        {
            this.mCursorInteractModule.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Called with the handler that now holds the claim. A claimant on the "UI" layer hides the
    /// cursor at once. Any other claimant shows it, unless the state is Transition. A claim by
    /// another handler also stops highlighting, while a null or self claim restores highlighting
    /// when the pad is active.
    /// </summary>
    public void SetIsClaimed(InputHandler ih)
    {
        this.ClaimedBy = ih;

        // Check if the object is in the background (for instance shop hud icons on the resource area or the settings panel)
        if (ih != null)
        {
            // If in background hide the cursor
            if (ih.gameObject.layer == LayerMask.NameToLayer("UI"))
                SetIsVisible(false, true);
            else
            {
                // unhide the cursor if the state is not transition (this will , in case of switching between game and creator, not instant but within a few frames)
                if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Transition)
                    SetIsVisible(true, true);
            }
        }

        // This sheep was already locked don't modify the cursor
        // except if the new sheep is the gamepad itself
        if (ih != null && ih != this)
        {
            GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);

            // Very ugly fix for a bug that was found right before delivery
            ActivateOnTap aot = ih.GetComponent<ActivateOnTap>();
            // An ActivateOnTap on the claiming handler is told to ignore movement for its next
            // input.
            if (aot != null)
                aot.IgnoreMovementForNextInput();
        }
        else if (this.mGamePad.IsActive())
        {
            StateHandler.State state = GlobalGameObjects.StateHandler.GetState();
            // Highlighting and visibility are not restored during Transition or EnvironmentChange.
            if (state != StateHandler.State.Transition && state != StateHandler.State.EnvironmentChange)
            {
                // Add us to the highlight requesters again
                GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);

                SetIsVisible(true, true);
            }
        }

        // Reclaim input if we are the cursor input itself
        if (ih == this && this.mClaimedControllerInput.Count == 0)
            this.mClaimedControllerInput.Add(this.mGamePad.GetIndex());
    }

    /// <summary>
    /// Alpha moves 2 per second of RealTimesystem.RealDeltaTime, so a full fade takes 0.5 s.
    /// Clamp01 lands exactly on 0 or 1, which ends the equality loop. Example: 0.9 + 0.2 = 1.1
    /// clamps to 1 and the loop exits.
    /// </summary>
    IEnumerator FadeCursor()
    {
        yield return new WaitForEndOfFrame(); // So highlighted sheep are finished

        float targetCursorAlpha = this.mIsVisible ? 1f : 0f;
        SpriteRenderer[] cursorArrows = mCursorDisplay.GetComponentsInChildren<SpriteRenderer>();

        while (this.mCurrentCursorAlpha != targetCursorAlpha)
        {
            if (targetCursorAlpha == 1f)
                this.mCurrentCursorAlpha += RealTimesystem.RealDeltaTime * 2f;
            else
                this.mCurrentCursorAlpha -= RealTimesystem.RealDeltaTime * 2f;

            this.mCurrentCursorAlpha = Mathf.Clamp01(this.mCurrentCursorAlpha);

            Color clr = Color.white;
            clr.a = this.mCurrentCursorAlpha;

            foreach (SpriteRenderer mCursorArrow in cursorArrows)
                mCursorArrow.color = clr;

            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }

    /// <summary>
    /// Runs only while the cursor is visible. It picks the lock target the same way as LateUpdate,
    /// then either pushes the arrows off-screen, pins them around the target, or scrolls the camera
    /// and lerps the arrows back to the pulsing corners.
    /// </summary>
    IEnumerator UpdateCursorPosition()
    {
        yield return new WaitForEndOfFrame(); // So highlighted sheep are finished
        SpriteRenderer[] cursorArrows = mCursorDisplay.GetComponentsInChildren<SpriteRenderer>();

        while (true)
        {
            // update lerp
            Vector3 targetUpperRightArrowPos = new Vector3(1 + this.mCursorArrowOffset, 1 + this.mCursorArrowOffset, 0.005f);
            Vector3 targetLowerLeftArrowPos = new Vector3(-1 - this.mCursorArrowOffset, -1 - this.mCursorArrowOffset, 0.005f);
            Vector3 targetLowerRightArrowPos = new Vector3(1 + this.mCursorArrowOffset, -1 - this.mCursorArrowOffset, 0.005f);
            Vector3 targetUpperLeftArrowPos = new Vector3(-1 - this.mCursorArrowOffset, 1 + this.mCursorArrowOffset, 0.005f);
            float transitionModifier = 5f;

            float interpolationValue = RealTimesystem.RealDeltaTime * transitionModifier;

            InputHandler lockedCursor = this.mGamePad.GetCursorOver() != null ? this.mGamePad.GetCursorOver() : this.ClaimedBy == this ? null : this.ClaimedBy;

            if (lockedCursor != null)
            {
                if (lockedCursor.gameObject.layer == LayerMask.NameToLayer("UI"))
                {
                    interpolationValue = 1f;
                    // A "UI" layer target sends the arrows to twice the screen size in local
                    // units, far outside view, and interpolation 1 makes that immediate.
                    targetUpperRightArrowPos = new Vector3(Screen.width, Screen.height) * 2f;
                    targetLowerLeftArrowPos = new Vector3(-Screen.width, -Screen.height) * 2f;
                    targetLowerRightArrowPos = new Vector3(Screen.width, -Screen.height) * 2f;
                    targetUpperLeftArrowPos = new Vector3(-Screen.width, Screen.height) * 2f;
                }
                else
                {
                    // Calculate the outspread cursor depending on the inputhandler
                    Vector3[] cursorPositions = Helper.CalculateCursorWorldPositionForInputHandler(lockedCursor, this.mUiCamera);
                    // The helper's array order is 0 upper right, 1 upper left, 2 lower right, 3
                    // lower left. These are remapped to this component's arrow order and set in
                    // world space. The display is moved to the origin, and the lerp is skipped
                    // through continue.
                    targetUpperLeftArrowPos = cursorPositions[1];
                    targetUpperRightArrowPos = cursorPositions[0];
                    targetLowerLeftArrowPos = cursorPositions[3];
                    targetLowerRightArrowPos = cursorPositions[2];
                    transitionModifier = 1f;
                    cursorArrows[0].transform.position = targetUpperRightArrowPos;
                    cursorArrows[1].transform.position = targetLowerLeftArrowPos;
                    cursorArrows[2].transform.position = targetLowerRightArrowPos;
                    cursorArrows[3].transform.position = targetUpperLeftArrowPos;
                    this.mCursorDisplay.transform.position = Vector3.zero;

                    yield return new WaitForEndOfFrame();
                    continue;
                }
            }
            else
            {
                // With no lock, the camera scrolls from the cursor's screen position relative to
                // the screen centre.
                this.ApplyCameraScrolling(this.GetScreenPosition(), new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f), true, false);
            }

            // Each frame covers RealDeltaTime × 5 of the remaining distance. At 0.02 s per frame,
            // that is 10 percent per frame.
            cursorArrows[0].transform.localPosition = Vector3.Lerp(cursorArrows[0].transform.localPosition, targetUpperRightArrowPos, interpolationValue);
            cursorArrows[1].transform.localPosition = Vector3.Lerp(cursorArrows[1].transform.localPosition, targetLowerLeftArrowPos, interpolationValue);
            cursorArrows[2].transform.localPosition = Vector3.Lerp(cursorArrows[2].transform.localPosition, targetLowerRightArrowPos, interpolationValue);
            cursorArrows[3].transform.localPosition = Vector3.Lerp(cursorArrows[3].transform.localPosition, targetUpperLeftArrowPos, interpolationValue);

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// While a module is open, its bitmask decides what can be highlighted. Otherwise the default
    /// covers eight categories.
    /// </summary>
    public HighlightProperties GetHighlightProperties()
    {
        // The gamepad should highlight something else when the interact module is open
        if (this.mCursorInteractModule != null)
            return new HighlightProperties(this.mCursorInteractModule.GetHighlightBitmask(), this.mScreenPosition, true);
        else
        {
            // Default bitmask
            int bitmask = HighlightProperties.HIGHLIGHT_CLOUD |
                          HighlightProperties.HIGHLIGHT_FLOWER |
                          HighlightProperties.HIGHLIGHT_HEART |
                          HighlightProperties.HIGHLIGHT_PROPS |
                          HighlightProperties.HIGHLIGHT_SHEEP_ADULT |
                          HighlightProperties.HIGHLIGHT_RESOURCE |
                          HighlightProperties.HIGHLIGHT_HAPPY_STAR |
                          HighlightProperties.HIGHLIGHT_SHEEP_BABY;
            return new HighlightProperties(bitmask, this.mScreenPosition, true);
        }
    }

    /// <summary>
    /// The resource shop needs no open module and the Game state. The shop HUD below only needs no
    /// open module.
    /// </summary>
    protected override bool AllowResourceShopToBeOpened()
    {
        return this.mCursorInteractModule == null && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game;
    }

    protected override bool AllowShopHudToBeOpened()
    {
        return this.mCursorInteractModule == null;
    }

    public bool HasInteractModule()
    {
        return this.mCursorInteractModule != null;
    }

    public override void ReleaseControllerInput(int number)
    {
        base.ReleaseControllerInput(number);
    }

    // IBackButtonReceiver
    public void OnBackButtonPressed()
    {
        // Close the interact module if there is one
        if (this.mCursorInteractModule != null)
        {
            this.SetInteractModule(null);
            GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
        }
        else
        {
            // This should never happen
            GlobalGameObjects.InputMaster.OnBackKeyFallback();
        }
    }

    /// <summary>
    /// Priority 4 while a module is open, 0 otherwise.
    /// </summary>
    public int GetBackButtonPriority()
    {
        return this.mCursorInteractModule != null ? 4 : 0;
    }

    // Wobble related --------------------------------

    public static IEnumerator Wobble(SpriteRenderer[] cursorArrows, bool shouldBeTimeIndependent = false)
    {
        // The timer starts at 0.75 of the period, where sin(1.5π) = -1 and the lerp factor is 0,
        // so the wobble starts at rest. Arrow i uses outerPositions[i], a 0.025 diagonal.
        float duration = 1f;
        float timer = duration * 0.75f;
        float amplitude = 0.025f;
        Vector2[] outerPositions = {
                    new Vector2(amplitude,amplitude),
                    new Vector2(-amplitude,-amplitude),
                    new Vector2(amplitude,-amplitude),
                    new Vector2(-amplitude,amplitude)
                };
        // Movement
        while (true)
        {
            if (shouldBeTimeIndependent)
                timer += RealTimesystem.RealDeltaTime;
            else
                timer += Time.deltaTime;
            // Each arrow's parent oscillates between zero and its outer position once per second.
            // It is divided by the parent's global x scale so the displacement does not grow with
            // scale.
            for (int i = 0; i < cursorArrows.Length; i++)
            {
                // get parent scale
                float scale = Helper.GetGlobalScaleForTransform(cursorArrows[i].transform.parent).x;
                // alter parent's localpos
                cursorArrows[i].transform.parent.localPosition = Vector2.Lerp(Vector2.zero, outerPositions[i], 0.5f + 0.5f * Mathf.Sin(timer / duration * 2 * Mathf.PI)) / scale;
        }
            yield return new WaitForEndOfFrame();
}
    }







}
