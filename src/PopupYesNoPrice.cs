/*
 * Extends the yes/no popup with a price tag centred between the two buttons, showing one or two
 * currency prices. Create follows the parent's stacking, but the button row takes the larger of
 * the button height and the tag height. The tag is placed at the buttons' world midpoint before
 * the root is scaled and centred. It then gets the same half-height shift as the other items, so
 * it stays between them. CreatePriceTag chooses a small single tag or a tall double tag and
 * reports the height it used.
 */
using UnityEngine;
using galrerel;

public class PopupYesNoPrice : PopupYesNo {

	public PopupYesNoPrice() { }

	public static Popup Create(PopupQueue.PopupYesNoPriceParameters param)
	{
		if(param.ShouldPause) StopTimeScale();


		/* Sizes */
		Vector2 popupSize = DEFAULT_SIZE;

		/* Basic overview */
		int uiLayer = LayerMask.NameToLayer("UI");
		float border = 0.06f;
		float currentHeight = border;
		float bgBorder = 0.4f;

		GameObject popupRoot = new GameObject("PopupRoot");
		PopupYesNoPrice popup = popupRoot.AddComponent<PopupYesNoPrice>();
		popup.mPauseGame = param.ShouldPause;

		/* Headline */
		float height = 0;
		GameObject popupHead = Popup.CreateHeadline(popupSize, param.Title, out height);
		popupHead.transform.parent = popupRoot.transform;
		popupHead.transform.localPosition = new Vector3(0, -currentHeight - height * 0.5f, -1);

		currentHeight += height + border;

		/* Price tag */
		float priceHeight = 0;
		// The height comes back through the out parameter: 0.2 for one price, 0.35 for two, and 0
		// when it logs an error.
		GameObject priceTag = popup.CreatePriceTag(param.Prices, out priceHeight);
		priceTag.transform.parent = popupRoot.transform;

		GameObject buttons = popup.GetButtons(popupSize, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, bgBorder);
		buttons.transform.parent = popupRoot.transform;
		height = 0.25f;
		// The row height is max(0.25, priceHeight). One price keeps 0.25, while two prices make
		// the row and the background 0.1 taller.
		buttons.transform.localPosition = new Vector3(0, -currentHeight - Mathf.Max(height, priceHeight)*0.5f, -1.1f);

		currentHeight += Mathf.Max(height, priceHeight) + border;

		ButtonInputHandler[] buttonHandlers = buttons.GetComponentsInChildren<ButtonInputHandler>();
		// Takes the first two button handlers found under the button root. With the buttons at
		// ±0.725, the tag lands at x 0. World equals root-local here because the root is still
		// unscaled at the origin.
		Vector3 buttonCenter = (buttonHandlers[0].transform.position + buttonHandlers[1].transform.position) * 0.5f;
		priceTag.transform.position = buttonCenter;

		currentHeight += border;

		GameObject background = popup.CreateBackground(new Vector2(popupSize.x, currentHeight), bgBorder);
		background.transform.parent = popupRoot.transform;
		background.transform.localPosition = new Vector3(-popupSize.x*0.5f , -currentHeight, 0);


		popupSize.y = currentHeight;

		popupRoot.transform.localScale = Vector3.one * ScreenData.densityScale;
		popupRoot.transform.localScale *= Config.GetAvailableScreenHeight(true);

		Popup.PlaceInMidOfScreen(popupRoot);

		popupHead.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);
		buttons.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);
		// The tag is parented to the root, so it needs the same shift as the buttons to stay
		// between them.
		priceTag.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);
		background.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);

		Transform[] transforms = popupRoot.GetComponentsInChildren<Transform>();
		foreach(Transform transform in transforms) {
			transform.gameObject.layer = uiLayer;
		}

		popup.backbuttonCallback += param.CallbackCancel;

		return popup;
	}

	/// <summary>
	/// Returns null with height 0 for a null array or a count other than 1 or 2, and logs this
	/// popup's name. Otherwise the background sprite is scaled to the chosen height. Example: a
	/// sprite 0.4 tall at height 0.2 gives scale 0.5. The tag is tilted 5 degrees about z, and
	/// materials and fonts are looked up per currency through ResourceDisplay.
	/// </summary>
	protected GameObject CreatePriceTag(ShopItem.CurrencyPrices [] prices, out float height) {
		height = 0;
		if(prices == null) {
			Debug.LogError("No prices submitted to popup: " + this.name);
			return null;
		}
		else if(prices.Length <=0 || prices.Length >= 3) {
			Debug.LogError(prices.Length + " prices can't be displayed in popup: " + this.name + ". The amount of different prices has to be 1 or 2.");
			return null;
		}

		GameObject priceobject = null;
		if(prices.Length == 1) {
			Material stretchBoxMaterial = GlobalGameObjects.PopupProvider.materialStretchbox;
			Material priceMat = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[0].resource).priceMaterial;
			CCFont font = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[0].resource).priceFont;
			Sprite priceTagBackgroundBox = GlobalGameObjects.ShopHud.priceTagBackgroundBoxSmall;
			Sprite priceTagBackgroundForegroundBox = GlobalGameObjects.ShopHud.priceTagBackgroundBoxSmallForeground;

			height = 0.2f;
			Vector3 scale = Vector3.one * (height / priceTagBackgroundBox.bounds.size.y);

			priceobject = ShopHudItem.CreatePriceTagSingle(prices[0], scale, Quaternion.Euler(0, 0, 5), transform, stretchBoxMaterial, priceMat, font, priceTagBackgroundBox, priceTagBackgroundForegroundBox);
		}
		else {
			// Two prices use the big background with separate upper and lower foreground sprites,
			// and one material and one font per price.
			Material stretchBoxMaterial = GlobalGameObjects.PopupProvider.materialStretchbox;
			Material priceMat1 = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[0].resource).priceMaterial;
			Material priceMat2 = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[1].resource).priceMaterial;
			CCFont font1 = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[0].resource).priceFont;
			CCFont font2 = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[1].resource).priceFont;
			Sprite priceTagBackgroundBox = GlobalGameObjects.ShopHud.priceTagBackgroundBoxBig;
			Sprite priceTagBackgroundForegroundUpperBox = GlobalGameObjects.ShopHud.priceTagBackgroundBoxBigForegroundUpper;
			Sprite priceTagBackgroundForegroundLowerBox = GlobalGameObjects.ShopHud.priceTagBackgroundBoxBigForegroundLower;

			height = 0.35f;
			Vector3 scale = Vector3.one * (height / priceTagBackgroundBox.bounds.size.y);

			priceobject = ShopHudItem.CreatePriceTagDouble(prices, scale, Quaternion.Euler(0, 0, 5), transform, stretchBoxMaterial, priceMat1, priceMat2, font1, font2, priceTagBackgroundBox, priceTagBackgroundForegroundUpperBox, priceTagBackgroundForegroundLowerBox);
		}
		return priceobject;
	}

}
