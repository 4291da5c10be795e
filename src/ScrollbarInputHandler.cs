/*
 * Moves a scrollbar with touch, mouse and gamepad by mapping the pointer's screen height within
 * the collider's screen-space span to a scrollbar value. A touch sets the value from the finger's
 * absolute position. A mouse press records where on the thumb it landed, so dragging keeps that
 * grab offset. Gamepad updates add D-pad and left-stick Y, scaled by thumb size and real frame
 * time. A controller hit takes the pad's inputs from its current claimee, and releasing B hands
 * them back to it, while the highlight callbacks expose the thumb bounds only while this handler
 * has claimed some input.
 */
using UnityEngine;

// ScrollbarInputHandler script source code

public class ScrollbarInputHandler : IInputModule
{
    /// <summary>
    /// Sibling ModularInputHandler: Start copies its priority, its claimed indices gate
    /// highlighting, and it is the target or source of gamepad hand-overs.
    /// </summary>
    private ModularInputHandler mInputHandler;
    private Scrollbar mScrollbar;
    private BoxCollider mCollider;
    /// <summary>
    /// Handler that held the gamepad before HitControllerInput took it; it gets the inputs back
    /// when B is released.
    /// </summary>
    private InputHandler mClaimee;

    //old:
    public float HEIGHT_CHANGE_MIN = 10;
    public float DEPTH_CHANGE_MAX = 20;
    public float minHeightOnDrag = 0.8f;
    public float fingerOffset = 1.5f;
    public Vector3 touchPosition = Vector3.zero;

    public bool inputIsGamePad;

    /// <summary>
    /// Signed screen-pixel offset between the mouse and the thumb centre at press time, or 0 when
    /// the press missed the thumb; MouseUpdate subtracts it.
    /// </summary>
    private float mStartPosition;

    private struct MoveDelta
    {
        public Vector3 vector;
        public float time;
    }

    protected override void Start()
    {
        base.Start();

        mInputHandler = GetComponent<ModularInputHandler>();
        // Priority follows the ModularInputHandler's priority, cast to int.
        priority = (int)mInputHandler.GetPriority();
        mScrollbar = GetComponent<Scrollbar>();
        mCollider = GetComponent<BoxCollider>();
        releaseGamepadOnAButtonRelease = false;
    }

    protected override void Init()
    {
        base.Init();
        priority = 300;
    }

    public override bool ContinueOnPause()
    {
        return true;
    }

    public override float GetInputValue(Vector3 screenPosition)
    {
        return 1.0f;
    }

    public override bool TouchBegin(int fingerId)
    {
        Touch touch;
        if (Helper.GetTouchByFingerId(fingerId, out touch))
        {
            Vector3 touchPos = new Vector3(touch.position.x, touch.position.y, 0f);

            // Example: collider spans screen y 100 to 300 and the touch is at y 250, so
            // (250-100)/200 = 0.75; touches outside the span give values below 0 or above 1, which
            // are not clamped here.
            float touchValue = (touchPos.y - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y) / (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).y - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y);

            mScrollbar.SetValue(touchValue, false);

            return InputBegin(new Vector3(touch.position.x, touch.position.y, 0f), null);
        }

        return false;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        return InputEnd(t.position, justCleanUp);
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        // Same mapping as TouchBegin, recomputed every update so the value follows the finger's
        // absolute height.
        float touchValue = (touch.position.y - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y) / (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).y - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y);

        mScrollbar.SetValue(touchValue, false);

        return InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0f), InputHandler.InputHeightMode.kModeDynamic);
    }

    public override bool MouseBegin(int buttonNumber)
    {
        mStartPosition = ThumbHit();

        return InputBegin(Input.mousePosition, null);
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        return InputEnd(Input.mousePosition, justCleanUp);
    }

    public override bool MouseUpdate(int mouseBtn, Vector3 movement)
    {
        // calculate radius offset
        float radiusOffset = GlobalGameObjects.UICamera.WorldToScreenPoint(mScrollbar.GetThumbColliderBounds().extents).y - GlobalGameObjects.UICamera.WorldToScreenPoint(Vector3.zero).y;

        // The usable track is shortened by radiusOffset at each end, so 0 and 1 mean the thumb
        // centre rests at an end. Example: min 100, max 300, radius 20, start 0 gives mouse 120 ->
        // 0 and mouse 280 -> 160/160 = 1.
        float mouseValue = (Input.mousePosition.y - (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y + radiusOffset + mStartPosition)) / (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).y - radiusOffset - (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y + radiusOffset));

        mScrollbar.SetValue(mouseValue, false);

        return InputUpdate(movement, Input.mousePosition, InputHandler.InputHeightMode.kModeDynamic);
    }

    /// <summary>
    /// Returns mouse y minus thumb centre y when the mouse lies strictly within radiusOffset of the
    /// centre, else 0; e.g. centre 200, radius 20: mouse 215 gives 15, mouse 230 gives 0.
    /// </summary>
    private float ThumbHit()
    {
        // calculate radius offset
        float radiusOffset = GlobalGameObjects.UICamera.WorldToScreenPoint(mScrollbar.GetThumbColliderBounds().extents).y - GlobalGameObjects.UICamera.WorldToScreenPoint(Vector3.zero).y;

        if (Input.mousePosition.y < GlobalGameObjects.UICamera.WorldToScreenPoint(mScrollbar.GetThumbColliderBounds().center).y + radiusOffset)
        {
            if (Input.mousePosition.y > GlobalGameObjects.UICamera.WorldToScreenPoint(mScrollbar.GetThumbColliderBounds().center).y - radiusOffset)
            {
                return Input.mousePosition.y - GlobalGameObjects.UICamera.WorldToScreenPoint(mScrollbar.GetThumbColliderBounds().center).y;
            }
        }

        return 0.0f;
    }

    public override void HitControllerInput(int number)
    {
        base.HitControllerInput(number);

        mClaimee = GamePadController.GetGamePad(number).GetClaimee();

        // The previous claimee passes its inputs to this handler, which GamePadUpdate reverses on
        // B release.
        mClaimee.GiveInputsToHandler(mInputHandler);
    }

    public override System.Func<Vector3> GetHighlightPositionMethodPointer()
    {
        // With no gamepad, mouse or touch claimed, null is returned so no highlight is drawn.
        if (mInputHandler.GetClaimedGamepadIndex() < 0 &&
          mInputHandler.GetClaimedMouseIndex() < 0 &&
          mInputHandler.GetClaimedTouchIndex() < 0)
        {
            return null;
        }
        return GetHighlightPosition;
    }

    public override System.Func<Vector3> GetHighlightSizeMethodPointer()
    {
        if (mInputHandler.GetClaimedGamepadIndex() < 0 &&
          mInputHandler.GetClaimedMouseIndex() < 0 &&
          mInputHandler.GetClaimedTouchIndex() < 0)
        {
            return null;
        }

        return GetHighlightSize;
    }

    private Vector3 GetHighlightPosition()
    {
        return mScrollbar.GetThumbColliderBounds().center;
    }

    private Vector3 GetHighlightSize()
    {
        return mScrollbar.GetThumbColliderBounds().size;
    }

    public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        // Clamping the sum keeps D-pad plus stick from exceeding full speed.
        float deltaValue = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadY) +
          gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY), -1.0f, 1.0f);

        // calculate value maybe take radius of scrollbar into account
        float speedMultiplier = 2.0f;

        // Example: thumb size 0.2 at full deflection moves 0.2 * 2 = 0.4 of the range per
        // real-time second.
        mScrollbar.SetValue(mScrollbar.GetValue() + deltaValue *
          mScrollbar.GetThumbSize() * speedMultiplier * RealTimesystem.RealDeltaTime,
          false);

        if (gamePad.GetButtonUp(GamePadButton.kButtonB))
        {
            mInputHandler.GiveInputsToHandler(mClaimee);
        }

        return UpdateRegularGamepadInput(gamePad, movement);
    }

    public override bool GamePadBegin(int number)
    {
        inputIsGamePad = true;
        // Gamepad input has no pointer, so this object's own screen point under Camera.main stands
        // in for it.
        return InputBegin(Camera.main.WorldToScreenPoint(transform.position), null);
    }

    public override bool GamePadEnd(int number, bool justCleanUp)
    {
        inputIsGamePad = false;
        return InputEnd(Camera.main.WorldToScreenPoint(transform.position), justCleanUp);
    }

    private bool UpdateRegularGamepadInput(GamePad gamePad, Vector3 movement)
    {
        // Holding the upper right shoulder, or pressing the shoulder axis past
        // Config.AxisPressedRatio, selects kModeFixZ; otherwise kModeFixY is used.
        if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) ||
          Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)
        {
            return InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement,
              InputHandler.InputHeightMode.kModeFixZ);
        }

        // replicate sheep movement
        return InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement,
          InputHandler.InputHeightMode.kModeFixY);
    }

    public bool InputBegin(Vector3 screenPos, object touchOffset = null)
    {
        return false;
    }

    private bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode)
    {
        return false;
    }

    private bool InputEnd(Vector3 screenPos, bool justCleanUp)
    {
        return false;
    }

    public override bool AllowResourceShopToBeOpened()
    {
        return false;
    }

    public override bool WantsToClaim()
    {
        return true;
    }
}
