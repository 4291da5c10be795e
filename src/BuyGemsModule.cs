/*
 * A grid module that buys the gem package named by identifier and mirrors the state of the
 * purchase. On init it registers with the global purchase manager, asks for fresh item data and
 * shows either the price or a localized fallback. If the manager's current request is this
 * identifier, it shows the spinner and fades out its visuals. A click requests the purchase and
 * enters the same waiting look, and the observer callbacks restore the look or refresh the price.
 * It unregisters from the manager on destroy.
 */
using UnityEngine;

public class BuyGemsModule : GemsModul, IPurchaseObserver
{
    [Header("Buy Settings")]
    public InAppPurchaseData.Identifier identifier = InAppPurchaseData.Identifier.kGemPackage01;

    protected override void InitModule()
    {
        base.InitModule();
        GlobalGameObjects.InAppPurchaseManager.AddObserver(this);
        GlobalGameObjects.InAppPurchaseManager.UpdateItemInformation();
        SetPriceByItemData();

        // This restores the waiting look when the module is built while its own purchase request
        // is still current.
        if (GlobalGameObjects.InAppPurchaseManager.GetCurrentRequestIdentifier() == identifier)
        {
            ShowSpinner();
            Desaturate();
        }
    }

    protected override string GetTitle()
    {
        InAppPurchaseData.ItemData item = GlobalGameObjects.InAppPurchaseManager.GetItemData(identifier);
        // The title is the package amount as text; it is empty while no item data exists.
        if (item != null) return item.amount.ToString();
        return string.Empty;
    }

    private void SetPriceByItemData()
    {
        InAppPurchaseData.ItemData item = GlobalGameObjects.InAppPurchaseManager.GetItemData(identifier);
        // A missing item and an empty price string both fall back to the localized T_INAPP_GET_IT
        // text. That text is drawn in the button material and its font instead of the number font.
        if (item != null && !string.IsNullOrEmpty(item.price))
        {
            mPriceLabel.Text = item.price;
            mPriceLabel.Font = numberFont;
            mPriceLabel.GetComponent<Renderer>().sharedMaterial = numberMaterial;
        }
        else
        {
            mPriceLabel.Text = galrerel.Language.Get("T_INAPP_GET_IT");
            mPriceLabel.Font = BitmapManager.GetFont(buttonMaterial);
            mPriceLabel.GetComponent<Renderer>().sharedMaterial = buttonMaterial;
        }

        // The inset grows with GridWidth clamped to 1–2; GridWidth 1.5 gives 0.1125 on each side.
        // The label then takes the smaller of the two axis fits.
        float between = 0.075f * Mathf.Clamp(GridWidth, 1.0f, 2.0f);
        mPriceLabel.transform.localScale = GetTextScale(mPriceLabel, buttonSize.x - between * 2.0f, buttonSize.y - between * 2.0f);
    }

    void OnDestroy()
    {
        if (GlobalGameObjects.InAppPurchaseManager != null)
        {
            GlobalGameObjects.InAppPurchaseManager.RemoveObserver(this);
        }
    }

    protected override void OnClicked()
    {
        // Clicks do nothing while the popup refuses input or any purchase request is pending, so a
        // second click cannot issue another request.
        if (!mParent.popup.CanProcessInputs() || GlobalGameObjects.InAppPurchaseManager.HasPendingPurchaseRequest()) return;

        GlobalGameObjects.InAppPurchaseManager.RequestPurchase(identifier);
        ShowSpinner();
        Desaturate();
    }

    /// <summary>
    /// Sets alpha to zero on the background, price box, price label and title and keeps their RGB.
    /// Saturate sets the same four back to alpha one.
    /// </summary>
    private void Desaturate()
    {
        Color c = mBackground.GetComponent<SpriteRenderer>().color;
        c.a = 0.0f;
        mBackground.GetComponent<SpriteRenderer>().color = c;
        c = mPriceStretchbox.GetColor();
        c.a = 0.0f;
        mPriceStretchbox.SetColor(c);
        c = mPriceLabel.Color;
        c.a = 0.0f;
        mPriceLabel.Color = c;
        c = mTitleLabel.Color;
        c.a = 0.0f;
        mTitleLabel.Color = c;
    }

    private void Saturate()
    {
        Color c = mBackground.GetComponent<SpriteRenderer>().color;
        c.a = 1.0f;
        mBackground.GetComponent<SpriteRenderer>().color = c;
        c = mPriceStretchbox.GetColor();
        c.a = 1.0f;
        mPriceStretchbox.SetColor(c);
        c = mPriceLabel.Color;
        c.a = 1.0f;
        mPriceLabel.Color = c;
        c = mTitleLabel.Color;
        c.a = 1.0f;
        mTitleLabel.Color = c;
    }

    #region IPurchaseObserver implementation
    /// <summary>
    /// Success and failure both end the waiting look in the same way; the amount shown does not
    /// change here.
    /// </summary>
    public void OnPurchaseSuccess()
    {
        HideSpinner();
        Saturate();
    }

    public void OnPurchaseFailure()
    {
        HideSpinner();
        Saturate();
    }

    /// <summary>
    /// Runs again whenever the manager reports new item data, so the fallback text is replaced once
    /// a price is known.
    /// </summary>
    public void OnItemInformationUpdated()
    {
        SetPriceByItemData();
    }
    #endregion
}
