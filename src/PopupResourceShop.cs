/*
 * Builds and runs the resource shop popup that PopupQueue opens through the static Create. Create
 * stops game time, loads the gem or generic shop layout, and fits it to the screen area beside the
 * resource display. It also wires the close button and the default input handler. For gems it can
 * add an extension panel with remove-ads and restore-purchases buttons that unfolds after a short
 * delay. Closing hands input back to a placed object if there is one, folds the extension once it
 * has finished opening, runs the close callback and removes the popup. The fade-out then restarts
 * time, balancing the stop in Create.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using galrerel;

public class PopupResourceShop : Popup
{
	/// <summary>
	/// Set from the request's Callback in Create, which also adds it to backbuttonCallback; run by
	/// the close coroutine before removal.
	/// </summary>
	private Action mCloseCallback;
	private Resource mResource;
	/// <summary>
	/// True only for gem shops when ads are on or purchases can be restored. Drives the layout
	/// height, the close anchor and whether the extension is built.
	/// </summary>
	private bool hasExtension = false;
    
	private StretchBox mRemoveAds = null;
	private StretchBox mRestoreStretchBox = null;
	private GemShopExtension mRemoveAdsExtension;
	private GemShopExtension mRestoreTransactionsExtension;
	/// <summary>
	/// Map handed to the input handler; may be null.
	/// </summary>
	private Dictionary <int, Vector2> mCursorScreenPositions;
	public PopupResourceShop()
	{
	}

	/// <summary>
	/// When an object is currently placed and this popup has an input handler, input goes back to
	/// that object's PlaceablePropInputHandler before closing starts.
	/// </summary>
	public override void ClosePopup()
	{
		if (GlobalGameObjects.PlaceableObjectManager.currentlyPlaced != null && GetComponent<PopupInputhandler>() != null) {
			GetComponent<PopupInputhandler>().GiveInputsToHandler(GlobalGameObjects.PlaceableObjectManager.currentlyPlaced.GetComponent<PlaceablePropInputHandler>());
		}
		StartCoroutine(ClosePopupWithMessage());
	}

	/// <summary>
	/// Folding takes 0.125 s and the wait uses real seconds, so it completes even though Create
	/// stopped time. The callback and removal run only after it.
	/// </summary>
	IEnumerator ClosePopupWithMessage()
	{
		if (mExtensionOpened)
		{
			StartCoroutine(OpenExtension(0.125f, false));
			yield return StartCoroutine(Helper.WaitForRealSeconds(0.125f));
		}
		if (mCloseCallback != null)
		{
			mCloseCallback();
		}
		RemovePopup(gameObject);
	}

	protected override void Start()
	{
		base.Start();
	}
    
	/// <summary>
	/// Reuses an existing handler. Otherwise it adds a ResourceShopInputHandler set up from
	/// mResource and mCursorScreenPositions, which Create assigns right after AddComponent.
	/// </summary>
	protected override PopupInputhandler AddPopupInputhandler()
	{
		PopupInputhandler popupInputhandler = GetComponent<PopupInputhandler>();
		if (popupInputhandler == null)
		{
			ResourceShopInputHandler resourceInputhandler = gameObject.AddComponent<ResourceShopInputHandler>();
			resourceInputhandler.resourceType = this.mResource;
			resourceInputhandler.cursorScreenPositions = this.mCursorScreenPositions;
			popupInputhandler = resourceInputhandler;
		}
		return popupInputhandler;
	}

	/// <summary>
	/// Public static method PopupQueue invokes by reflection; it hides the base Create. Its
	/// TimeScaleHandler.RequestStop is balanced by RequestStart in OnFadeOutFinished.
	/// </summary>
	public static new Popup Create(PopupQueue.PopupResourceShopParameters param)
	{
		TimeScaleHandler.RequestStop();
		string path;
		// Gems use their own layout; every other resource shares the generic one.
		if (param.Resource == Resource.Gem)
		{
			path = "Prefabs/PopupLayouts/ResourceShopGem";
		}
		else
		{
			path = "Prefabs/PopupLayouts/ResourceShop";
		}
		GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab(path);
		// Empty parent that holds the layout instance, the popup component and the close button.
		GameObject gameObject = new GameObject("PopupResourceShopParent");
		GameObject layoutObject = (GameObject)Instantiate(prefab);
		layoutObject.transform.parent = gameObject.transform;
		PopupResourceShop popup = gameObject.AddComponent<PopupResourceShop>();
		popup.mPauseGame = true;
		popup.mCloseCallback = param.Callback;
		popup.backbuttonCallback += param.Callback;
		popup.mResource = param.Resource;
		popup.mCursorScreenPositions = param.cursorScreenPositions;
        
		if (param.Resource == Resource.Gem) {
			popup.hasExtension = Config.HasAds || GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable();
		}
        
		// Shop width is the screen width minus the resource display width.
		float bgWidth = ScreenHelper.GetScreenWorldWidth() - GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth();
		// Divisor for the top anchor. On a screen 10 units tall the anchor sits 10 / 2 = 5 units
		// above the bottom, or 10 / 1.725 ≈ 5.8 with an extension, lifting the shop. topRight.x
		// lies half the shop width from the left edge.
		float CloseHeightReducer = popup.hasExtension ? 1.725f : 2.0f;
		Vector3 topRight = ScreenHelper.GetScreenLowerLeftCorner(false) + new Vector3(bgWidth / 2f, ScreenHelper.GetScreenWorldHeight(false) / CloseHeightReducer);
		topRight.z = 0.0f;
	
		ResourceDisplay.ResourceGraphics resourceGraphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(param.Resource);
		GameObject closeButtonObject = CreateCloseButton(resourceGraphics.close,
			() =>
			{
				if (popup.CanProcessInputs())
				{
					popup.ClosePopup();
				}
			}, popup.transform);
		ResourceShopLayout layout = layoutObject.GetComponent<ResourceShopLayout>();
		// A shorter layout leaves the lower part of the screen for the extension.
		if (popup.hasExtension) {
			layout.HeightPercentage = 0.6f;
		}
		layout.Initialize(new ResourceShopLayout.ResourceShopLayoutData(topRight, new Vector3(bgWidth, ScreenHelper.GetScreenWorldHeight(false), 0), popup, closeButtonObject, param.Resource));

		// The module at grid cell (0, 0) supplies the default input handler; if there is none, the
		// default stays unset.
		FlexGridModule mostRecentlyFlagged = layout.GetModuleAtPosition(0, 0);
		if (mostRecentlyFlagged != null)
		{
			popup.defaultInputHandler = mostRecentlyFlagged.GetComponentInChildren<InputHandler>();
		}

		if (popup.hasExtension) {
            
			GameObject Extension = popup.CreateExtension(layout.transform.localScale.y * 0.9f);
			Extension.transform.parent = layoutObject.transform;
            
			// height is half the layout's world height: screen height times HeightPercentage, less
			// an eighth of the border, scaled. lowestY is the midpoint between the screen bottom
			// and topRight.y minus height. Example: bottom -5, screen 10 units, HeightPercentage
			// 0.6, border 0, scale 1 gives height 3, topRight.y ≈ 0.8 and lowestY ≈ -3.6.
			float height = 0.5f * (((ScreenHelper.GetScreenUpperRightCorner(false).y - ScreenHelper.GetScreenLowerLeftCorner(false).y) * layout.HeightPercentage) - (0.125f * layout.borderSize)) * layout.transform.localScale.x;
			float lowestY = ScreenHelper.GetScreenLowerLeftCorner(false).y  + 0.5f*(topRight.y - height - ScreenHelper.GetScreenLowerLeftCorner(false).y);
			Extension.transform.position = new Vector3(topRight.x, lowestY, topRight.z);
		}
		// Petal and HappyStars log the same view; a resource without a case logs nothing.
		switch (param.Resource)
		{
			case Resource.Gem:
				GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_GEMS");	
				break;
			case Resource.Petal:
				GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_STARS");	
				break;
			case Resource.Wool:
				GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_WOOL");
				break;
			case Resource.Wood:
				GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_WOOD");
				break;	
			case Resource.HappyStars:
				GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_STARS");
				break;
		}

		return popup;
	}
    
	/// <summary>
	/// Tween on the extension container, kept after finishing so the same component runs both the
	/// unfold and the fold.
	/// </summary>
	private TweenComponent mMessageTween;
	/// <summary>
	/// Set when an open or close animation has run its full time; ClosePopupWithMessage folds only
	/// when it is true.
	/// </summary>
	private bool mExtensionOpened = false;
	/// <summary>
	/// Full uniform scale of the extension; animations move only Y between 0 and this value.
	/// </summary>
	private float mMaxScale;

	/// <summary>
	/// Builds the collapsed extension under a new container and schedules its unfold. It must run
	/// before PlayExtensionAnimation, which uses mMessageTween and mMaxScale.
	/// </summary>
	private GameObject CreateExtension(float maxScale)
	{
		mMaxScale = maxScale;
		GameObject container = new GameObject("Extension");
		mMessageTween = container.AddComponent<TweenComponent>();
		mMessageTween.destroyOnFinish = false;
        
		float screenRelation = Config.GetAvailableScreenHeight(true);
		float screenWidth = Screen.width;
		float screenHeight = Screen.height * screenRelation;
		// Width is the UI camera view width adjusted by the available-height ratio r: 2 ×
		// orthographicSize × width / (height × r × r). With size 5, 1920×1080 and r = 1 this is
		// about 17.8 units; height is fixed at 0.2.
		Vector2 messageSize = new Vector2(GlobalGameObjects.UICamera.orthographicSize * 2f * (screenWidth / screenHeight) / screenRelation, 0.2f);
		// With a restore button, each tag takes half the message width so two fit side by side;
		// otherwise the single tag is 1.5 wide. Tags are twice the message height.
		Vector2 priceTagSize = GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() ? new Vector2(messageSize.x * 0.5f, 2 * messageSize.y) : new Vector2(1.5f, 2 * messageSize.y);

		StretchBox stretchBox = new StretchBox(messageSize.x * 1.5f, 0.8f * messageSize.y, PopupResourceShop.FONT_SIZE_TEXT, PopupConfiguration.RewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		stretchBox.gameObject.transform.parent = container.transform;
		// Shifting left by half the box width centres the 1.5× wide background on the container.
		stretchBox.gameObject.transform.localPosition = new Vector3(- 0.5f *messageSize.x * 1.5f ,- 0.25f * messageSize.y, 0);
		stretchBox.gameObject.layer = LayerMask.NameToLayer("UI");
        
		float padding = 0.365f;
		GameObject carrierObject = new GameObject("Carrier");
		carrierObject.transform.parent = container.transform;

		GameObject gameObject = new GameObject("RemoveAds");
		gameObject.transform.parent = carrierObject.transform;
		gameObject.transform.localPosition = new Vector3(0,0, -0.5f);
		gameObject.layer = LayerMask.NameToLayer("UI");
        
		mRemoveAds = new StretchBox(priceTagSize.x, priceTagSize.y, padding, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.ShopPriceTagMaterial(), true);
		mRemoveAds.gameObject.transform.parent = gameObject.transform;
		// The half-width offset centres the tag on its button object, just below the message line.
		mRemoveAds.gameObject.transform.localPosition = new Vector3(-0.5f * mRemoveAds.width,  -0.5f*messageSize.y - 0.25f * padding, -0.5f);
		mRemoveAds.gameObject.layer = LayerMask.NameToLayer("UI");
        
		GemShopExtension gemShopExtension = gameObject.AddComponent<GemShopExtension>();
		gemShopExtension.CreateSpinner(gameObject);
		gemShopExtension.identifier = InAppPurchaseData.Identifier.kRemoveAds;
		GameObject shopBox = gemShopExtension.CreatePriceTag(mRemoveAds.gameObject, priceTagSize);

		shopBox.transform.localPosition = new Vector3 (0.6f*priceTagSize.x, 0.03f, -0.75f);
        
		gemShopExtension.InitModule();
		gemShopExtension.stretchBox = (mRemoveAds);        
        
		// The collider matches the tag size, so a tap anywhere on the tag reaches the button
		// handlers.
		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.size = new Vector3(priceTagSize.x, priceTagSize.y, 0.2f);
        
		ModularInputHandler clickableObject = gameObject.AddComponent<ModularInputHandler>();
		clickableObject.SetPriority(12100f);
        
		ButtonInputHandler buttonInput = gameObject.AddComponent<ButtonInputHandler>();
		// A finished tap calls OnRemoveAdsClicked on this button's extension module.
		buttonInput.OnInputEnd += new ButtonInputHandler.InputEndDelegate(gemShopExtension.OnRemoveAdsClicked);        
        
		GameObject iconObject = new GameObject("Icon");
		iconObject.transform.parent = mRemoveAds.gameObject.transform;
		iconObject.layer = LayerMask.NameToLayer("UI");        

		SpriteRenderer iconRenderer = iconObject.AddComponent<SpriteRenderer>();
		iconRenderer.sharedMaterial = PopupConfiguration.ShopPriceTagMaterial();
		iconRenderer.sprite = PopupConfiguration.RemoveAdsButton();
		iconObject.transform.localScale = Vector3.one * 0.2f;
		iconObject.transform.localPosition = new Vector3(0.5f * iconRenderer.bounds.size.x, 0.5f * mRemoveAds.gameObject.GetComponent<MeshRenderer>().bounds.size.y + 0.125f * padding,  -1.1f);


		GameObject titleObject = new GameObject("Textbox");
		titleObject.transform.parent = mRemoveAds.gameObject.transform;
		// The text area is the box width left after the icon and 30% of padding; the title is
		// centred in it.
		float margin = mRemoveAds.width - iconRenderer.bounds.size.x - padding * 0.3f;
		titleObject.transform.localPosition = new Vector3(iconRenderer.bounds.size.x + 0.5f * margin, 0.675f*priceTagSize.y, -1.15f);
        
		CCText boxTitle = Helper.CreateText(titleObject, PopupConfiguration.ShopExtensionMaterial(), galrerel.Language.Get("T_REMOVE_ADS_HEADER"));
		gemShopExtension.boxTitle = boxTitle;
        
		FitTextBoxInSpace(boxTitle, margin, mRemoveAds.height - (padding * 0.6f), 1f);
		titleObject.gameObject.layer = LayerMask.NameToLayer("UI");
		// With restore available, the remove-ads button moves left by 0.275 message widths and the
		// restore button mirrors it on the right.
		if (GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable()) {
			gameObject.transform.localPosition = new Vector3(-0.275f * messageSize.x, 0, -0.5f);
			GameObject restoreTransaction = new GameObject("RestoreTransactions");
			restoreTransaction.transform.parent = carrierObject.transform;
			restoreTransaction.transform.localPosition = new Vector3(0.275f * messageSize.x, 0, -0.5f);
			restoreTransaction.layer = LayerMask.NameToLayer("UI");
	        
			mRestoreStretchBox = new StretchBox(priceTagSize.x, priceTagSize.y, padding, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.ShopPriceTagMaterial(), true);
			mRestoreStretchBox.gameObject.transform.parent = restoreTransaction.transform;
			mRestoreStretchBox.gameObject.transform.localPosition = new Vector3(-0.5f * mRestoreStretchBox.width,  -0.5f*messageSize.y - 0.25f * padding, -0.5f);
			mRestoreStretchBox.gameObject.layer = LayerMask.NameToLayer("UI");
	        
			mRestoreTransactionsExtension = restoreTransaction.AddComponent<GemShopExtension>();
			mRestoreTransactionsExtension.CreateSpinner(restoreTransaction);
			mRestoreTransactionsExtension.identifier = InAppPurchaseData.Identifier.kRestoreTransactions;
			// Unlike remove-ads, the restore button gets no price tag; it has only a spinner, icon
			// and title.
			mRestoreTransactionsExtension.InitModule();
			mRestoreTransactionsExtension.stretchBox = (mRestoreStretchBox);        
	        
			BoxCollider restoreCollider = restoreTransaction.AddComponent<BoxCollider>();
			restoreCollider.size = new Vector3(priceTagSize.x, priceTagSize.y, 0.2f);
	        
			ModularInputHandler restoreClickableObject = restoreTransaction.AddComponent<ModularInputHandler>();
			restoreClickableObject.SetPriority(12100f);
	        
			ButtonInputHandler restoreButtonInput = restoreTransaction.AddComponent<ButtonInputHandler>();
			restoreButtonInput.OnInputEnd += new ButtonInputHandler.InputEndDelegate(mRestoreTransactionsExtension.OnRestoreTransactionsClicked);        
	        
			GameObject restoreIconObject = new GameObject("Icon");
			restoreIconObject.transform.parent = mRestoreStretchBox.gameObject.transform;
			restoreIconObject.layer = LayerMask.NameToLayer("UI");        
	
			SpriteRenderer restoreIconRenderer = restoreIconObject.AddComponent<SpriteRenderer>();
			restoreIconRenderer.sharedMaterial = PopupConfiguration.ShopPriceTagMaterial();
			restoreIconRenderer.sprite = PopupConfiguration.RestoreTransactionsButton();
			restoreIconObject.transform.localScale = Vector3.one * 0.2f;
			restoreIconObject.transform.localPosition = new Vector3(0.5f * restoreIconRenderer.bounds.size.x, 0.5f * mRestoreStretchBox.gameObject.GetComponent<MeshRenderer>().bounds.size.y + 0.125f * padding,  -1.1f);

			GameObject restoreTitleObject = new GameObject("Textbox");
			restoreTitleObject.transform.parent = mRestoreStretchBox.gameObject.transform;
			float restoreMargin = mRestoreStretchBox.width - restoreIconRenderer.bounds.size.x - padding * 0.3f;
			// The title shares the icon's height instead of the 0.675 factor used for remove-ads.
			restoreTitleObject.transform.localPosition = new Vector3(restoreIconRenderer.bounds.size.x + 0.5f * restoreMargin, restoreIconObject.transform.localPosition.y, -1.15f);
	        
			CCText restoreBoxTitle = Helper.CreateText(restoreTitleObject, PopupConfiguration.ShopExtensionMaterial(), galrerel.Language.Get("T_RESTORE_TRANSACTIONS"));
			mRestoreTransactionsExtension.boxTitle = restoreBoxTitle;
	        
			FitTextBoxInSpace(restoreBoxTitle, restoreMargin, mRestoreStretchBox.height - (padding * 0.6f), 1f);
			restoreTitleObject.gameObject.layer = LayerMask.NameToLayer("UI");
			// Both titles end at the smaller of the two fitted scales, so the labels match in
			// size.
			float fs = Mathf.Min(titleObject.transform.localScale.x, restoreBoxTitle.transform.localScale.x);
			titleObject.transform.localScale = Vector3.one * fs;
			restoreBoxTitle.transform.localScale = Vector3.one * fs;
		}
			
		carrierObject.transform.localScale = Vector3.one * 0.8f;
        
		// Y scale 0 keeps the extension collapsed until OpenExtension unfolds it after 0.25 s,
		// over 0.25 s.
		container.transform.localScale = new Vector3(container.transform.localScale.x, 0, container.transform.localScale.z);
        
		StartCoroutine(OpenExtension(0.25f, true, 0.25f));
		return container;
	}
    
	/// <summary>
	/// The optional delay and the animation wait both use real seconds. The flag is set only after
	/// the full duration, so a close requested earlier skips the fold.
	/// </summary>
	IEnumerator OpenExtension(float time, bool open, float invoke = 0)
	{
		if (invoke > 0)
		{
			yield return StartCoroutine(Helper.WaitForRealSeconds(invoke));
		}
		PlayExtensionAnimation(time, open);
		yield return StartCoroutine(Helper.WaitForRealSeconds(time));
		mExtensionOpened = true;
	}

	/// <summary>
	/// Opening bounces elastically from zero height to full size; closing shrinks linearly back to
	/// zero height.
	/// </summary>
	public void PlayExtensionAnimation(float time, bool open)
	{
		if (open)
		{
			StartCoroutine(mMessageTween.Run(new Tween[]{
				new TweenValueScale(mMessageTween.gameObject.transform, new Vector3(1.0f, 0.0f, 1.0f) * mMaxScale, Vector3.one * mMaxScale, time, Tween.TweenType.kTweenElasticOut)}));
			
		}
		else
		{
			StartCoroutine(mMessageTween.Run(new Tween[]{
				new TweenValueScale(mMessageTween.gameObject.transform, Vector3.one * mMaxScale, new Vector3(1.0f, 0.0f, 1.0f) * mMaxScale, time, Tween.TweenType.kTweenLinear)}));
		}
	}
    
	/// <summary>
	/// Resumes time after the fade-out, matching the RequestStop in Create.
	/// </summary>
	protected override void OnFadeOutFinished()
	{
		TimeScaleHandler.RequestStart();
	}
}
