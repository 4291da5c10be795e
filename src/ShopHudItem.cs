using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// One shop slot: icon, background, lock marker, price tag, cooldown dial and unlock badge, torn
/// down and rebuilt by UpdateItemDisplay whenever the item changes.
/// </summary>
public class ShopHudItem : HighlightableShopObject
{
	private const float PRICE_MAX_HEIGHT_PERCENTAGE = 0.85f;

	private const float RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE = 0.8f;

	private static ShopHudItem sDescriptionInstance;

	private ItemSelectionInputHandler mItemSelectionInputHandler;

	private ShopHud mShopHud;

	private ShopItem mShopItem;

	private Material mCooldownMaterial;

	private int mItemIndex;

	private GameObject mShopIconContainer;

	private GameObject mPriceTagContainer;

	private StretchBox mItemBackgroundStretchBox;

	private Material mItemDescriptionBackgroundMaterial;

	private bool mWasLocked;

	private GameObject mRecentlyUnlockedEffect;

	private float mObjectHeight;

	private CooldownMeshGenerator mCooldownMeshGenerator;

	public void Init(ItemSelectionInputHandler itemSelectionInputHandler, ShopItem currentItem, Material cooldownMaterial, int itemIndex)
	{
		// Even and odd slots tilt +4 and -4 degrees; the counter-rotators below undo this so icon
		// and price read upright.
		Quaternion rotationForPricetag = GetRotationForPricetag(itemIndex);
		mItemSelectionInputHandler = itemSelectionInputHandler;
		mShopHud = GlobalGameObjects.ShopHud;
		mShopItem = currentItem;
		mItemIndex = itemIndex;
		mCooldownMaterial = cooldownMaterial;
		// Init also runs on every rebuild, so these handlers are removed in UpdateItemDisplay
		// first; otherwise each change would add another subscription.
		mShopItem.OnItemUnlocked += UpdateItemDisplay;
		mShopItem.OnItemUsed += UpdateItemDisplay;
		mShopItem.OnChargesAdded += UpdateItemDisplay;
		mShopItem.OnPriceChanged += UpdateItemDisplay;
		// Recorded before the rebuild so UpdateItemDisplay can spot a locked-to-unlocked change
		// and show the badge.
		mWasLocked = currentItem.IsLocked();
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
		GameObject obj = new GameObject("counterRotator");
		obj.transform.parent = mShopIconContainer.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		// Applies the inverse of the slot tilt, e.g. a 4 degree tilt becomes 356, so the icon
		// stays level inside the tilted container.
		obj.transform.localRotation = Quaternion.Euler(360f - rotationForPricetag.eulerAngles.x, 360f - rotationForPricetag.eulerAngles.y, 360f - rotationForPricetag.eulerAngles.z);
		GameObject gameObject = new GameObject("_iconSprite");
		gameObject.transform.parent = obj.transform;
		gameObject.layer = base.gameObject.layer;
		// Fits the icon's longer side to 75% of the 0.8 shop-width frame, e.g. shop width 1 and a
		// 2-unit-tall sprite gives scale 0.8 / 2 * 0.75 = 0.3.
		gameObject.transform.localScale = Vector3.one * (0.8f * GlobalGameObjects.ShopHud.GetShopWidth() / Mathf.Max(currentItem.icon.bounds.size.y, currentItem.icon.bounds.size.x)) * 0.75f;
		gameObject.transform.localRotation = Quaternion.identity;
		SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = currentItem.icon;
		spriteRenderer.material = material;
		// Small negative z offsets order the layers: background +1e-6, icon -1e-6, overlay -2e-6,
		// so nearer layers draw on top without z-fighting.
		gameObject.transform.localPosition = new Vector3(0f, 0f, -1E-06f);
		if (currentItem.hasOverlay)
		{
			GameObject obj2 = new GameObject("_iconSpriteOverlay");
			obj2.transform.parent = gameObject.transform;
			obj2.transform.localPosition = new Vector3(0f, 0f, -2E-06f);
			obj2.layer = base.gameObject.layer;
			obj2.transform.localScale = Vector3.one;
			obj2.transform.localRotation = Quaternion.identity;
			SpriteRenderer spriteRenderer2 = obj2.AddComponent<SpriteRenderer>();
			spriteRenderer2.sprite = currentItem.overlayImage;
			spriteRenderer2.material = material;
			spriteRenderer2.material.color = currentItem.overlayColor;
		}
		mItemBackgroundStretchBox = new StretchBox(0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0.0735f, itemSelectionInputHandler.iconBackground, mItemSelectionInputHandler.material, false);
		mItemBackgroundStretchBox.gameObject.layer = LayerMask.NameToLayer("UI");
		mItemBackgroundStretchBox.gameObject.transform.parent = mShopIconContainer.transform;
		// The stretch box grows from its corner, so it is shifted by half its size on both axes to
		// centre it on the slot.
		mItemBackgroundStretchBox.gameObject.transform.localPosition = new Vector3((0f - 0.8f) * GlobalGameObjects.ShopHud.GetShopWidth() / 2f, (0f - 0.8f) * GlobalGameObjects.ShopHud.GetShopWidth() / 2f, 1E-06f);
		mItemBackgroundStretchBox.gameObject.transform.localScale = Vector3.one;
		StretchBox stretchBox = new StretchBox(0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0.0735f, itemSelectionInputHandler.iconBackgroundSmall, mItemSelectionInputHandler.material, false);
		stretchBox.SetColor(color);
		stretchBox.gameObject.layer = mItemBackgroundStretchBox.gameObject.layer;
		stretchBox.gameObject.transform.parent = mItemBackgroundStretchBox.gameObject.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3(0f, 0f, -1E-07f);
		stretchBox.gameObject.transform.localScale = Vector3.one;
		// Height starts at the frame and grows by the price-tag part below; GetHeight reports it
		// for the layout.
		mObjectHeight = mItemBackgroundStretchBox.height;
		if (currentItem.isLocked)
		{
			GameObject gameObject2 = new GameObject("_lockIcon");
			gameObject2.transform.parent = mItemBackgroundStretchBox.gameObject.transform;
			gameObject2.layer = base.gameObject.layer;
			gameObject2.transform.localScale = Vector3.one * mShopHud.GetChest().transform.localScale.x;
			gameObject2.transform.localPosition = new Vector3(0f, stretchBox.height, -0.0001f);
			SpriteRenderer spriteRenderer3 = gameObject2.AddComponent<SpriteRenderer>();
			spriteRenderer3.sprite = mShopHud.lockedIcon;
			spriteRenderer3.material = itemSelectionInputHandler.material;
		}
		// Zero-amount prices are dropped, so the number of tags shown is the number of currencies
		// actually charged.
		ShopItem.CurrencyPrices[] array = currentItem.itemPrice.Where((ShopItem.CurrencyPrices x) => x.amount > 0).ToArray();
		Quaternion rotation = Quaternion.Euler(360f - rotationForPricetag.eulerAngles.x, 360f - rotationForPricetag.eulerAngles.y, 360f - rotationForPricetag.eulerAngles.z);
		mShopIconContainer.gameObject.transform.localRotation = rotationForPricetag;
		int num = array.Length;
		// Locked items show no price; they reserve 40% of a small tag's height instead so the row
		// spacing stays close.
		if (currentItem.isLocked)
		{
			mObjectHeight += mShopHud.priceTagBackgroundBoxSmall.bounds.size.y * GlobalGameObjects.ShopHud.GetChest().transform.localScale.y * 0.4f;
			return;
		}
		switch (num)
		{
		case 1:
		{
			ShopItem.CurrencyPrices currencyPrices = array[0];
			Vector3 localScale3 = GlobalGameObjects.ShopHud.GetChest().transform.localScale;
			Material spriteMaterial3 = (mShopItem.ShowGreyscaledInShop() ? mItemSelectionInputHandler.textGrayscaled : mItemSelectionInputHandler.GetPriceTagMaterial(currencyPrices.resource));
			CCFont priceFont3 = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(currencyPrices.resource).priceFont;
			Sprite background3 = mShopHud.priceTagBackgroundBoxSmall;
			Sprite foreground3 = mShopHud.priceTagBackgroundBoxSmallForeground;
			// Only 90% of the tag height is added because the tag overlaps the bottom of the
			// frame.
			mObjectHeight += localScale3.y * background3.bounds.size.y * 0.9f;
			mPriceTagContainer = CreatePriceTagSingle(currencyPrices, localScale3, rotation, base.transform, material, spriteMaterial3, priceFont3, background3, foreground3);
			break;
		}
		case 2:
		{
			Vector3 localScale2 = GlobalGameObjects.ShopHud.GetChest().transform.localScale;
			Material spriteMaterial = (mShopItem.ShowGreyscaledInShop() ? mItemSelectionInputHandler.textGrayscaled : mItemSelectionInputHandler.GetPriceTagMaterial(array[0].resource));
			Material lowerTextMaterial = (mShopItem.ShowGreyscaledInShop() ? mItemSelectionInputHandler.textGrayscaled : mItemSelectionInputHandler.GetPriceTagMaterial(array[1].resource));
			CCFont lowerTextFont = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(array[0].resource).priceFont;
			CCFont upperTextFont = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(array[1].resource).priceFont;
			Sprite background2 = mShopHud.priceTagBackgroundBoxBig;
			Sprite foregroundTop = mShopHud.priceTagBackgroundBoxBigForegroundUpper;
			Sprite foregroundBottom = mShopHud.priceTagBackgroundBoxBigForegroundLower;
			mObjectHeight += localScale2.y * background2.bounds.size.y * 0.9f;
			mPriceTagContainer = CreatePriceTagDouble(array, localScale2, rotation, base.transform, material, spriteMaterial, lowerTextMaterial, lowerTextFont, upperTextFont, background2, foregroundTop, foregroundBottom);
			break;
		}
		// Only zero, one or two charged currencies can be drawn; more throws and leaves the slot
		// without a price tag.
		default:
			throw new InvalidOperationException("can not handle " + num + " price tags");
		case 0:
			break;
		}
	}

	public bool IsDisplayingUnlockedEffect()
	{
		return mRecentlyUnlockedEffect != null;
	}

	/// <summary>
	/// Builds a two-row price tag: the first cost goes top-right, the second bottom-left, each row
	/// holding a number and a currency icon.
	/// </summary>
	public static GameObject CreatePriceTagDouble(ShopItem.CurrencyPrices[] costs, Vector3 scale, Quaternion rotation, Transform root, Material spriteMaterial, Material lowerTextMaterial, Material upperTextMaterial, CCFont lowerTextFont, CCFont upperTextFont, Sprite background, Sprite foregroundTop, Sprite foregroundBottom)
	{
		Vector2 vector = background.bounds.size;
		GameObject gameObject = new GameObject("priceTagContainer");
		gameObject.transform.parent = root;
		gameObject.transform.localPosition = new Vector3(0f, (0f - 0.8f) * GlobalGameObjects.ShopHud.GetShopWidth() / 2f - vector.y * 0.07f, -5E-06f);
		GameObject obj = new GameObject("priceBackground");
		SpriteRenderer spriteRenderer = obj.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = background;
		spriteRenderer.sharedMaterial = spriteMaterial;
		spriteRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
		spriteRenderer.gameObject.transform.parent = gameObject.transform;
		spriteRenderer.gameObject.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		int num = 0;
		GameObject gameObject2 = new GameObject("priceWrapper");
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localScale = Vector3.one;
		gameObject2.transform.localPosition = Vector3.zero + Vector3.forward * -1E-05f;
		ShopItem.CurrencyPrices[] array = costs;
		foreach (ShopItem.CurrencyPrices currencyPrices in array)
		{
			int amount = currencyPrices.amount;
			Resource resource = currencyPrices.resource;
			Sprite shopResourceIcon = GlobalGameObjects.ResourceManager.GetShopResourceIcon(resource);
			Vector2 vector2 = new Vector2(vector.x * 0.75f, vector.y * 0.35f);
			GameObject gameObject3 = new GameObject("priceTagForeground");
			SpriteRenderer spriteRenderer2 = gameObject3.AddComponent<SpriteRenderer>();
			// The first entry takes the top foreground, every later one the bottom; only two
			// entries are expected here.
			spriteRenderer2.sprite = ((num == 0) ? foregroundTop : foregroundBottom);
			spriteRenderer2.color = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resource).popupColor;
			spriteRenderer2.sharedMaterial = spriteMaterial;
			gameObject3.layer = LayerMask.NameToLayer("UI");
			gameObject3.transform.parent = obj.transform;
			gameObject3.transform.localPosition = Vector3.forward * -1E-05f;
			gameObject3.transform.localScale = Vector3.one;
			GameObject gameObject4 = new GameObject("priceCarrier");
			gameObject4.transform.parent = gameObject2.transform;
			gameObject4.transform.localScale = Vector3.one;
			// Entry 0 uses lowerTextMaterial and lowerTextFont despite being drawn in the top row.
			GameObject gameObject5 = CreateTextLabel(amount, resource, (num == 0) ? lowerTextMaterial : upperTextMaterial);
			gameObject5.transform.parent = gameObject4.transform;
			gameObject5.transform.localScale = Vector3.one;
			CCText component = gameObject5.GetComponent<CCText>();
			component.WordWrap = false;
			component.mesh.RecalculateBounds();
			component.Font = ((num == 0) ? lowerTextFont : upperTextFont);
			Vector3 size = component.GetComponent<Renderer>().bounds.size;
			component.transform.localScale = Vector3.one;
			GameObject gameObject6 = new GameObject("_" + resource.ToString() + "_icon");
			gameObject6.transform.parent = gameObject4.transform;
			gameObject6.transform.localScale = Vector3.one;
			gameObject6.layer = LayerMask.NameToLayer("UI");
			SpriteRenderer spriteRenderer3 = gameObject6.AddComponent<SpriteRenderer>();
			spriteRenderer3.sharedMaterial = spriteMaterial;
			spriteRenderer3.sprite = shopResourceIcon;
			Vector2 vector3 = spriteRenderer3.bounds.size;
			// Scales the text so its height equals the currency icon's height before the pair is
			// fitted into the row.
			float y = vector3.y / component.GetComponent<Renderer>().bounds.size.y;
			gameObject5.transform.localScale = Vector3.one * y;
			component.mesh.RecalculateBounds();
			size = component.GetComponent<Renderer>().bounds.size;
			float globalScaleForTransform = Helper.GetGlobalScaleForTransform(component.transform).x;
			// Width is set in local units, so the world size is divided by the global scale to
			// keep the text from wrapping or clipping.
			component.Width = size.x / globalScaleForTransform;
			float num2 = size.x - vector3.x;
			// Fits the number and icon into 75% by 35% of the background, limited by whichever
			// axis is tighter.
			float num3 = Mathf.Min(vector2.y / size.y, vector2.x / (size.x + vector3.x));
			gameObject4.transform.localScale = Vector3.one * num3;
			// Dividing by the carrier scale keeps the offset a fixed world distance after the
			// carrier is shrunk.
			gameObject6.transform.localPosition = new Vector3(((num % 2 == 0) ? 1 : (-1)) * (spriteRenderer3.bounds.size.x / 2f) / num3, 0f, 0f);
			component.transform.localPosition = new Vector3(((num % 2 == 0) ? (-1) : 1) * (size.x / 2f) / num3, 0f, -0.001f);
			float globalScaleForTransform2 = Helper.GetGlobalScaleForTransform(gameObject4.transform).x;
			// Even rows shift up and right by a quarter of the tag height, odd rows down and left,
			// giving the staggered two-line layout.
			gameObject4.transform.localPosition = Vector3.right * num2 / 2f * globalScaleForTransform2 * ((num % 2 == 0) ? 1 : (-1)) + Vector3.up * vector.y / 4f * ((num % 2 == 0) ? 1 : (-1)) + Vector3.back * 0.0001f;
			num++;
		}
		gameObject.transform.localRotation = rotation;
		gameObject.transform.localScale = scale;
		return gameObject;
	}

	public float GetHeight()
	{
		return mObjectHeight;
	}

	/// <summary>
	/// Builds a centred white number label in the given material; callers override the font and
	/// then scale it.
	/// </summary>
	private static GameObject CreateTextLabel(int amount, Resource resource, Material textMaterial)
	{
		GameObject gameObject = new GameObject("_" + resource.ToString() + "_label");
		gameObject.layer = LayerMask.NameToLayer("UI");
		CCText cCText = gameObject.AddComponent<CCText>();
		cCText.Text = amount.ToString();
		cCText.Alignment = CCText.AlignmentMode.Justify;
		cCText.GetComponent<Renderer>().sharedMaterial = textMaterial;
		cCText.Font = BitmapManager.GetFont(textMaterial);
		cCText.Color = Color.white;
		cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		cCText.mesh.RecalculateBounds();
		return gameObject;
	}

	/// <summary>
	/// Builds a one-currency tag: number on the left, icon on the right, centred below the item
	/// frame.
	/// </summary>
	public static GameObject CreatePriceTagSingle(ShopItem.CurrencyPrices currencyPrice, Vector3 size, Quaternion rotation, Transform root, Material spriteMaterial, Material textMaterial, CCFont textFont, Sprite background, Sprite foreground)
	{
		int amount = currencyPrice.amount;
		Resource resource = currencyPrice.resource;
		Sprite shopResourceIcon = GlobalGameObjects.ResourceManager.GetShopResourceIcon(resource);
		GameObject gameObject = new GameObject("priceTagContainer");
		gameObject.transform.parent = root;
		gameObject.transform.localScale = Vector3.one;
		GameObject obj = new GameObject("ItemPriceBackground");
		SpriteRenderer spriteRenderer = obj.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = background;
		spriteRenderer.sharedMaterial = spriteMaterial;
		obj.gameObject.layer = LayerMask.NameToLayer("UI");
		obj.gameObject.transform.parent = gameObject.transform;
		obj.gameObject.transform.localPosition = Vector3.zero;
		obj.gameObject.transform.localScale = size;
		// A floor of 0.1 keeps the content space above zero when the sprite bounds come back
		// empty.
		Vector2 vector = new Vector2(Mathf.Max(0.1f, spriteRenderer.bounds.size.x), Mathf.Max(0.1f, spriteRenderer.bounds.size.y));
		GameObject obj2 = new GameObject("ItemPriceBackgroundSmall");
		SpriteRenderer spriteRenderer2 = obj2.AddComponent<SpriteRenderer>();
		spriteRenderer2.sprite = foreground;
		spriteRenderer2.material = spriteMaterial;
		obj2.gameObject.layer = LayerMask.NameToLayer("UI");
		obj2.gameObject.transform.parent = obj.gameObject.transform;
		obj2.gameObject.transform.localPosition = Vector3.forward * -1E-05f;
		spriteRenderer2.color = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resource).popupColor;
		obj2.gameObject.transform.localScale = Vector3.one;
		GameObject gameObject2 = new GameObject("priceCarrier");
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localScale = Vector3.one;
		// Places the tag just under the frame: half the frame height down, minus half the scaled
		// tag height.
		gameObject.transform.localPosition = new Vector3(0f, (0f - 0.8f) * GlobalGameObjects.ShopHud.GetShopWidth() / 2f - vector.y * 0.5f * size.y, -5E-06f);
		GameObject gameObject3 = CreateTextLabel(amount, resource, textMaterial);
		gameObject3.transform.parent = gameObject2.transform;
		gameObject3.transform.localScale = Vector3.one;
		CCText component = gameObject3.GetComponent<CCText>();
		component.Font = textFont;
		component.WordWrap = false;
		component.mesh.RecalculateBounds();
		Vector2 vector2 = new Vector2(vector.x * 0.6f, vector.y * 0.6f);
		GameObject gameObject4 = new GameObject("_" + resource.ToString() + "_icon");
		gameObject4.transform.parent = gameObject2.transform;
		gameObject4.layer = LayerMask.NameToLayer("UI");
		gameObject4.transform.localScale = Vector3.one;
		SpriteRenderer spriteRenderer3 = gameObject4.AddComponent<SpriteRenderer>();
		spriteRenderer3.material = spriteMaterial;
		spriteRenderer3.sprite = shopResourceIcon;
		Vector2 vector3 = spriteRenderer3.bounds.size;
		float y = vector3.y / component.GetComponent<Renderer>().bounds.size.y;
		gameObject3.transform.localScale = Vector3.one * y;
		component.mesh.RecalculateBounds();
		float globalScaleForTransform = Helper.GetGlobalScaleForTransform(component.transform).x;
		// One percent extra width stops the last digit being clipped when Width is set from the
		// bounds.
		Vector2 vector4 = component.GetComponent<Renderer>().bounds.size * 1.01f;
		component.Width = vector4.x / globalScaleForTransform;
		float num = Mathf.Min(vector2.y / vector3.y, vector2.x / (vector4.x + vector3.x));
		// A zero-height text or a zero-size icon gives 0/0; the carrier is then collapsed to scale
		// 0 instead of passing NaN to the transform.
		if (float.IsNaN(num))
		{
			Debug.Log($"carrierScale was NaN... contentSpace.y {vector2.y} | textDimensions.y {vector4.y} | contentSpace.x {vector2.x} | textDimensions.x {vector4.x} | iconDimensions.x {vector3.x}");
			num = 0f;
		}
		gameObject2.transform.localScale = Vector3.one * num;
		vector3 *= num;
		float x = component.GetComponent<Renderer>().bounds.size.x;
		x = (float.IsNaN(x) ? 0.1f : x);
		// World positions are used here because the carrier was already scaled; the icon sits
		// right of centre and the text left of it.
		gameObject4.transform.position = gameObject2.transform.position + new Vector3(vector3.x / 2f, 0f, -0.0001f);
		component.transform.position = gameObject2.transform.position + new Vector3((0f - x) / 2f, 0f, -0.0001f);
		float num2 = x - vector3.x;
		// Centres the pair by shifting it by half the width difference between text and icon.
		gameObject2.transform.localPosition = Vector3.right * num2 / 2f + Vector3.back * 1E-05f;
		gameObject.transform.localRotation = rotation;
		return gameObject;
	}

	private Quaternion GetRotationForPricetag(int counter)
	{
		return Quaternion.Euler(0f, 0f, 4 * ((counter % 2 == 0) ? 1 : (-1)));
	}

	private void OnDestroy()
	{
		RemoveDelegateDependencies();
	}

	public void RemoveDelegateDependencies()
	{
		// Unity's bool conversion also catches a destroyed ShopItem, not only a null reference.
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
		// The dial is made lazily on the first frame in cooldown and then only shown or hidden,
		// never rebuilt.
		if (mShopItem.IsInCooldown())
		{
			if (mCooldownMeshGenerator == null)
			{
				GameObject gameObject = new GameObject("_CooldownMesh");
				gameObject.transform.parent = base.transform;
				// Dividing by this object's scale keeps the dial in the top-left corner of the
				// frame in world units whatever the slot scale.
				gameObject.transform.localPosition = new Vector3((0f - 0.8f) * GlobalGameObjects.ShopHud.GetShopWidth() / base.transform.localScale.x * 0.45f, 0.8f * GlobalGameObjects.ShopHud.GetShopWidth() / base.transform.localScale.y * 0.45f, -0.00015f);
				gameObject.layer = base.gameObject.layer;
				// Sizes the dial so its radius is 15% of the shop width.
				gameObject.transform.localScale = Vector3.one * (mShopHud.GetShopWidth() * 0.15f / mShopHud.cooldownSprite.bounds.extents.x);
				GameObject gameObject2 = new GameObject("meshBackground");
				gameObject2.transform.parent = gameObject.transform;
				SpriteRenderer spriteRenderer = gameObject2.AddComponent<SpriteRenderer>();
				spriteRenderer.sprite = mShopHud.cooldownBackground;
				spriteRenderer.sharedMaterial = mCooldownMaterial;
				gameObject2.transform.localPosition = new Vector3(0f, 0f, 5E-05f);
				gameObject2.transform.localScale = Vector3.one;
				gameObject2.layer = base.gameObject.layer;
				mCooldownMeshGenerator = gameObject.AddComponent<CooldownMeshGenerator>();
				mCooldownMeshGenerator.sprite = mShopHud.cooldownSprite;
				mCooldownMeshGenerator.radius = mShopHud.cooldownSprite.bounds.extents.x;
				mCooldownMeshGenerator.Init();
				mCooldownMeshGenerator.GetComponent<Renderer>().sharedMaterial = mCooldownMaterial;
			}
			mCooldownMeshGenerator.gameObject.SetActive(true);
			mCooldownMeshGenerator.UpdateMesh(mShopItem.GetCooldownProgress(), 1f);
		}
		else if (mCooldownMeshGenerator != null)
		{
			mCooldownMeshGenerator.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Destroys and rebuilds the whole display. The order matters: the lock state is read before
	/// Init resets it, and the old badge is cleared before a new one can be added.
	/// </summary>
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
		mShopItem.OnItemUnlocked -= UpdateItemDisplay;
		mShopItem.OnItemUsed -= UpdateItemDisplay;
		mShopItem.OnChargesAdded -= UpdateItemDisplay;
		mShopItem.OnPriceChanged -= UpdateItemDisplay;
		// Copied because Init overwrites mWasLocked with the current state.
		bool wasLocked = mWasLocked;
		if (mRecentlyUnlockedEffect != null)
		{
			RemoveUnlockedEffect();
		}
		Init(mItemSelectionInputHandler, mShopItem, mCooldownMaterial, mItemIndex);
		if (wasLocked && !mShopItem.isLocked)
		{
			AddUnlockedEffect();
		}
		// The item's height may change, for example when it loses its price tag on locking, so the
		// parent layout is recomputed.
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
		if (mRecentlyUnlockedEffect != null)
		{
			GetComponentInParent<ShopChestController>().OnUnlockedItemSeen(mShopItem);
			// DestroyImmediate lets IsDisplayingUnlockedEffect report false at once, within the
			// same frame.
			UnityEngine.Object.DestroyImmediate(mRecentlyUnlockedEffect);
		}
	}

	public void AddUnlockedEffect()
	{
		mRecentlyUnlockedEffect = new GameObject("recentlyUnlocked");
		// Parented to the icon container, so the next rebuild destroys the badge with it.
		mRecentlyUnlockedEffect.transform.parent = mItemBackgroundStretchBox.gameObject.transform.parent;
		mRecentlyUnlockedEffect.layer = LayerMask.NameToLayer("UI");
		mRecentlyUnlockedEffect.transform.localPosition = new Vector3((0f - mItemBackgroundStretchBox.width) * 0.5f, mItemBackgroundStretchBox.height * 0.45f, -0.0001f);
		SpriteRenderer spriteRenderer = mRecentlyUnlockedEffect.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = GlobalGameObjects.ShopHud.shopItemUnlockIcon;
		spriteRenderer.sharedMaterial = (mShopItem.IsLocked() ? mItemSelectionInputHandler.materialGrayscaled : mItemSelectionInputHandler.material);
		// Scales the badge to half the frame along whichever axis is tighter, keeping the sprite's
		// proportions.
		mRecentlyUnlockedEffect.transform.localScale = Vector3.one * Mathf.Min(mItemBackgroundStretchBox.height / spriteRenderer.sprite.bounds.size.y, mItemBackgroundStretchBox.width / spriteRenderer.sprite.bounds.size.x) * 0.5f;
		GetComponentInParent<ShopChestController>().OnItemUnlocked(mShopItem);
	}

	public ShopItem GetShopItem()
	{
		return mShopItem;
	}

	public override Vector3 GetAbsoluteSize()
	{
		return new Vector3(0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0.8f * GlobalGameObjects.ShopHud.GetShopWidth(), 0f);
	}
}
