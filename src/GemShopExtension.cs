/*
 * Adds purchase handling to a shop entry and is driven by the global purchase manager it observes.
 * It provides an optional price tag, a spinner, and buttons that request restore-transactions or
 * remove-ads. InitModule registers the observer and asks for item data. CreateSpinner must run
 * before any request or pending check, and stretchBox and boxTitle must be assigned, because both
 * are used without null checks. A request shows the spinner and zeroes the entry's alpha; success
 * or failure undoes both, and a remove-ads success also swaps the icon.
 */
using UnityEngine;

public class GemShopExtension : MonoBehaviour, IPurchaseObserver
{
    /// <summary>
    /// Item shown on the price tag and compared with the manager's current request; kInvalid turns
    /// off that pending check in InitModule.
    /// </summary>
    public InAppPurchaseData.Identifier identifier;

    private GameObject mSpinner;

    public StretchBox stretchBox;
    public CCText boxTitle;

    private StretchBox mPriceBox;
    private CCText mPriceText;
    private Vector2 mSize;

    public void InitModule()
    {
        GlobalGameObjects.InAppPurchaseManager.AddObserver(this);
        GlobalGameObjects.InAppPurchaseManager.UpdateItemInformation();

        // The price is applied here only if CreatePriceTag has already run; otherwise
        // OnItemInformationUpdated fills it in once the tag exists.
        if (mPriceText != null)
        {
            SetPriceByItemData();
        }

        if (GlobalGameObjects.InAppPurchaseManager.GetCurrentRequestIdentifier() == identifier && identifier != InAppPurchaseData.Identifier.kInvalid)
        {
            ShowSpinner(true);
            Desaturate(true);
        }
    }

    private void SetPriceByItemData()
    {
        InAppPurchaseData.ItemData item = GlobalGameObjects.InAppPurchaseManager.GetItemData(identifier);
        if (item != null && !string.IsNullOrEmpty(item.price))
        {
            mPriceText.Text = item.price;
        }
        else
        {
            mPriceText.Text = galrerel.Language.Get("T_INAPP_GET_IT");
        }

        // A known price uses the big number font and the price number material; the fallback text
        // uses the shop price material and its font.
        if (item != null && !string.IsNullOrEmpty(item.price))
        {
            mPriceText.Text = item.price;
            mPriceText.Font = PopupConfiguration.NumberFontBig();
            mPriceText.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.ShopPriceNumberMaterial();
        }
        else
        {
            mPriceText.Text = galrerel.Language.Get("T_INAPP_GET_IT");
            mPriceText.Font = BitmapManager.GetFont(PopupConfiguration.ShopPriceMaterial());
            mPriceText.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.ShopPriceMaterial();
        }

        // The fit box is the tag's fixed 0.5 width and the stored height, less the inset on each
        // side: 0.35 by 0.85 for a height of 1. This inset is wider than the 0.05 used when the
        // tag is first built.
        float between = 0.075f;
        mPriceText.transform.localScale = GetTextScale(mPriceText, 0.5f - between * 2.0f, mSize.y - between * 2.0f);
    }

    /// <summary>
    /// Builds a tilted price tag under root. It has a tinted background box, the tag sprite and a
    /// text label, all on root's layer. It stores size for later refits and asks for fresh item
    /// data so a price can replace the fallback text.
    /// </summary>
    public GameObject CreatePriceTag(GameObject root, Vector2 size)
    {
        mSize = size;

        // A copy, so changes made through the two boxes don't reach the configured material; both
        // boxes share this one copy.
        Material priceTagMaterial = new Material(PopupConfiguration.ShopPriceTagMaterial());

        float between = 0.05f;

        GameObject priceTagRoot = new GameObject("PriceBox");
        priceTagRoot.transform.parent = root.transform;
        priceTagRoot.layer = root.layer;
        // Placed right of centre at 40% of the width, x 0.4 for a width of 1.
        priceTagRoot.transform.localPosition = new Vector3(0.4f * size.x, 0.03f, -1.25f);

        mPriceBox = new StretchBox(0.5f, 0.5f * size.y, 0.2f, PopupConfiguration.ShopPriceTagBackground(), priceTagMaterial, false);
        mPriceBox.gameObject.transform.parent = priceTagRoot.transform;
        // Both boxes are 0.5 wide and half the height and are shifted by (-0.25, -0.125 × height).
        // They differ only by 0.25 in z and by sprite.
        mPriceBox.gameObject.transform.localPosition = new Vector3(-0.25f, -0.25f * size.y * 0.5f, -0.25f);
        mPriceBox.gameObject.layer = root.layer;
        // Fixed RGB tint given as 0–255 components divided by 255.
        mPriceBox.SetColor(new Color(177.0f / 255.0f, 227.0f / 255.0f, 42.0f / 255.0f));

        StretchBox priceTag = new StretchBox(0.5f, 0.5f * size.y, 0.2f, PopupConfiguration.ShopPriceTag(), priceTagMaterial, false);
        priceTag.gameObject.transform.parent = priceTagRoot.transform;
        priceTag.gameObject.layer = root.layer;
        priceTag.gameObject.transform.localPosition = new Vector3(-0.25f, -0.25f * size.y * 0.5f, 0.0f);

        GameObject priceLabel = new GameObject("Price");
        priceLabel.transform.parent = priceTagRoot.transform;
        priceLabel.layer = root.layer;
        mPriceText = Helper.CreateText(priceLabel, PopupConfiguration.ShopPriceMaterial(), galrerel.Language.Get("T_INAPP_GET_IT"));
        mPriceText.Font = BitmapManager.GetFont(PopupConfiguration.ShopPriceMaterial());
        // The scale fits the fallback text into 0.4 wide by the height less 0.1.
        priceLabel.transform.localScale = GetTextScale(mPriceText, 0.5f - between * 2.0f, size.y - between * 2.0f);
        priceLabel.transform.localPosition = new Vector3(0.0f, 0.125f * size.y, -0.5f);

        // The whole tag, boxes and label together, is rotated -3 degrees about z.
        priceTagRoot.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -3.0f);

        GlobalGameObjects.InAppPurchaseManager.UpdateItemInformation();

        return priceTagRoot;
    }

    /// <summary>
    /// Uniform scale that fits the label's mesh bounds into the box on the tighter axis: a 2×0.5
    /// mesh in a 0.4×0.85 box gives min(0.2, 1.7) = 0.2.
    /// </summary>
    protected Vector3 GetTextScale(CCText label, float maxX, float maxY)
    {
        label.mesh.RecalculateBounds();
        float x = maxX / label.mesh.bounds.size.x;
        float y = maxY / label.mesh.bounds.size.y;
        return Vector3.one * Mathf.Min(x, y);
    }

    /// <summary>
    /// The spinner starts hidden at 0.3 scale in front of root; Update turns it only while it is
    /// active.
    /// </summary>
    public void CreateSpinner(GameObject root)
    {
        mSpinner = new GameObject("Spinner");
        mSpinner.layer = LayerMask.NameToLayer("UI");
        mSpinner.transform.parent = root.transform;
        mSpinner.transform.localPosition = new Vector3(0.0f, 0.03f, -2.0f);

        SpriteRenderer spriteRenderer = mSpinner.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = PopupConfiguration.DailyRewardDoubleSpinner();

        mSpinner.transform.localScale = Vector3.one * 0.3f;
        mSpinner.SetActive(false);
    }

    private void ShowSpinner(bool enable)
    {
        mSpinner.SetActive(enable);
    }

    /// <summary>
    /// Sets alpha to 0 when desaturate is true and to 1 otherwise, keeping RGB. This covers the
    /// stretch box, the title, the optional price box and text, and the child named Icon, which
    /// must exist under stretchBox.
    /// </summary>
    private void Desaturate(bool desaturate)
    {
        Color c = stretchBox.GetColor();
        c.a = desaturate ? 0 : 1;
        stretchBox.SetColor(c);

        if(mPriceBox != null)
        {
            c = mPriceBox.GetColor();
            c.a = desaturate ? 0 : 1;
            mPriceBox.SetColor(c);
        }

        c = boxTitle.Color;
        c.a = desaturate ? 0 : 1;
        boxTitle.Color = c;

        if(mPriceText != null)
        {
            c = mPriceText.Color;
            c.a = desaturate ? 0 : 1;
            mPriceText.Color = c;
        }

        Transform icon = stretchBox.gameObject.transform.FindChild("Icon");
        c = icon.GetComponent<SpriteRenderer>().color;
        c.a = desaturate ? 0 : 1;
        icon.GetComponent<SpriteRenderer>().color = c;
    }

    void Update()
    {
        if (mSpinner != null && mSpinner.activeInHierarchy)
        {
            // The turn rate is scaled by RealTimesystem.RealDeltaTime; a delta of 0.02 turns the
            // spinner by -3.6 degrees.
            float DegreesPerSecond = -180.0f;
            float degree = DegreesPerSecond * RealTimesystem.RealDeltaTime;
            mSpinner.transform.Rotate(Vector3.forward, degree);
        }
    }

    void OnDestroy()
    {
        // Unregistering is skipped when the manager is already null during teardown.
        if (GlobalGameObjects.InAppPurchaseManager != null)
        {
            GlobalGameObjects.InAppPurchaseManager.RemoveObserver(this);
        }
    }

    #region Button Handler
    public void OnRestoreTransactionsClicked()
    {
        // Does nothing while any request is pending, so repeated clicks start no second request.
        if (GlobalGameObjects.InAppPurchaseManager.HasPendingPurchaseRequest()) return;

        // Requests the fixed restore identifier, not this entry's identifier, but uses this
        // entry's spinner and fade.
        GlobalGameObjects.InAppPurchaseManager.RequestPurchase(InAppPurchaseData.Identifier.kRestoreTransactions);
        ShowSpinner(true);
        Desaturate(true);
    }

    public void OnRemoveAdsClicked()
    {
        if (GlobalGameObjects.InAppPurchaseManager.HasPendingPurchaseRequest()) return;

        GlobalGameObjects.InAppPurchaseManager.RequestPurchase(InAppPurchaseData.Identifier.kRemoveAds);
        ShowSpinner(true);
        Desaturate(true);
    }
    #endregion

    #region IPurchaseObserver implementation
    public void OnPurchaseSuccess()
    {
        ShowSpinner(false);
        Desaturate(false);

        // The icon swap depends on this entry's identifier, not on which item was requested.
        if (identifier == InAppPurchaseData.Identifier.kRemoveAds)
        {
            Transform icon = stretchBox.gameObject.transform.FindChild("Icon");
            icon.GetComponent<SpriteRenderer>().sprite = PopupConfiguration.RemovedAdsButton();
        }
    }

    public void OnPurchaseFailure()
    {
        ShowSpinner(false);
        Desaturate(false);
    }

    public void OnItemInformationUpdated()
    {
        // Entries without a price tag ignore item data updates.
        if(mPriceText != null)
        {
            SetPriceByItemData();
        }
    }
    #endregion
}
