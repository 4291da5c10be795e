/*
 * Builds and maintains one item slot of the shop HUD: an icon with an optional overlay over two
 * stretch-box backgrounds, a lock sprite when locked, and a price tag for zero, one or two
 * non-zero currencies, with the slot tilted by 4 degrees one way or the other depending on its
 * index. Init builds all of this and subscribes UpdateItemDisplay to the item's unlock, use,
 * charge and price events. Any of those events tears the visuals down, unsubscribes, runs Init
 * again and adds an unlocked badge when the item has just left the locked state, then asks the
 * input handler to redo the layout. Update builds a radial cooldown mesh on first need and then
 * keeps it current, and GetHeight reports the stacked height of box and tag for layout.
 */
using System;
using System.Linq;
using UnityEngine;

public class ShopHudItem : HighlightableShopObject
{
	private const float PRICE_MAX_HEIGHT_PERCENTAGE = 0.85f;

	private const float RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE = 0.8f;

	private static ShopHudItem sDescriptionInstance;

	private ItemSelectionInputHandler mItemSelectionInputHandler;

	private ShopHud mShopHud;

	private ShopItem mShopItem;

	private Material mCooldownMaterial;

	/// <summary>
	/// Slot position; its parity decides which way the slot tilts.
	/// </summary>
	private int mItemIndex;

	/// <summary>
	/// Root of the icon, both backgrounds, the lock sprite and the unlocked badge, so destroying it
	/// removes all of them at once.
	/// </summary>
	private GameObject mShopIconContainer;

	/// <summary>
	/// Price tag root, parented to this transform rather than to the icon root, so it has to be
	/// destroyed separately; stays null when no tag is built.
	/// </summary>
	private GameObject mPriceTagContainer;

	private StretchBox mItemBackgroundStretchBox;

	private Material mItemDescriptionBackgroundMaterial;

	/// <summary>
	/// Lock state recorded by the latest Init; UpdateItemDisplay compares it with the state after
	/// rebuilding to detect an unlock.
	/// </summary>
	private bool mWasLocked;

	private GameObject mRecentlyUnlockedEffect;

	/// <summary>
	/// Background box height plus the share of price tag or lock reserve added by Init; returned by
	/// GetHeight.
	/// </summary>
	private float mObjectHeight;

	/// <summary>
	/// Created on the first Update that finds the item cooling down, and after that only toggled
	/// active.
	/// </summary>
	private CooldownMeshGenerator mCooldownMeshGenerator;

	/// <summary>
	/// Must run before the first Update, which uses mShopItem without a check. Each call adds the
	/// four event subscriptions again, so a repeat call needs the unsubscription done in
	/// UpdateItemDisplay first, or every handler fires twice.
	/// </summary>
	public void Init(ItemSelectionInputHandler itemSelectionInputHandler, ShopItem currentItem, Material cooldownMaterial, int itemIndex)
	{
		// Example: index 0 gives +4 degrees about z, index 1 gives -4.
		Quaternion rotationForPricetag = GetRotationForPricetag(itemIndex);
		mItemSelectionInputHandler = itemSelectionInputHandler;
		mShopHud = GlobalGameObjects.ShopHud;
		mShopItem = currentItem;
		mItemIndex = itemIndex;
		mCooldownMaterial = cooldownMaterial;
		mShopItem.OnItemUnlocked += UpdateItemDisplay;
		mShopItem.OnItemUsed += UpdateItemDisplay;
		mShopItem.OnChargesAdded += UpdateItemDisplay;
		mShopItem.OnPriceChanged += UpdateItemDisplay;
		mWasLocked = currentItem.IsLocked();
		// This material is shared by icon, overlay and price sprites; greyscale items swap it for
		// the greyscale one and replace the background tint with a fixed colour.
		Material material = mItemSelectionInputHandler.material;
		Color color = mShopItem.backgroundColor;
		if (mShopItem.ShowGreyscaledInShop())
		{
			material = mItemSelectionInputHandler.materialGrayscaled;
			color = new Color(0.5882353f, 0.72156864f, 0.85882354f, 1f);
		}
		mShopIconContainer = new GameObject("shopIconContainer");
		mShopIconContainer.transform.parent = base.transform;
		mShopIconContainer.transform.localPosition = Vector3.zero;
		mShopIconContainer.transform.localScale = Vector3.one;
		GameObject counterRotator = new GameObject("counterRotator");
		counterRotator.transform.parent = mShopIconContainer.transform;
		counterRotator.transform.localScale = Vector3.one;
		counterRotator.transform.localPosition = Vector3.zero;
		// Undoes the container tilt so the icon stays upright. Only z is non-zero: for +4 degrees
		// eulerAngles.z is 4, giving 356, which is -4; for -4 Unity reports 356, giving 4.
		counterRotator.transform.localRotation = Quaternion.Euler(360f - rotationForPricetag.eulerAngles.x, 360f - rotationForPricetag.eulerAngles.y, 360f - rotationForPricetag.eulerAngles.z);
		GameObject icon = new GameObject("_iconSprite");
		icon.transform.parent = counterRotator.transform;
		icon.layer = base.gameObject.layer;
		// Fits the sprite's longest side into 75% of the 0.8 × shop-width box. Example: shop width
		// 1 and a 2×1 sprite give 0.8 / 2 × 0.75 = 0.3, so the long side spans 0.6.
		icon.transform.localScale = Vector3.one * (0.8f * GlobalGameObjects.ShopHud.GetShopWidth() / Mathf.Max(currentItem.icon.bounds.size.y, currentItem.icon.bounds.size.x)) * 0.75f;
		icon.transform.localRotation = Quaternion.identity;
		SpriteRenderer spriteRenderer = icon.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = currentItem.icon;
		spriteRenderer.material = material;
		// Small z offsets fix the depth order of the layers: overlay at -2e-6, icon at -1e-6,
		// outer background box at +1e-6 with the inner box just in front of it.
		icon.transform.localPosition = new Vector3(0f, 0f, -1E-06f);
		if (currentItem.hasOverlay)
		{
			GameObject iconOverlay = new GameObject("_iconSpriteOverlay");
			iconOverlay.transform.parent = icon.transform;
			iconOverlay.transform.localPosition = new Vector3(0f, 0f, -2E-06f);
			iconOverlay.layer = base.gameObject.layer;
			iconOverlay.transform.localScale = Vector3.one;
			iconOverlay.transform.localRotation = Quaternion.identity;
			SpriteRenderer overlayRenderer = iconOverlay.AddComponent<SpriteRenderer>();
			overlayRenderer.sprite = currentItem.overlayImage;
			overlayRenderer.material = material;
			// Reading Renderer.material creates a per-renderer material instance, so this tint
			// does not change the shared material the icon uses.
			overlayRenderer.material.color = currentItem.overlayColor;
		}
		mItemBackgroundStretchBox = new StretchBox(0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0.0735f, itemSelectionInputHandler.iconBackground, mItemSelectionInputHandler.material, false);
		mItemBackgroundStretchBox.gameObject.layer = LayerMask.NameToLayer("UI");
		mItemBackgroundStretchBox.gameObject.transform.parent = mShopIconContainer.transform;
		// Offset by half the box size on both axes; the price tag builders start from the same
		// -0.4 × shop-width y value.
		mItemBackgroundStretchBox.gameObject.transform.localPosition = new Vector3((0f - 0.8f) * GlobalGameObjects.ShopHud.GetShopWidth() / 2f, (0f - 0.8f) * GlobalGameObjects.ShopHud.GetShopWidth() / 2f, 1E-06f);
		mItemBackgroundStretchBox.gameObject.transform.localScale = Vector3.one;
		StretchBox smallBackground = new StretchBox(0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0.0735f, itemSelectionInputHandler.iconBackgroundSmall, mItemSelectionInputHandler.material, false);
		// Only the inner box gets the item colour or the greyscale colour.
		smallBackground.SetColor(color);
		smallBackground.gameObject.layer = mItemBackgroundStretchBox.gameObject.layer;
		smallBackground.gameObject.transform.parent = mItemBackgroundStretchBox.gameObject.transform;
		smallBackground.gameObject.transform.localPosition = new Vector3(0f, 0f, -1E-07f);
		smallBackground.gameObject.transform.localScale = Vector3.one;
		// Height starts with the box; the branches below add the price tag or the lock reserve.
		mObjectHeight = mItemBackgroundStretchBox.height;
		if (currentItem.isLocked)
		{
			GameObject lockIcon = new GameObject("_lockIcon");
			lockIcon.transform.parent = mItemBackgroundStretchBox.gameObject.transform;
			lockIcon.layer = base.gameObject.layer;
			// Scaled by the chest's x scale and placed above the box origin by the small
			// background's height.
			lockIcon.transform.localScale = Vector3.one * mShopHud.GetChest().transform.localScale.x;
			lockIcon.transform.localPosition = new Vector3(0f, smallBackground.height, -0.0001f);
			SpriteRenderer lockRenderer = lockIcon.AddComponent<SpriteRenderer>();
			lockRenderer.sprite = mShopHud.lockedIcon;
			lockRenderer.material = itemSelectionInputHandler.material;
		}
		// Zero-amount prices are dropped, so the count that picks the tag layout covers only
		// currencies that are actually charged.
		ShopItem.CurrencyPrices[] prices = currentItem.itemPrice.Where((ShopItem.CurrencyPrices x) => x.amount > 0).ToArray();
		// The inverse tilt, given to the price tag. Because the tag hangs off this transform and
		// not off the tilted icon root, it ends up tilted opposite to the icon.
		Quaternion rotation = Quaternion.Euler(360f - rotationForPricetag.eulerAngles.x, 360f - rotationForPricetag.eulerAngles.y, 360f - rotationForPricetag.eulerAngles.z);
		mShopIconContainer.gameObject.transform.localRotation = rotationForPricetag;
		int priceCount = prices.Length;
		// Locked items get no price tag; they reserve 0.4 of the small tag's scaled height instead
		// and return after the tilt has already been applied.
		if (currentItem.isLocked)
		{
			mObjectHeight += mShopHud.priceTagBackgroundBoxSmall.bounds.size.y * GlobalGameObjects.ShopHud.GetChest().transform.localScale.y * 0.4f;
			return;
		}
		// Zero prices mean no tag and no extra height, one gives the small single tag and two the
		// big two-row tag. More than two throws, after the icon part has already been built.
		switch (priceCount)
		{
		case 1:
		{
			ShopItem.CurrencyPrices currencyPrices = prices[0];
			Vector3 scale = GlobalGameObjects.ShopHud.GetChest().transform.localScale;
			Material textMaterial = (mShopItem.ShowGreyscaledInShop() ? mItemSelectionInputHandler.textGrayscaled : mItemSelectionInputHandler.GetPriceTagMaterial(currencyPrices.resource));
			CCFont priceFont = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(currencyPrices.resource).priceFont;
			Sprite background = mShopHud.priceTagBackgroundBoxSmall;
			Sprite foreground = mShopHud.priceTagBackgroundBoxSmallForeground;
			// Only 90% of the scaled tag height is added to the slot height.
			mObjectHeight += scale.y * background.bounds.size.y * 0.9f;
			mPriceTagContainer = CreatePriceTagSingle(currencyPrices, scale, rotation, base.transform, material, textMaterial, priceFont, background, foreground);
			break;
		}
		case 2:
		{
			Vector3 scale = GlobalGameObjects.ShopHud.GetChest().transform.localScale;
			// When greyscale is shown, both rows share the greyscale text material; otherwise each
			// row uses its currency's price material. prices[0] fills the first row
			// CreatePriceTagDouble builds.
			Material lowerTextMaterial = (mShopItem.ShowGreyscaledInShop() ? mItemSelectionInputHandler.textGrayscaled : mItemSelectionInputHandler.GetPriceTagMaterial(prices[0].resource));
			Material upperTextMaterial = (mShopItem.ShowGreyscaledInShop() ? mItemSelectionInputHandler.textGrayscaled : mItemSelectionInputHandler.GetPriceTagMaterial(prices[1].resource));
			CCFont lowerTextFont = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[0].resource).priceFont;
			CCFont upperTextFont = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[1].resource).priceFont;
			Sprite background = mShopHud.priceTagBackgroundBoxBig;
			Sprite foregroundTop = mShopHud.priceTagBackgroundBoxBigForegroundUpper;
			Sprite foregroundBottom = mShopHud.priceTagBackgroundBoxBigForegroundLower;
			mObjectHeight += scale.y * background.bounds.size.y * 0.9f;
			mPriceTagContainer = CreatePriceTagDouble(prices, scale, rotation, base.transform, material, lowerTextMaterial, upperTextMaterial, lowerTextFont, upperTextFont, background, foregroundTop, foregroundBottom);
			break;
		}
		default:
			throw new InvalidOperationException("can not handle " + priceCount + " price tags");
		case 0:
			break;
		}
	}

	/// <summary>
	/// Unity's null check also turns false as soon as the badge has been destroyed, including when
	/// its parent container is.
	/// </summary>
	public bool IsDisplayingUnlockedEffect()
	{
		return mRecentlyUnlockedEffect != null;
	}

	/// <summary>
	/// Builds a two-row price tag under root, one row per entry of costs in order; the caller
	/// passes exactly two, and placement alternates with row parity. All measuring happens before
	/// rotation and scale are applied at the end, so rotated world bounds don't inflate the sizes.
	/// </summary>
	public static GameObject CreatePriceTagDouble(ShopItem.CurrencyPrices[] costs, Vector3 scale, Quaternion rotation, Transform root, Material spriteMaterial, Material lowerTextMaterial, Material upperTextMaterial, CCFont lowerTextFont, CCFont upperTextFont, Sprite background, Sprite foregroundTop, Sprite foregroundBottom)
	{
		Vector2 backgroundSize = background.bounds.size;
		GameObject container = new GameObject("priceTagContainer");
		container.transform.parent = root;
		// Hangs the tag just below the icon box, lowered by a further 7% of the background height.
		container.transform.localPosition = new Vector3(0f, (0f - 0.8f) * GlobalGameObjects.ShopHud.GetShopWidth() / 2f - backgroundSize.y * 0.07f, -5E-06f);
		GameObject priceBackground = new GameObject("priceBackground");
		SpriteRenderer spriteRenderer = priceBackground.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = background;
		spriteRenderer.sharedMaterial = spriteMaterial;
		spriteRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
		spriteRenderer.gameObject.transform.parent = container.transform;
		spriteRenderer.gameObject.transform.localPosition = Vector3.zero;
		priceBackground.transform.localScale = Vector3.one;
		int row = 0;
		GameObject priceWrapper = new GameObject("priceWrapper");
		priceWrapper.transform.parent = container.transform;
		priceWrapper.transform.localScale = Vector3.one;
		priceWrapper.transform.localPosition = Vector3.zero + Vector3.forward * -1E-05f;
		ShopItem.CurrencyPrices[] array = costs;
		foreach (ShopItem.CurrencyPrices currencyPrices in array)
		{
			int amount = currencyPrices.amount;
			Resource resource = currencyPrices.resource;
			Sprite shopResourceIcon = GlobalGameObjects.ResourceManager.GetShopResourceIcon(resource);
			// Each row may fill 75% of the background's width and 35% of its height.
			Vector2 contentSpace = new Vector2(backgroundSize.x * 0.75f, backgroundSize.y * 0.35f);
			GameObject foreground = new GameObject("priceTagForeground");
			SpriteRenderer foregroundRenderer = foreground.AddComponent<SpriteRenderer>();
			// Row 0 takes the top foreground sprite and the first text material and font; other
			// rows take the bottom ones.
			foregroundRenderer.sprite = ((row == 0) ? foregroundTop : foregroundBottom);
			foregroundRenderer.color = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resource).popupColor;
			foregroundRenderer.sharedMaterial = spriteMaterial;
			foreground.layer = LayerMask.NameToLayer("UI");
			foreground.transform.parent = priceBackground.transform;
			foreground.transform.localPosition = Vector3.forward * -1E-05f;
			foreground.transform.localScale = Vector3.one;
			GameObject carrier = new GameObject("priceCarrier");
			carrier.transform.parent = priceWrapper.transform;
			carrier.transform.localScale = Vector3.one;
			GameObject label = CreateTextLabel(amount, resource, (row == 0) ? lowerTextMaterial : upperTextMaterial);
			label.transform.parent = carrier.transform;
			label.transform.localScale = Vector3.one;
			CCText labelText = label.GetComponent<CCText>();
			labelText.WordWrap = false;
			labelText.mesh.RecalculateBounds();
			labelText.Font = ((row == 0) ? lowerTextFont : upperTextFont);
			Vector3 size = labelText.GetComponent<Renderer>().bounds.size;
			labelText.transform.localScale = Vector3.one;
			GameObject icon = new GameObject("_" + resource.ToString() + "_icon");
			icon.transform.parent = carrier.transform;
			icon.transform.localScale = Vector3.one;
			icon.layer = LayerMask.NameToLayer("UI");
			SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
			iconRenderer.sharedMaterial = spriteMaterial;
			iconRenderer.sprite = shopResourceIcon;
			Vector2 iconDimensions = iconRenderer.bounds.size;
			// Scales the label so its height matches the icon's. Example: icon 0.5 tall and text
			// 0.25 tall give a factor of 2.
			float y = iconDimensions.y / labelText.GetComponent<Renderer>().bounds.size.y;
			label.transform.localScale = Vector3.one * y;
			labelText.mesh.RecalculateBounds();
			size = labelText.GetComponent<Renderer>().bounds.size;
			float globalScaleForTransform = Helper.GetGlobalScaleForTransform(labelText.transform).x;
			// Width is set in local units (world width divided by global scale) so the unwrapped
			// text box matches what is rendered.
			labelText.Width = size.x / globalScaleForTransform;
			float widthDifference = size.x - iconDimensions.x;
			// Fits the row by height alone or by combined text and icon width, whichever is
			// tighter. Example: content 0.75×0.35, text 0.5×0.2, icon 0.25 wide give min(1.75,
			// 1.0) = 1.
			float carrierScale = Mathf.Min(contentSpace.y / size.y, contentSpace.x / (size.x + iconDimensions.x));
			carrier.transform.localScale = Vector3.one * carrierScale;
			// Icon and label sit on opposite sides of the carrier centre: icon right and text left
			// on even rows, mirrored on odd ones. Offsets are divided by the carrier scale because
			// they are measured in world units but set as local positions.
			icon.transform.localPosition = new Vector3(((row % 2 == 0) ? 1 : (-1)) * (iconRenderer.bounds.size.x / 2f) / carrierScale, 0f, 0f);
			labelText.transform.localPosition = new Vector3(((row % 2 == 0) ? (-1) : 1) * (size.x / 2f) / carrierScale, 0f, -0.001f);
			float carrierGlobalScale = Helper.GetGlobalScaleForTransform(carrier.transform).x;
			// Moves the row sideways by half the text–icon width difference to centre the pair,
			// and up a quarter of the background height on even rows, down on odd. Example:
			// background 1 tall puts rows at +0.25 and -0.25.
			carrier.transform.localPosition = Vector3.right * widthDifference / 2f * carrierGlobalScale * ((row % 2 == 0) ? 1 : (-1)) + Vector3.up * backgroundSize.y / 4f * ((row % 2 == 0) ? 1 : (-1)) + Vector3.back * 0.0001f;
			row++;
		}
		// Applied only after every bound above has been read.
		container.transform.localRotation = rotation;
		container.transform.localScale = scale;
		return container;
	}

	/// <summary>
	/// Includes the price tag or lock reserve, unlike GetAbsoluteSize.
	/// </summary>
	public float GetHeight()
	{
		return mObjectHeight;
	}

	/// <summary>
	/// Makes a centred, white, UI-layer label showing the amount, with the font looked up from the
	/// material; callers then override the font and rescale.
	/// </summary>
	private static GameObject CreateTextLabel(int amount, Resource resource, Material textMaterial)
	{
		GameObject label = new GameObject("_" + resource.ToString() + "_label");
		label.layer = LayerMask.NameToLayer("UI");
		CCText cCText = label.AddComponent<CCText>();
		cCText.Text = amount.ToString();
		cCText.Alignment = CCText.AlignmentMode.Justify;
		cCText.GetComponent<Renderer>().sharedMaterial = textMaterial;
		cCText.Font = BitmapManager.GetFont(textMaterial);
		cCText.Color = Color.white;
		cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		cCText.mesh.RecalculateBounds();
		return label;
	}

	/// <summary>
	/// Builds a one-currency tag under root. Unlike the double tag, size scales the background
	/// sprite directly while the container stays at unit scale, so the bounds read below are
	/// already at final size.
	/// </summary>
	public static GameObject CreatePriceTagSingle(ShopItem.CurrencyPrices currencyPrice, Vector3 size, Quaternion rotation, Transform root, Material spriteMaterial, Material textMaterial, CCFont textFont, Sprite background, Sprite foreground)
	{
		int amount = currencyPrice.amount;
		Resource resource = currencyPrice.resource;
		Sprite shopResourceIcon = GlobalGameObjects.ResourceManager.GetShopResourceIcon(resource);
		GameObject container = new GameObject("priceTagContainer");
		container.transform.parent = root;
		container.transform.localScale = Vector3.one;
		GameObject priceBackground = new GameObject("ItemPriceBackground");
		SpriteRenderer spriteRenderer = priceBackground.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = background;
		spriteRenderer.sharedMaterial = spriteMaterial;
		priceBackground.gameObject.layer = LayerMask.NameToLayer("UI");
		priceBackground.gameObject.transform.parent = container.transform;
		priceBackground.gameObject.transform.localPosition = Vector3.zero;
		priceBackground.gameObject.transform.localScale = size;
		// World-space background size, with each axis clamped to at least 0.1 so content space and
		// placement never collapse to zero.
		Vector2 backgroundSize = new Vector2(Mathf.Max(0.1f, spriteRenderer.bounds.size.x), Mathf.Max(0.1f, spriteRenderer.bounds.size.y));
		GameObject priceForeground = new GameObject("ItemPriceBackgroundSmall");
		SpriteRenderer foregroundRenderer = priceForeground.AddComponent<SpriteRenderer>();
		foregroundRenderer.sprite = foreground;
		foregroundRenderer.material = spriteMaterial;
		priceForeground.gameObject.layer = LayerMask.NameToLayer("UI");
		priceForeground.gameObject.transform.parent = priceBackground.gameObject.transform;
		priceForeground.gameObject.transform.localPosition = Vector3.forward * -1E-05f;
		foregroundRenderer.color = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resource).popupColor;
		priceForeground.gameObject.transform.localScale = Vector3.one;
		GameObject carrier = new GameObject("priceCarrier");
		carrier.transform.parent = container.transform;
		carrier.transform.localScale = Vector3.one;
		// Placed below the icon box by half the background height, multiplied again by size.y.
		container.transform.localPosition = new Vector3(0f, (0f - 0.8f) * GlobalGameObjects.ShopHud.GetShopWidth() / 2f - backgroundSize.y * 0.5f * size.y, -5E-06f);
		GameObject label = CreateTextLabel(amount, resource, textMaterial);
		label.transform.parent = carrier.transform;
		label.transform.localScale = Vector3.one;
		CCText labelText = label.GetComponent<CCText>();
		labelText.Font = textFont;
		labelText.WordWrap = false;
		labelText.mesh.RecalculateBounds();
		// Content may fill 60% of the background on each axis.
		Vector2 contentSpace = new Vector2(backgroundSize.x * 0.6f, backgroundSize.y * 0.6f);
		GameObject icon = new GameObject("_" + resource.ToString() + "_icon");
		icon.transform.parent = carrier.transform;
		icon.layer = LayerMask.NameToLayer("UI");
		icon.transform.localScale = Vector3.one;
		SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
		iconRenderer.material = spriteMaterial;
		iconRenderer.sprite = shopResourceIcon;
		Vector2 iconDimensions = iconRenderer.bounds.size;
		float y = iconDimensions.y / labelText.GetComponent<Renderer>().bounds.size.y;
		label.transform.localScale = Vector3.one * y;
		labelText.mesh.RecalculateBounds();
		float globalScaleForTransform = Helper.GetGlobalScaleForTransform(labelText.transform).x;
		// Text bounds are enlarged by 1% as a margin before the width is set and the content is
		// fitted.
		Vector2 textDimensions = labelText.GetComponent<Renderer>().bounds.size * 1.01f;
		labelText.Width = textDimensions.x / globalScaleForTransform;
		// Height is fitted by the icon alone, width by text plus icon. Example: content 0.6×0.3,
		// icon 0.2×0.2 and text 0.4 wide give min(1.5, 1.0) = 1.
		float carrierScale = Mathf.Min(contentSpace.y / iconDimensions.y, contentSpace.x / (textDimensions.x + iconDimensions.x));
		// A 0/0 here, as with a zero-size icon and text, yields NaN; it is logged, and scale 0
		// collapses the carrier so no price content shows.
		if (float.IsNaN(carrierScale))
		{
			Debug.Log($"carrierScale was NaN... contentSpace.y {contentSpace.y} | textDimensions.y {textDimensions.y} | contentSpace.x {contentSpace.x} | textDimensions.x {textDimensions.x} | iconDimensions.x {iconDimensions.x}");
			carrierScale = 0f;
		}
		carrier.transform.localScale = Vector3.one * carrierScale;
		// Icon size is converted to the carrier's scale before positioning.
		iconDimensions *= carrierScale;
		float x = labelText.GetComponent<Renderer>().bounds.size.x;
		x = (float.IsNaN(x) ? 0.1f : x);
		// World positions: icon centre half its width right of the carrier origin, label half its
		// width left. Shifting the carrier by half the width difference then centres the pair.
		icon.transform.position = carrier.transform.position + new Vector3(iconDimensions.x / 2f, 0f, -0.0001f);
		labelText.transform.position = carrier.transform.position + new Vector3((0f - x) / 2f, 0f, -0.0001f);
		float widthDifference = x - iconDimensions.x;
		carrier.transform.localPosition = Vector3.right * widthDifference / 2f + Vector3.back * 1E-05f;
		container.transform.localRotation = rotation;
		return container;
	}

	private Quaternion GetRotationForPricetag(int counter)
	{
		// Even counters tilt +4 degrees about z and odd ones -4; negative odd values also give -4,
		// since -3 % 2 is -1.
		return Quaternion.Euler(0f, 0f, 4 * ((counter % 2 == 0) ? 1 : (-1)));
	}

	private void OnDestroy()
	{
		RemoveDelegateDependencies();
	}

	/// <summary>
	/// Can be called more than once, because removing a handler that isn't subscribed does nothing;
	/// the check skips items that were never assigned.
	/// </summary>
	public void RemoveDelegateDependencies()
	{
		if ((bool)mShopItem)
		{
			mShopItem.OnItemUnlocked -= UpdateItemDisplay;
			mShopItem.OnItemUsed -= UpdateItemDisplay;
			mShopItem.OnChargesAdded -= UpdateItemDisplay;
			mShopItem.OnPriceChanged -= UpdateItemDisplay;
		}
	}

	protected override void Update()
	{
		base.Update();
		if (mShopItem.IsInCooldown())
		{
			// Built once, on the first frame the item is in cooldown.
			if (mCooldownMeshGenerator == null)
			{
				GameObject cooldownMesh = new GameObject("_CooldownMesh");
				cooldownMesh.transform.parent = base.transform;
				// Top-left corner at 45% of the box size; dividing by this transform's local scale
				// cancels it, so the offset is in the box's units.
				cooldownMesh.transform.localPosition = new Vector3((0f - 0.8f) * GlobalGameObjects.ShopHud.GetShopWidth() / base.transform.localScale.x * 0.45f, 0.8f * GlobalGameObjects.ShopHud.GetShopWidth() / base.transform.localScale.y * 0.45f, -0.00015f);
				cooldownMesh.layer = base.gameObject.layer;
				// Makes the cooldown sprite's half-width 15% of the shop width. Example: shop
				// width 2 and extents.x 0.5 give a scale of 0.6.
				cooldownMesh.transform.localScale = Vector3.one * (mShopHud.GetShopWidth() * 0.15f / mShopHud.cooldownSprite.bounds.extents.x);
				GameObject meshBackground = new GameObject("meshBackground");
				meshBackground.transform.parent = cooldownMesh.transform;
				SpriteRenderer spriteRenderer = meshBackground.AddComponent<SpriteRenderer>();
				spriteRenderer.sprite = mShopHud.cooldownBackground;
				spriteRenderer.sharedMaterial = mCooldownMaterial;
				meshBackground.transform.localPosition = new Vector3(0f, 0f, 5E-05f);
				meshBackground.transform.localScale = Vector3.one;
				meshBackground.layer = base.gameObject.layer;
				mCooldownMeshGenerator = cooldownMesh.AddComponent<CooldownMeshGenerator>();
				mCooldownMeshGenerator.sprite = mShopHud.cooldownSprite;
				// Radius matches the sprite's local half-width, so the mesh lines up with the
				// sprite at this scale.
				mCooldownMeshGenerator.radius = mShopHud.cooldownSprite.bounds.extents.x;
				mCooldownMeshGenerator.Init();
				mCooldownMeshGenerator.GetComponent<Renderer>().sharedMaterial = mCooldownMaterial;
			}
			// Reactivated on every cooldown frame, which brings back a mesh hidden by the else
			// branch.
			mCooldownMeshGenerator.gameObject.SetActive(true);
			mCooldownMeshGenerator.UpdateMesh(mShopItem.GetCooldownProgress(), 1f);
		}
		else if (mCooldownMeshGenerator != null)
		{
			mCooldownMeshGenerator.gameObject.SetActive(false);
		}
	}

	private void UpdateItemDisplay()
	{
		if (mShopIconContainer != null)
		{
			UnityEngine.Object.Destroy(mShopIconContainer);
			mShopIconContainer = null;
		}
		if (mPriceTagContainer != null)
		{
			UnityEngine.Object.Destroy(mPriceTagContainer);
			mPriceTagContainer = null;
		}
		// Unsubscribed here because Init subscribes again; otherwise each event would add another
		// handler.
		mShopItem.OnItemUnlocked -= UpdateItemDisplay;
		mShopItem.OnItemUsed -= UpdateItemDisplay;
		mShopItem.OnChargesAdded -= UpdateItemDisplay;
		mShopItem.OnPriceChanged -= UpdateItemDisplay;
		// Captured before Init, which overwrites mWasLocked with the current state.
		bool wasLocked = mWasLocked;
		// The badge lives under the icon container, whose Destroy only takes effect at the end of
		// the frame, so it is still non-null here. RemoveUnlockedEffect tells the chest controller
		// it was seen and destroys it at once.
		if (mRecentlyUnlockedEffect != null)
		{
			RemoveUnlockedEffect();
		}
		Init(mItemSelectionInputHandler, mShopItem, mCooldownMaterial, mItemIndex);
		// A badge appears only on a locked-to-unlocked change between two rebuilds.
		if (wasLocked && !mShopItem.isLocked)
		{
			AddUnlockedEffect();
		}
		// Slot height can change with lock state or price count, so layout is redone after every
		// rebuild.
		mItemSelectionInputHandler.UpdateItemLayout();
	}

	public void OnLongPress()
	{
	}

	private Camera GetCamera()
	{
		return GlobalGameObjects.UICamera;
	}

	public void RemoveUnlockedEffect()
	{
		// DestroyImmediate makes IsDisplayingUnlockedEffect report false straight away; a
		// ShopChestController must exist above this object.
		if (mRecentlyUnlockedEffect != null)
		{
			GetComponentInParent<ShopChestController>().OnUnlockedItemSeen(mShopItem);
			UnityEngine.Object.DestroyImmediate(mRecentlyUnlockedEffect);
		}
	}

	public void AddUnlockedEffect()
	{
		// Needs Init to have run, since it uses the background box and its parent, and a
		// ShopChestController above this object.
		mRecentlyUnlockedEffect = new GameObject("recentlyUnlocked");
		// Parented to the icon container, so the next rebuild removes it together with the rest.
		mRecentlyUnlockedEffect.transform.parent = mItemBackgroundStretchBox.gameObject.transform.parent;
		mRecentlyUnlockedEffect.layer = LayerMask.NameToLayer("UI");
		// Left edge of the box, 45% of its height up.
		mRecentlyUnlockedEffect.transform.localPosition = new Vector3((0f - mItemBackgroundStretchBox.width) * 0.5f, mItemBackgroundStretchBox.height * 0.45f, -0.0001f);
		SpriteRenderer spriteRenderer = mRecentlyUnlockedEffect.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = GlobalGameObjects.ShopHud.shopItemUnlockIcon;
		spriteRenderer.sharedMaterial = (mShopItem.IsLocked() ? mItemSelectionInputHandler.materialGrayscaled : mItemSelectionInputHandler.material);
		// Fits half the box along its tighter axis. Example: box 0.8×0.8 and sprite 1×2 give
		// min(0.8, 0.4) × 0.5 = 0.2.
		mRecentlyUnlockedEffect.transform.localScale = Vector3.one * Mathf.Min(mItemBackgroundStretchBox.height / spriteRenderer.sprite.bounds.size.y, mItemBackgroundStretchBox.width / spriteRenderer.sprite.bounds.size.x) * 0.5f;
		GetComponentInParent<ShopChestController>().OnItemUnlocked(mShopItem);
	}

	public ShopItem GetShopItem()
	{
		return mShopItem;
	}

	public override Vector3 GetAbsoluteSize()
	{
		// Only the square icon box, 0.8 × shop width per side with zero depth; the price tag is
		// not counted.
		return new Vector3(0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0f);
	}
}
