/*
 * Drives a vertically scrolling shop list for one category: subcategory tiles come first, then
 * item tiles, all children of one wrapper object whose local y is the scroll offset. Init must run
 * once before anything else, because the wrapper getter throws until Init assigns it. Init builds
 * the clipping materials, creates the tiles through AddItems and sizes the collider. Touch, mouse
 * and gamepad callbacks all feed InputBegin, InputUpdate and InputEnded, which choose between
 * click, scroll and dragging an item out of the shop. Hit tests and layout share the mItemHeights
 * list, and LateUpdate turns recorded scroll samples into inertia and springs the wrapper back
 * inside the clamp range.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Long presses are accepted only where IsValidLongpressLocation finds a tile. While an item icon
/// is dragged over the scene, GetHighlightProperties supplies the highlight mask and the screen
/// position.
/// </summary>
public class ItemSelectionInputHandler : InputHandler, IInputModuleDispatcher, ILongPressFilter, IHighlightRequester
{
	#region duplicated numerical stats/sizes/colors stuff from ShopHudItemSelection

	/// <summary>
	/// Tile edge as a fraction of the shop width. Subcategory tiles use 0.9 of it, so a shop width
	/// of 2 gives 0.8 * 2 * 0.9 = 1.44 world units per tile.
	/// </summary>
	public const float SHOP_ITEM_EDGE_LENGTH = 0.8f;
	public const float SHOP_PRICETAG_HEIGHT = 0.3f;
	/// <summary>
	/// Margin that GetLowestScrollPosition and GetHighestScrollPosition apply to the scroll range.
	/// </summary>
	private float mMinScrollOffsetBorder = 0.1f;
	/// <summary>
	/// Vertical padding between tiles, as a fraction of the shop width; a width of 2 gives 0.3
	/// world units.
	/// </summary>
	public const float SHOP_ITEM_OFFSET = 0.15f;
	/// <summary>
	/// World height of the visible area. The object's origin sits at its bottom, so a wrapper y
	/// near this value shows the top of the list.
	/// </summary>
	private float mHeightOfShownItems;

	#endregion

	// const value of how much is clipped from the top/bottom of the clipping rect (in percent to the full width)
	private const float CLIPPING_OFFSET_TOP = 0.05f;

	// this material gets applied to the each shopItem background
	public Material material;
	/// <summary>
	/// Used instead of material for the icons of locked subcategories.
	/// </summary>
	public Material materialGrayscaled;
	/// <summary>
	/// One clipped text material per Resource value, indexed by the enum's integer value, so the
	/// values must run from 0 to Length - 1 without gaps.
	/// </summary>
	private Material[] mMaterialPriceTagLabel;

	// this sprite will be rendered on top of the shopItemIcon
	public Sprite backgroundBox;
	public Sprite backgroundBoxForeground;
	/// <summary>
	/// Absolute y of the list's bottom edge, written by AddItems and UpdateItemLayout; it sets the
	/// far scroll limit.
	/// </summary>
	public float calculatedHeight;

	// this array holds all the shop items that are available within this category
	[SerializeField]
	public ShopItem[] CategoryShopItems = new ShopItem[0];
	/// <summary>
	/// Parent category; its child categories become the subcategory tiles at the top of the list.
	/// </summary>
	public ShopItem.ShopItemCategory category;
	public Sprite subcategoryBackground;
	public Sprite iconBackground;
	public Sprite iconBackgroundSmall;

	protected ShopHud mShopHud;
	/// <summary>
	/// Stays true until the pointer moves more than 20 screen units from the press start or a drag
	/// ends; only then can a release count as a click.
	/// </summary>
	protected bool mInputStillClick = true;
	/// <summary>
	/// Tile heights in layout order: every subcategory first, then every shop item.
	/// GetCurrentShopItem, ShowItem and UpdateItemLayout index into it by that order.
	/// </summary>
	private List<float> mItemHeights;

	private GameObject _itemSelectionWrapper;

	/// <summary>
	/// Previous frame's pointer position; InputUpdate scrolls by the difference from it.
	/// </summary>
	protected Vector2 mLastFramesInputPosition;
	/// <summary>
	/// Pointer position at press start, used for the 20-unit click threshold and for drag camera
	/// scrolling.
	/// </summary>
	protected Vector3 mInitialInputPosition;
	/// <summary>
	/// Realtime of the press, compared with Config.LongPressDuration to tell a click from a long
	/// press.
	/// </summary>
	protected float mLastInputBegin;

	private ShopItem mCurrentlySelectedShopItem;

	/// <summary>
	/// Rebuilt on every AddItems call. Lookups throw KeyNotFoundException for items that are not in
	/// the current category.
	/// </summary>
	private Dictionary<ShopItem, ShopHudItem> mShopItemShopHudItem;

	/// drag stuff 
	private bool mIsDragging;
	/// <summary>
	/// Latest screen position during a drag; DragEnd drops the icon there and
	/// GetHighlightProperties reports it.
	/// </summary>
	private Vector3 mDraggingScreenPos;
	/// <summary>
	/// Candidate for dragging: the HUD's selected item if there is one, otherwise the item under
	/// the press. Null means no drag can start during this press.
	/// </summary>
	private ShopItem mDraggingShopItem;
	/// <summary>
	/// Icon created by the shop HUD for a non-placeable drag. It is destroyed when the item takes
	/// effect, otherwise it gets ItemNotUsed.
	/// </summary>
	private GameObject mDragGameObject;
	public GameObject mPlacingGameObject;

	private bool mInitialized;

	/// <summary>
	/// The getter throws MethodAccessException until Init has created the wrapper, so any scroll or
	/// layout call made before Init fails at once.
	/// </summary>
	public GameObject itemSelectionWrapper
	{
		get
		{
			if (_itemSelectionWrapper == null)
				throw new System.MethodAccessException("NOPE");
			return _itemSelectionWrapper;
		}
		set
		{
			_itemSelectionWrapper = value;
		}
	}
	
	public Material textGrayscaled;
	private ItemDescription mLongPressedItem;
	
	/// <summary>
	/// Runs only once. The wrapper and the materials must exist before AddItems, and AddItems must
	/// finish before the first clamp, because the clamp reads calculatedHeight.
	/// </summary>
	public void Init()
	{
		if (mInitialized)
			return;
		mInitialized = true;

		// Takes the first LongPressable among the children, inactive ones included; with none
		// present, the [0] index throws.
		LongPressable lp = GetComponentsInChildren<LongPressable>(true)[0];
		lp.callbackSuccess += Longpressed;
		lp.callbackInputEnd += LongpressGone;

		mPriority = InputHandler.PRIORITY_HUD_SHOP;
		mShopHud = GlobalGameObjects.ShopHud;

		// setup wrapper
		mBouncedShopObjects = new List<HighlightableShopObject>();
		itemSelectionWrapper = new GameObject("_Wrapper");
		itemSelectionWrapper.transform.parent = transform;
		// The small negative z keeps the wrapper just in front of this object.
		itemSelectionWrapper.transform.localPosition = new Vector3(0.0f, 0.00f, -0.0001f);
		itemSelectionWrapper.transform.localScale = Vector3.one;

		float yPos = mShopHud.GetChest().transform.position.y;
		mHeightOfShownItems = ScreenHelper.GetScreenWorldHeight(false);
		float chestVisibleBorderByFullWorldHeight = mHeightOfShownItems / Config.GetAvailableScreenHeight(false);
		// Example: a shown height of 10 and an available height of 10 give a ratio of 1. A chest
		// 0.2 above the screen's lower edge gives a clippingWidth of (1 - 0.2) / 1 = 0.8 and a
		// centerOffsetPercentage of 0.1.
		float clippingWidth = (chestVisibleBorderByFullWorldHeight - (yPos - ScreenHelper.GetScreenLowerLeftCorner().y)) / chestVisibleBorderByFullWorldHeight;
		float centerOffsetPercentage = (1.0f - clippingWidth) / 2.0f;
		SetupMaterials(clippingWidth, centerOffsetPercentage);

		calculatedHeight = 0.0f;
		if (CategoryShopItems != null)
		{
			AddItems();
		}

		// Removed again in OnDestroy.
		mShopHud.shopOpenStateChangedCallback += OnShopOpenStateChanged;

		// The wrapper starts at y 0, so the clamp lifts it to GetLowestScrollPosition, which shows
		// the top of the list.
		itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false);
		Config.OnAdsDisabled += OnAdsDisabled;

		BoxCollider bc = gameObject.AddComponent<BoxCollider>();
		// The collider spans the shop width and 90% of the shown height, with its center at half
		// height: a height of 10 gives a size of 9 and a center of 5, with zero depth.
		bc.size = new Vector3(mShopHud.GetShopWidth(), mHeightOfShownItems * 0.9f, 0.0f);
		bc.center = new Vector3(0.0f, mHeightOfShownItems / 2.0f, 0.0f);
	}

	protected override void OnDestroy()
	{
		// Skipped while the application quits, since ShopHud may already be gone then.
		if (!Config.applicationHasQuit && mShopHud != null)
			mShopHud.shopOpenStateChangedCallback -= OnShopOpenStateChanged;
	}

	private void OnShopOpenStateChanged()
	{
		// clears inputs made while opening the shop
		ReleaseAllInputs();

		// user might be dragging while walking in the shop with his platform/steam level
		if (mIsDragging)
		{
			mIsDragging = false;
			mDraggingShopItem = null;
			// An abandoned drag brings the shop back and marks the drag icon as unused rather than
			// leaving it where it is.
			mShopHud.MoveShopIntoScreen();
			GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
			if (mDragGameObject != null)
			{
				mDragGameObject.AddComponent<ItemNotUsed>();
			}
		}
	}

	private void OnAdsDisabled()
	{
		// Recomputes the visible height with the default argument, then rebuilds every tile and
		// resizes the collider to match.
		mHeightOfShownItems = ScreenHelper.GetScreenWorldHeight();
		RenewItems();
		GetComponent<BoxCollider>().size = new Vector3(mShopHud.GetShopWidth(), mHeightOfShownItems * 0.9f, 0.0f);
		GetComponent<BoxCollider>().center = new Vector3(0.0f, mHeightOfShownItems / 2.0f, 0.0f);
	}

	/// <summary>
	/// Builds the colour and grayscale sprite materials plus one text material per Resource. All of
	/// them get the same clipping width, center offset and fade modifier, so sprites and price tags
	/// clip at the same edges.
	/// </summary>
	private void SetupMaterials(float clippingWidth, float centerOffsetPercentage)
	{
		int fadeModifier = 29;

		material = new Material(Shader.Find("Custom/ClippingColorizeSprite"));
		material.SetFloat("_ClippingWidth", clippingWidth);
		material.SetFloat("_CenterOffsetPercentage", centerOffsetPercentage);
		material.SetInt("_FadeModifier", fadeModifier);
		material.SetColor("_Color", Color.white);

		materialGrayscaled = new Material(Shader.Find("Custom/ClippingGrayscale"));
		materialGrayscaled.SetFloat("_ClippingWidth", clippingWidth);
		materialGrayscaled.SetFloat("_CenterOffsetPercentage", centerOffsetPercentage);
		materialGrayscaled.SetInt("_FadeModifier", fadeModifier);
		materialGrayscaled.SetColor("_Color", Color.white);

		System.Array resources = System.Enum.GetValues(typeof(Resource));

		mMaterialPriceTagLabel = new Material[resources.Length];
		foreach (Resource res in resources)
		{

			// Texture, outline and fill values are copied from the resource display's price
			// material into a clipping text shader, so price tags look the same as elsewhere but
			// fade at the list edges.
			Material mat = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(res).priceMaterial;
			mMaterialPriceTagLabel[(int)res] = new Material(Shader.Find("Custom/TextGradientClipped"));

			mMaterialPriceTagLabel[(int)res].mainTexture = mat.mainTexture;
		
			// copy outline
			mMaterialPriceTagLabel[(int)res].SetColor("_OutlineColor", mat.GetColor("_OutlineColor"));
			mMaterialPriceTagLabel[(int)res].SetFloat("_OutlineMin", mat.GetFloat("_OutlineMin"));
			mMaterialPriceTagLabel[(int)res].SetFloat("_OutlineMax", mat.GetFloat("_OutlineMax"));

			// copy fill
			mMaterialPriceTagLabel[(int)res].SetColor("_MainColor", mat.GetColor("_MainColor"));
			mMaterialPriceTagLabel[(int)res].SetFloat("_MainMin", mat.GetFloat("_MainMin"));
			mMaterialPriceTagLabel[(int)res].SetFloat("_MainMax", mat.GetFloat("_MainMax"));

			// set clipping and grayscale stuff
			mMaterialPriceTagLabel[(int)res].SetFloat("_ClippingWidth", clippingWidth);
			mMaterialPriceTagLabel[(int)res].SetFloat("_FadeModifier", fadeModifier);
			mMaterialPriceTagLabel[(int)res].SetFloat("_CenterOffsetPercentage", centerOffsetPercentage);
		}

		// add textGrayscaled material
		textGrayscaled = new Material(mMaterialPriceTagLabel[1]);
		textGrayscaled.SetColor("_OutlineColor", new Color(1.0f, 1.0f, 1.0f, 1.0f));
		textGrayscaled.SetColor("_MainColor", new Color(0.5f, 0.5f, 0.5f, 1.0f));
	}

	/// <summary>
	/// Rebuilds every tile in place. Items that currently show the unlocked effect are remembered
	/// in mHighlightedItems, so that AddItems can reapply the effect after recreation.
	/// </summary>
	public void RenewItems()
	{
		for (int i = 0; i < mSubcategories.Count; i++)
		{
			HighlightableShopObject hso = mSubcategories[i];
			// DestroyImmediate removes the old tiles before AddItems creates their replacements in
			// the same frame.
			DestroyImmediate(hso.gameObject);
		}
		for (int i = 0; i < mShopItems.Count; i++)
		{
			HighlightableShopObject hso = mShopItems[i];
			// Every entry in mShopItems was added as a ShopHudItem in AddItems, so this cast
			// yields a usable object.
			ShopHudItem hi = hso as ShopHudItem;
			hi.RemoveDelegateDependencies();
			if (hi.IsDisplayingUnlockedEffect())
			{
				mHighlightedItems.Add(hi.GetShopItem().itemIdentifier);
			}
			DestroyImmediate(hso.gameObject);
		}
		AddItems();
	}

	private void AddItems()
	{
		mItemHeights = new List<float>();
		float shopItemPadding = SHOP_ITEM_OFFSET * GlobalGameObjects.ShopHud.GetShopWidth();
		float currentYPosition = -shopItemPadding;
		mShopItemShopHudItem = new Dictionary<ShopItem, ShopHudItem>();
		calculatedHeight = 0.0f;
		float itemHeight = 0.0f;

		float firstItemHeight = 0.0f;
		float currentItemHeight = SHOP_ITEM_EDGE_LENGTH * GlobalGameObjects.ShopHud.GetShopWidth() * 0.9f;


		mSubcategories = new List<HighlightableShopObject>();
		mItemCategoryToSubcategoy = new Dictionary<ShopItem.ShopItemCategory, SubCategoryShopItem>();
		mShopItems = new List<HighlightableShopObject>();

		ShopItem.ShopItemCategory[] subcats = ShopItemCategoryRelations.GetChildCategorysFor(category);
		Environments currentEnv = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
		foreach (ShopItem.ShopItemCategory cat in subcats)
		{
			GameObject subCategoryObject = new GameObject(cat.ToString());
			SubCategoryShopItem subcategory = subCategoryObject.AddComponent<SubCategoryShopItem>();
			subCategoryObject.layer = gameObject.layer;
			subCategoryObject.transform.parent = itemSelectionWrapper.transform;
			subCategoryObject.transform.localPosition = new Vector3(0.0f, currentYPosition - currentItemHeight, -0.00001f);
			// Scales the background so its longer side matches the tile height: a 2 by 1.5 sprite
			// with a tile height of 1.44 gets a scale of 0.72.
			subCategoryObject.transform.localScale = Vector3.one * (currentItemHeight / Mathf.Max(subcategoryBackground.bounds.size.y, subcategoryBackground.bounds.size.x));

			ItemDescription itemDescription = subCategoryObject.AddComponent<ItemDescription>();
			itemDescription.layer = gameObject.layer;
			itemDescription.headline = GlobalGameObjects.ShopItemHolder.GetCategoryHeadline(cat);
			itemDescription.description = GlobalGameObjects.ShopItemHolder.GetCategoryContent(cat);

			GameObject background = new GameObject("subcategoryBackground");
			subcategory.category = cat;
			Environments catProper = ShopItemHolder.GetInstance().GetCategoryEnvironment(cat);
			// A subcategory is locked when it is tied to an environment other than the current
			// one; kUndefined never locks.
			subcategory.SetLocked(catProper != Environments.kUndefined && catProper != currentEnv);

			SpriteRenderer backgroundRenderer = background.AddComponent<SpriteRenderer>();
			background.transform.parent = subCategoryObject.transform;
			background.transform.localScale = Vector3.one;
			background.layer = LayerMask.NameToLayer("UI");
			backgroundRenderer.sprite = subcategoryBackground;
			backgroundRenderer.sharedMaterial = material;

			Sprite iconSprite = GlobalGameObjects.ShopItemHolder.GetCategoryIcon(cat);
			GameObject icon = new GameObject("_iconSprite");
			icon.transform.parent = subCategoryObject.transform;
			icon.transform.localPosition = new Vector3(0.0f, 0.0f, -0.000001f);
			icon.layer = gameObject.layer;
			icon.transform.localScale = Vector3.one;
			
			// The background sits 0.000001 behind the icon, which draws the icon on top.
			background.transform.localPosition = icon.transform.localPosition + Vector3.forward * 0.000001f;
			background.transform.localScale = icon.transform.localScale;
			
			SpriteRenderer spriteRenderer = icon.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = iconSprite;
			if (subcategory.IsLocked())
			{
				spriteRenderer.material = materialGrayscaled;
			} else
			{
				spriteRenderer.sharedMaterial = material;
			}
			
			if (firstItemHeight == 0.0f)
				firstItemHeight = currentItemHeight;
			// Subcategory heights fill the front of mItemHeights, so the first item's height lands
			// at the index equal to the subcategory count.
			mItemHeights.Add(currentItemHeight);
			currentYPosition -= currentItemHeight + shopItemPadding;
			mSubcategories.Add(subcategory);
			mItemCategoryToSubcategoy.Add(cat, subcategory);
		}

		currentYPosition -= currentItemHeight / 2.0f + shopItemPadding;

		int index = 0;
		foreach (ShopItem shopItem in CategoryShopItems)
		{
			GameObject shopItemObject = new GameObject(shopItem.GetType().ToString());
			shopItemObject.layer = gameObject.layer;
			shopItemObject.transform.parent = itemSelectionWrapper.transform;
			shopItemObject.transform.localScale = Vector3.one;

			ShopHudItem itemSelection = shopItemObject.AddComponent<ShopHudItem>();
			// Each tile is initialised with the shared colour material and its position in
			// CategoryShopItems.
			itemSelection.Init(this, shopItem, material, index);
			ShopItemDescription itemDescription = shopItemObject.AddComponent<ShopItemDescription>();
			itemDescription.layer = gameObject.layer;
			itemDescription.shopItem = shopItem;

			mShopItems.Add(itemSelection);
			mShopItemShopHudItem.Add(shopItem, itemSelection);

			itemHeight = itemSelection.GetHeight();
			if (firstItemHeight == 0.0f)
				firstItemHeight = itemHeight;
			currentYPosition -= itemHeight + shopItemPadding;
			mItemHeights.Add(itemHeight);
			
			// Restores the unlocked effect remembered by RenewItems. The list is cleared
			// afterwards, so the effect carries over only one rebuild.
			if (mHighlightedItems.Contains(shopItem.itemIdentifier))
			{
				itemSelection.AddUnlockedEffect();
			}
			index++;
		}

		calculatedHeight = Mathf.Abs(currentYPosition);
		mHighlightedItems.Clear();
		// Sorts CategoryShopItems, moves the item tiles into place and recomputes
		// calculatedHeight.
		UpdateItemLayout();
	}

	/// <summary>
	/// Returns true when input was handed to a placement handler; InputUpdate then returns true so
	/// the caller releases its pointer. Returns false after creating a drag icon, and the caller
	/// then sets mIsDragging.
	/// </summary>
	public bool DragStart(Vector3 screenPosition)
	{
		if (mDraggingShopItem.itemType == ShopItem.ShopItemType.kTypePlaceableItem && screenPosition.x > mShopHud.GetCurrentWidth())
		{
			GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
			// The placeable prop is created at the pointer. The shop hides, and comes back through
			// OnLostSelectedItem on accept or cancel.
			PlaceablePropInputHandler placer = PlaceablePropInputHandler.CreateObject(mDraggingShopItem.poolType, mDraggingShopItem.poolVariation, null, null, null, mDraggingShopItem, false, screenPosition);
			mPlacingGameObject = placer.gameObject;
			placer.OnAcceptButtonClicked += OnLostSelectedItem;
			placer.OnCancelButtonClicked += () => { OnLostSelectedItem(null); };
			GiveInputsToHandler(placer);
			placer.transform.position = placer.GetTargetPosition(screenPosition);
			mShopHud.MoveShopIntoScreen(false);
			return true;
		}
		else
		{
			mDragGameObject = mShopHud.GetDragShopItem(mDraggingShopItem.icon, mDraggingShopItem.overlayImage, mDraggingShopItem.overlayColor);
			mDragGameObject.transform.position = GetReferenceCamera().ScreenToWorldPoint(screenPosition - Vector3.forward);
			mDraggingScreenPos = screenPosition;

			// Registering as highlight requester makes objects under the icon highlight according
			// to GetHighlightProperties until InputEnded removes the request.
			GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
			mShopHud.MoveShopIntoScreen(false);
			// The screenshot button stays disabled until DragEnd enables it again.
			GlobalGameObjects.ScreenshotDisplay.DisableButton();
			return false;
		}
	}

	/// <summary>
	/// Adds one scroll sample for the current frame, and LateUpdate turns it into velocity.
	/// Example: a wrapper y of 15 with a lowest position of 9.9 records -15, which alone gives -15
	/// / 0.2 = -75 units per second before damping and clamping. Nothing is added when no samples
	/// exist yet or a sample for this frame already exists.
	/// </summary>
	public void ScrollToTop()
	{
		if (mYChangeOverTime != null && !mYChangeOverTime.ContainsKey(Time.timeSinceLevelLoad))
		{
			// if the scroll distance is < 0.1f we want to scroll back to 0.0f and if it is larger we want to scroll the whole pixel-way
			float yChange = Mathf.Abs(-itemSelectionWrapper.transform.localPosition.y + GetLowestScrollPosition()) < 0.1f ? 0.0f : -itemSelectionWrapper.transform.localPosition.y;
			mYChangeOverTime.Add(Time.timeSinceLevelLoad, yChange);
		}
	}

	public void MoveToTop()
	{
        // Clamping y 0 snaps the wrapper at once to GetLowestScrollPosition, with no animation.
        itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false, Vector3.zero);
	}

	private void DragUpdate(Vector3 screenPosition)
	{
		mDraggingScreenPos = screenPosition;
		mDragGameObject.transform.position = GetReferenceCamera().ScreenToWorldPoint(screenPosition - Vector3.forward);
		// The initial press position goes to the inherited camera scrolling together with the
		// current pointer.
		ApplyCameraScrolling(screenPosition, mInitialInputPosition, false, false);
	}

	/// <summary>
	/// The sender is ignored; this ends the placement and slides the shop back in.
	/// </summary>
	private void OnLostSelectedItem(InputHandler sender)
	{
		mPlacingGameObject = null;
		mShopHud.MoveShopIntoScreen();
	}

	private void DragEnd(Vector3 screenPosition)
	{
		GlobalGameObjects.ScreenshotDisplay.EnableButton();
		mShopHud.MoveShopIntoScreen();
		// Placeable items are already handled by their placement handler, so only dropped icons
		// are resolved here.
		if (mDraggingShopItem.itemType != ShopItem.ShopItemType.kTypePlaceableItem)
		{
			MasterAudio.PlaySound("Button");
			InputHandler inputHandler = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);
			if (inputHandler != null)
			{
				bool takesEffect = false;
				foreach (MonoBehaviour behaviour in inputHandler.GetComponentsInChildren<MonoBehaviour>())
				{
					Highlightable highlightable = behaviour as Highlightable;
					if (highlightable != null)
					{
						// The item takes effect when any Highlightable on the object shares a bit
						// with the item's mask, for example 0b0110 & 0b0100 = 4. The first match
						// stops the scan.
						takesEffect |= (highlightable.GetHighlightMask() & mDraggingShopItem.GetHighlightBitMask()) > 0;
						if (takesEffect)
							break;
					}
				}
				if (takesEffect)
				{
					mDraggingShopItem.ActivateItem(inputHandler);
					Destroy(mDragGameObject);
					return;
				}
			}
			// The icon is moved to the last drag position and left to ItemNotUsed.
			mDragGameObject.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(mDraggingScreenPos);
			mDragGameObject.AddComponent<ItemNotUsed>();
		}

		mInputStillClick = false;
	}

	/// <summary>
	/// Records press start data, picks the drag candidate and bounces the item tile and the
	/// subcategory tile under the pointer. Both are stored in mBouncedShopObjects so that
	/// InputEnded can undo the bounce.
	/// </summary>
	public void InputBegin(Vector2 screenPosition, int claimedController = -1)
	{
        mInitialInputPosition = screenPosition;
		mLastFramesInputPosition = screenPosition;
		mLastInputBegin = Time.realtimeSinceStartup;
		
		if (mShopHud.GetSelectedShopItem() != null) {
			mDraggingShopItem = mShopHud.GetSelectedShopItem().GetShopItem();
		} else
			mDraggingShopItem = GetCurrentShopItem(mInitialInputPosition);
		
		mShopHud.chestAnimationController.PlayAnimation("chest_open_scrolling");
		mInputStillClick = true;

		// short bounce for input feedback
		ShopItem shopItem = GetCurrentShopItem(screenPosition);
		if (shopItem != null)
		{
			mShopItemShopHudItem[shopItem].BounceUp();
			mBouncedShopObjects.Add(mShopItemShopHudItem[shopItem]);
		}
		ShopItem.ShopItemCategory category = GetCurrentCategory(screenPosition);
		if (mItemCategoryToSubcategoy.ContainsKey(category))
		{
			mItemCategoryToSubcategoy[category].BounceUp();
			mBouncedShopObjects.Add(mItemCategoryToSubcategoy[category]);
		}
	}

	/// <summary>
	/// A release counts as a click only when no drag ran, the pointer stayed within 20 units of the
	/// start and the press was shorter than Config.LongPressDuration. Dragging, the highlight
	/// request and the bounces are reset in every case.
	/// </summary>
	public void InputEnded(Vector2 screenPosition, int claimedController = -1)
	{
		if (!mIsDragging)
		{
			if (Vector3.Distance(screenPosition, mInitialInputPosition) > 20.0f)
			{
				mInputStillClick = false;
			}
			if (mInputStillClick)
			{
				if (Time.realtimeSinceStartup - mLastInputBegin < Config.LongPressDuration)
				{
					Clicked(screenPosition, claimedController);
				}
			}
		}
		else
		{
			DragEnd(screenPosition);
		}
		mIsDragging = false;

		// make sure that we dont highlight an item behind the ItemSelionInputHandler
		GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);

		// undo bounce of the shopItem
		foreach (HighlightableShopObject hso in mBouncedShopObjects)
		{
			hso.BounceDown();
		}
		mBouncedShopObjects.Clear();
	}

	/// <summary>
	/// Records the delta that was actually applied, after any clamping, keyed by time since level
	/// load. Only the first call in a frame is kept, and a call with no movement still records 0.
	/// </summary>
	public void ScrollItemSelection(float yChange, bool dontOvershoot = false)
	{
		float prevY = itemSelectionWrapper.transform.localPosition.y;
		if (Mathf.Abs(yChange) > Mathf.Epsilon)
		{
			Vector3 newPos = itemSelectionWrapper.transform.localPosition;
			newPos.y += yChange;
		
			if (dontOvershoot)
				newPos = ClampItemSelectionPositionInBounds(false, newPos);
			itemSelectionWrapper.transform.localPosition = newPos;
		}
		if (mYChangeOverTime == null)
			mYChangeOverTime = new Dictionary<float, float>();
		if (!mYChangeOverTime.ContainsKey(Time.timeSinceLevelLoad))
			mYChangeOverTime.Add(Time.timeSinceLevelLoad, itemSelectionWrapper.transform.localPosition.y - prevY); 
	}

	private Vector3 ScreenToUIWorldDelta(Vector3 screenDelta)
	{
		// Converts a pixel delta to world units by the ratio of world size to screen size: a world
		// height of 10 on a 1000-pixel screen turns 50 pixels into 0.5.
		return new Vector3
		{
			x = ScreenHelper.GetScreenWorldWidth() * (Mathf.Abs(screenDelta.x) / Screen.width) * Mathf.Sign(screenDelta.x),
			y = ScreenHelper.GetScreenWorldHeight() * (Mathf.Abs(screenDelta.y) / Screen.height) * Mathf.Sign(screenDelta.y)
		};
	}

	public bool InputUpdate(Vector3 screenPosition, int claimedController = -1)
	{
		if (mIsDragging)
		{
			DragUpdate(screenPosition);
		}
		else
		{
			// Scrolling follows the pointer every frame, even when a drag starts in this same
			// call.
			Vector3 worldPositionDelta = ScreenToUIWorldDelta(screenPosition - (Vector3)mLastFramesInputPosition);
			ScrollItemSelection(worldPositionDelta.y);

			// A drag can start only when the candidate leaves the shop area to the right and is
			// not locked.
			if (mDraggingShopItem != null && screenPosition.x > mShopHud.GetCurrentWidth() && !mDraggingShopItem.IsLocked())
			{
				if (!mDraggingShopItem.CanBeBought())
				{
					// A candidate that cannot be bought is dropped, so this press makes no further
					// drag attempts.
					mDraggingShopItem = null;
					return false;
				}
				if (!GlobalGameObjects.InputMaster.HasExclusiveHandler())
				{
					// True means a placement handler now owns the input.
					if (DragStart(screenPosition) == true)
						return true;
					mIsDragging = true;
				}
			}
		}
		mLastFramesInputPosition = screenPosition;
		return false;
	}

	public int SelectShopItem(int index)
	{
		if (CategoryShopItems.Length > 0)
		{
			// Example: index 7 with 5 items selects and returns 4. With no items nothing is
			// selected and 0 is returned.
			mCurrentlySelectedShopItem = CategoryShopItems[Mathf.Clamp(index, 0, CategoryShopItems.Length - 1)];
			return Mathf.Clamp(index, 0, CategoryShopItems.Length - 1);
		}
		return 0;
	}

	public bool PositionIsShopItem(Vector3 screenPosition)
	{
		return GetCurrentShopItem(screenPosition) != null;
	}

	/// <summary>
	/// Maps the pointer to a subcategory row, using the constant tile pitch converted to pixels by
	/// worldUsableScreenHeight / yPos. Example at 100 pixels per unit with a shop width of 2: tile
	/// 160 and padding 30 give a pitch of 190. A press where worldUsableScreenHeight minus screen y
	/// is 250, with no scroll, gives clickY 280 and index 1. Indices outside the subcategory range
	/// give kNone.
	/// </summary>
	private ShopItem.ShopItemCategory GetCurrentCategory(Vector3 screenPosition)
	{
		ShopItem.ShopItemCategory[] subcategories = ShopItemCategoryRelations.GetChildCategorysFor(category);
		if (subcategories.Length > 0)
		{
			float yPos = ScreenHelper.GetScreenWorldHeight();
			float worldUsableScreenHeight = Screen.height - Config.GetAdHeight();
			float currentItemHeight = SHOP_ITEM_EDGE_LENGTH * GlobalGameObjects.ShopHud.GetShopWidth() / yPos * worldUsableScreenHeight;
			float shopItemPadding = SHOP_ITEM_OFFSET * GlobalGameObjects.ShopHud.GetShopWidth() / yPos * worldUsableScreenHeight;
			// Pixels scrolled relative to the wrapper position that equals mHeightOfShownItems.
			float currentYPosition =  worldUsableScreenHeight / yPos * (itemSelectionWrapper.transform.localPosition.y - mHeightOfShownItems);
			float clickY = worldUsableScreenHeight - screenPosition.y + currentYPosition + shopItemPadding;
			float collisionHeight = currentItemHeight + shopItemPadding;
			int subCategoryIndex = Mathf.FloorToInt(clickY / collisionHeight);
			if (subCategoryIndex < 0 || subCategoryIndex >= subcategories.Length)
				return ShopItem.ShopItemCategory.kNone;
			return subcategories[Mathf.Clamp(subCategoryIndex, 0, subcategories.Length - 1)];
		}
		else
		{
			return ShopItem.ShopItemCategory.kNone;
		}
	}

	/// <summary>
	/// Walks mItemHeights, which covers subcategories and items, subtracting each tile and then its
	/// padding in pixels. The tile where clickY first reaches zero is the hit; landing in a gap
	/// returns null. Example with padding 30 and heights 144: a start of 200 becomes 170, then 26,
	/// then -4, so the next pass returns null for the gap.
	/// </summary>
	private ShopItem GetCurrentShopItem(Vector3 screenPosition)
	{
		if (CategoryShopItems.Length > 0)
		{
			float yPos = ScreenHelper.GetScreenWorldHeight();
			float worldUsableScreenHeight = Screen.height - Config.GetAdHeight();
			float worldPerScreenPixel = worldUsableScreenHeight / yPos;
			float shopItemPadding = SHOP_ITEM_OFFSET * GlobalGameObjects.ShopHud.GetShopWidth() * worldPerScreenPixel;
			float currentYPosition =  worldPerScreenPixel * (itemSelectionWrapper.transform.localPosition.y - mHeightOfShownItems);
			float clickY = worldUsableScreenHeight - screenPosition.y + currentYPosition - shopItemPadding;
			
			for (int i = 0; i < mItemHeights.Count; i++)
			{
				if (clickY < 0.0f)
					return null;
				clickY -= mItemHeights[i] * worldPerScreenPixel;
				if (clickY <= 0.0f)
				{
					// Hits on subcategory tiles become negative indices and return null, leaving
					// them to GetCurrentCategory.
					i -= ShopItemCategoryRelations.GetChildCategorysFor(category).Length; // Subtrahiere die Anzahl der subcategories
					if (i >= CategoryShopItems.Length || i < 0)
						return null;
					return CategoryShopItems[i];
				}
				clickY -= shopItemPadding;
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Sums the subcategory heights up to index subcategory (the default counts all of them).
	/// Unless item is PlaceHolder, it then adds mItemHeights[counter] once for every item scanned
	/// up to and including the match. It throws when a real item is not in this category.
	/// </summary>
	public void ShowItem(ItemEnum item, bool showHighlight = true, int subcategory = 10000)
	{
		bool itemIsValid = false;
		int subcategoryAmount = GetSubCategoryAmount();
		int counter = subcategoryAmount;
		float currentYPosition = 0.0f;
		for (int i = 0; i < subcategoryAmount && i <= subcategory; i++)
		{
			currentYPosition += mItemHeights[i];
		}
		if (item != ItemEnum.PlaceHolder)
		{
			for (int i = 0; i < CategoryShopItems.Length; i++)
			{
				currentYPosition += mItemHeights[counter];
				if (CategoryShopItems[i].itemIdentifier == item)
				{
					if (showHighlight)
					{
						mShopHud.GetGamePadInputHandler().SetSelectedItem(i);
						mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
						mShopItemShopHudItem[CategoryShopItems[i]].AddHighlight();

					}
					itemIsValid = true;
					break;
				}
			}
		}
		if (!itemIsValid && item != ItemEnum.PlaceHolder)
		{
			throw new System.Exception("item is not part of the category");
		}

		float yPos = ScreenHelper.GetScreenWorldHeight();
		// Example: a visible height of 10, a shop width of 2 and a sum of 5 give 5 - 4 + 10 - 0.3
		// = 10.7, which is then clamped into the scroll range.
		Vector3 targetPosition = new Vector3(0.0f, currentYPosition - yPos * 0.4f + yPos - SHOP_ITEM_OFFSET * GlobalGameObjects.ShopHud.GetShopWidth(), 0.0f);
		itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false, targetPosition);
	}

	/// <summary>
	/// Does nothing while another handler has exclusive input, or for a null or unbuyable item.
	/// Placeable items open a placement handler; other items with a controller index get a cursor
	/// interact module. A plain click toggles the HUD selection, so clicking the selected item
	/// again clears it.
	/// </summary>
	public void Clicked(ShopItem item, int claimController = -1)
	{
		if (GlobalGameObjects.InputMaster.HasExclusiveHandler())
			return;
		
		if (item != null && item.CanBeBought())
		{
			mCurrentlySelectedShopItem = item;
			ShopHudItem hudItem = mShopItemShopHudItem[item];
			MasterAudio.PlaySound("Button");

			#region PlaceableItem
			if (mCurrentlySelectedShopItem.itemType == ShopItem.ShopItemType.kTypePlaceableItem)
			{
				PlaceablePropInputHandler handler = PlaceablePropInputHandler.CreateObject(mCurrentlySelectedShopItem.poolType, mCurrentlySelectedShopItem.poolVariation, null, null, null, mCurrentlySelectedShopItem, false);
				mPlacingGameObject = handler.gameObject;
				handler.SaveOffset();

				if (claimController >= 0)
				{
					// With a controller, the prop appears where that pad's cursor was before the
					// shop opened, and input returns to the shop's gamepad handler on accept or
					// cancel.
					handler.gameObject.transform.position = Helper.GetWorldPositionForScreenPosition(mShopHud.cursorScreenPositionBeforeOpeningShop[claimController]);
					handler.ClaimControllerInput(claimController);
					GlobalGameObjects.InputMaster.ClaimInputHandler(handler);
					ShopGamePadInputHandler sgih = mShopHud.GetComponentInChildren<ShopGamePadInputHandler>();
					System.Action handleShopBehaviour = () =>
					{

						mPlacingGameObject = null;
						handler.GiveInputsToHandler(sgih);
						// Keeps the closing button press from acting in the shop as well.
						sgih.IgnoreInputForTheRestOfTheFrame();
						mShopHud.MoveShopIntoScreen();
					};
					handler.OnCancelButtonClicked += () => { handleShopBehaviour(); };
					handler.OnAcceptButtonClicked += (notUsed) => { handleShopBehaviour(); };
					GiveInputsToHandler(handler);
					mShopHud.MoveShopIntoScreen(false);
				}
				else
				{
					handler.OnAcceptButtonClicked += OnLostSelectedItem;
					handler.OnCancelButtonClicked += () => { OnLostSelectedItem(null); };
					mShopHud.MoveShopIntoScreen(false);
				}
			}
			#endregion
			else if (claimController != -1)
			{
				GamePad pad = GamePadController.GetGamePad(claimController);
				CursorInputHandler cih = pad.GetCursorInputHandler();
				// The module activates the item on use. On finish it restores the cursor, shows
				// the shop and hands input back to the shop's gamepad handler.
				cih.SetInteractModule(CursorInteractModule.Create(mCurrentlySelectedShopItem.icon, mCurrentlySelectedShopItem.ActivateItem, cih, mCurrentlySelectedShopItem, () => { mShopHud.UpdateCursorPosition(); mShopHud.MoveShopIntoScreen(); cih.GiveInputsToHandler(mShopHud.gameObject.GetComponentInChildren<ShopGamePadInputHandler>()); }));
				cih.SetScreenPosition(mShopHud.cursorScreenPositionBeforeOpeningShop[claimController], false);
				GiveInputsToHandler(cih);
				mShopHud.MoveShopIntoScreen(false);
			}

			else
			{
				mShopHud.SetSelectedShopItem(mShopHud.GetSelectedShopItem() == hudItem ? null : hudItem);
			}
		}
	}

	/// <summary>
	/// Item tiles are tested first. Only when no item is hit does a subcategory hit switch the shop
	/// to that category.
	/// </summary>
	public void Clicked(Vector3 screenPosition, int claimController = -1)
	{
		if (GlobalGameObjects.InputMaster.HasExclusiveHandler())
			return;
		
		ShopItem currentShopItem = GetCurrentShopItem(screenPosition);
		Clicked(currentShopItem, claimController);

		if (currentShopItem == null)
		{
			// subcategory was clicked
			ShopItem.ShopItemCategory cat = GetCurrentCategory(screenPosition);
			if (cat != ShopItem.ShopItemCategory.kNone)
			{
				GlobalGameObjects.ShopHud.ChangeCategory(cat);
				MasterAudio.PlaySound("Button");
			}
		}
	}

	private void LongpressGone()
	{
		if (mLongPressedItem != null)
		{
			mLongPressedItem.OnLongPressEnded();
			mLongPressedItem = null;
		}
	}

	/// <summary>
	/// Keeps the shown description in mLongPressedItem so that LongpressGone can close it when the
	/// press ends.
	/// </summary>
	private void Longpressed(Vector3 screenPosition)
	{
		ShopItem currentShopItem = GetCurrentShopItem(screenPosition);
		if (currentShopItem != null)
		{
			mLongPressedItem = mShopItemShopHudItem[currentShopItem].gameObject.GetComponent<ItemDescription>();
			if (mLongPressedItem != null)
				mLongPressedItem.OnLongPress();
		}
		else
		{
			ShopItem.ShopItemCategory cat = GetCurrentCategory(screenPosition);
			if (mItemCategoryToSubcategoy.ContainsKey(cat))
			{
				mLongPressedItem = mItemCategoryToSubcategoy[cat].GetComponent<ItemDescription>();
				if (mLongPressedItem != null)
					mLongPressedItem.OnLongPress();
			}
		}
	}

	/// <summary>
	/// Clamps the y of pos, or of the current wrapper position, into the scroll range; overdrag
	/// widens both ends by 10% of the screen world height. Example: a height of 10 and a
	/// calculatedHeight of 20 give 9.9 to 20.1, or 8.9 to 21.1 with overdrag.
	/// </summary>
	protected Vector3 ClampItemSelectionPositionInBounds(bool overdrag, Vector3? pos = null)
	{
		float overdragOffset = 0.1f;
		Vector3 targetWrapperLocation = Vector3.zero;
		if (pos.HasValue)
			targetWrapperLocation = pos.Value;
		else
			targetWrapperLocation = itemSelectionWrapper.transform.localPosition;
		float socialHeightCorrection = GetLowestScrollPosition();
		float shopHeightCorrection = GetHighestScrollPosition();
		if (overdrag)
		{
			float utilityHeight = ScreenHelper.GetScreenWorldHeight();
			socialHeightCorrection -= overdragOffset * utilityHeight;
			shopHeightCorrection += overdragOffset * utilityHeight;
		}

		targetWrapperLocation.y = Mathf.Clamp(targetWrapperLocation.y, socialHeightCorrection, shopHeightCorrection);
		return targetWrapperLocation;
	}

	private float GetHighestScrollPosition()
	{
		// Short lists never scroll below the shown height: a calculatedHeight of 5 with a height
		// of 10 gives max(5.1, 10) = 10.
		return Mathf.Max(calculatedHeight + mMinScrollOffsetBorder, mHeightOfShownItems);
	}

	private float GetLowestScrollPosition()
	{
		return mHeightOfShownItems - mMinScrollOffsetBorder;
	}

	private void OnEnable()
	{
		// Re-clamps after reactivation, since the range may have changed while the object was
		// disabled.
		if (mInitialized)
			itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false, itemSelectionWrapper.transform.localPosition);
	}

	// deaccelerates the item selection and scroll back to border stuff
	protected override void LateUpdate()
	{
		if (!mInitialized)
			return;
		// During a scroll the wrapper may stretch past the range only by the overdrag margin.
		if (HasUserInput() && !mIsDragging)
		{
			itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(true);
		}
		else if (!HasUserInput())
		{
			if (mYChangeOverTime != null)
			{
				float averageSpeedDuration = 0.2f;
				// Only samples from the last 0.2 seconds count. Example: 0.1, 0.15 and 0.05 sum to
				// 0.3, giving 1.5 units per second.
				mYChangeOverTime = mYChangeOverTime.Where(x => x.Key > Time.timeSinceLevelLoad - averageSpeedDuration).ToDictionary(x => x.Key, x => x.Value);
				// With no recent samples, the previous velocity is kept and keeps decaying.
				if (mYChangeOverTime.Count() > 0)
				{
					float yDistance = 0.0f;
					foreach (KeyValuePair<float, float> dataPoint in mYChangeOverTime)
					{
						yDistance += dataPoint.Value;
					}
					mYChangePerSecond = yDistance / averageSpeedDuration;
				}
				mYChangeOverTime.Clear();

			}

			if (Mathf.Abs(mYChangePerSecond) > Mathf.Epsilon)
			{
				Vector3 newPos = itemSelectionWrapper.transform.localPosition;
				newPos.y += mYChangePerSecond * Time.deltaTime;
				itemSelectionWrapper.transform.localPosition = newPos;
				// Damps the velocity by about 5 * deltaTime of its size each frame, roughly 8% at
				// 60 frames per second.
				mYChangePerSecond = Mathf.Lerp(mYChangePerSecond, 0.0f, Time.deltaTime * 5.0f);
			}
		}

		Vector3 targetWrapperLocation = ClampItemSelectionPositionInBounds(false);
		
		if (!HasUserInput() || mIsDragging)
		{
			if (Mathf.Abs(targetWrapperLocation.y - itemSelectionWrapper.transform.localPosition.y) > Mathf.Epsilon)
			{
				// Springs back at 10 * deltaTime of the remaining distance. While out of range,
				// velocity and samples are dropped, so inertia cannot push the list further out.
				itemSelectionWrapper.transform.localPosition = Vector3.Lerp(itemSelectionWrapper.transform.localPosition, targetWrapperLocation, Time.deltaTime * 10.0f);
				mYChangePerSecond = 0.0f;
				mYChangeOverTime = new Dictionary<float, float>();
			}
		}
	}

	public override Camera GetReferenceCamera()
	{
		return GlobalGameObjects.UICamera;
	}

	public override bool WantsToClaim()
	{
		// Input is claimed only while the game is not paused.
		return !GlobalGameObjects.PauseHandler.IsPaused();
	}

	protected override float GetInputValue(Vector3 screenPosition)
	{
		return 1.0f;
	}

	protected override void TouchBegin(int fingerId)
	{
		mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
		// Only a touch with this finger id starts a press; the modules are informed either way.
		IEnumerable<Touch> touches = Input.touches.Where(x => x.fingerId == fingerId);
		if (touches.Any())
		{
			Touch t = touches.ToArray()[0];
			InputBegin(t.position);
		}
		foreach (IInputModule mod in mInputModules)
		{
			mod.TouchBegin(fingerId);
		}
	}
	protected override void MouseBegin(int mouseBtn)
	{
		InputBegin(Input.mousePosition);
		mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
		foreach (IInputModule mod in mInputModules)
		{
			mod.MouseBegin(mouseBtn);
		}
	}
	protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		// Same 20-unit click threshold as in InputEnded, checked every frame.
		if (Vector3.Distance(touch.position, mInitialInputPosition) > 20.0f)
		{
			mInputStillClick = false;
		}
		// True means a placement handler took over, so this finger is released to it.
		if (InputUpdate(touch.position))
			ReleaseTouchInput(fingerId);
		foreach (IInputModule mod in mInputModules)
		{
			mod.TouchUpdate(fingerId, movement, touch);
		}
	}
	protected override void MouseUpdate(int btnId, Vector3 movement)
	{
		if (Vector3.Distance(Input.mousePosition, mInitialInputPosition) > 20.0f)
		{
			mInputStillClick = false;
		}
		if (InputUpdate(Input.mousePosition))
			ReleaseMouseInput(btnId);
		foreach (IInputModule mod in mInputModules)
		{
			mod.MouseUpdate(btnId, movement);
		}
	}
	protected override void TouchEnded(int fingerId, Touch t)
	{
		InputEnded(t.position);
		bool releasedSuccessfully = false;
		foreach (IInputModule mod in mInputModules)
		{
			// Each module receives the running flag, so later modules know whether an earlier one
			// already handled the release.
			releasedSuccessfully |= mod.TouchEnded(fingerId, t, releasedSuccessfully);
		}
	}
	protected override void MouseEnded(int mouseBtn)
	{
		InputEnded(Input.mousePosition);
		bool releasedSuccessfully = false;
		foreach (IInputModule mod in mInputModules)
		{
			releasedSuccessfully |= mod.MouseEnded(mouseBtn, releasedSuccessfully);
		}
	}
	protected override void GamePadBegin(int index)
	{
		base.GamePadBegin(index);
		foreach (IInputModule mod in mInputModules)
		{
			// The first module that handles the event stops the loop.
			if (mod.GamePadBegin(index))
				break;
		}
	}

	protected override void GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);
		foreach (IInputModule mod in mInputModules)
		{
			if (mod.GamePadUpdate(gamePad, movement))
				break;
		}

		// do not allow input on invisible items
		if (!mShopHud.IsShopOnScreen())
			return;
			
		// Button A acts as a pointer press at the highlighted tile's screen position, and its
		// release goes through InputEnded with the pad index, so a short press reaches Clicked
		// with that controller.
		if (gamePad.GetButtonDown(GamePadButton.kButtonA))
		{
			InputBegin(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), gamePad.GetIndex());
		}

		if (gamePad.GetButton(GamePadButton.kButtonA))
		{
			InputUpdate(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), gamePad.GetIndex());
		}

		if (gamePad.GetButtonUp(GamePadButton.kButtonA))
		{
			
			/// important when we try to claim controller input
			if (GetCurrentCategory(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition()) == ShopItem.ShopItemCategory.kNone)
			{
				ShopItem shopItem = GetCurrentShopItem(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition());
				
				// A short press on a buyable item hands the pad to its cursor, so the player can
				// choose where to use the item. Otherwise focus returns to the shop's gamepad
				// handler.
				if (Time.realtimeSinceStartup - mLastInputBegin < Config.LongPressDuration && shopItem != null && shopItem.CanBeBought())
				{
					// we want to claim the input and let the player move the cursor
					gamePad.GetCursorInputHandler().ClaimControllerInput(gamePad.GetIndex());
					mShopHud.ResetCursorPositions();
				}
				else
				{
					// give back focus to where we left ...
					GiveInputsToHandler(mShopHud.GetGamePadInputHandler());
				}
			}
			else
			{
				// give back focus to category scroller
				GiveInputsToHandler(mShopHud.GetGamePadInputHandler());
			}
				
			
			InputEnded(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), gamePad.GetIndex());
		}
	}
	protected override void GamePadEnd(int index)
	{
		bool releasedSuccessfully = false;
		foreach (IInputModule mod in mInputModules)
		{
			releasedSuccessfully |= mod.GamePadEnd(index, releasedSuccessfully);
		}
	}

	private void ClaimHandler(InputHandler handler)
	{
		GlobalGameObjects.InputMaster.ClaimInputHandler(handler);
		int mouseIndex = GetClaimedMouseIndex();
		if (mouseIndex >= 0)
			handler.ClaimMouseInput(mouseIndex);
		int touchIndex = GetClaimedTouchIndex();
		if (touchIndex >= 0)
		{
			foreach (Touch t in Input.touches)
			{
				if (t.fingerId == touchIndex)
				{
					handler.ClaimTouch(t);
					break;
				}
			}
		}
		int gamepadIndex = GetClaimedGamepadIndex();
		if (gamepadIndex >= 0)
		{
			handler.ClaimControllerInput(gamepadIndex);
		}
	}

	#region IInputModuleDispatcher implementations
	public void AddInputModule(IInputModule module)
	{
		// Ignores modules that are already registered.
		if (mInputModules.Contains(module))
		{
			return;
		}
		mInputModules.Add(module);
	}
	public void RemoveInputModule(IInputModule module)
	{
		mInputModules.Remove(module);
	}

	public List<IInputModule> GetModules()
	{
		// Returns the live list, so changes made by callers affect dispatch directly.
		return mInputModules;
	}

	#endregion

	// will be called if the shop inactive state is reached
	public void BecameInactive()
	{
		if (mShopItemShopHudItem != null)
    	{
        	foreach (ShopHudItem item in mShopItemShopHudItem.Values)
        	{
            	item.RemoveUnlockedEffect();
        	}
    	}
	}

	/// <summary>
	/// Sorts CategoryShopItems in place and positions item tiles below the constant-height
	/// subcategory block, updating their entries in mItemHeights. This requires AddItems to have
	/// filled the list already. Example with a shop width of 2 and two subcategories: y goes -0.3,
	/// then -3.78, then -4.8, and the first item sits at -4.8 - 0.8 = -5.6.
	/// </summary>
	public void UpdateItemLayout()
	{
		float currentItemHeight = SHOP_ITEM_EDGE_LENGTH * GlobalGameObjects.ShopHud.GetShopWidth() * 0.9f;
		float shopItemPadding = SHOP_ITEM_OFFSET * GlobalGameObjects.ShopHud.GetShopWidth();
		float currentYPosition = -shopItemPadding;

		currentYPosition -= ShopItemCategoryRelations.GetChildCategorysFor(category).Length * (currentItemHeight + shopItemPadding);
		currentYPosition -= currentItemHeight / 2.0f + shopItemPadding;

		float itemHeight = currentItemHeight;
		int index = ShopItemCategoryRelations.GetChildCategorysFor(category).Length;

		SortShopItems(ref CategoryShopItems);

		foreach (ShopItem shopItem in CategoryShopItems)
		{
			ShopHudItem itemSelection = mShopItemShopHudItem[shopItem];
			Transform itemSelectionTransform = itemSelection.transform;
			itemSelectionTransform.transform.parent = itemSelectionWrapper.transform;
			itemSelectionTransform.transform.localPosition = new Vector3(0.0f, currentYPosition - SHOP_ITEM_EDGE_LENGTH * mShopHud.GetShopWidth() / 2.0f, -0.000001f);
			itemHeight = itemSelection.GetHeight(); // heights may vary since artwork can change
			currentYPosition -= itemHeight + shopItemPadding;
			mItemHeights[index] = itemHeight;
			index++;
		}
		calculatedHeight = Mathf.Abs(currentYPosition);
	}

	/// <summary>
	/// Puts unlocked items before locked ones, each group ordered by the default comparer of
	/// ShopItem, and writes them back into the same array.
	/// </summary>
	private void SortShopItems(ref ShopItem[] shopItems)
	{
		List<ShopItem> unlocedItems = new List<ShopItem>();
		List<ShopItem> lockedItems = new List<ShopItem>();

		for (int i = 0; i < shopItems.Length; i++)
		{
			if (shopItems[i].isLocked)
				lockedItems.Add(shopItems[i]);
			else
				unlocedItems.Add(shopItems[i]);
		}

		unlocedItems.Sort();
		lockedItems.Sort();

		int j = 0;
		for (; j < unlocedItems.Count; j++)
		{
			shopItems[j] = unlocedItems[j];
		}
		j = unlocedItems.Count;
		for (; j < lockedItems.Count + unlocedItems.Count; j++)
		{
			shopItems[j] = lockedItems[j - unlocedItems.Count];
		}
	}

	public HighlightProperties GetHighlightProperties()
	{
		// Reads the drag candidate, so it only has meaning while a drag has registered this
		// requester.
		int bitMask = mDraggingShopItem.GetHighlightBitMask();
		return new HighlightProperties(bitMask, mDraggingScreenPos, true);
	}

	public Material GetPriceTagMaterial(Resource r)
	{
		// Indexed by the enum's integer value, matching how SetupMaterials filled the array.
		return mMaterialPriceTagLabel[(int)r];
	}

	public ShopHudItem GetShopHudItemForShopItem(ShopItem si)
	{
		// Throws for items that are not in this category.
		return mShopItemShopHudItem[si];
	}

	public int GetSubCategoryAmount()
	{
		return ShopItemCategoryRelations.GetChildCategorysFor(category).Length;
	}

	public HighlightableShopObject GetSubCategory(int index)
	{
		// Out-of-range indices return null instead of throwing.
		if (index < 0 || index >= mSubcategories.Count)
			return null;
		return mSubcategories[index];
	}

	public bool IsValidLongpressLocation(Vector3 screenPosition)
	{
		// A long press is accepted only over an item or subcategory tile.
		return GetCurrentShopItem(screenPosition) != null || GetCurrentCategory(screenPosition) != ShopItem.ShopItemCategory.kNone;
	}

	public void SortModules()
	{
		// Uses the default comparer of the modules.
		mInputModules.Sort();
	}

	public bool GetIsPlacingProp()
	{
		return mDragGameObject != null || mPlacingGameObject != null;
	}

	public GameObject GetPlacedProp()
	{
		// Prefers the placement object over the drag icon.
		return mPlacingGameObject != null ? mPlacingGameObject : mDragGameObject;
	}

	public void SetPlacingGameObject(GameObject go)
	{
		mPlacingGameObject = go;
	}

	private List<HighlightableShopObject> mSubcategories;
	private Dictionary<ShopItem.ShopItemCategory, SubCategoryShopItem> mItemCategoryToSubcategoy;
	/// <summary>
	/// Tiles bounced by InputBegin; they are bounced down and cleared on every InputEnded.
	/// </summary>
	private List<HighlightableShopObject> mBouncedShopObjects;
	private List<HighlightableShopObject> mShopItems;
	private List<IInputModule> mInputModules = new List<IInputModule>();

	/// <summary>
	/// Item identifiers whose unlocked effect should survive a RenewItems rebuild; AddItems clears
	/// it.
	/// </summary>
	private List<ItemEnum> mHighlightedItems = new List<ItemEnum>();
	/// <summary>
	/// Scroll samples keyed by time since level load, holding one y delta per frame; LateUpdate
	/// reduces them to a velocity and clears them.
	/// </summary>
	private Dictionary<float, float> mYChangeOverTime;
	/// <summary>
	/// Inertia velocity in world units per second; it decays in LateUpdate and is zeroed while
	/// springing back.
	/// </summary>
	private float mYChangePerSecond;
}
