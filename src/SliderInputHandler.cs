/*
 * Drives a Slider component from touch, mouse and gamepad input, mapping the pointer's horizontal
 * screen position onto the slider's value and animating the thumb scale. Begin handlers set or
 * record a starting position and start a Bounce that enlarges the thumb. Update handlers recompute
 * the value each frame, and end handlers bounce the thumb back to its default scale and tell the
 * slider input has ended. All Bounce coroutines share mAction, so each new one stops the previous
 * one first. A gamepad hit hands the pad's current claimee's inputs to this object's
 * ModularInputHandler, and the back button returns them to that stored claimee.
 */
using System.Collections;
using UnityEngine;

public class SliderInputHandler : IInputModule
{
    struct MoveDelta
    {
        public Vector3 vector;
        public float time;
    }

    public float HEIGHT_CHANGE_MIN = 10;
    public float DEPTH_CHANGE_MAX = 20;
    public float minHeightOnDrag = 0.8f;
    public float fingerOffset = 1.5f;

    public Vector3 touchPosition = Vector3.zero;

    private ModularInputHandler mInputHandler;
    private Slider mSlider;
    private BoxCollider mCollider;
    private InputHandler mClaimee = null;
    /// <summary>
    /// Thumb scale captured in Start; Bounce grows from it and returns to it, so it must be read
    /// before any bounce has changed the thumb.
    /// </summary>
    private Vector3 mDefaultScale = Vector3.zero;
    /// <summary>
    /// Screen-space x offset between the mouse and the thumb centre when the press began, from
    /// ThumbHit; it is 0 if the press missed the thumb.
    /// </summary>
    private float mStartPosition = 0f;
    public bool inputIsGamePad = false;

    /// <summary>
    /// Running Bounce coroutine, or null once it finishes; kept so a new press or release can stop
    /// the old animation before it overwrites the thumb scale.
    /// </summary>
    protected IEnumerator mAction;

    protected override void Start()
    {
        base.Start();

        mInputHandler = this.GetComponent<ModularInputHandler>();
        // Overwrites whatever priority held with the value from the sibling ModularInputHandler.
        priority = (int) mInputHandler.GetPriority();
        mSlider = this.GetComponent<Slider>();
        mCollider = this.GetComponent <BoxCollider>();
        mDefaultScale = mSlider.GetThumbScale();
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

    /// <summary>
    /// Eases the thumb from its current scale to 1.2 times the default (up) or back to the default
    /// (down) over 0.1 s of RealTimesystem.RealDeltaTime. The blend is sin(t·π/2), so it slows near
    /// the end: at half the duration it is sin(π/4) ≈ 0.71. Starting from the current scale lets an
    /// interrupted bounce carry on without a jump.
    /// </summary>
    IEnumerator Bounce(bool up)
    {
        float timer = 0;
        float duration = 0.1f;
        float bounciness = 0.2f;
        Vector3 targetScale = Vector3.zero;
        Vector3 currentScale = mSlider.GetThumbScale();
        if (up)
        {
            targetScale = mDefaultScale * (1 + bounciness);
        }
        else
        {
            targetScale = mDefaultScale;
        }

        while (timer < duration)
        {
            timer += RealTimesystem.RealDeltaTime;
            mSlider.SetThumbScale(Vector3.Lerp(currentScale, targetScale, Mathf.Sin(timer / duration * Mathf.PI * 0.5f)));
            yield return null;
        }
        // The last loop step can leave the blend short of 1, so the exact target is applied after
        // the loop.
        mSlider.SetThumbScale(targetScale);

        mAction = null;
    }

    public override bool TouchBegin(int fingerId)
    {
        Touch t;
        if (Helper.GetTouchByFingerId(fingerId, out t))
        {
            Vector3 targetPos = new Vector3(t.position.x, t.position.y, 0);

            // Maps the touch x between the collider's left and right edges in UI-camera screen
            // space onto 0..1; with edges at 100 and 300, a touch at 150 gives 0.25. The ratio is
            // not clamped here, so touches past either end give values below 0 or above 1.
            float ratio = (targetPos.x - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x) /
                    (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).x - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x);
            mSlider.SetValue(ratio);

            // Stop the previous bounce first so two coroutines don't both write the thumb scale.
            if (mAction != null)
                StopCoroutine(mAction);
            mAction = Bounce(true);
            StartCoroutine(mAction);

            return InputBegin(targetPos);
        }
        else
        {
            return false;
        }
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        if (mAction != null)
            StopCoroutine(mAction);
        mAction = Bounce(false);
        StartCoroutine(mAction);

        return InputEnd(t.position, justCleanUp);
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        // Same edge-to-edge mapping as TouchBegin; unlike MouseUpdate, no thumb width or grab
        // offset is applied.
        float ratio = (touch.position.x - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x) /
                (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).x - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x);
        mSlider.SetValue(ratio);

        return InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0), InputHandler.InputHeightMode.kModeDynamic);
    }

    public override bool MouseBegin(int buttonNumber)
    {
        // Record where on the thumb the press landed so MouseUpdate can keep that offset and the
        // thumb doesn't jump to the cursor.
        mStartPosition = ThumbHit();
        
        if (mAction != null)
            StopCoroutine(mAction);
        mAction = Bounce(true);
        StartCoroutine(mAction);

        return InputBegin(Input.mousePosition);
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        if (mAction != null)
            StopCoroutine(mAction);
        mAction = Bounce(false);
        StartCoroutine(mAction);

        return InputEnd(Input.mousePosition, justCleanUp);
    }

    public override bool MouseUpdate(int mouseBtn, Vector3 movement)
    {
        // Screen-space half-width of the thumb: the extents are projected as a point and the
        // projection of the origin is subtracted.
        float mWidth = GlobalGameObjects.UICamera.WorldToScreenPoint(mSlider.GetThumbColliderBounds().extents).x -
                                GlobalGameObjects.UICamera.WorldToScreenPoint(Vector3.zero).x;
        // The track runs from the left edge plus half a thumb to the right edge minus half a
        // thumb, and the grab offset is removed. With edges 100 and 300, half-width 10 and offset
        // 5, the mouse at 115 gives 0 and at 205 gives 90/180 = 0.5.
        float ratio = (Input.mousePosition.x - (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x +
            mWidth + mStartPosition)) /
            (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).x - mWidth -
            (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x + mWidth));
        mSlider.SetValue(ratio);

        return InputUpdate(movement, Input.mousePosition, InputHandler.InputHeightMode.kModeDynamic);
    }

    private float ThumbHit()
    {
        //return how far from the thumb centre the input is
        float mWidth = GlobalGameObjects.UICamera.WorldToScreenPoint(mSlider.GetThumbColliderBounds().extents).x -
                                GlobalGameObjects.UICamera.WorldToScreenPoint(Vector3.zero).x;
        //returns 0 if outside collider
        if (Input.mousePosition.x < GlobalGameObjects.UICamera.WorldToScreenPoint(mSlider.GetThumbColliderBounds().center).x + mWidth)
            if (Input.mousePosition.x > GlobalGameObjects.UICamera.WorldToScreenPoint(mSlider.GetThumbColliderBounds().center).x - mWidth)
                return Input.mousePosition.x - GlobalGameObjects.UICamera.WorldToScreenPoint(mSlider.GetThumbColliderBounds().center).x;
        // A press off the thumb yields offset 0, so MouseUpdate then maps the cursor with no grab
        // offset.
        return 0f;
    }

    public override void HitControllerInput(int number)
    {
        base.HitControllerInput(number);
        // Remember the pad's claimee before handing its inputs to this slider, so
        // OnBackButtonPressed can give them back.
        mClaimee = GamePadController.GetGamePad(number).GetClaimee();
        GamePadController.GetGamePad(number).GetClaimee().GiveInputsToHandler(mInputHandler);
    }

    public override System.Func<Vector3> GetHighlightPositionMethodPointer()
    {
        // No highlight while no gamepad, mouse or touch is claimed (all indices negative);
        // otherwise the highlight follows the thumb's collider bounds.
        if (mInputHandler.GetClaimedGamepadIndex() < 0 && mInputHandler.GetClaimedMouseIndex() < 0 && mInputHandler.GetClaimedTouchIndex() < 0) return null;
        return GetHighlightPosition;
    }

    public override System.Func<Vector3> GetHighlightSizeMethodPointer()
    {
        if (mInputHandler.GetClaimedGamepadIndex() < 0 && mInputHandler.GetClaimedMouseIndex() < 0 && mInputHandler.GetClaimedTouchIndex() < 0) return null;
        return GetHighlightSize;
    }

    Vector3 GetHighlightPosition()
    {
        return mSlider.GetThumbColliderBounds().center;
    }

    Vector3 GetHighlightSize()
    {
        return mSlider.GetThumbColliderBounds().size;
    }

    public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        // Combined D-pad and left-stick x, clamped to -1..1, moves the value by up to 1 per second
        // of RealDeltaTime; full right on a 0.016 s frame adds 0.016.
        float h = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadX) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX), -1, 1);
        mSlider.SetValue(mSlider.GetValue() + (h * RealTimesystem.RealDeltaTime));

        return UpdateRegularGamepadInput(gamePad, movement);
    }

    public override bool GamePadBegin(int number)
    {
        inputIsGamePad = true;
        // A gamepad has no pointer, so the object's own position projected through the main camera
        // is used as the screen position.
        return InputBegin(Camera.main.WorldToScreenPoint(transform.position));
    }

    public override bool GamePadEnd(int number, bool justCleanUp)
    {
        inputIsGamePad = false;
        return InputEnd(Camera.main.WorldToScreenPoint(transform.position), justCleanUp);
    }

    private bool UpdateRegularGamepadInput(GamePad gamePad, Vector3 movement)
    {
        // Holding the right upper shoulder, or pushing the right shoulder axis past
        // Config.AxisPressedRatio, selects kModeFixZ; otherwise kModeFixY is used.
        if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) || Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)
        {
            return InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixZ);
        }
        else
        {
            return InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixY);
        }
    }

    public bool InputBegin(Vector3 screenPos, System.Object touchOffset = null)
    {
        return false;
    }

    /// <summary>
    /// Ignores its arguments and only notifies the slider; the touch, mouse and gamepad update
    /// paths all end here each frame.
    /// </summary>
    private bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode)
    {
        mSlider.OnInputUpdate();
        return false;
    }

    private bool InputEnd(Vector3 screenPos, bool justCleanUp)
    {
        mSlider.OnInputEnded();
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

    public override void OnBackButtonPressed()
    {
        //give input back to original handler, we're done here
        if (mClaimee != null && mInputHandler != null)
        {
            mInputHandler.GiveInputsToHandler(mClaimee);
        }
    }
}
