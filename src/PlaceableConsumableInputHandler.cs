/*
 * Builds a temporary UI-layer sprite for a consumable shop item, drags it in UI-camera space under
 * the pointer, and on release picks a target by raycasting from the main camera. CreateObject adds
 * the sprite, a BoxCollider and this handler, then calls Init so the UI camera is cached before
 * any position is computed. InputEnd invokes onConsumableUsed when a target was found and
 * onConsumableAborted otherwise, and destroys the object in both cases.
 */
using UnityEngine;

public class PlaceableConsumableInputHandler : PlaceableObjectInputHandler
{
    private SpriteRenderer mRenderer;
    private Camera mUiCamera;

    public delegate void OnConsumableUsed();
    public OnConsumableUsed onConsumableUsed;
    public delegate void OnConsumableAborted();
    public OnConsumableUsed onConsumableAborted;

    public static PlaceableConsumableInputHandler CreateObject(ShopItem item, Vector3? screenPosition = null)
    {
        // Anything but a consumable item yields null, so callers must check the result before
        // subscribing to the callbacks.
        if (item == null || item.itemType != ShopItem.ShopItemType.kTypeConsumableItem) {
            return null;
        }
        
        GameObject temp = new GameObject();
        temp.layer = LayerMask.NameToLayer("UI");

        SpriteRenderer renderer = temp.AddComponent<SpriteRenderer>();
        renderer.sprite = item.icon;
        temp.AddComponent<BoxCollider>();
        PlaceableConsumableInputHandler inputHandler = temp.AddComponent<PlaceableConsumableInputHandler>();
        inputHandler.Init(item);

        // Without a screen position the new object stays at the world origin until the first input
        // update moves it.
        if (screenPosition != null) {
            temp.transform.position = inputHandler.GetTargetPosition((Vector3)screenPosition);
        }

        return inputHandler;
    }

    public override void Init(ShopItem item)
    {
        base.Init(item);
        mUiCamera = GlobalGameObjects.UICamera;
    }

    protected override void InputBegin()
    {
        mRenderer = GetComponentInChildren<SpriteRenderer>();
        mRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
        // Shrinks the sprite to 0.3 of its unit size for the duration of the drag.
        transform.localScale = Vector3.one * 0.3f;

        //Set the initial position over the worldreferecnepoint of the gameobject!
        Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        // ScreenToWorldPoint treats z as the distance from the camera, so 0.5 puts the sprite half
        // a unit in front of the UI camera.
        screenPos.z = 0.5f;
        transform.position = mUiCamera.ScreenToWorldPoint(screenPos);
    }

    protected override void InputUpdate(Vector3 screenPosition, Vector3? movement = null)
    {
        transform.position = GetTargetPosition(screenPosition);
    }

    protected override void InputEnd()
    {
        Vector3 screenPos = mUiCamera.WorldToScreenPoint(transform.position);

        // Converts the sprite's UI-space position back to screen space so the main-camera ray
        // passes under it; only colliders on the two named layers within 100 units are hit.
        Ray debugRay = Camera.main.ScreenPointToRay(screenPos);
        RaycastHit[] hit = Physics.RaycastAll(debugRay, 100f, LayerMask.GetMask("CollideWithSheep", "Items"));
        // The best value starts at 0, so a handler whose prioritized value is 0 or below is never
        // chosen.
        float bestZBufferValue = 0;
        InputHandler target = null;
        foreach (RaycastHit hitPoint in hit)
        {
            InputHandler temp = hitPoint.collider.gameObject.GetComponent<InputHandler>();
            if (temp != null) {
                float zBufferValue = temp.GetPrioritizedInputValue(screenPos);
                if (zBufferValue > bestZBufferValue) {
                    bestZBufferValue = zBufferValue;
                    target = temp;
                }
            }
        }
        if (target != null)
        {
            mItem.ActivateItem(target);
            if (onConsumableUsed != null) {
                onConsumableUsed();
            }
        } else {
            if (onConsumableAborted != null) {
                onConsumableAborted();
            }
        }
        // Runs on both branches, so each instance serves exactly one drag.
        Destroy(gameObject);
    }

    public override Vector3 GetTargetPosition(Vector3 screenPosition)
    {
        // Uses the same fixed depth as InputBegin, so dragging keeps the sprite on the same plane.
        screenPosition.z = 0.5f;
        return mUiCamera.ScreenToWorldPoint(screenPosition);
    }
}
