/*
 * Builds a shop tile that sells a fixed Amount of one resource for a Price in PriceType, then
 * handles clicks on it. InitModule creates a root object centred in the grid cell and passes it,
 * with a lower-left reference corner, to four builders. They add the two-layer background, the
 * rotated price button, the amount label with the resource icon, and clipped decoration quads,
 * each layer one step further along -z. A click checks storage room first and then tries to pay. A
 * failed payment opens a gems popup, whose success callback may reopen this shop at the same grid
 * cell.
 */
using UnityEngine;

public class BuyResourceModule : ResourceShopModule
{   
    [Header("Main Settings")]
    public Vector2 size;
    public float heightOffset;
    public float margin;
    public Sprite stretchBox;
    public Sprite stretchBoxBackground;
    public Material defaultMaterial;

    [Header("Label Settings")]
    public Material TextMaterial;
    public Color TextColor;
    /// <summary>
    /// Units of mResourceType granted per purchase; also the text of the amount label.
    /// </summary>
    public int Amount;
    public float labelHeightOffset;

    [Header("Icon Settings")]
    public float iconScaleFactor;
    public float iconHeightOffset;

    [Header("Button Settings")]
    public Vector2 buttonSize;
    public float buttonHeightOffset;
    public float buttonRotation;
    public Resource PriceType;
    /// <summary>
    /// Cost deducted from PriceType through UseResource; also the number printed on the button.
    /// </summary>
    public int Price;

    [Header("Deco Settings")]
    public Vector3[] decoPositions;

    private SpriteRenderer mResourceIconSpriteRenderer;

    protected override void InitModule()
    {
        // Grid cells extend right and down from the module origin, so (GridWidth/2, -GridHeight/2)
        // is the cell centre; all content hangs off this root.
        GameObject gameObject = new GameObject("Root");
        gameObject.transform.parent = transform;
        gameObject.transform.localPosition = new Vector3(GridWidth * 0.5f, -GridHeight * 0.5f, 0f);
        BoxCollider collider = gameObject.AddComponent<BoxCollider>();
        // The collider is 10% taller than the tile and its centre drops by 2.5% of the height;
        // e.g. size (2, 1) gives a 2 x 1.1 box centred at y -0.025, reaching 0.075 below and 0.025
        // above, at z -0.2 in front of the visuals.
        collider.size = new Vector3(size.x, size.y * 1.1f, 0.2f);
        collider.center = new Vector3(0f, -size.y * 0.025f, -0.2f);
        AddButtonComponents(gameObject, OnClicked);

        ResourceDisplay.ResourceGraphics resourceData = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(mResourceType);
        // Lower-left corner of the tile, half its size left of and below the root and raised by
        // heightOffset; every builder below positions its parts from this corner.
        Vector3 rootPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f + heightOffset, 0f);

        CreateBackground(gameObject, rootPosition, resourceData);
        CreatePriceBox(gameObject, rootPosition, buttonSize);
        CreateContent(gameObject, rootPosition, resourceData);
        CreateDeco(gameObject, rootPosition, resourceData);
    }

    private void CreateBackground(GameObject root, Vector3 rootPosition, ResourceDisplay.ResourceGraphics resourceData)
    {
        // Both boxes receive this copy rather than the defaultMaterial asset itself.
        Material material = new Material(defaultMaterial);
        StretchBox bgBox = new StretchBox(size.x, size.y, 0.3f, stretchBoxBackground, material);
        bgBox.gameObject.transform.parent = root.transform;
        bgBox.gameObject.transform.localPosition = rootPosition;
        StretchBox resbox = new StretchBox(size.x, size.y, 0.3f, stretchBox, material);
        resbox.gameObject.transform.parent = root.transform;
        // The coloured frame sits 0.05 further along -z than the background box, the direction
        // every later layer steps, and takes the resource's button colour.
        resbox.gameObject.transform.localPosition = rootPosition + Vector3.back * 0.05f;
        resbox.SetColor(resourceData.buttonColor);
    }
    
    private void CreatePriceBox(GameObject root, Vector3 rootPosition, Vector2 buttonSize)
    {
        Material material = new Material(defaultMaterial);
        float borderMargin = 0.05f;
        GameObject priceBox = new GameObject("PriceBox");
        priceBox.transform.parent = root.transform;
        // The button's centre is the tile's horizontal middle (rootPosition.x + size.x/2 = 0), at
        // the tile's bottom edge plus buttonHeightOffset; its children are laid out around that
        // centre.
        priceBox.transform.localPosition = new Vector3(rootPosition.x + size.x * 0.5f, rootPosition.y + buttonHeightOffset, -0.25f);
        StretchBox bgBox = new StretchBox(buttonSize.x, buttonSize.y, 0.3f, stretchBoxBackground, material);
        bgBox.gameObject.transform.parent = priceBox.transform;
        bgBox.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.1f);
        StretchBox resBox = new StretchBox(buttonSize.x, buttonSize.y, 0.3f, stretchBox, material);
        resBox.gameObject.transform.parent = priceBox.transform;
        resBox.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.15f);
        // The button frame takes the Gem graphics' button colour whatever PriceType is; the label
        // material further down comes from the same Gem entry.
        resBox.SetColor(GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.Gem).buttonColor);

        GameObject priceIconHolder = new GameObject("PriceIcon");
        priceIconHolder.transform.parent = priceBox.transform;
        priceIconHolder.transform.localPosition = new Vector3(buttonSize.x * 0.15f, 0f, -0.25f);
        SpriteRenderer priceIconRenderer = priceIconHolder.AddComponent<SpriteRenderer>();
        priceIconRenderer.sprite = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(PriceType).simpleIcon;
        float x = priceIconRenderer.bounds.size.x;
        float y = priceIconRenderer.bounds.size.y;
        // Dividing by the longer side normalises the icon to a longest side of 1 before
        // multiplying by 65% of the button height; e.g. a 2 x 1 sprite gets 0.5, and with
        // buttonSize.y 0.4 it ends 0.26 wide.
        float iconScale = ((x > y) ? (1f / x) : (1f / y));
        priceIconHolder.transform.localScale = Vector3.one * iconScale * buttonSize.y * 0.65f;

        GameObject priceLabelHolder = new GameObject("Price");
        priceLabelHolder.transform.parent = priceBox.transform;
        // Provisional position; label and icon are both moved again once their scaled widths are
        // known.
        priceLabelHolder.transform.localPosition = new Vector3(-buttonSize.x * 0.15f, 0f, -0.25f);
        Material iconTextMaterial = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.Gem).priceMaterial;
        CCText priceLabel = Helper.CreateText(priceLabelHolder, iconTextMaterial, Price.ToString());        
        // Fits the label into the width left beside the already scaled icon, less two border
        // margins, and into the button height less three margins.
        priceLabelHolder.transform.localScale = GetTextScale(priceLabel, buttonSize.x - priceIconRenderer.bounds.size.x - borderMargin * 2f, buttonSize.y - borderMargin * 3f);
        
        float priceLabelWidth = priceLabel.mesh.bounds.size.x * priceLabel.transform.localScale.x;
        // Splits the leftover width into three equal gaps: border to label, label to icon, icon to
        // border. With buttonSize.x 1.2, a label 0.4 wide and an icon 0.3 wide: (1.2 - 0.1 - 0.4 -
        // 0.3) / 3 ≈ 0.133.
        float labelMargin = (buttonSize.x - borderMargin * 2f - priceLabelWidth - priceIconRenderer.bounds.size.x) / 3f;
        
        // Continuing that example, the label centre lands at -0.6 + 0.05 + 0.133 + 0.2 ≈ -0.217
        // and the icon centre at -0.6 + 0.05 + 0.267 + 0.4 + 0.15 ≈ 0.267, leaving 0.133 before
        // the inner right border.
        priceLabelHolder.transform.localPosition = new Vector3(-buttonSize.x * 0.5f + borderMargin + labelMargin + priceLabelWidth * 0.5f, 0f, -0.25f);
        priceIconHolder.transform.localPosition = new Vector3(-buttonSize.x * 0.5f + borderMargin + labelMargin * 2f + priceLabelWidth + priceIconRenderer.bounds.size.x * 0.5f, 0f, -0.25f);
        // Rotation comes last because Renderer.bounds are world-aligned boxes; rotating first
        // would make the widths above those of the tilted sprite's bounding box.
        priceBox.transform.localRotation = Quaternion.Euler(0f, 0f, buttonRotation);
    }

    private void CreateContent(GameObject root, Vector3 rootPosition, ResourceDisplay.ResourceGraphics resourceData)
    {
        // Splits the tile into two halves after three margins across (left, middle, right) and
        // three in height; e.g. size (3, 1.5) with margin 0.1 gives a 1.35 x 1.2 box per half.
        Vector2 labelBox = new Vector2((size.x - margin * 3f) * 0.5f, size.y - margin * 3f);
        GameObject numberHolder = new GameObject("Amount");
        numberHolder.transform.parent = root.transform;
        // The label centres in the left half with a left margin of 0.75 x margin; in that example
        // x = -1.5 + 0.075 + 0.675 = -0.75.
        numberHolder.transform.localPosition = new Vector3(rootPosition.x + margin * 0.75f + labelBox.x * 0.5f, rootPosition.y + margin + labelBox.y * 0.5f + labelHeightOffset, -0.25f);
        
        CCText label = Helper.CreateText(numberHolder, resourceData.textMaterialBig, Amount.ToString());
        // Bounds are refreshed so the scale below is computed from the mesh the text just
        // produced.
        label.mesh.RecalculateBounds();
        // The width scale may exceed 1 and enlarge short numbers to fill the half plus half a
        // margin, while the height scale only shrinks text taller than 32.5% of the tile; the
        // smaller wins. Example: a 2 x 0.6 mesh in the 3 x 1.5 tile gives min(1.4/2 = 0.7,
        // 0.4875/0.6 ≈ 0.81) = 0.7.
        float maxWidthScale = ((labelBox.x + margin * 0.5f) / label.mesh.bounds.size.x);
        float maxHeightScale = ((label.mesh.bounds.size.y > size.y * 0.325f) ? (size.y * 0.325f / label.mesh.bounds.size.y) : 1f);
        numberHolder.transform.localScale = Vector3.one * Mathf.Min(maxWidthScale, maxHeightScale);        

        Helper.CreateTextBackground(numberHolder, mParent.TextBackgroundBig);
        Helper.CreateTextShadow(numberHolder, mParent.TextShadowBig, new Vector2(0f, -0.03f));

        GameObject iconHolder = new GameObject("ResourceIcon");
        iconHolder.transform.parent = root.transform;
        mResourceIconSpriteRenderer = iconHolder.AddComponent<SpriteRenderer>();
        mResourceIconSpriteRenderer.sprite = resourceData.IconWithshadow;
        float x = mResourceIconSpriteRenderer.bounds.size.x;
        float y = mResourceIconSpriteRenderer.bounds.size.y;
        float iconScale = ((x > y) ? (1f / x) : (1f / y));
        // Scales the icon so its longer side equals the half width times iconScaleFactor.
        iconHolder.transform.localScale = Vector3.one * iconScale * labelBox.x * iconScaleFactor;
        // margin x 2 + labelBox.x x 1.5 is the right half's centre: in the example -1.5 + 0.2 +
        // 2.025 = 0.725.
        iconHolder.transform.localPosition = new Vector3(rootPosition.x + margin * 2f + labelBox.x * 1.5f, rootPosition.y + margin + labelBox.y * 0.5f + iconHeightOffset, -0.2f);
    }

    private void CreateDeco(GameObject root, Vector3 rootPosition, ResourceDisplay.ResourceGraphics resourceData)
    {
        // Resource graphics without a decoIcon get no decoration.
        if(resourceData.decoIcon != null)
        {
            // Clipping rectangle in module-local space: x from 14% to 86% of the grid width, y
            // from -81% to -14% of the grid height.
            Rect bounds = new Rect(GridWidth * 0.14f, -GridHeight * 0.81f, GridWidth * 0.72f, GridHeight * 0.67f);
            for(int i = 0; i < decoPositions.Length; i++)
            {
                // Each deco quad is 0.225 units tall; its width follows the sprite's aspect ratio.
                CreateDecoElement(root, decoPositions[i], 0.225f, bounds, resourceData.decoIcon, resourceData.decoColor, base.gameObject);
            }
        }
    }

    private void CreateDecoElement(GameObject root, Vector3 position, float height, Rect bounds, Sprite sprite, Color color, GameObject parent)
    {
        // Keeps the sprite's aspect: width = height x (sprite width / sprite height).
        float width = sprite.bounds.size.x / sprite.bounds.size.y * height;
        Vector2 originalSprite = new Vector2(width, height);
        // Vertices run bottom-left, top-left, top-right, bottom-right around the quad's centre,
        // matching the two triangles 0-1-2 and 0-2-3.
        Vector3[] vertices = new Vector3[4];
        vertices[0] = new Vector3(-originalSprite.x * 0.5f, -originalSprite.y * 0.5f, 0f);
        vertices[1] = new Vector3(-originalSprite.x * 0.5f, originalSprite.y * 0.5f, 0f);
        vertices[2] = new Vector3(originalSprite.x * 0.5f, originalSprite.y * 0.5f, 0f);
        vertices[3] = new Vector3(originalSprite.x * 0.5f, -originalSprite.y * 0.5f, 0f);
        // UVs come from the sprite's textureRect divided by the texture size, so a sprite packed
        // into an atlas maps only its own region.
        Rect textureRect = sprite.textureRect;
        float uvX = textureRect.x / sprite.texture.width;
        float uvWidth = textureRect.width / sprite.texture.width;
        float uvY = textureRect.y / sprite.texture.height;
        float uvHeight = textureRect.height / sprite.texture.height;
        Vector2[] uvs = new Vector2[4];
        uvs[0] = new Vector2(uvX, uvY);
        uvs[1] = new Vector2(uvX, uvY + uvHeight);
        uvs[2] = new Vector2(uvX + uvWidth, uvY + uvHeight);
        uvs[3] = new Vector2(uvX + uvWidth, uvY);
        Color[] colors = new Color[] { color, color, color, color };
        int[] triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        // Clips each corner that falls outside bounds: the corner moves onto the edge and its UV
        // shifts by the same fraction of the sprite, so the image is cut rather than squashed.
        // E.g. a 0.225-wide quad with uvWidth 0.5 whose left corners lie 0.045 outside moves them
        // right 0.045 and adds 0.045 / 0.225 x 0.5 = 0.1 to u. A quad wholly outside collapses
        // onto the edge with zero area.
        for(int i = 0; i < 4; i++)
        {
            float vertexX = position.x + vertices[i].x;
            float vertexY = position.y + vertices[i].y;
            if(vertexX < bounds.x)
            {
                vertices[i].x += bounds.x - vertexX;
                uvs[i].x += ((bounds.x - vertexX) / originalSprite.x * uvWidth);
            }
            else if(vertexX > bounds.x + bounds.width)
            {
                vertices[i].x += (bounds.x + bounds.width - vertexX);
                uvs[i].x += ((bounds.x + bounds.width - vertexX) / originalSprite.x * uvWidth);
            }
            if(vertexY < bounds.y)
            {
                vertices[i].y += bounds.y - vertexY;
                uvs[i].y += ((bounds.y - vertexY) / originalSprite.y * uvHeight);
            }
            else if(vertexY > bounds.y + bounds.height)
            {
                vertices[i].y += (bounds.y + bounds.height - vertexY);
                uvs[i].y += ((bounds.y + bounds.height - vertexY) / originalSprite.y * uvHeight);
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        // Each deco gets its own material copy textured with the sprite's texture; the vertex
        // colours carry the deco colour.
        Material material = new Material(defaultMaterial);
        material.mainTexture = sprite.texture;
        GameObject gameObject = new GameObject("DecoObject");
        gameObject.transform.parent = root.transform;
        // Subtracting the root's offset puts the quad at position in module-local space, the same
        // space as bounds, since the root is a direct child with no rotation or scale set.
        gameObject.transform.localPosition = position - root.transform.localPosition;
        gameObject.AddComponent<MeshFilter>().mesh = mesh;
        gameObject.AddComponent<MeshRenderer>().material = material;
    }

    private void OnClicked()
    {
        // Clicks are ignored while the owning popup rejects input.
        if(!mParent.popup.CanProcessInputs())
        {
            return;
        }

        // The room check includes the purchase itself: 900 held plus 100 bought against a cap of
        // 1000 passes, while 901 held would fail.
        bool enoughStorage = GlobalGameObjects.ResourceManager.ResourceAmounts[mResourceType] + Amount <= GlobalGameObjects.ResourceManager.ResourceMax[mResourceType];
        if(enoughStorage)
        {
            // UseResource decides whether the price can be paid; the resource is granted only when
            // it reports success.
            if(GlobalGameObjects.ResourceManager.UseResource(PriceType, Price))
            {
                GlobalGameObjects.ResourceManager.AddResource(mResourceType, Amount);
            }
            else
            {
                PopupQueue.PopupGemsParameters paypalParameters = new PopupQueue.PopupGemsParameters();
                paypalParameters.CallbackSuccess = OnPayWithGemsClosed;
                paypalParameters.AddBackgroundPlane = true;
                paypalParameters.ShopVisibility = PopupQueue.Visibility.kHide;
                paypalParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
                // Without enough PriceType, a gems popup opens with the shop hidden and the
                // resource display open, and this shop popup closes; OnPayWithGemsClosed is its
                // success callback.
                PopupQueue.CreatePopup<PopupGems>(paypalParameters);
                mParent.ClosePopup();
            }
        }
        else
        {
            // When storage has no room, the upgrade-storage module in the same popup, if one
            // exists, is shaken and nothing is bought.
            UpgradeResourceStorageModule upgradeResource = mParent.GetComponentInChildren<UpgradeResourceStorageModule>();
            if(upgradeResource != null)
            {
                upgradeResource.Shake();
            }
        }
    }

    private void OnPayWithGemsClosed()
    {
        // Reopens the resource shop only when the queue's last popup parameters are resource-shop
        // ones, for the same resource and with the cursor on this module's grid cell.
        if(PopupQueue.GetLastPopupParameters() is PopupQueue.PopupResourceShopParameters)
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

    public override void UpdateModule()
    {        
    }
}
