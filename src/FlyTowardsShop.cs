/*
 * Moves an object to the shop HUD button over half a second of game time, adds one charge to the
 * item given by SetItem, then destroys the object.
 */
using UnityEngine;

public class FlyTowardsShop : MonoBehaviour
{
    private Vector3 mTargetScreenPosition = Vector3.zero;
    private Vector3 mStartingPosition = Vector3.zero;
    private Vector3 mTargetPosition = Vector3.zero;
    private float mTimer = 0f;
    private float mDuration = 0.5f;
    ItemEnum mItem = ItemEnum.PlaceHolder;

    void Start()
    {
        mStartingPosition = transform.position;
        mTargetScreenPosition = GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ShopHud.openShopHudButtonPosition);
        
        mTargetPosition = Camera.main.ScreenToWorldPoint(mTargetScreenPosition + new Vector3(0, 0, 13)); // 13 entspricht dem Abstand im Inspektor
    }

    void Update()
    {
        if (Time.timeScale <= 0f)
            return;
        mTimer += Time.deltaTime / mDuration;

        // The screen target is fixed in Start, but its world position is recomputed each frame so
        // it follows camera movement.
        mTargetPosition = Camera.main.ScreenToWorldPoint(mTargetScreenPosition + new Vector3(0, 0, 13)); // 13 entspricht dem Abstand im Inspektor

        transform.position = Vector3.Lerp(mStartingPosition, mTargetPosition, mTimer);

        if (mTimer >= 1f)
        {
            // PlaceHolder means no item was set, so nothing is credited.
            if (mItem != ItemEnum.PlaceHolder)
                GlobalGameObjects.ShopItemHolder.GetItem(mItem).AddCharges(1);

            Destroy(this.gameObject);
        }
    }

    public void SetItem(ItemEnum item)
    {
        mItem = item;
    }
}
