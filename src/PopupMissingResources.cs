/*
 * Builds a priced confirm-or-cancel popup that lists the missing resources as icon-and-amount
 * pairs. Create stacks the headline, resource row, description and buttons from the top down while
 * keeping a running height. It puts the price tag between the buttons and sizes the background to
 * the final height. It then scales and centers the root and shifts every part up by half that
 * height. The cancel callback also acts as the back-button action.
 */
using UnityEngine;
using Language = galrerel.Language;

public class PopupMissingResources : PopupYesNoPriceText {

	#region private methods

	/// <summary>
	/// For each resource, the icon is scaled to 1.4 times the box height, and the amount text is
	/// fitted into a quarter of the width and 90% of the height.
	/// </summary>
	private GameObject CreateMissingResourcesBox(Vector2 size, ShopItem.CurrencyPrices[] missingResources) {
		GameObject missingResourcesBox = new GameObject("MissingResources");

		var background = new StretchBox(size.x, size.y, 0.25f, PopupConfiguration.ChallengeRewardBackground(),
		                                PopupConfiguration.PopupBackgroundMaterial (), true);
		background.gameObject.transform.parent = missingResourcesBox.transform;

		for (int i = 0; i < missingResources.Length; i++) {
			//add resource graphics
			ResourceDisplay.ResourceGraphics gfx = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(missingResources[i].resource);
			GameObject iconRoot = new GameObject ("ResourceRoot_" + missingResources [i].resource);
			iconRoot.transform.parent = missingResourcesBox.transform;

			SpriteRenderer iconSprite = iconRoot.AddComponent<SpriteRenderer>();
			iconSprite.sprite = gfx.IconWithshadow;
			float padding = 0.02f;

			iconRoot.transform.localScale = Vector3.one * (size.y/iconSprite.bounds.size.y) * 1.4f;

			//add amount text
			GameObject textContainer = new GameObject("ResourceAmount_" + missingResources [i].resource);
			var amountText = textContainer.AddComponent<CCText>();
			amountText.transform.parent = missingResourcesBox.transform;

			amountText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
			amountText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

			SetUpTextBox(amountText, missingResources[i].amount.ToString(), GlobalGameObjects.PopupProvider.materialChallengeReward);
			amountText.Font = GlobalGameObjects.PopupProvider.fontChallengeReward;
			Vector2 textSize = new Vector2( size.x * 0.25f, size.y * 0.9f);
			FitTextBoxInSpace(amountText, textSize.x, textSize.y, 0.15f);

			float iconWidth = iconSprite.bounds.size.x;
			float textWidth = amountText.GetComponent<Renderer>().bounds.size.x;
			float xFactor = 0f;
			// With one resource the pair is centered at 0.5 of the width; otherwise the first sits
			// at 0.25 and every later one at 0.75. For a 1.0-wide box that gives slot centers at
			// 0.25 and 0.75.
			if (missingResources.Length == 1) {
				xFactor = 0.5f;
			} else if (i == 0) {
				xFactor = 0.25f;
			} else {
				xFactor = 0.75f;
			}
			// The icon moves right and the text left, each by half the other's width plus the
			// padding, so the pair straddles the slot center; iconWidth is read after scaling.
			iconRoot.transform.localPosition = new Vector3( size.x * xFactor + (textWidth + padding) * 0.5f, size.y * 0.5f, -0.05f);
			amountText.gameObject.transform.localPosition = new Vector3( size.x * xFactor - (iconWidth + padding) * 0.5f, size.y * 0.5f + 0.015f, -0.05f);
		}


		return missingResourcesBox;
	}

	#endregion

	#region public methods

	public static Popup Create(PopupQueue.PopupMissingResourcesParameters param) {
		if (param.ShouldPause) {
			StopTimeScale();
		}

		//Size
		Vector2 size = DEFAULT_SIZE;

		//Layer
		int layer = LayerMask.NameToLayer("UI");

		// height is the running distance down from the root. Each part is placed at -height minus
		// half its own height, and height then grows by that part's height plus padding.
		float border = 0.06f; //0.06f = y-position of first element
		float height = border;

		float padding = 0.06f;
		float backgroundOpacity = 0.4f;

		GameObject popupObject = new GameObject("PopupRoot");

		var p = popupObject.AddComponent<PopupMissingResources>();
		p.mPauseGame = param.ShouldPause;

		#region headline
		float headlineHeight = 0f;
		GameObject headline = CreateHeadline (size, param.Title, out headlineHeight);
		headline.transform.parent = popupObject.transform;
		headline.transform.localPosition = new Vector3( 0, - height - headlineHeight * 0.5f, -1);

		// The gap below the headline is the padding times DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON,
		// not plain padding.
		height += headlineHeight + padding * DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON;
		#endregion

		#region missing resources
		float missingResourcesHeight = 0.15f;
		GameObject missingResourcesBox = p.CreateMissingResourcesBox (new Vector2( size.x * 0.5f, missingResourcesHeight), param.MissingResources);
		missingResourcesBox.transform.parent = popupObject.transform;
		// The box is half the popup width, and placing it at -size.x/4 centers it horizontally.
		missingResourcesBox.transform.localPosition = new Vector3( - size.x * 0.25f, - height - missingResourcesHeight, -0.1f);

		height += missingResourcesHeight + padding;
		#endregion

		#region text box
		GameObject textBox = p.CreateDescription (size, param.Text);
		textBox.transform.parent = popupObject.transform;
		// headlineHeight is reused to hold the description's rendered height.
		headlineHeight = textBox.GetComponentInChildren<Renderer>().bounds.size.y;
		textBox.transform.localPosition = new Vector3 ( 0, - height - headlineHeight * 0.5f, -1);

		height += headlineHeight + padding;
		#endregion

		#region prices texttag
		float priceBoxHeight = 0f;
		GameObject priceBox = p.CreatePriceTag (param.Prices, out priceBoxHeight);
		priceBox.transform.parent = popupObject.transform;
		#endregion

		#region priced buttons
		float buttonHeight = 0.25f;
		GameObject yesNoButtons = p.GetButtons(size, buttonHeight,
		                                       param.CallbackCancel,
		                                       param.CallbackConfirm,
		                                       param.ShouldPause, backgroundOpacity);
		yesNoButtons.transform.parent = popupObject.transform;

		headlineHeight = buttonHeight;
		// The row takes whichever is taller, the buttons or the price tag.
		yesNoButtons.transform.localPosition = new Vector3( 0, - height - Mathf.Max(headlineHeight, priceBoxHeight) * 0.5f, -1.1f);

		height += Mathf.Max(headlineHeight, priceBoxHeight) + padding;
		#endregion

		#region place pricetag under buttons
		var buttons = yesNoButtons.GetComponentsInChildren<ButtonInputHandler>();
		// At least two ButtonInputHandlers are expected, and the price tag is placed at the
		// midpoint of the first two.
		var buttonCenter = (buttons[0].transform.position + buttons[1].transform.position) * 0.5f;
		priceBox.transform.position = buttonCenter;
		height += padding;
		#endregion

		#region background
		GameObject background = p.CreateBackground (new Vector2( size.x, height), backgroundOpacity);
		background.transform.parent = popupObject.transform;
		// The background's top edge sits at the root origin and extends down by the full height.
		background.transform.localPosition = new Vector3( - size.x * 0.5f, - height, 0);
		size.y = height;
		#endregion

		//Scale
		popupObject.transform.localScale = Vector3.one * ScreenData.densityScale;
		popupObject.transform.localScale *= Config.GetAvailableScreenHeight(true);

		PlaceInMidOfScreen (popupObject, true);

		// After centering, every part moves up by half the total height, so the content centers on
		// the root; with a height of 1.2 the shift is 0.6 and the background spans -0.6 to 0.6.
		var offset = new Vector3 (0, height * 0.5f, 0);
		headline.transform.localPosition += offset;
		textBox.transform.localPosition += offset;
		missingResourcesBox.transform.localPosition += offset;
		yesNoButtons.transform.localPosition += offset;
		priceBox.transform.localPosition += offset;
		background.transform.localPosition += offset;

		//Set proper layer for buttons to be well visible
		Transform[] popupTransforms = popupObject.GetComponentsInChildren<Transform> ();
		foreach (Transform t in popupTransforms) {
			t.gameObject.layer = layer;
		}

		// The back button triggers the same cancel callback as the cancel button.
		p.backbuttonCallback += param.CallbackCancel;

		GoogleAnalyticsHandler.LogView("NOT_ENOUGH_RESOURCES_POPUP");
		return p;
	}
	
	#endregion
}
