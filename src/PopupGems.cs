/*
 * Opens the gem shop: it can pause time, instantiates the shop prefab under a new parent, adds a
 * back button, and sizes the layout to the screen width left over beside the resource display and
 * shop area.
 */
using UnityEngine;

public class PopupGems : Popup
{
    public PopupGems()
    {
    }

    public static Popup Create(PopupQueue.PopupGemsParameters param)
    {
        if (param.ShouldPause)
        {
            TimeScaleHandler.RequestStop();
        }

        GameObject shopPrefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/PopupLayouts/GemShop");

        GameObject popupParent = new GameObject("PopupResourceShopParent");
        GameObject uiElements = GameObject.Instantiate(shopPrefab) as GameObject;

        uiElements.transform.parent = popupParent.transform;
        PopupGems popup = popupParent.AddComponent<PopupGems>();
        popup.mPauseGame = param.ShouldPause;
        popup.mCancelCallback = param.CallbackCancel;
        // The success callback is attached to the back button, so pressing back runs it before
        // closing.
        popup.backbuttonCallback += param.CallbackSuccess;
        Popup.PlaceInMidOfScreen(popupParent, true);

        float shopExtendX = GlobalGameObjects.ShopHud.GetShopExtentX();
        // Width left for the popup is the screen width minus the resource display width and the
        // shop extent.
        float popupScaleX = ScreenHelper.GetScreenWorldWidth() - GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth() - shopExtendX;

        ResourceDisplay.ResourceGraphics closeButtonDisplay = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.Gem);
        var button = BasicButton.CreateButton("Back-Button", closeButtonDisplay.close, () =>
            {
                // Presses are ignored while the popup cannot process input, so neither the
                // callback nor the close runs then.
                if (popup.CanProcessInputs())
                {
                    if (popup.backbuttonCallback != null)
                    {
                        popup.backbuttonCallback();
                    }
                    popup.ClosePopup();
                }
            }, popup.transform, 12000f, true);

        ResourceShopLayout layout = uiElements.GetComponent<ResourceShopLayout>();
        layout.Initialize(new ResourceShopLayout.ResourceShopLayoutData(popupParent.transform.position, new Vector3(popupScaleX, ScreenHelper.GetScreenWorldHeight(true), 0f), popup, button, Resource.Gem));
        // Scaled by the available screen height, so the prefab grows with the screen.
        uiElements.transform.localScale = Vector3.one * Config.GetAvailableScreenHeight(true);

        GoogleAnalyticsHandler.LogView("GEM_TEASER_POPUP");
        return popup;
    }

    public override void ClosePopup()
    {
        Popup.RemovePopup(gameObject);
    }
}
