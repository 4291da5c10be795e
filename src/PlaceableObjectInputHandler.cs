/*
 * Base for drag-to-place shop objects that maps mouse, touch and gamepad callbacks onto four
 * abstract hooks, so a subclass handles a single input path. Mouse and touch pass the pointer's
 * screen position to InputUpdate, while the gamepad offsets the object's own screen position by
 * the stick movement. Init stores the shop item that subclasses later read from mItem, so it must
 * run before input arrives.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/PlaceableObjectInputHandler")]
public abstract class PlaceableObjectInputHandler : InputHandler
{
    protected bool mCanBeUsed;
    protected ShopItem mItem;
    /// <summary>
    /// Accepts a new input only while it holds no touch, mouse or controller input, so once one
    /// input source drives the object, no further sources are claimed.
    /// </summary>
    public override bool WantsToClaim()
    {
        if (mClaimedTouches.Count > 0 || mClaimedMouseInputs.Count > 0 || mClaimedControllerInput.Count > 0) {
            return false;
        }
        return true;
    }
    protected override float GetInputValue(Vector3 screenPosition)
    {
        // Returns a constant 1 for every screen position.
        return 1.0f;
    }

    protected abstract void InputBegin();
    protected abstract void InputEnd();
    protected abstract void InputUpdate(Vector3 screenPosition, Vector3? movement = null);
    public abstract Vector3 GetTargetPosition(Vector3 screenPosition);

    #region Mouse
    protected override void MouseBegin(int button)
    {
        InputBegin();
    }

    protected override void MouseEnded(int button)
    {
        InputEnd();
    }

    protected override void MouseUpdate(int button, Vector3 delta)
    {
        InputUpdate(Input.mousePosition);
    }
    #endregion

    #region Touch
    protected override void TouchBegin(int fingerId)
    {
        InputBegin();
    }

    protected override void TouchEnded(int fingerId, Touch t)
    {
        InputEnd();
    }

    protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        InputUpdate(new Vector3(touch.position.x, touch.position.y, 0));
    }
    #endregion

    #region Controller
    protected override void GamePadBegin(int index)
    {
        InputBegin();
    }

    protected override void GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        base.GamePadUpdate(gamePad, movement);
        // A gamepad has no pointer, so the object's current screen position plus the movement
        // serves as one, and the object drifts by that movement on each update.
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position);
        InputUpdate(screenPosition + movement, movement);
    }
    #endregion

    public virtual void Init(ShopItem item)
    {
        mItem = item;
    }

    public void PlaceAtPastureFront()
    {
        WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
        // The constraints' y bound is used as world z, so this projects a point two units past the
        // near pasture edge; x is then centered and z reset to 0, matching a mouse position.
        Vector3 position = Camera.main.WorldToScreenPoint(new Vector3(0, 0, constraints.worldMin.y + 2));
        position.x = Screen.width * 0.5f;
        position.z = 0;
        InputUpdate(position);
    }

    public void PlaceInPastureCenter()
    {
        WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
        // The midpoint of the two bounds becomes world z; for example, bounds of -10 and 10 give z
        // 0.
        Vector3 position = Camera.main.WorldToScreenPoint(new Vector3(0, 0, (constraints.worldMin.y + constraints.worldMax.y) * 0.5f));
        position.x = Screen.width * 0.5f;
        position.z = 0;
        InputUpdate(position);
    }
}
