/*
 * Lets the sheep's current toy state receive taps, while a drag past a threshold hands control
 * back to sheep movement. StateUseToy turns the module on with Activate and off with Deactivate.
 * While it is active, a press switches the shared input handler to toy mode, updates accumulate
 * the pointer's world-space travel, and a release shorter than Config.TapDuration is forwarded to
 * the toy state as a tap.
 */
using UnityEngine;

public class SheepToyModule : IInputModule
{
    private bool mActive;

    private ModularInputHandler mInputHandler;

    /// <summary>
    /// Set only between Activate and Deactivate; while it is null, taps reach nothing.
    /// </summary>
    private StateUseToy mToyState;

    protected override void Start()
    {
        base.Start();
        priority = 800;
        mInputHandler = GetComponent<ModularInputHandler>();
    }

    public void Activate(StateUseToy toyState)
    {
        mActive = true;
        mToyState = toyState;
    }

    public void Deactivate(bool canceled = false)
    {
        mActive = false;
        mToyState = null;
    }

    private Vector3 mDelta = Vector3.zero;
    private Vector3 mLastInputPosition = Vector3.zero;

    private float mInputTime;

    private void InputBegin(Vector3 screenPosition)
    {
        if (mActive)
        {
            // Inactive presses still reset the timer and the drag start below.
            mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepToy;
        }

        mInputTime = 0;
        mDelta = Vector3.zero;
        mLastInputPosition = GetWorldPosition(screenPosition);
    }

    private void InputUpdate(Vector3 screenPosition)
    {
        if (mActive)
        {
            Vector3 currentWorldPosition = GetWorldPosition(screenPosition);

            mInputTime += Time.deltaTime;
            // Summing frame differences gives the net displacement from the press point. Dragging
            // 1 unit right then 1 back leaves zero, while a 1.3 unit drag passes 1.25 and cancels
            // the toy.
            mDelta += currentWorldPosition - mLastInputPosition;
            mLastInputPosition = currentWorldPosition;

            if (mDelta.magnitude > 1.25f)
            {
                mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
                Deactivate(true);
            }
        }
    }

    private Vector3 GetWorldPosition(Vector3 screenPosition)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        // Steps along the ray by the camera's z distance to zero, divided by the ray's z
        // direction.
        float distance = -Camera.main.transform.position.z / ray.direction.z;
        return ray.origin + ray.direction * distance;
    }

    private bool InputEnd(ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (mActive)
        {
            // A long hold that never passed the drag limit returns false and sends nothing.
            if (mInputTime < Config.TapDuration)
            {
                // tapped
                if (mToyState != null)
                    mToyState.Tapped(Input.mousePosition, inputMethod);

                return true;
            }
        }

        return false;
    }

    public override bool MouseBegin(int mouseBtn)
    {
        InputBegin(Input.mousePosition);
        return false;
    }

    public override bool MouseUpdate(int btnId, Vector3 movement)
    {
        InputUpdate(Input.mousePosition);
        // Movement counts as consumed only while the toy is active.
        return mActive;
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        return InputEnd(ActivateOnTap.ActivatedByInputMethod.kMouse);
    }

    public override bool TouchBegin(int fingerId)
    {
        Touch t;
        if (Helper.GetTouchByFingerId(fingerId, out t))
        {
            InputBegin(t.position);
        }

        return false;
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        InputUpdate(touch.position);
        return mActive;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        return InputEnd(ActivateOnTap.ActivatedByInputMethod.kTouch);
    }
}
