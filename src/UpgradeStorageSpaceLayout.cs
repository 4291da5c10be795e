/*
 * Builds a popup layout for a full resource storage and keeps it pinned on screen beside the world
 * object of a resource input handler. InternalInit runs only for the matching data type. It caches
 * both cameras, sizes the border from the screen height, builds the background, close-button
 * backing and title, starts the follow coroutine and shows every resource in the resource display.
 * The coroutine closes the popup once the handler is collected or its object is gone. OnDestroy
 * releases the resource display again, and shop modules in the grid receive the resource type.
 */
using UnityEngine;
using System.Collections;

public class UpgradeStorageSpaceLayout : FlexGridLayout
{
	public Sprite closeStretchBox;
	public Material TitleMaterial;
	
	public Color textColor;
	public Color outlineColor;
	
	public float maxTextHeight;
	public Vector2 textOffset;
	
	private Resource mResourceType;
	private Camera worldCam;
    private Camera uiCam;
	/// <summary>
	/// This stays zero until CreateBackground sets it, and GetLockedPosition reads it for the side
	/// offset and the vertical clamp.
	/// </summary>
	private Vector2 contentSize = Vector2.zero;
	
	public class UpgradeStorageSpaceLayoutData: FlexGridLayout.FlexGridLayoutData
    {
		public UpgradeStorageSpaceLayoutData(Vector3 _center, Vector3 _size, Popup _popup, GameObject _backButton, Resource _resourceType, ResourceInputHandler _resourceInputHandler) : base(_center, _size)
		{
			popup = _popup;
			backButton = _backButton;
			resourceType = _resourceType;
			resourceInputHandler = _resourceInputHandler;
		}
		
		public Popup popup { get; private set; }
		public GameObject backButton { get; private set; }
		public Resource resourceType { get; private set; }
		public ResourceInputHandler resourceInputHandler { get; private set;}
	}

    protected override void InternalInit(FlexGridLayoutData data)
    {
		UpgradeStorageSpaceLayoutData layoutData = data as UpgradeStorageSpaceLayoutData;
		// Any other data type leaves the layout unbuilt.
		if(layoutData != null)
		{
		    worldCam = GlobalGameObjects.CameraController.GetComponent<Camera>();
            uiCam = GlobalGameObjects.UICamera;

            mResourceType = layoutData.resourceType;
            this.popup = layoutData.popup;

            // The border scales inversely with the layout's share of the screen height. A size.y
            // of 5 on an available height of 10 gives 1.75 / 0.5 = 3.5.
            this.borderSize = 1.75f / (layoutData.size.y / Config.GetAvailableScreenHeight());
			
			CreateBackground(layoutData.backButton, layoutData.resourceType);
			CreateTitle();
			
            StartCoroutine(LockToTransform(layoutData.resourceInputHandler));
		    GlobalGameObjects.ResourceDisplay.ShowAllResources(true);
		}
    }

    protected virtual IEnumerator LockToTransform(ResourceInputHandler resourceInputHandler)
    {
        Transform trans = resourceInputHandler.transform;

        // Unity's overloaded null check on the cached transform ends the loop once the handler's
        // object is destroyed.
        while (!resourceInputHandler.isCollected && trans != null)
        {
            transform.position = GetLockedPosition(resourceInputHandler);
            yield return null;
        }

        popup.ClosePopup();

        yield return null;
    }

	public Vector3 GetLockedPosition(ResourceInputHandler resourceInputHandler) 
	{
		// Half the content width times the x scale, so a width of 4 at scale 1 shifts the popup 2
		// units.
		Vector3 offset = Vector3.right * contentSize.x * 0.5f * transform.localScale.x;
		float screenBottom = ScreenHelper.GetScreenLowerLeftCorner().y;
			
		Vector3 pos2d = worldCam.WorldToScreenPoint(resourceInputHandler.transform.position);

		Vector3 pos3d = uiCam.ScreenToWorldPoint(pos2d);
		// A handler on the left half of the screen puts the popup to its right, and one on the
		// right half puts it to its left.
		if(pos2d.x < Screen.width / 2)
			pos3d.x += offset.x;
		else
			pos3d.x -= offset.x;
		
		pos3d.y += offset.y;
		// The clamp keeps the whole popup height on screen. With a bottom of -5, a screen height
		// of 10 and contentSize.y of 4, y is held within [-3, 3].
		pos3d.y = Mathf.Clamp(pos3d.y, contentSize.y / 2 + screenBottom, ScreenHelper.GetScreenWorldHeight(true) - contentSize.y / 2 + screenBottom);
		pos3d.z = -2.5f;
		
		return pos3d;
	}
			
    protected override void InitModule(FlexGridModule module)
    {
        base.InitModule(module);

        // Shop modules get the resource type after the base setup.
        if (module is ResourceShopModule)
        {
            ((ResourceShopModule)module).ResourceType = mResourceType;
        }
    }
	
	// Functions for fixing layout
    void CreateBackground (GameObject backButton, Resource resoruceType) 
    {
        // One copy of the material is shared by all three stretch boxes.
        Material backgroundMat = new Material(BackgroundMaterial);

        ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resoruceType);

        StretchBox background = new StretchBox(mLayoutSize.x, mLayoutSize.y, borderSize, StretchBoxBackground, backgroundMat);
        background.gameObject.transform.parent = gameObject.transform;
        // Offsetting by half the size centres the box on this object, so its origin is taken as
        // its lower-left corner.
        background.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x / 2, -mLayoutSize.y / 2, 0);
        background.gameObject.layer = gameObject.layer;

        // The coloured box has the same size as the background and sits 0.05 in z from it.
        StretchBox backgroundShadow = new StretchBox(mLayoutSize.x, mLayoutSize.y, borderSize, StretchBox, backgroundMat);
        backgroundShadow.SetColor(graphics.popupColor);
        backgroundShadow.gameObject.transform.parent = gameObject.transform;
        backgroundShadow.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x / 2, -mLayoutSize.y / 2, -0.05f);
        backgroundShadow.gameObject.layer = gameObject.layer;

        // A square of side borderSize/3 sits in the top-right corner, and the back button is
        // placed at its centre. For borderSize 3 the square is 1×1 and the button sits 0.5 inside
        // each edge at scale 0.825.
        StretchBox buttonBackShadow = new StretchBox(borderSize / 3, borderSize / 3, borderSize / 3, closeStretchBox, backgroundMat);
        buttonBackShadow.SetColor(graphics.buttonColor);
        buttonBackShadow.gameObject.transform.parent = gameObject.transform;
        buttonBackShadow.gameObject.transform.localPosition = new Vector3(mLayoutSize.x / 2 - borderSize / 3, mLayoutSize.y / 2 - borderSize / 3, -0.05f);
        buttonBackShadow.gameObject.layer = gameObject.layer;

        backButton.transform.parent = gameObject.transform;
        backButton.transform.localPosition = new Vector3(mLayoutSize.x / 2 - borderSize / 6, mLayoutSize.y / 2 - borderSize / 6, -0.1F);
        backButton.transform.localScale = Vector3.one * borderSize * 0.275f;

        contentSize = new Vector2(mLayoutSize.x, mLayoutSize.y);
    }

    void CreateTitle() 
    {
		string title = galrerel.Language.Get("T_MESSAGE_RESOURCE_STORAGE_FULL");
        GameObject titleObject =  new GameObject("Title");
        titleObject.transform.parent = gameObject.transform;
        titleObject.layer = LayerMask.NameToLayer("UI");

        CCText textMesh = titleObject.AddComponent<CCText>();
        textMesh.Width = 100.0f;
        textMesh.Text = title;
        textMesh.Alignment = CCText.AlignmentMode.Center;
        textMesh.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        textMesh.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

        textMesh.GetComponent<Renderer>().sharedMaterial = TitleMaterial;
        textMesh.Font = BitmapManager.GetFont(TitleMaterial);

        textMesh.Color = textColor;
		// Bounds must be recalculated before their height is used for scaling.
		textMesh.mesh.RecalculateBounds();
		
        // Scaling sets the text height to maxTextHeight, so a mesh 2 units tall with maxTextHeight
        // 0.5 gets a scale of 0.25.
        titleObject.transform.localScale = Vector3.one * (maxTextHeight / textMesh.mesh.bounds.size.y);
		
        // The title sits near the top edge, at half the height minus 95% of the top padding plus
        // half the text height plus the scaled text offset.
        titleObject.transform.localPosition = new Vector3(0, mLayoutSize.y * 0.5f - padding.top * 0.95f + maxTextHeight * 0.5f + textOffset.y * HeightPercentage, -0.1f);

        // The title is then fitted to the width left after padding, at most maxTextHeight tall.
        Popup.FitTextBoxInSpace(textMesh, mLayoutSize.x - padding.width, maxTextHeight, titleObject.transform.localScale.x);

		Helper.CreateTextShadow(titleObject, TextBackgroundBig, new Vector2(-0.0f, -0.01f), 0.0f, new Color(34f / 255.0f, 80f / 255.0f, 116f / 255.0f));
		GameObject shadow = Helper.CreateTextShadow(titleObject.gameObject, TextShadowBig, new Vector2(-0.0f, -0.02f), -0.1f);
		shadow.transform.Translate(0, 0, 0.01f);
    }
	
	void OnDestroy()
	{
		// This pairs with ShowAllResources in InternalInit and is skipped once
		// Config.applicationHasQuit is set.
		if(!Config.applicationHasQuit)
			GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
	}
}
