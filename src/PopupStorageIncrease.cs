/*
 * Shows the storage-increase popup from a prefab layout sized to the screen width left over beside
 * the resource display and shop. Create builds the root and back button, passes the layout its
 * size, resource and input handler, then takes the root position from the layout. The popup closes
 * through the back button or an ancestor InputPreventer's fallback action.
 */
using System;
using UnityEngine;

public class PopupStorageIncrease : Popup
{
	/// <summary>
	/// Set in Create from the layout's locked position and returned as the root position.
	/// </summary>
	private Vector3 mInitialRootPosition = Vector3.zero;

	public override void ClosePopup()
	{
		RemovePopup(base.gameObject);
	}

	protected override Vector3 GetPositionForRootObject()
	{
		return mInitialRootPosition;
	}

	public static Popup Create(PopupQueue.PopupStorageIncreaseParameters param)
	{
		if (param.ShouldPause)
		{
			TimeScaleHandler.RequestStop();
		}
		GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/PopupLayouts/StorageIncreasePopup");
		GameObject root = new GameObject("PopupStorageIncreaseParent");
		GameObject layoutObject = UnityEngine.Object.Instantiate(prefab);
		layoutObject.transform.parent = root.transform;
		PopupStorageIncrease popup = root.AddComponent<PopupStorageIncrease>();
		popup.mPauseGame = param.ShouldPause;
		popup.mBlockInputs = true;
		float shopExtentX = GlobalGameObjects.ShopHud.GetShopExtentX();
		float screenWorldWidth = ScreenHelper.GetScreenWorldWidth();
		float resourceDisplayWidth = GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth();
		// Example: 12 world units of screen, minus 3 for resources and 2 for the shop, leaves 7.
		float availableWidth = screenWorldWidth - resourceDisplayWidth - shopExtentX;
		ResourceDisplay.ResourceGraphics graphicsForResource = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(param.resourceType);
		// Guarded by CanProcessInputs; runs the back callback, if any, then closes.
		GameObject cancelButton = BasicButton.CreateButton("Back-Button", graphicsForResource.close, delegate
		{
			if (popup.CanProcessInputs())
			{
				if (popup.backbuttonCallback != null)
				{
					popup.backbuttonCallback();
				}
				popup.ClosePopup();
			}
		}, popup.transform);
		UpgradeStorageSpaceLayout layout = layoutObject.GetComponent<UpgradeStorageSpaceLayout>();
		layout.Initialize(new UpgradeStorageSpaceLayout.UpgradeStorageSpaceLayoutData(root.transform.position, new Vector3(availableWidth, ScreenHelper.GetScreenWorldHeight(true), 0f), popup, cancelButton, param.resourceType, param.resourceInputHandler));
		popup.mInitialRootPosition = layout.GetLockedPosition(param.resourceInputHandler);
		// Scaled only after Initialize and GetLockedPosition have run on the unscaled layout.
		layoutObject.transform.localScale = Vector3.one * Config.GetAvailableScreenHeight(true);
		GoogleAnalyticsHandler.LogView("INCREASE_STORAGE_POPUP");
		return popup;
	}

	protected override void Start()
	{
		base.Start();
		InputPreventer componentInParent = GetComponentInParent<InputPreventer>();
		if (componentInParent != null)
		{
			// Input caught by an ancestor InputPreventer falls back to HandleInput, which closes
			// the popup unless a subclass overrides it.
			componentInParent.fallbackAction += HandleInput;
		}
	}

	protected virtual void HandleInput()
	{
		ClosePopup();
	}
}
