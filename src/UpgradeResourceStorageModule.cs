/*
 * A clickable grid card that offers to raise the storage cap of one resource. InitModule builds
 * everything under a fresh root: a collider and click handler, the background boxes, a title, and
 * a bar holding the resource icon, an arrow and the current and next cap values. A price button is
 * added unless storage is already maxed; when it is maxed, the card is drawn 80% as tall and in
 * grayscale. OnClicked spends the related resource when affordable and asks the parent to refresh.
 * Otherwise it opens a gem popup whose callbacks reopen the popup recorded at click time.
 * UpdateModule rebuilds the card by destroying the root and running InitModule again.
 */
using UnityEngine;
using System.Collections;

public class UpgradeResourceStorageModule : ResourceShopModule
{
    [Header("Main Settings")]
    public Vector2 size;
    public float heightOffset;
    public float margin;
    public Color backgroundColor;
    public Sprite stretchBox;
    public Sprite stretchBoxBackground;
    public Material defaultMaterial;
    public Material backgroundMaterial;
    public Material shadowMaterial;

    [Header("Text Settings")]
    public Material TextMaterial;
    public float textHeightOffset;
    public Color textColor;

    [Header("Bar Settings")]
    public Sprite barStretchBox;
    public Sprite barStretchBoxInner;
    public Sprite barStretchBoxBackground;
    public Vector2 barSize;
    public float barHeightOffset;

    [Header("Content Settings")]
    public float iconSize;
    public Sprite arrow;
    public Sprite arrowBackground;
    public float arrowHeight;
    public float arrowWidthOffset;
    public float currentMaxWidthOffset;
    public float newMaxWidthOffset;

    [Header("Button Settings")]
    public Vector2 buttonSize;
    public float buttonHeightOffset;
    public float buttonRotation;

    /// <summary>
    /// Equals size, except that y shrinks to 80% when storage is maxed. Every position in the card
    /// is derived from it.
    /// </summary>
    private Vector2 mUsedSize = Vector2.zero;
    /// <summary>
    /// Parent of all generated visuals and the click target. UpdateModule destroys and replaces it,
    /// so references to its children do not survive a refresh.
    /// </summary>
    private GameObject mRoot = null;

    // Price
    private CCText mPriceText;

    // Content
    private CCText mCurrentMaxText;
    /// <summary>
    /// Like mCurrentMaxText, this is reassigned on each rebuild.
    /// </summary>
    private CCText mNewMaxText;

    // Popup
    private PopupQueue.PopupParameters mPopupParameters = null;

    // Animations
    private IEnumerator mShakeAction = null;
    /// <summary>
    /// Captured in Start. UpdateScale eases back to this value, and UpdateModule hands it to the
    /// button handler.
    /// </summary>
    private Vector3 mDefaultScale = Vector3.zero;

    /// <summary>
    /// Creates a new root on every call. UpdateModule relies on this to rebuild the card after a
    /// purchase.
    /// </summary>
    protected override void InitModule()
    {
        mRoot = new GameObject("Root");
        mRoot.transform.parent = transform;
        // Shifts the root half a cell right and down, so content drawn around the root's origin is
        // centred in the grid cell.
        mRoot.transform.localPosition = new Vector3(GridWidth * 0.5f, -GridHeight * 0.5f, 0.0f);
        mRoot.gameObject.layer = LayerMask.NameToLayer("UI");

        ResourceDisplay.ResourceGraphics resourceData = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(mResourceType);
        // Maxed storage switches the whole card into the grayscale, price-less variant.
        bool grayedOut = GlobalGameObjects.ResourceManager.IsResourceStorageMaxed(resourceData.type);

        mUsedSize = size;
        // For example, a size of (4, 5) becomes (4, 4) when maxed.
        mUsedSize.y *= grayedOut ? 0.8f : 1.0f;

        BoxCollider coll = mRoot.AddComponent<BoxCollider>();
        // The collider is 10% taller than the card and sits 0.2 in front of it. For a height of 4
        // it is 4.4 tall, centred 0.1 down, so it spans from -2.3 to 2.1.
        coll.size = new Vector3(mUsedSize.x, mUsedSize.y * 1.1f, 0.2f);
        coll.center = new Vector3(0.0f, -mUsedSize.y * 0.025f, -0.2f);

        // The button components are added to the root itself, so the whole card responds to
        // clicks.
        AddButtonComponents(mRoot, OnClicked);

        // Background
        Vector3 rootPosition = new Vector3(-mUsedSize.x * 0.5f, -mUsedSize.y * 0.5f + heightOffset, 0.0f);
        // rootPosition is the card's lower-left corner relative to the root, raised by
        // heightOffset. Both boxes share one material copy.
        Material material = new Material(defaultMaterial);
        StretchBox backgroundShadow = new StretchBox(mUsedSize.x, mUsedSize.y, 0.3f, stretchBoxBackground, material, false);
        backgroundShadow.gameObject.transform.parent = mRoot.transform;
        backgroundShadow.gameObject.transform.localPosition = rootPosition;
        backgroundShadow.gameObject.layer = mRoot.layer;
        if (grayedOut)
        {
            // The shadow is only tinted when grayed out; otherwise it keeps its default colour.
            backgroundShadow.SetColor(GrayOutColor(Color.white));
        }

        // This box sits 0.05 in front of the shadow at the same corner.
        StretchBox background = new StretchBox(mUsedSize.x, mUsedSize.y, 0.3f, stretchBox, material, false);
        background.gameObject.transform.parent = mRoot.transform;
        background.gameObject.transform.localPosition = rootPosition + Vector3.back * 0.05f;
        background.gameObject.layer = mRoot.layer;
        Color bgColor = backgroundColor;
        if (grayedOut)
        {
            bgColor = GrayOutColor(bgColor);
        }
        background.SetColor(bgColor);

        CreateTitle(mRoot, rootPosition, resourceData, grayedOut);

        CreateContent(mRoot, rootPosition, resourceData, grayedOut);

        // When maxed there is no price box, so mPriceText stays unset.
        if (!grayedOut)
        {
            CreatePriceBox(mRoot, rootPosition, buttonSize);
        }

        // The pulsing animation runs only when the parent is an UpgradeStorageSpaceLayout.
        if (mParent is UpgradeStorageSpaceLayout)
        {
            StartCoroutine(ScaleAnimation());
        }
    }

    /// <summary>
    /// Pulses endlessly. sin(ratio·π) completes a cycle every 2 × 0.66 = 1.32 s, so curValue moves
    /// between 0 and 1 and the scale moves between the captured scale and 95% of it. For example,
    /// timer 0.33 gives ratio 0.5, curValue 1 and scale 0.95×. It uses Time.deltaTime, so it stops
    /// advancing when time scale is zero.
    /// </summary>
    protected virtual IEnumerator ScaleAnimation()
    {
        float timer = 0.0f;
        float frenquency = 0.66f;
        float amplitude = -0.05f;

        Vector3 defaultScale = mRoot.transform.localScale;

        while (true)
        {
            timer += Time.deltaTime;
            float ratio = timer / frenquency;
            float curValue = (0.5f + Mathf.Sin(ratio * Mathf.PI) * 0.5f);
            mRoot.transform.localScale = defaultScale * (1.0f + curValue * amplitude);

            yield return null;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Records the root scale once, as the target for later scale resets.
        mDefaultScale = mRoot.transform.localScale;
    }

    /// <summary>
    /// The title container is centred above the card, textHeightOffset past its top edge, at z
    /// -0.25 so it sits in front of the boxes.
    /// </summary>
    private void CreateTitle(GameObject root, Vector3 rootPosition, ResourceDisplay.ResourceGraphics resourceData, bool grayScaled)
    {
        // Container
        GameObject container = new GameObject("Title");
        container.transform.parent = root.transform;
        container.transform.localPosition = new Vector3(rootPosition.x + mUsedSize.x * 0.5f, rootPosition.y + mUsedSize.y + textHeightOffset, -0.250f);
        container.layer = root.layer;

        // Text
        string titlePrefix = galrerel.Language.Get(resourceData.storageTitle);
        string title = galrerel.Language.GetStringWithParams("T_STORAGE_UPGRADE", "type", titlePrefix);
        CCText titleCCText = Helper.CreateText(container, resourceData.textMaterial, title);
        // The text must fit the card width minus the field margin on both sides, with a height of
        // 0.25.
        container.transform.localScale = GetTextScale(titleCCText, mUsedSize.x - margin * 2.0f, 0.25f);

        // The grayed version swaps to the shared button-title material and draws only a slightly
        // offset shadow. The normal version adds a text background as well.
        if (grayScaled)
        {
            titleCCText.GetComponent<Renderer>().material = GlobalGameObjects.ResourceDisplay.materialButtonTitle;
            Helper.CreateTextShadow(container, shadowMaterial, new Vector2(0.001f, -0.03f));
        }
        else
        {
            Helper.CreateTextBackground(container, backgroundMaterial);
            Helper.CreateTextShadow(container, shadowMaterial, new Vector2(0.0f, -0.03f));
        }
    }

    /// <summary>
    /// Replaces r, g and b with their weighted luminance and keeps alpha. For example, pure red (1,
    /// 0, 0, a) becomes (0.3, 0.3, 0.3, a).
    /// </summary>
    private Color GrayOutColor(Color c)
    {
        Vector3 LUM = new Vector3(0.3f, 0.59f, 0.11f);
        float brightness = Vector3.Dot(new Vector3(c.r, c.g, c.b), LUM);
        c.r = brightness;
        c.g = brightness;
        c.b = brightness;
        return c;
    }

    private void CreateContent(GameObject root, Vector3 rootPosition, ResourceDisplay.ResourceGraphics resourceData, bool grayedOut)
    {
        // Main Vars
        Material material = new Material(defaultMaterial);
        // position is the bar's lower-left corner, centred horizontally on the card and centred
        // vertically plus barHeightOffset.
        Vector3 position = new Vector3(rootPosition.x + (mUsedSize.x - barSize.x) * 0.5f, rootPosition.y + (mUsedSize.y - barSize.y) * 0.5f + barHeightOffset, -0.100f);
        if (grayedOut)
        {
            // Scales the offset from the root rather than adding to it. For example, y = -0.4
            // becomes -1.0, which moves the bar further from the card's centre to suit the shorter
            // maxed card.
            position.y *= 2.5f;
        }

        // Bar
        Color colorBar;
        // Bar layers by depth offset: shadow 0, background -0.05, decoration -0.075, inner shadow
        // -0.1, inner border -0.15. Each is tinted separately and grayed when maxed.
        StretchBox barBackgroundShadow = new StretchBox(barSize.x, barSize.y, 0.225f, barStretchBoxBackground, material, false);
        barBackgroundShadow.gameObject.transform.parent = root.transform;
        barBackgroundShadow.gameObject.transform.localPosition = position;
        barBackgroundShadow.gameObject.layer = root.layer;

        colorBar = resourceData.outlineColor;
        if (grayedOut)
        {
            colorBar = GrayOutColor(colorBar);
        }
        barBackgroundShadow.SetColor(colorBar);

        StretchBox barBackground = new StretchBox(barSize.x, barSize.y, 0.225f, barStretchBox, material, false);
        barBackground.gameObject.transform.parent = root.transform;
        barBackground.gameObject.transform.localPosition = position + Vector3.back * 0.05f;
        barBackground.gameObject.layer = root.layer;

        colorBar = Color.white;
        if (grayedOut)
        {
            colorBar = GrayOutColor(colorBar);
        }
        barBackground.SetColor(colorBar);

        // The inner pieces are half the bar's width and share its left edge, so they cover the
        // left half.
        StretchBox barBorderShadow = new StretchBox(barSize.x * 0.5f, barSize.y, 0.225f, barStretchBoxInner, material, false);
        barBorderShadow.gameObject.transform.parent = root.transform;
        barBorderShadow.gameObject.transform.localPosition = position + Vector3.back * 0.1f;
        barBorderShadow.gameObject.layer = root.layer;

        colorBar = resourceData.outlineColor;
        if (grayedOut)
        {
            colorBar = GrayOutColor(colorBar);
        }
        barBorderShadow.SetColor(colorBar);

        StretchBox barBorder = new StretchBox(barSize.x * 0.5f, barSize.y, 0.225f, barStretchBox, material, false);
        barBorder.gameObject.transform.parent = root.transform;
        barBorder.gameObject.transform.localPosition = position + Vector3.back * 0.15f;
        barBorder.gameObject.layer = root.layer;

        colorBar = resourceData.buttonColor;
        if (grayedOut)
        {
            colorBar = GrayOutColor(colorBar);
        }
        barBorder.SetColor(colorBar);

        StretchBox barDecoration = new StretchBox(barSize.x, barSize.y, 0.225f, barStretchBox, material, false);
        barDecoration.gameObject.transform.parent = root.transform;
        barDecoration.gameObject.transform.localPosition = position + Vector3.back * 0.075f;
        barDecoration.gameObject.layer = root.layer;

        // The decoration uses the resource's deco colour at 0.6 alpha over the white background.
        // GrayOutColor keeps that alpha.
        colorBar = new Color(resourceData.decoColor.r, resourceData.decoColor.g, resourceData.decoColor.b, 0.6f);
        if (grayedOut)
        {
            colorBar = GrayOutColor(colorBar);
        }
        barDecoration.SetColor(colorBar);


        // Icon
        GameObject resourceIconRoot = new GameObject("ResourceIcon");
        resourceIconRoot.transform.parent = root.transform;
        resourceIconRoot.layer = root.layer;
        SpriteRenderer resourceIconRenderer = resourceIconRoot.AddComponent<SpriteRenderer>();
        resourceIconRenderer.sprite = resourceData.IconWithshadow;
        if (grayedOut)
        {
            resourceIconRenderer.material = GlobalGameObjects.ResourceDisplay.materialGrayscaleSprites;
        }

        float boundsX = resourceIconRenderer.bounds.size.x;
        float boundsY = resourceIconRenderer.bounds.size.y;
        // Normalises the sprite's longer side to 1 before multiplying by iconSize. Bounds 2×1 give
        // a scale of 0.5, so the icon becomes iconSize wide. The bounds are read while the icon's
        // own scale is still one.
        float scaleResource = boundsX > boundsY ? 1.0f / boundsX : 1.0f / boundsY;
        resourceIconRoot.transform.localScale = Vector3.one * scaleResource * iconSize;
        // The icon is placed near the bar's left edge, at the bar's vertical centre, in front of
        // all the bar layers.
        resourceIconRoot.transform.localPosition = new Vector3(position.x + iconSize * 0.33f, position.y + barSize.y * 0.5f, -0.35f);


        // Arrow
        GameObject arrowBackgroundRoot = new GameObject("ArrowBackground");
        arrowBackgroundRoot.transform.parent = root.transform;
        arrowBackgroundRoot.layer = root.layer;
        SpriteRenderer arrowBackgroundRenderer = arrowBackgroundRoot.AddComponent<SpriteRenderer>();
        arrowBackgroundRenderer.sprite = arrowBackground;
        arrowBackgroundRenderer.color = resourceData.outlineColor;
        if (grayedOut)
        {
            arrowBackgroundRenderer.material = GlobalGameObjects.ResourceDisplay.materialGrayscaleSprites;
        }

        GameObject arrowRoot = new GameObject("Arrow");
        arrowRoot.transform.parent = root.transform;
        arrowRoot.layer = root.layer;
        SpriteRenderer arrowRenderer = arrowRoot.AddComponent<SpriteRenderer>();
        arrowRenderer.sprite = arrow;
        if (grayedOut)
        {
            arrowRenderer.material = GlobalGameObjects.ResourceDisplay.materialGrayscaleSprites;
        }

        // Both arrow sprites take the background's height-based scale, so they stay aligned and
        // the background ends up arrowHeight tall. x = 0 centres them on the card.
        scaleResource = 1.0f / arrowBackgroundRenderer.bounds.size.y;

        arrowBackgroundRoot.transform.localPosition = new Vector3(0.0f, position.y + barSize.y * 0.5f, -0.400f);
        arrowBackgroundRoot.transform.localScale = Vector3.one * scaleResource * arrowHeight;

        arrowRoot.transform.localPosition = new Vector3(0.0f, position.y + barSize.y * 0.5f, -0.450f);
        arrowRoot.transform.localScale = Vector3.one * scaleResource * arrowHeight;


        // Current Max
        GameObject currentMaxRoot = new GameObject("CurrentMax");
        currentMaxRoot.transform.parent = root.transform;
        currentMaxRoot.layer = root.layer;
        // The current cap sits right of the icon; the new cap below uses its own offset on the
        // same baseline.
        currentMaxRoot.transform.localPosition = new Vector3(resourceIconRoot.transform.localPosition.x + iconSize * 0.5f + currentMaxWidthOffset, position.y + barSize.y * 0.5f, -0.500f);
        // When maxed, the previous storage size is shown on the left. Otherwise the live maximum
        // from ResourceMax is shown.
        int currentSize = grayedOut ? GlobalGameObjects.ResourceManager.GetPreviousStorageSize(mResourceType) : GlobalGameObjects.ResourceManager.ResourceMax[mResourceType];
        mCurrentMaxText = Helper.CreateText(currentMaxRoot, resourceData.amountMaterial, currentSize.ToString());
        mCurrentMaxText.Font = resourceData.amountFont;
        // The arrow's bounds already include its scale, so the text is limited to 85% of the drawn
        // arrow's width.
        currentMaxRoot.transform.localScale = GetTextScale(mCurrentMaxText, arrowRenderer.bounds.size.x * 0.85f, arrowHeight);
        if (grayedOut)
        {
            mCurrentMaxText.GetComponent<Renderer>().material = GlobalGameObjects.ResourceDisplay.materialGrayscaleText;
        }

        // New Max
        int nextSize = GlobalGameObjects.ResourceManager.GetNextStorageSize(mResourceType);
        GameObject newMaxRoot = new GameObject("NewMax");
        newMaxRoot.transform.parent = root.transform;
        newMaxRoot.layer = root.layer;
        newMaxRoot.transform.localPosition = new Vector3(resourceIconRoot.transform.localPosition.x + iconSize * 0.5f + newMaxWidthOffset, position.y + barSize.y * 0.5f, -0.500f);
        mNewMaxText = Helper.CreateText(newMaxRoot, resourceData.amountMaterial, nextSize.ToString());
        mNewMaxText.Font = resourceData.amountFont;
        newMaxRoot.transform.localScale = GetTextScale(mNewMaxText, barSize.x, arrowHeight);
        if (grayedOut)
        {
            mNewMaxText.GetComponent<Renderer>().material = GlobalGameObjects.ResourceDisplay.materialGrayscaleText;
        }
    }

    /// <summary>
    /// The buttonSize parameter hides the field of the same name. The local margin of 0.05 hides
    /// the margin field, so the field has no effect inside this method.
    /// </summary>
    private void CreatePriceBox(GameObject root, Vector3 rootPosition, Vector2 buttonSize)
    {
        Material material = new Material(defaultMaterial);
        float margin = 0.05f;

        // Price Value
        int price = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);

        // Price Resource
        Resource priceResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);

        GameObject _priceBox = new GameObject("PriceBox");
        _priceBox.transform.parent = root.transform;
        _priceBox.layer = root.layer;
        // The box is centred on the card and buttonHeightOffset above its bottom edge.
        _priceBox.transform.localPosition = new Vector3(rootPosition.x + mUsedSize.x * 0.5f, rootPosition.y + buttonHeightOffset, -0.25f);

        StretchBox buttonShadow = new StretchBox(buttonSize.x, buttonSize.y, 0.3f, stretchBoxBackground, material, false);
        buttonShadow.gameObject.transform.parent = _priceBox.transform;
        buttonShadow.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.1f);
        buttonShadow.gameObject.layer = root.layer;

        StretchBox button = new StretchBox(buttonSize.x, buttonSize.y, 0.3f, stretchBox, material, false);
        button.gameObject.transform.parent = _priceBox.transform;
        button.gameObject.layer = root.layer;
        button.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.15f);
        // The button takes the colour of the paying resource, not the stored one.
        button.SetColor(GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(priceResource).buttonColor);

        // Price Icon
        GameObject _priceResource = new GameObject("PriceIcon");
        _priceResource.transform.parent = _priceBox.transform;
        _priceResource.layer = root.layer;
        SpriteRenderer resourceRenderer = _priceResource.AddComponent<SpriteRenderer>();
        resourceRenderer.sprite = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(priceResource).simpleIcon;

        float boundsX = resourceRenderer.bounds.size.x;
        float boundsY = resourceRenderer.bounds.size.y;
        float scaleResource = boundsX > boundsY ? 1.0f / boundsX : 1.0f / boundsY;
        // The icon's longer side fits the button height minus top and bottom margins.
        _priceResource.transform.localScale = Vector3.one * scaleResource * (buttonSize.y - margin * 2.0f);

        GameObject _priceText = new GameObject("Price");
        _priceText.transform.parent = _priceBox.transform;
        _priceText.layer = root.layer;
        mPriceText = Helper.CreateText(_priceText, GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(priceResource).priceMaterial, price.ToString());
        mPriceText.Font = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(priceResource).priceFont;
        _priceText.transform.localScale = GetTextScale(mPriceText, buttonSize.x - resourceRenderer.bounds.size.x - margin * 2.0f, buttonSize.y - margin * 3.0f);

        float textBoundsX = mPriceText.mesh.bounds.size.x * mPriceText.transform.localScale.x;
        // Splits the leftover width into three equal gaps: before the text, between text and icon,
        // and after the icon. With a width of 2, text 0.8 and icon 0.5, the gap is (2 - 0.1 - 0.8
        // - 0.5) / 3 = 0.2. That puts the text centre at -0.35 and the icon centre at 0.5.
        float paddingX = (buttonSize.x - margin * 2.0f - textBoundsX - resourceRenderer.bounds.size.x) / 3.0f;
        _priceText.transform.localPosition = new Vector3(-buttonSize.x * 0.5f + margin + paddingX + textBoundsX * 0.5f, 0.0f, -0.25f);
        _priceResource.transform.localPosition = new Vector3(-buttonSize.x * 0.5f + margin + paddingX * 2.0f + textBoundsX + resourceRenderer.bounds.size.x * 0.5f, 0.0f, -0.25f);

        // The whole price box is tilted by buttonRotation degrees about z after layout, so the
        // offsets above apply in its unrotated frame.
        _priceBox.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, buttonRotation);
    }

    private void OnClicked()
    {
        // Clicks are ignored while the parent popup refuses input.
        if (!mParent.popup.CanProcessInputs())
        {
            return;
        }

        // Saved so the gem popup callbacks can reopen the same kind of popup later.
        mPopupParameters = PopupQueue.currentlyOpenPopupParameters;

        Resource priceResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
        int cost = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);

        // Affordable: the cost is spent, the cap is raised, the spend is logged, and the parent is
        // asked to refresh its modules.
        if (GlobalGameObjects.ResourceManager.HasResource(priceResource, cost))
        {
            // Do Purchase
            GlobalGameObjects.ResourceManager.UseResource(priceResource, cost);
            GlobalGameObjects.ResourceManager.IncreaseLimit(mResourceType);

            GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + priceResource.ToString().ToUpper(), "increase storage", cost);

            mParent.TriggerModuleUpdate();
        }
        else
        {
            // When the price itself is in gems, the gem shop opens. Both its cancel and success
            // callbacks reopen the previous popup.
            if (priceResource == Resource.Gem)
            {
                // Gem Popup
                PopupQueue.PopupGemsParameters parameters = new PopupQueue.PopupGemsParameters();
                parameters.CallbackCancel = OnPayWithGemsCanceled;
                parameters.CallbackSuccess = OnPayWithGemsCanceled;
                parameters.AddBackgroundPlane = true;
                parameters.ShopVisibility = PopupQueue.Visibility.kHide;
                parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
                parameters.ShouldPause = true;
                parameters.AddBackgroundPlane = true;
                PopupQueue.CreatePopup<PopupGems>(parameters);
            }
            else
            {
                // Any other shortfall leads to an offer to cover the missing amount with gems.
                CreateGemPopup();
            }

            // In both shortage branches the current popup is closed after the next one is queued.
            mParent.ClosePopup();
        }
    }

    /// <summary>
    /// Reopens the popup saved at click time. A resource shop gets fresh parameters with the cursor
    /// on this module's grid cell. A storage increase popup reuses its saved parameters. Any other
    /// type reopens nothing.
    /// </summary>
    private void OnPayWithGemsCanceled()
    {
        if (mPopupParameters is PopupQueue.PopupResourceShopParameters)
        {
            PopupQueue.PopupResourceShopParameters parameters = new PopupQueue.PopupResourceShopParameters();
            parameters.Resource = mResourceType;
            parameters.AddBackgroundPlane = true;
            parameters.ShopVisibility = PopupQueue.Visibility.kHide;
            parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
            GetPositionInGrid(out parameters.cursorPosX, out parameters.cursorPosY);

            PopupQueue.CreatePopup<PopupResourceShop>(parameters);
        }

        else if (mPopupParameters is PopupQueue.PopupStorageIncreaseParameters)
        {
            PopupQueue.PopupParameters parameters = mPopupParameters;
            PopupQueue.CreatePopup<PopupStorageIncrease>(parameters);
        }
    }

    private void OnPayWithGemsConfirmed()
    {
        Resource priceResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
        int cost = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);
        System.Collections.Generic.List<ShopItem.CurrencyPrices> prices = new System.Collections.Generic.List<ShopItem.CurrencyPrices>();
        prices.Add(new ShopItem.CurrencyPrices(priceResource, cost));

        GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + priceResource.ToString().ToUpper(), "increase storage", cost);

        // Subtract costs from existing resources
        GlobalGameObjects.ResourceManager.UseResource(priceResource, Mathf.Min(cost, GlobalGameObjects.ResourceManager.ResourceAmounts[priceResource]));

        // Increase storage size
        GlobalGameObjects.ResourceManager.IncreaseLimit(mResourceType);

        // Only the resource shop popup is reopened after a gem purchase.
        if (mPopupParameters is PopupQueue.PopupResourceShopParameters)
        {
            PopupQueue.PopupResourceShopParameters parameters = new PopupQueue.PopupResourceShopParameters();
            parameters.Resource = mResourceType;
            parameters.AddBackgroundPlane = true;
            parameters.ShopVisibility = PopupQueue.Visibility.kHide;
            parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
            GetPositionInGrid(out parameters.cursorPosX, out parameters.cursorPosY);

            PopupQueue.CreatePopup<PopupResourceShop>(parameters);
        }
    }

    private void OnTeaserPopupClosed()
    {
        CreateGemPopup();
    }

    private void CreateGemPopup()
    {
        Resource priceResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
        int priceInCost = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);
        // The gem cost is computed from the full price in the related resource.
        int gemCost = ResourceManager.GetGemCostForMissingResource(priceResource, priceInCost);

        ShopItem.CurrencyPrices[] paid = new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices(Resource.Gem, gemCost) };
        // Lists the shortfall the player receives: price minus current stock. For example, a price
        // of 100 with 60 held gives 40.
        ShopItem.CurrencyPrices[] free = new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices(priceResource, priceInCost - GlobalGameObjects.ResourceManager.ResourceAmounts[priceResource]) };

        ResourceManager.CreatePayWithGemsPopup(OnPayWithGemsConfirmed, OnPayWithGemsCanceled, gemCost, free);
    }

    public void Shake()
    {
        // Stops a running shake first, so a repeated shake restarts cleanly instead of two
        // coroutines fighting over the rotation.
        if (mShakeAction != null)
        {
            StopCoroutine(mShakeAction);
        }

        mShakeAction = ShakeAction();
        StartCoroutine(mShakeAction);
    }

    /// <summary>
    /// Rotates z by sin(progress·4π) × lerp(10, 0, progress): two full swings with a decaying
    /// amplitude over 0.75 s. At progress 0.125 the angle is 1 × 8.75 = 8.75°. It uses real delta
    /// time, so it also runs while the game is paused. x and y stay at their starting angles.
    /// </summary>
    private IEnumerator ShakeAction()
    {
        float timer = 0.0f;
        float progress = 0.0f;
        float duration = 0.75f;
        float shakes = 4.0f;
        float maxAngle = 10.0f;

        Vector3 rotation = mRoot.transform.localRotation.eulerAngles;

        while (timer < duration)
        {
            timer += RealTimesystem.RealDeltaTime;
            progress = timer / duration;
            rotation.z = Mathf.Sin(progress * shakes * Mathf.PI) * Mathf.Lerp(maxAngle, 0.0f, progress);
            mRoot.transform.localRotation = Quaternion.Euler(rotation);

            yield return null;
        }

        // Forces an exact zero angle, because the last frame's progress can overshoot 1.
        rotation.z = 0.0f;
        mRoot.transform.localRotation = Quaternion.Euler(rotation);

        mShakeAction = null;
    }

    /// <summary>
    /// Eases the root from its current scale to mDefaultScale over 0.1 s. Vector3.Lerp clamps t, so
    /// a final step past the duration lands exactly on the target.
    /// </summary>
    private IEnumerator UpdateScale()
    {
        float timer = 0.0f;
        float duration = 0.1f;

        Vector3 beginScale = mRoot.transform.localScale;

        while (timer < duration)
        {
            timer += RealTimesystem.RealDeltaTime;
            mRoot.transform.localScale = Vector3.Lerp(beginScale, mDefaultScale, timer / duration);
            yield return new WaitForEndOfFrame();
        }
    }

    // ---------- SHOP ELEMENT INTERFACE ----------

    public override void UpdateModule()
    {
        // Position and scale are saved because the rebuilt root starts from InitModule's defaults.
        Vector3 localPosition = mRoot.transform.localPosition;
        Vector3 localScale = mRoot.transform.localScale;
        // Destroy takes effect at the end of the frame. The field is cleared, and the rebuilt root
        // replaces it immediately.
        Destroy(mRoot);
        mRoot = null;
        // The rebuild reads the updated storage state, so after a purchase the card may switch to
        // the maxed, grayed variant.
        InitModule();
        mRoot.transform.localPosition = localPosition;
        mRoot.transform.localScale = localScale;

        ButtonInputHandler listener = mRoot.GetComponentInChildren<ButtonInputHandler>();
        // Points the new button handler at the recorded default scale, so its press feedback
        // returns to the same size.
        listener.SetDefaultScale(mDefaultScale);

        StartCoroutine(UpdateScale());

        // The old input handlers went with the destroyed root, so a gamepad navigator must rescan
        // and re-highlight the new root.
        GamepadUIBaseInputHandler gamepadListener = GetComponentInParent<GamepadUIBaseInputHandler>();
        if (gamepadListener != null)
        {
            gamepadListener.FindInputHandlers();
            gamepadListener.HighlightInputHandler(mRoot.GetComponent<InputHandler>());
        }
    }
}
