/*
 * Builds and runs a popup for choosing an environment. Create lays out a stretchbox background, a
 * category icon, a back button, a localized title and a horizontally scrolling row of tiles, with
 * one Environment tile for each entry in the environments manager except the current one. Each
 * tile builds and owns its own objects. Whenever UpdateDisplay runs, a tile reads its state from
 * the environments manager and shows one of four looks: an active frame, a plain frame, a
 * HappyStars price tag or a lock label. A click on a tile switches environment, buys it with
 * HappyStars and then switches, or, when stars run short, opens a pay-with-gems popup and closes
 * this one. Start forces the HappyStars counter to stay visible, and ClosePopup lets it be hidden
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupEnvironmentSelection : Popup
{
	/// <summary>
	/// One selectable tile in the row. It keeps only the environment's enum value, not the data
	/// object, and fetches fresh EnvironmentData from the manager on each display update or click.
	/// </summary>
	public class Environment
	{
		/// <summary>
		/// Key used to look up this tile's EnvironmentData in the environments manager each time it
		/// is needed.
		/// </summary>
		private Environments mEnvironment;

		/// <summary>
		/// Owning popup. OnClicked closes it through this reference.
		/// </summary>
		private PopupEnvironmentSelection mPopup;

		private GameObject mActiveBackground;

		private GameObject mDefaultBackground;

		private GameObject mPriceLabel;

		private GameObject mUnlockLabel;

		private SpriteRenderer mIconRenderer;

		public GameObject gameObject { get; private set; }

		public Transform transform
		{
			get
			{
				return gameObject.transform;
			}
		}

		/// <summary>
		/// Builds the tile in a fixed order. The backgrounds, title and icon are created first. The
		/// background root is then lowered, the collider is added, and the labels follow. The tilt
		/// is applied to the stretchbox root last, so both frames and both labels lean together,
		/// while the title and the icon stay upright. Every descendant is moved to the UI layer,
		/// and UpdateDisplay runs once so the tile shows its current state straight away.
		/// </summary>
		public Environment(PopupEnvironmentSelection popup, Vector2 size, float angle, EnvironmentData data, ScrollAreaModule scrollModule)
		{
			mPopup = popup;
			Sprite stretchboxFront = PopupConfiguration.EnvironmentStretchboxFront();
			Sprite stretchboxBack = PopupConfiguration.EnvironmentStretchboxBack();
			Sprite stretchboxActive = PopupConfiguration.EnvironmentStretchboxActive();
			Sprite priceTagBackgroundBoxSmall = GlobalGameObjects.ShopHud.priceTagBackgroundBoxSmall;
			Sprite priceTagBackgroundBoxSmallForeground = GlobalGameObjects.ShopHud.priceTagBackgroundBoxSmallForeground;
			// A fresh material instance is shared by this tile's active, back and front boxes, so
			// the tint calls act on this tile's copy.
			Material material = new Material(PopupConfiguration.UnlitColorMaterial());
			Material labelMaterial = GlobalGameObjects.PopupProvider.materialStretchbox;
			this.gameObject = new GameObject(data.GetEnumIdentifier() + "_Root");
			GameObject backgroundRoot = new GameObject("BackgroundRoot");
			backgroundRoot.transform.parent = this.gameObject.transform;
			GameObject stretchboxRoot = new GameObject("StretchboxRoot");
			stretchboxRoot.transform.parent = backgroundRoot.transform;
			stretchboxRoot.transform.localPosition = Vector3.zero;
			// A square of side w turned by angle a spans w times (|sin a| + |cos a|) horizontally,
			// so dividing by that sum keeps the tilted box within 90% of the tile width. For
			// example, at 5 degrees the sum is about 0.0872 + 0.9962 = 1.0834, so a width of 1
			// gives a box side of about 0.831.
			float boxWidth = size.x * 0.9f / (Mathf.Abs(Mathf.Sin((float)Math.PI / 180f * angle)) + Mathf.Abs(Mathf.Cos((float)Math.PI / 180f * angle)));
			CreateDefaultBackground(stretchboxRoot, boxWidth, data, stretchboxBack, stretchboxFront, material);
			CreateActiveBackground(stretchboxRoot, boxWidth, stretchboxActive, material);
			CreateTitle(this.gameObject, data, size);
			CreateIcon(backgroundRoot, data, size);
			// Lowers the backgrounds and icon by 30% of the height left over above a square. With
			// a size of (0.8h, h), this is -(0.2h) * 0.3 = -0.06h.
			backgroundRoot.transform.localPosition = new Vector3(0f, (0f - (size.y - size.x)) * 0.3f, 0f);
			MakeButton(size, scrollModule);
			// Price tag dimensions, with the margin kept between its edges and its text or icon.
			Vector2 stretchboxSize = new Vector2(0.4f, 0.2f);
			float margin = 0.033f;
			CreatePriceLabel(stretchboxRoot, data, boxWidth, stretchboxSize, margin, priceTagBackgroundBoxSmall, priceTagBackgroundBoxSmallForeground, labelMaterial);
			// The unlock label reuses the variable with a larger box. The two sprites are passed
			// in the opposite order from the price label call.
			stretchboxSize = new Vector2(0.85f, 0.275f);
			CreateUnlockLabel(stretchboxRoot, data, boxWidth, stretchboxSize, priceTagBackgroundBoxSmallForeground, priceTagBackgroundBoxSmall, labelMaterial);
			stretchboxRoot.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
			int layer = LayerMask.NameToLayer("UI");
			Transform[] componentsInChildren = this.gameObject.GetComponentsInChildren<Transform>();
			foreach (Transform transform in componentsInChildren)
			{
				transform.gameObject.layer = layer;
			}
			mEnvironment = data.environmentType;
			UpdateDisplay();
		}

		/// <summary>
		/// Creates the frame shown for every state except active. The back box is offset by minus
		/// half its size on both axes, the same centering used for each stretchbox in this tile.
		/// The tinted front box is parented to the back box, so toggling mDefaultBackground shows
		/// or hides both.
		/// </summary>
		protected void CreateDefaultBackground(GameObject root, float boxWidth, EnvironmentData data, Sprite stretchboxBack, Sprite stretchboxFront, Material material)
		{
			StretchBox backBox = new StretchBox(boxWidth, boxWidth, 0.2f, stretchboxBack, material);
			backBox.gameObject.transform.parent = root.transform;
			backBox.gameObject.transform.localPosition = new Vector3((0f - boxWidth) * 0.5f, (0f - boxWidth) * 0.5f, 0f);
			mDefaultBackground = backBox.gameObject;
			StretchBox frontBox = new StretchBox(boxWidth, boxWidth, 0.2f, stretchboxFront, material);
			// Tints the front layer with the environment's own icon background color.
			frontBox.SetColor(data.iconBackgroundColor);
			frontBox.gameObject.transform.parent = backBox.gameObject.transform;
			frontBox.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		}

		/// <summary>
		/// Creates the highlight frame shown only in the active state. It has the same size and
		/// position as the default frame, and UpdateDisplay keeps exactly one of the two visible.
		/// </summary>
		protected void CreateActiveBackground(GameObject root, float boxWidth, Sprite stretchboxActive, Material material)
		{
			StretchBox stretchBox = new StretchBox(boxWidth, boxWidth, 0.2f, stretchboxActive, material);
			stretchBox.gameObject.transform.parent = root.transform;
			stretchBox.gameObject.transform.localPosition = new Vector3((0f - boxWidth) * 0.5f, (0f - boxWidth) * 0.5f, 0f);
			mActiveBackground = stretchBox.gameObject;
		}

		/// <summary>
		/// Adds the environment's name as centered text with a LocalizedCCText component and a
		/// shadow. The text is fitted into the full tile width and a quarter of its height, then
		/// placed at y = 0.375 of the height, which is the middle of the top quarter running from
		/// 0.25 to 0.5.
		/// </summary>
		protected void CreateTitle(GameObject root, EnvironmentData data, Vector2 size)
		{
			GameObject title = new GameObject("Title");
			title.transform.parent = root.transform;
			CCText cCText = title.AddComponent<CCText>();
			title.AddComponent<LocalizedCCText>();
			cCText.GetComponent<Renderer>().material = PopupConfiguration.EnvironmentIconTitleMaterial();
			cCText.Alignment = CCText.AlignmentMode.Center;
			cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
			cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			cCText.Text = data.GetName();
			Popup.FitTextBoxInSpace(cCText, size.x, size.y * 0.25f, 0.15f);
			cCText.transform.localPosition = new Vector3(0f, size.y * 0.375f, -0.2f);
			Helper.CreateTextShadow(cCText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0f, -0.015f));
		}

		/// <summary>
		/// Adds the environment icon with the saturation material. Its scale is computed from the
		/// sprite's bounds after the sprite is assigned, so the icon's height comes out at 70% of
		/// the tile width.
		/// </summary>
		protected void CreateIcon(GameObject root, EnvironmentData data, Vector2 size)
		{
			GameObject icon = new GameObject("Icon");
			icon.transform.parent = root.transform;
			icon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
			mIconRenderer = icon.AddComponent<SpriteRenderer>();
			mIconRenderer.sprite = data.icon;
			mIconRenderer.material = PopupConfiguration.SaturationMaterial();
			icon.transform.localScale = Vector3.one * (size.x * 0.7f / mIconRenderer.bounds.size.y);
		}

		/// <summary>
		/// Makes the whole tile clickable. A box collider covers the full tile size, the input
		/// handler priority of 12100 matches the popup's back button, OnInputEnd is routed to
		/// OnClicked, and ScrollableButton links the tile to the shared scroll area.
		/// </summary>
		protected void MakeButton(Vector2 size, ScrollAreaModule scrollModule)
		{
			BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
			boxCollider.size = new Vector3(size.x, size.y, 0.1f);
			ModularInputHandler modularInputHandler = gameObject.AddComponent<ModularInputHandler>();
			modularInputHandler.SetPriority(12100f);
			ButtonInputHandler buttonInputHandler = gameObject.AddComponent<ButtonInputHandler>();
			buttonInputHandler.OnInputEnd += OnClicked;
			ScrollableButton scrollableButton = gameObject.AddComponent<ScrollableButton>();
			scrollableButton.scrollArea = scrollModule;
		}

		/// <summary>
		/// Builds the HappyStars price tag just below the frame. At y = -0.52 of the box width, it
		/// sits slightly past the bottom edge at -0.5. The tag is a tinted back and front box pair
		/// with the price text on the left and the star icon on the right. The starting positions
		/// of the text and icon are placeholders that the last two lines overwrite once the text
		/// width is known.
		/// </summary>
		protected void CreatePriceLabel(GameObject root, EnvironmentData data, float boxWidth, Vector2 stretchboxSize, float margin, Sprite background, Sprite foreground, Material spriteMaterial)
		{
			mPriceLabel = new GameObject("PriceBox");
			mPriceLabel.transform.parent = root.transform;
			mPriceLabel.transform.localPosition = new Vector3(0f, (0f - boxWidth) * 0.52f, -0.2f);
			StretchBox backgroundBox = new StretchBox(stretchboxSize.x, stretchboxSize.y, 0.2f, background, spriteMaterial);
			backgroundBox.gameObject.transform.parent = mPriceLabel.transform;
			backgroundBox.gameObject.transform.localPosition = new Vector3((0f - stretchboxSize.x) * 0.5f, (0f - stretchboxSize.y) * 0.5f, -0.1f);
			// The front box takes the HappyStars button color, so the tag matches that resource's
			// styling.
			new StretchBox(stretchboxSize.x, stretchboxSize.y, 0.2f, foreground, spriteMaterial)
			{
				gameObject = 
				{
					transform = 
					{
						parent = mPriceLabel.transform,
						localPosition = new Vector3((0f - stretchboxSize.x) * 0.5f, (0f - stretchboxSize.y) * 0.5f, -0.15f)
					}
				}
			}.SetColor(GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.HappyStars).buttonColor);
			GameObject priceIcon = new GameObject("PriceIcon");
			priceIcon.transform.parent = mPriceLabel.transform;
			priceIcon.transform.localPosition = new Vector3(stretchboxSize.x * 0.15f, 0f, -0.25f);
			SpriteRenderer spriteRenderer = priceIcon.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.HappyStars).simpleIcon;
			// Sizes the icon by its longer side. 1/max(x, y) scales the larger dimension to one
			// unit, and multiplying by 0.55 of the tag height makes that side 55% of the tag's
			// height.
			float x = spriteRenderer.bounds.size.x;
			float y = spriteRenderer.bounds.size.y;
			float unitScale = ((x > y) ? (1f / x) : (1f / y));
			priceIcon.transform.localScale = Vector3.one * unitScale * stretchboxSize.y * 0.55f;
			GameObject priceText = new GameObject("Price");
			priceText.transform.parent = mPriceLabel.transform;
			priceText.transform.localPosition = new Vector3((0f - stretchboxSize.x) * 0.15f, 0f, -0.25f);
			Material priceMaterial = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.HappyStars).priceMaterial;
			CCText cCText = Helper.CreateText(priceText, priceMaterial, data.priceToBuy.ToString());
			cCText.Font = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.HappyStars).priceFont;
			// Scales the text to fit the width left after the icon and two side margins, and the
			// height less three margins.
			priceText.transform.localScale = GetTextScale(cCText, stretchboxSize.x - spriteRenderer.bounds.size.x - margin * 2f, stretchboxSize.y - margin * 3f);
			float textWidth = cCText.mesh.bounds.size.x * cCText.transform.localScale.x;
			// Splits the remaining horizontal space into three equal parts. For example, with a
			// tag width of 0.4, margins of 0.033, text 0.15 wide and an icon 0.08 wide, the gap is
			// (0.4 - 0.066 - 0.15 - 0.08) / 3, or about 0.0347.
			float gap = (stretchboxSize.x - margin * 2f - textWidth - spriteRenderer.bounds.size.x) / 3f;
			// The text's left edge sits on the left margin. In the example its center lands at
			// -0.2 + 0.033 + 0.075 = -0.092.
			priceText.transform.localPosition = new Vector3((0f - stretchboxSize.x) * 0.5f + margin + textWidth * 0.5f, 0f, -0.25f);
			// The icon follows the text after two gaps. In the example its center lands at -0.2 +
			// 0.033 + 0.0693 + 0.15 + 0.04, or about 0.092.
			priceIcon.transform.localPosition = new Vector3((0f - stretchboxSize.x) * 0.5f + margin + gap * 2f + textWidth + spriteRenderer.bounds.size.x * 0.5f, 0f, -0.25f);
		}

		/// <summary>
		/// Builds the locked-state label at the same height as the price tag. It is a back box with
		/// a grey-tinted front box as its child, a lock icon at 55% of the back box's width, and
		/// the environment's unlock text fitted inside the front box.
		/// </summary>
		protected void CreateUnlockLabel(GameObject root, EnvironmentData data, float boxWidth, Vector2 stretchboxSize, Sprite foreground, Sprite background, Material spriteMaterial)
		{
			mUnlockLabel = new GameObject("UnlockLabelCarrier");
			mUnlockLabel.transform.parent = root.transform;
			mUnlockLabel.transform.localPosition = new Vector3(0f, (0f - boxWidth) * 0.52f, 0f);
			StretchBox stretchBox = new StretchBox(stretchboxSize.x, stretchboxSize.y, 0.2f, background, spriteMaterial);
			stretchBox.gameObject.transform.parent = mUnlockLabel.transform;
			stretchBox.gameObject.transform.localPosition = new Vector3((0f - stretchboxSize.x) * 0.5f, (0f - stretchboxSize.y) * 0.5f, -0.1f);
			GameObject backgroundBox = stretchBox.gameObject;
			stretchBox = new StretchBox(stretchboxSize.x, stretchboxSize.y, 0.2f, foreground, spriteMaterial);
			stretchBox.gameObject.transform.parent = backgroundBox.transform;
			stretchBox.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.15f);
			stretchBox.SetColor(new Color(0.8f, 0.8f, 0.8f, 1f));
			GameObject foregroundBox = stretchBox.gameObject;
			GameObject lockIcon = new GameObject("LockIcon");
			lockIcon.transform.parent = mUnlockLabel.transform;
			lockIcon.transform.localPosition = new Vector3(backgroundBox.GetComponent<Renderer>().bounds.size.x * 0.55f, 0f, -0.3f);
			SpriteRenderer spriteRenderer = lockIcon.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = PopupConfiguration.LockIcon();
			// Scales the lock so its height is 70% of the back box's rendered height.
			lockIcon.transform.localScale = Vector3.one * (backgroundBox.GetComponent<Renderer>().bounds.size.y * 0.7f / spriteRenderer.bounds.size.y);
			GameObject unlockText = new GameObject("UnlockText");
			CCText cCText = unlockText.AddComponent<CCText>();
			cCText.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.LockedTextMaterial();
			cCText.Font = BitmapManager.GetFont(PopupConfiguration.LockedTextMaterial());
			cCText.Alignment = CCText.AlignmentMode.Center;
			cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
			cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			cCText.Text = data.GetUnlockText();
			// Fits the text into 80% of the front box's rendered size before the text is parented
			// to it.
			Popup.FitTextBoxInSpace(cCText, foregroundBox.GetComponent<Renderer>().bounds.size.x * 0.8f, foregroundBox.GetComponent<Renderer>().bounds.size.y * 0.8f, 0.1f);
			unlockText.transform.parent = foregroundBox.transform;
			// Places the text at half the front box's rendered bounds on each axis. Since the box
			// itself is offset by minus half its size, this puts the text at the label's middle.
			cCText.transform.localPosition = new Vector3(foregroundBox.GetComponent<Renderer>().bounds.extents.x, foregroundBox.GetComponent<Renderer>().bounds.extents.y, -0.35f);
		}

		/// <summary>
		/// Returns a uniform scale that fits the label's mesh inside maxX by maxY. The bounds are
		/// recalculated first so they reflect the current text. For example, a 1.5 by 0.4 mesh in a
		/// 0.3 by 0.1 space gives min(0.2, 0.25) = 0.2.
		/// </summary>
		protected Vector3 GetTextScale(CCText label, float maxX, float maxY)
		{
			label.mesh.RecalculateBounds();
			float scaleX = maxX / label.mesh.bounds.size.x;
			float scaleY = maxY / label.mesh.bounds.size.y;
			return Vector3.one * Mathf.Min(scaleX, scaleY);
		}

		/// <summary>
		/// Shows the background and label for the environment's current state. An active tile shows
		/// only the highlight frame. Available, buyable and locked tiles show the default frame,
		/// with the price tag added when buyable and the unlock label added when locked. A state
		/// outside these four changes nothing.
		/// </summary>
		public void UpdateDisplay()
		{
			EnvironmentData environmentData = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(mEnvironment);
			switch (environmentData.GetState())
			{
			case EnvironmentData.State.kStateActive:
				mActiveBackground.SetActive(true);
				mDefaultBackground.SetActive(false);
				mPriceLabel.SetActive(false);
				mUnlockLabel.SetActive(false);
				// Reading Renderer.material gives this renderer its own material instance, so
				// setting _Saturation affects only this tile's icon. Locked tiles set it to 0, and
				// all other states set it to 1.
				mIconRenderer.material.SetFloat("_Saturation", 1f);
				break;
			case EnvironmentData.State.kStateAvailable:
				mActiveBackground.SetActive(false);
				mDefaultBackground.SetActive(true);
				mPriceLabel.SetActive(false);
				mUnlockLabel.SetActive(false);
				mIconRenderer.material.SetFloat("_Saturation", 1f);
				break;
			case EnvironmentData.State.kStateBuyable:
				mActiveBackground.SetActive(false);
				mDefaultBackground.SetActive(true);
				mPriceLabel.SetActive(true);
				mUnlockLabel.SetActive(false);
				mIconRenderer.material.SetFloat("_Saturation", 1f);
				break;
			case EnvironmentData.State.kStateLocked:
				mActiveBackground.SetActive(false);
				mDefaultBackground.SetActive(true);
				mPriceLabel.SetActive(false);
				mUnlockLabel.SetActive(true);
				mIconRenderer.material.SetFloat("_Saturation", 0f);
				break;
			}
		}

		/// <summary>
		/// Acts only on available and buyable tiles. Clicks on active or locked tiles do nothing.
		/// </summary>
		private void OnClicked()
		{
			EnvironmentData environmentData = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(mEnvironment);
			if (environmentData.GetState() == EnvironmentData.State.kStateAvailable)
			{
				GlobalGameObjects.EnvironmentsManager.SetEnvironment(mEnvironment, false);
				mPopup.ClosePopup();
			}
			else if (environmentData.GetState() == EnvironmentData.State.kStateBuyable)
			{
				// UseResource returning true means the stars were spent. The environment is then
				// bought, set and the popup closed.
				if (GlobalGameObjects.ResourceManager.UseResource(Resource.HappyStars, environmentData.priceToBuy))
				{
					environmentData.Buy();
					GlobalGameObjects.EnvironmentsManager.SetEnvironment(mEnvironment, false);
					mPopup.ClosePopup();
				}
				else
				{
					// Not enough stars, so the shortfall is priced in gems. For example, a price
					// of 50 with 30 stars owned gives a currency price of 20 HappyStars. This
					// popup closes after the gem popup is created, which receives
					// OnEnvironmentBought and ReopenPopup as its two callbacks.
					int gemCostForMissingResource = ResourceManager.GetGemCostForMissingResource(Resource.HappyStars, environmentData.priceToBuy);
					ShopItem.CurrencyPrices[] currencyPrice = new ShopItem.CurrencyPrices[1]
					{
						new ShopItem.CurrencyPrices(Resource.HappyStars, environmentData.priceToBuy - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars])
					};
					ResourceManager.CreatePayWithGemsPopup(OnEnvironmentBought, ReopenPopup, gemCostForMissingResource, currencyPrice);
					mPopup.ClosePopup();
				}
			}
		}

		/// <summary>
		/// Callback from the pay-with-gems popup. It spends the stars the player holds, capped at
		/// the price (30 of the 50 in the example above), logs the full price as spent, then buys
		/// and sets the environment. By this time the owning popup has already been closed.
		/// </summary>
		private void OnEnvironmentBought()
		{
			EnvironmentData environmentData = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(mEnvironment);
			int amount = Mathf.Min(environmentData.priceToBuy, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars]);
			GlobalGameObjects.ResourceManager.UseResource(Resource.HappyStars, amount);
			GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.HappyStars.ToString().ToUpper(), "change environment", environmentData.priceToBuy);
			environmentData.Buy();
			GlobalGameObjects.EnvironmentsManager.SetEnvironment(mEnvironment, false);
		}

		/// <summary>
		/// Opens a new environment selection popup through the popup queue with the background
		/// category's icon and back icon. The shop and resource display are hidden and the XP bar
		/// is shown.
		/// </summary>
		private void ReopenPopup()
		{
			PopupQueue.PopupEnvironmentSelectionParameters popupEnvironmentSelectionParameters = new PopupQueue.PopupEnvironmentSelectionParameters();
			popupEnvironmentSelectionParameters.CategoryIcon = ShopItemHolder.GetInstance().GetCategoryIcon(ShopItem.ShopItemCategory.kBackground);
			popupEnvironmentSelectionParameters.BackButton = ShopItemHolder.GetInstance().GetBackIcon(ShopItem.ShopItemCategory.kBackground);
			popupEnvironmentSelectionParameters.ButtonBackground = GlobalGameObjects.ShopHud.categoryBackgroundBig;
			popupEnvironmentSelectionParameters.ShopVisibility = PopupQueue.Visibility.kHide;
			popupEnvironmentSelectionParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
			popupEnvironmentSelectionParameters.XpBarVisibility = PopupQueue.Visibility.kShow;
			PopupQueue.CreatePopup<PopupEnvironmentSelection>(popupEnvironmentSelectionParameters);
		}
	}

	/// <summary>
	/// Callback from the creation parameters, run once the fade-out finishes.
	/// </summary>
	private Action mFadeOutFinishedAction;

	/// <summary>
	/// Every tile built by CreateSelection, kept so UpdateDisplays can refresh them all.
	/// </summary>
	private List<Environment> mEnvironments = new List<Environment>();

	/// <summary>
	/// Popup size in unscaled units. The width equals the UI camera's visible width, measured
	/// against only the usable fraction of the screen height, and the height is fixed at 1.6. For
	/// example, with an orthographic size of 1, a 1920x1080 screen and a usable fraction of 0.9,
	/// the width is 2 * 1920 / 972, or about 3.95. Create later scales the root by the same
	/// fraction.
	/// </summary>
	protected static Vector2 SIZE
	{
		get
		{
			float availableScreenHeight = Config.GetAvailableScreenHeight(true);
			float screenWidth = Screen.width;
			float usableScreenHeight = (float)Screen.height * availableScreenHeight;
			return new Vector2(GlobalGameObjects.UICamera.orthographicSize * 2f * (screenWidth / usableScreenHeight), 1.6f);
		}
	}

	/// <summary>
	/// Forces the HappyStars counter to stay visible while the popup is open. ClosePopup lets it be
	/// hidden again.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		GlobalGameObjects.ResourceDisplay.ShowResource(Resource.HappyStars);
		GlobalGameObjects.ResourceDisplay.SetResourceCanBeHidden(Resource.HappyStars, false);
	}

	/// <summary>
	/// Reuses an input handler already on the object, and otherwise adds an
	/// EnvironmentSelectionInputHandler.
	/// </summary>
	protected override PopupInputhandler AddPopupInputhandler()
	{
		PopupInputhandler popupInputhandler = GetComponent<PopupInputhandler>();
		if (popupInputhandler == null)
		{
			popupInputhandler = base.gameObject.AddComponent<EnvironmentSelectionInputHandler>();
		}
		return popupInputhandler;
	}

	/// <summary>
	/// Assembles the popup in unscaled units. The background is centered on the root, the category
	/// icon goes top-left, the back button sits just right of it with a 0.025 gap, the title is
	/// centered at the same height, and the tile row is added. The whole root is then scaled by the
	/// usable screen fraction and positioned. Time is stopped first when the parameters ask for a
	/// pause.
	/// </summary>
	public static Popup Create(PopupQueue.PopupEnvironmentSelectionParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		Vector2 size = SIZE;
		int layer = LayerMask.NameToLayer("UI");
		float borderDistance = 0.25f;
		GameObject root = new GameObject("PopupRoot");
		PopupEnvironmentSelection popupEnvironmentSelection = root.AddComponent<PopupEnvironmentSelection>();
		popupEnvironmentSelection.mPauseGame = param.ShouldPause;
		GameObject background = popupEnvironmentSelection.CreateBackground(size, borderDistance);
		background.transform.parent = root.transform;
		background.transform.localPosition = new Vector3((0f - size.x) * 0.5f, (0f - size.y) * 0.5f, 0f);
		float topMargin = 0.075f;
		GameObject icon = popupEnvironmentSelection.CreateIcon(param.CategoryIcon, param.ButtonBackground, size.y * 0.225f);
		float iconWidth = icon.GetComponent<Renderer>().bounds.size.x;
		icon.transform.parent = root.transform;
		icon.transform.localPosition = new Vector3((0f - size.x + iconWidth) * 0.5f, size.y * 0.5f - topMargin, -0.15f);
		GameObject backButton = popupEnvironmentSelection.CreateBackButton(param.BackButton, param.ButtonBackground, size.y * 0.15f);
		float backButtonWidth = backButton.GetComponentInChildren<Renderer>().bounds.size.x;
		backButton.transform.parent = root.transform;
		backButton.transform.localPosition = new Vector3((0f - size.x) * 0.5f + iconWidth + backButtonWidth * 0.5f + 0.025f, size.y * 0.5f - topMargin, -0.175f);
		float backButtonReach = backButton.GetComponentInChildren<ModularInputHandler>().maxColliderDimensions.x;
		float screenLeft = ScreenHelper.GetScreenLowerLeftCorner(false).x;
		// The title width is the screen's world width minus twice the distance from the screen's
		// left edge to the back button's collider reach.
		float width = ScreenHelper.GetScreenWorldWidth() - (backButtonReach - screenLeft) * 2f;
		GameObject title = popupEnvironmentSelection.CreateTitle(galrerel.Language.Get("T_SCENARIO_TITLE"), size.y * 0.08f, width);
		title.transform.parent = root.transform;
		title.transform.localPosition = new Vector3(0f, size.y * 0.5f - topMargin, -0.1f);
		// Tile height is what remains below the top margin and half the icon width, less 0.2.
		// Tiles are 80% as wide as they are tall.
		float tileHeight = size.y - topMargin - iconWidth * 0.5f - 0.2f;
		GameObject selection = popupEnvironmentSelection.CreateSelection(new Vector2(tileHeight * 0.8f, tileHeight), 0f - topMargin);
		selection.transform.parent = root.transform;
		selection.transform.localPosition = Vector3.zero;
		root.transform.localScale *= Config.GetAvailableScreenHeight(true);
		// Centers the popup on the screen area above the ad height, lowers it by the XP bubble's
		// height, and pushes it to z = -1.5.
		Vector3 position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, ((float)Screen.height - Config.GetAdHeight(true)) * 0.5f, 0f));
		position.y -= GlobalGameObjects.ExperienceDisplay.GetBubbleSize().y;
		position.z = -1.5f;
		root.transform.position = position;
		ScrollAreaModule scrollArea = selection.GetComponentInChildren<ScrollAreaModule>();
		// The scroll area's default position is recorded only after the root is scaled and placed,
		// so it matches the final world position.
		scrollArea.SetDefaultPosition(scrollArea.transform.position);
		Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			transform.gameObject.layer = layer;
		}
		// Stored here and invoked by OnFadeOutFinished.
		popupEnvironmentSelection.mFadeOutFinishedAction = param.Callback;
		return popupEnvironmentSelection;
	}

	protected override GameObject CreateBackground(Vector2 size, float borderDistance)
	{
		StretchBox stretchBox = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.EnvironmentBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
		return stretchBox.gameObject;
	}

	/// <summary>
	/// Builds the header text. The localized headline is fitted into the given space, then scaled
	/// so its mesh height equals the requested height. Two shadows are added: one in a fixed color
	/// offset a third of shadowOffset down, and one with the shadow material offset the full amount
	/// and pushed 0.01 further back in z.
	/// </summary>
	protected GameObject CreateTitle(string headline, float height, float width)
	{
		float shadowOffset = 0.04f;
		GameObject title = new GameObject("Title");
		GameObject mainText = new GameObject("Main");
		CCText cCText = mainText.AddComponent<CCText>();
		cCText.transform.parent = title.transform;
		cCText.Text = galrerel.Language.Get(headline);
		cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		cCText.Width = 17.5f;
		cCText.Alignment = CCText.AlignmentMode.Center;
		cCText.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.EnvironmentTitleMaterial();
		cCText.Font = BitmapManager.GetFont(PopupConfiguration.EnvironmentTitleMaterial());
		cCText.Color = Color.white;
		cCText.mesh.RecalculateBounds();
		Popup.FitTextBoxInSpace(cCText, width, height, 0.2f);
		cCText.gameObject.transform.localScale = Vector3.one * (height / cCText.mesh.bounds.size.y);
		cCText.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		Helper.CreateTextShadow(cCText.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0f, (0f - shadowOffset) * 0.33f), 0f, new Color(67f / 255f, 30f / 255f, 84f / 255f));
		GameObject shadow = Helper.CreateTextShadow(cCText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0f, 0f - shadowOffset));
		shadow.transform.Translate(0f, 0f, 0.01f);
		return title;
	}

	/// <summary>
	/// Builds the category icon on its button background. Only the background is scaled, so that
	/// its height equals the requested height, and the icon child inherits that scale.
	/// </summary>
	protected GameObject CreateIcon(Sprite iconSprite, Sprite backgroundSprite, float height)
	{
		GameObject iconBackground = new GameObject("IconBackground");
		SpriteRenderer backgroundRenderer = iconBackground.AddComponent<SpriteRenderer>();
		backgroundRenderer.sprite = backgroundSprite;
		GameObject icon = new GameObject("Icon");
		icon.transform.parent = iconBackground.transform;
		icon.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
		iconRenderer.sprite = iconSprite;
		iconBackground.transform.localScale = Vector3.one * (height / backgroundRenderer.bounds.size.y);
		return iconBackground;
	}

	/// <summary>
	/// Creates a back button that closes the popup, with input priority 12100. The scale is applied
	/// to the button background, so the returned root keeps a unit scale and Create measures the
	/// width through its child renderer.
	/// </summary>
	protected GameObject CreateBackButton(Sprite buttonSprite, Sprite backgroundSprite, float height)
	{
		GameObject root = new GameObject("ButtonRoot");
		GameObject buttonBackground = BasicButton.CreateButton("ButtonBackground", backgroundSprite, delegate
		{
			ClosePopup();
		}, root.transform, 12100f, true);
		GameObject buttonIcon = new GameObject("Button");
		buttonIcon.transform.parent = buttonBackground.transform;
		buttonIcon.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		SpriteRenderer spriteRenderer = buttonIcon.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = buttonSprite;
		buttonBackground.transform.localScale = Vector3.one * (height / buttonBackground.GetComponent<Renderer>().bounds.size.y);
		return root;
	}

	/// <summary>
	/// Builds the scrolling row of tiles for every environment except the current one. The array is
	/// one shorter than the full list, so exactly one entry is expected to match the current
	/// environment.
	/// </summary>
	protected GameObject CreateSelection(Vector2 size, float offsetY)
	{
		EnvironmentData[] environments = GlobalGameObjects.EnvironmentsManager.environments;
		EnvironmentData[] array = new EnvironmentData[environments.Length - 1];
		Environments currentEnvironment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
		int i = 0;
		int count = 0;
		for (; i < environments.Length; i++)
		{
			if (environments[i].environmentType != currentEnvironment)
			{
				array[count] = environments[i];
				count++;
			}
		}
		// Each slot is 1 unit wide with a default gap of 0.075.
		float gap = 0.075f;
		float slotWidth = 1f;
		// When the row fits within the popup width, the spare width is spread evenly over n + 1
		// gaps. For example, 2 tiles in a width of 3.95 give a gap of (3.95 - 2) / 3 = 0.65.
		if ((float)array.Length * (slotWidth + gap) + gap < SIZE.x)
		{
			gap = (SIZE.x - (float)array.Length * slotWidth) / (float)(array.Length + 1);
		}
		GameObject root = new GameObject("SelectionRoot");
		BoxCollider boxCollider = root.AddComponent<BoxCollider>();
		boxCollider.size = new Vector3(SIZE.x, SIZE.y, FONT_SIZE_TEXT);
		GameObject scrollArea = new GameObject("ScrollArea");
		scrollArea.transform.parent = root.transform;
		scrollArea.transform.localPosition = Vector3.zero;
		// Scroll range is the row's overflow beyond the popup width, scaled by the screen fraction
		// the root is later scaled by. With spread gaps the row fills the width exactly, so the
		// range is 0. Six tiles at a gap of 0.075 give (6.525 - 3.95) * 0.9, or about 2.32, with a
		// fraction of 0.9.
		float value = Mathf.Max(((float)array.Length * (1f + gap) + gap - SIZE.x) * Config.GetAvailableScreenHeight(true), 0f);
		root.AddComponent<ModularInputHandler>();
		ScrollAreaModule scrollAreaModule = root.AddComponent<ScrollAreaModule>();
		scrollAreaModule.Init(scrollArea.transform, ScrollAreaModule.ScrollDirection.kScrollHorizontal, 0.5f, value, null);
		for (int j = 0; j < array.Length; j++)
		{
			// Tiles alternate between a 5 degree and a -5 degree tilt.
			float angle = ((j % 2 != 0) ? (-5f) : 5f);
			EnvironmentData data = array[j % array.Length];
			Environment environment = new Environment(this, size, angle, data, scrollAreaModule);
			environment.transform.parent = scrollArea.transform;
			// Slot j's center is at -SIZE.x / 2 + 0.5 + gap + j * (1 + gap), so the first slot
			// starts one gap in from the left edge.
			environment.transform.localPosition = new Vector3((0f - SIZE.x) * 0.5f + slotWidth * 0.5f + gap + (float)j * (slotWidth + gap), offsetY, -0.1f);
			mEnvironments.Add(environment);
		}
		return root;
	}

	/// <summary>
	/// Opens vertically. The y scale rises as sin(pi * p / 2), from 0 to 1, and is about 0.707 at p
	/// = 0.5.
	/// </summary>
	protected override void UpdateFadeIn(float percentage)
	{
		mRoot.transform.localScale = new Vector3(1f, Mathf.Sin((float)Math.PI * percentage * 0.5f), 1f);
	}

	/// <summary>
	/// Closes vertically. sin(pi / 2 + pi * p / 2) falls from 1 to 0 as p runs from 0 to 1, and the
	/// clamp keeps the y scale within [0, 1].
	/// </summary>
	protected override void UpdateFadeOut(float percentage)
	{
		mRoot.transform.localScale = new Vector3(1f, Mathf.Clamp01(Mathf.Sin((float)Math.PI / 2f + (float)Math.PI * percentage * 0.5f)), 1f);
	}

	protected override void OnFadeOutFinished()
	{
		if (mFadeOutFinishedAction != null)
		{
			mFadeOutFinishedAction();
		}
	}

	/// <summary>
	/// Removes the popup, runs the cancel callback if one is set, and lets the HappyStars counter
	/// be hidden again, undoing what Start did.
	/// </summary>
	public override void ClosePopup()
	{
		Popup.RemovePopup(base.gameObject);
		if (mCancelCallback != null)
		{
			mCancelCallback();
		}
		GlobalGameObjects.ResourceDisplay.SetResourceCanBeHidden(Resource.HappyStars, true);
	}

	/// <summary>
	/// Re-reads each tile's state, for example after an environment changes.
	/// </summary>
	public void UpdateDisplays()
	{
		for (int i = 0; i < mEnvironments.Count; i++)
		{
			mEnvironments[i].UpdateDisplay();
		}
	}

	/// <summary>
	/// Returns a button handler that acts only while the popup is opened and not yet closed. It
	/// runs the optional callback first and then closes the popup.
	/// </summary>
	private ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(Action callback)
	{
		return delegate
		{
			if (mOpened && !mClosed)
			{
				if (callback != null)
				{
					callback();
				}
				ClosePopup();
			}
		};
	}
}
