/*
 * Flips a Toggle component's value whenever touch, mouse or gamepad input begins on this object,
 * and also when a controller hit arrives. Update and end events do no work and return false.
 * Gamepad begin and update use the object's position projected through the main camera as the
 * screen position. The class also supplies highlight properties for the object and a fixed
 * back-button priority.
 */
using UnityEngine;

public class ToggleInputHandler : IInputModule, IBackButtonReceiver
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
    private Toggle mToggle;
    public bool inputIsGamePad = false;


    protected override void Start()
    {
        base.Start();

        mInputHandler = this.GetComponent<ModularInputHandler>();
        priority = (int)mInputHandler.GetPriority();
        mToggle = this.GetComponent<Toggle>();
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
        Touch t;
        // If the finger id has no current touch, nothing flips and false is returned.
        if (Helper.GetTouchByFingerId(fingerId, out t))
        {
            Vector3 targetPos = new Vector3(t.position.x, t.position.y, 0);

            return InputBegin(targetPos);
        }
        else
        {
            return false;
        }
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        return InputEnd(t.position, justCleanUp);
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        return InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0), InputHandler.InputHeightMode.kModeDynamic);
    }

    public override bool MouseBegin(int buttonNumber)
    {
        return InputBegin(Input.mousePosition);
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        return InputEnd(Input.mousePosition, justCleanUp);
    }

    public override bool MouseUpdate(int mouseBtn, Vector3 movement)
    {
        return InputUpdate(movement, Input.mousePosition, InputHandler.InputHeightMode.kModeDynamic);
    }

    public override void HitControllerInput(int number)
    {
        base.HitControllerInput(number);
        // A controller hit flips the toggle directly, without going through InputBegin.
        mToggle.SetValue(!mToggle.GetValue());
    }

    public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        return UpdateRegularGamepadInput(gamePad, movement);
    }

    public override bool GamePadBegin(int number)
    {
        inputIsGamePad = true;
        // Gamepad begin goes through InputBegin, so it flips the toggle just as a touch or mouse
        // press does.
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
        // Config.AxisPressedRatio, chooses kModeFixZ; otherwise kModeFixY is chosen.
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
        // The flip happens on begin, not on end, so a press toggles once however long it is held;
        // screenPos and touchOffset are not read.
        mToggle.SetValue(!mToggle.GetValue());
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

    public HighlightProperties GetHighlightProperties()
    {
        // The highlight is placed at the object's world position with the HIGHLIGHT_TOYS type, and
        // the third argument is passed as false.
        return new HighlightProperties(HighlightProperties.HIGHLIGHT_TOYS, transform.position, false);
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    //for back button
    public int GetBackButtonPriority()
    {
        // Constant back-button priority of 4, returned the same on every call.
        return 4;
    }
}
