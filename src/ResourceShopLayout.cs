/*
 * Builds the framed popup layout for one resource's shop. InternalInit reads a
 * ResourceShopLayoutData, keeps the resource type and popup, works out the border size from the
 * layout height relative to the screen, then draws the background boxes, the close corner with the
 * back button, and the localized title. InitModule copies the stored resource type into each
 * ResourceShopModule, so modules receive whatever InternalInit last stored.
 */
using UnityEngine;

public class ResourceShopLayout : FlexGridLayout
{
    public Sprite closeStretchBox;
    public Material TitleMaterial;
    public Color textColor;
    public Color outlineColor;
    public float maxTextHeight;
    public Vector2 textOffset;
    /// <summary>
    /// Set only in InternalInit and copied into ResourceShopModule instances by InitModule. It
    /// holds the enum's default value until InternalInit has run.
    /// </summary>
    private Resource mResourceType;

    /// <summary>
    /// Carries the popup, back button and resource type on top of the base centre and size. The
    /// properties are set only by the constructor.
    /// </summary>
    public class ResourceShopLayoutData : FlexGridLayoutData
    {
        public ResourceShopLayoutData(Vector3 _center, Vector3 _size, Popup _popup, GameObject _backButton, Resource _resourceType) : base(_center, _size)
        {
            popup = _popup;
            backButton = _backButton;
            resourceType = _resourceType;
        }

        public Popup popup { get; private set; }

        public GameObject backButton { get; private set; }

        public Resource resourceType { get; private set; }
    }

    protected override void InternalInit(FlexGridLayoutData data)
    {
        // Any other FlexGridLayoutData subtype casts to null here, and then nothing is set or
        // drawn.
        ResourceShopLayoutData layoutData = data as ResourceShopLayoutData;
        if (layoutData != null)
        {
            mResourceType = layoutData.resourceType;
            popup = layoutData.popup;
            // The constant border is divided by the layout's share of the available screen height.
            // For example, size.y 5 on a screen height of 10 gives 1.75 / 0.5 = 3.5.
            borderSize = 1.75f / (layoutData.size.y / Config.GetAvailableScreenHeight(true));
            popup.transform.position = new Vector3(transform.position.x, transform.position.y, -1.5f);

            // Background and title both read mLayoutSize and borderSize, so they must come after
            // borderSize is computed above.
            CreateBackground(layoutData.backButton, layoutData.resourceType);
            CreateTitle();
        }
    }

    protected override void InitModule(FlexGridModule module)
    {
        base.InitModule(module);

        // Modules of other types get only the base initialisation.
        if (module is ResourceShopModule)
        {
            ResourceShopModule resourceShopModule = module as ResourceShopModule;
            resourceShopModule.ResourceType = mResourceType;
        }
    }

    /// <summary>
    /// Stretch boxes are anchored at their lower-left corner, hence the half-size offsets that
    /// centre them on the layout. Depth order runs from the shadow at z 0, to the tinted content
    /// and close square at -0.05, to the back button at -0.1 in front. All three boxes share one
    /// material copy.
    /// </summary>
    private void CreateBackground(GameObject backButton, Resource resourceType)
    {
        Material material = new Material(BackgroundMaterial);
        ResourceDisplay.ResourceGraphics resourceData = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resourceType);

        StretchBox box = new StretchBox(mLayoutSize.x, mLayoutSize.y, borderSize, StretchBoxBackground, material, false);
        box.gameObject.transform.parent = transform;
        box.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x / 2.0f, -mLayoutSize.y / 2.0f, 0.0f);
        box.gameObject.layer = gameObject.layer;

        StretchBox content = new StretchBox(mLayoutSize.x, mLayoutSize.y, borderSize, StretchBox, material, false);
        content.gameObject.transform.parent = transform;
        content.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x / 2.0f, -mLayoutSize.y / 2.0f, -0.05f);
        content.gameObject.layer = gameObject.layer;
        content.SetColor(resourceData.popupColor);

        // Square with side borderSize/3 in the top-right corner. With borderSize 3 it is 1×1, and
        // its lower-left sits at (w/2 - 1, h/2 - 1).
        StretchBox closeBackground = new StretchBox(borderSize / 3.0f, borderSize / 3.0f, borderSize / 3.0f, closeStretchBox, material, false);
        closeBackground.gameObject.transform.parent = transform;
        closeBackground.gameObject.transform.localPosition = new Vector3(mLayoutSize.x / 2.0f - borderSize / 3.0f, mLayoutSize.y / 2.0f - borderSize / 3.0f, -0.05f);
        closeBackground.gameObject.layer = gameObject.layer;
        closeBackground.SetColor(resourceData.buttonColor);

        backButton.transform.parent = transform;
        // borderSize/6 is half the close square's side, so the button is centred on that square.
        backButton.transform.localPosition = new Vector3(mLayoutSize.x / 2.0f - borderSize / 6.0f, mLayoutSize.y / 2.0f - borderSize / 6.0f, -0.1f);
        backButton.transform.localScale = Vector3.one * borderSize * 0.275f;
    }

    private void CreateTitle()
    {
        // The title text comes from the resource's popupTitle key, run through the localization
        // lookup.
        string title = galrerel.Language.Get(GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(mResourceType).popupTitle);

        GameObject _text = new GameObject("Title");
        _text.transform.parent = transform;
        _text.layer = LayerMask.NameToLayer("UI");

        CCText textComp = _text.AddComponent<CCText>();
        textComp.Text = title;
        textComp.Alignment = CCText.AlignmentMode.Center;
        textComp.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        textComp.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        textComp.GetComponent<Renderer>().sharedMaterial = TitleMaterial;
        textComp.Color = textColor;
        textComp.Font = BitmapManager.GetFont(TitleMaterial);
        textComp.mesh.RecalculateBounds();

        // Fits the title into 65% of the layout width and maxTextHeight.
        Popup.FitTextBoxInSpace(textComp, mLayoutSize.x * 0.65f, maxTextHeight, 0.2f);

        // The title is centred horizontally. Vertically it starts from the top edge, moves down by
        // the top padding, then up by half the text height plus the scaled text offset.
        _text.transform.localPosition = new Vector3(0.0f, mLayoutSize.y * 0.5f - padding.top + maxTextHeight * 0.5f + textOffset.y * HeightPercentage, -0.1f);

        // Two shadow layers: a fixed-colour one offset 0.01 down, then a second offset 0.02 down
        // that is pushed 0.01 further back in z.
        Helper.CreateTextShadow(_text, TextBackgroundBig, new Vector2(0f, -0.01f), 0f, new Color(0.133f, 0.314f, 0.455f, 1f));
        GameObject shadow = Helper.CreateTextShadow(_text, TextShadowBig, new Vector2(0f, -0.02f), -0.1f);
        shadow.transform.Translate(0, 0f, 0.01f);
    }
}
