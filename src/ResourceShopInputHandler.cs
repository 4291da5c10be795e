/*
 * Extends a resource shop popup's gamepad navigation to the resource display buttons and lets the
 * shoulder buttons or triggers switch the shop to the neighbouring resource in display order.
 * Start appends each resource display's InputHandler to mInputHandlers and, on first start,
 * highlights the display for resourceType. Each gamepad update detects a fresh shoulder press,
 * wraps the display index around the count of Resource values, and opens a new shop popup for the
 * resource at that index, passing the current cursor positions along.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ResourceShopInputHandler : PopupInputhandler {
    public Resource resourceType;
    private System.Collections.Generic.Dictionary<Resource, int> mResourceDisplayOrder;

    private bool mLeftTriggerWasPressed;
    private bool mRightTriggerWasPressed;
    private float mTimeSinceLevelLoadAtStart = float.MaxValue;

    protected override void Start() {
        // Read before base.Start runs, so the value reflects the state from before this handler's
        // base start-up.
        bool firstStart = defaultInputHandler == null;
        base.Start();
        mResourceDisplayOrder = GlobalGameObjects.ResourceDisplay.GetResourceDisplayOrder();
        mTimeSinceLevelLoadAtStart = Time.timeSinceLevelLoad;

        GameObject[] resourceDisplayGameobjects = GlobalGameObjects.ResourceDisplay.GetResourceDisplays();
        if (mInputHandlers != null) {
            // Existing handlers keep their indices and the displays follow in the order
            // GetResourceDisplays returns them.
            InputHandler[] newInputHandlers = new InputHandler[mInputHandlers.Length + resourceDisplayGameobjects.Length];
            for (int i = 0; i < mInputHandlers.Length + resourceDisplayGameobjects.Length; i++) {
                if (i < mInputHandlers.Length) {
                    newInputHandlers[i] = mInputHandlers[i];
                } else {
                    ResourceDisplayInputHandler resourceDisplayInputHandler = resourceDisplayGameobjects[i - mInputHandlers.Length].GetComponent<ResourceDisplayInputHandler>();
                    newInputHandlers[i] = resourceDisplayInputHandler.GetComponent<InputHandler>();
                    if (firstStart && resourceDisplayInputHandler.resource == resourceType) {
                        HighlightInputHandler(newInputHandlers[i]);
                    }
                }
            }
            mInputHandlers = newInputHandlers;
        }
    }

    public override bool WantsToClaim() {
        return true;
    }

    protected override void GamePadUpdate(GamePad gamePad, Vector3 movement) {
        base.GamePadUpdate(gamePad, movement);
        // A press is either the upper shoulder button going down or the analog trigger crossing
        // Config.AxisPressedRatio this frame; the was-pressed flags stop a held trigger from
        // firing every frame.
        bool leftTriggerPressed = gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper)
            || !mLeftTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio;

        bool rightTriggerPressed = gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper)
            || !mRightTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio;
        if (leftTriggerPressed || rightTriggerPressed) {
            int newDisplayOrderIndex = mResourceDisplayOrder[resourceType];
            if (leftTriggerPressed) {
                // C# % keeps the sign, so index 0 going left gives -1, which the check below wraps
                // to the last index; e.g. with 5 resource values, 4 going right gives 0.
                newDisplayOrderIndex = (mResourceDisplayOrder[resourceType] - 1) % System.Enum.GetValues(typeof(Resource)).Length;
            } else {
                newDisplayOrderIndex = (mResourceDisplayOrder[resourceType] + 1) % System.Enum.GetValues(typeof(Resource)).Length;
            }
            if (newDisplayOrderIndex < 0) {
                newDisplayOrderIndex = System.Enum.GetValues(typeof(Resource)).Length - 1;
            }
            // Picks the first resource whose display index equals the new one.
            Resource newResourceType = mResourceDisplayOrder.Where(x => x.Value == newDisplayOrderIndex).Select(x => x.Key).ToArray()[0];
            
            PopupQueue.CreatePopup<PopupResourceShop>(new PopupQueue.PopupResourceShopParameters{
                Resource = newResourceType,
                cursorScreenPositions = cursorScreenPositions,
                AddBackgroundPlane = true,
                ShopVisibility = PopupQueue.Visibility.kHide,
                ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
            });
        }

        if (gamePad.GetButtonDown(GamePadButton.kButtonY) && mTimeSinceLevelLoadAtStart - 0.1f>Time.timeSinceLevelLoad) {
            GetComponent<Popup>().OnBackButtonPressed();
        }

        // Stored after use, so the next update compares against this frame's trigger state.
        mLeftTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio;
        mRightTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio;

        mTimeSinceLevelLoadAtStart += RealTimesystem.RealDeltaTime;
    }
}
