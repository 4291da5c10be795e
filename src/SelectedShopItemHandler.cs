/*
 * Input module that clears the shop's selected item at the start of any touch or mouse press. When
 * the shop is visible, it first hands further input to the current item selection handler and
 * turns off that handler's long press.
 */
using UnityEngine;

public class SelectedShopItemHandler : IInputModule
{
    private InputHandler mInputHandler;

    protected override void Start()
    {
        base.Start();
        priority = 600;
        mInputHandler = GetComponent<InputHandler>();
    }

    public override bool TouchBegin(int fingerId)
    {
        Touch currentTouch;
        if (Helper.GetTouchByFingerId(fingerId, out currentTouch))
        {
            return HandleSelectedShopItem(currentTouch.position);
        }

        return false;
    }

    public override bool MouseBegin(int mouseBtn)
    {
        return HandleSelectedShopItem(Input.mousePosition);
    }

    private bool HandleSelectedShopItem(Vector3 screenPosition)
    {
        if (GlobalGameObjects.ShopHud.GetSelectedShopItem() != null)
        {
            if (GlobalGameObjects.ShopHud.shopVisible)
            {
                ItemSelectionInputHandler currentItemSelectionInputHandler =
                    GlobalGameObjects.ShopHud.GetCurrentItemSelectionInputHandler();
                mInputHandler.GiveInputsToHandler(currentItemSelectionInputHandler);
                currentItemSelectionInputHandler.GetComponent<LongPressable>().EnableLongpress(false);
            }

            GlobalGameObjects.ShopHud.SetSelectedShopItem(null);
        }

        // Returns false in every case, including after clearing a selection.
        return false;
    }
}
