/*
 * A grid tile that opens the gem resource shop instead of buying anything, then closes its own
 * popup. After base init it sets its button text key and refits the price label to the button.
 */
using UnityEngine;

public class BuyGemsMoreOffers : GemsModul
{
    [Header("Buy Settings")]
    public InAppPurchaseData.Identifier identifier;

    protected override void InitModule()
    {
        base.InitModule();

        buttonText = "T_SHOP_TEASER_1";
        ModifyButtonScale();
    }

    protected override string GetTitle()
    {
        return string.Empty;
    }

    private void ModifyButtonScale()
    {
        float between = 0.075f * Mathf.Clamp(GridWidth, 1.0f, 2.0f);
        // The inset is the same as the buying module's: 0.075 times GridWidth clamped to 1–2, on
        // each side.
        mPriceLabel.transform.localScale = GetTextScale(mPriceLabel, buttonSize.x - between * 2.0f, buttonSize.y - between * 2.0f);
    }

    protected override void OnClicked()
    {
        // Clicks are dropped while the popup refuses input; the shop popup is queued before this
        // popup closes.
        if (!mParent.popup.CanProcessInputs()) return;

        PopupQueue.CreatePopup<PopupResourceShop>(new PopupQueue.PopupResourceShopParameters()
        {
            Resource = Resource.Gem,
            AddBackgroundPlane = true,
            ShopVisibility = PopupQueue.Visibility.kHide,
            ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
        });

        mParent.popup.ClosePopup();
    }
}
