/*
 * Extends the price popup with a localized description between the headline and the button row.
 * Create builds the headline, then the description, whose rendered height decides how far the
 * button row moves down. It then adds the price tag and buttons as the parent does. The
 * description also takes the final half-height shift. CreateDescription looks the text up through
 * galrerel.Language.Get and fits it into a fixed box.
 */
using UnityEngine;
using galrerel;

public class PopupYesNoPriceText : PopupYesNoPrice {

	public PopupYesNoPriceText() { }

	public static Popup Create(PopupQueue.PopupYesNoPriceTextParameters param)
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
		PopupYesNoPriceText popup = popupRoot.AddComponent<PopupYesNoPriceText>();
		popup.mPauseGame = param.ShouldPause;

		/* Headline */
		float height = 0;
		GameObject popupHead = Popup.CreateHeadline(popupSize, param.Title, out height);
		popupHead.transform.parent = popupRoot.transform;
		popupHead.transform.localPosition = new Vector3(0, -currentHeight - height * 0.5f, -1);

		currentHeight += height + border;

		/* Text */
		GameObject text = popup.CreateDescription(popupSize, param.Text);
		text.transform.parent = popupRoot.transform;
		// The height is measured while the root is unscaled at the origin, so it is in layout
		// units.
		height = text.GetComponentInChildren<Renderer>().bounds.size.y;
		text.transform.localPosition = new Vector3(0, -currentHeight - height * 0.5f, -1);

		currentHeight += height + border;

		/* Price tag */
		float priceHeight = 0;
		GameObject priceTag = popup.CreatePriceTag(param.Prices, out priceHeight);
		priceTag.transform.parent = popupRoot.transform;

		GameObject buttons = popup.GetButtons(popupSize, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, bgBorder);
		buttons.transform.parent = popupRoot.transform;
		height = 0.25f;
		buttons.transform.localPosition = new Vector3(0, -currentHeight - Mathf.Max(height, priceHeight)*0.5f, -1.1f);

		// Example: a headline of 0.1, text of 0.2 and two prices take currentHeight 0.06 → 0.22 →
		// 0.48 → 0.89, then 0.95 after the bottom border.
		currentHeight += Mathf.Max(height, priceHeight) + border;

		ButtonInputHandler[] buttonHandlers = buttons.GetComponentsInChildren<ButtonInputHandler>();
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
		text.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);
		buttons.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);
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
	/// text is a key passed to galrerel.Language.Get, and a LocalizedCCText component is added
	/// alongside. The material and font both come from the challenge-description material. The box
	/// is fitted to 85% of the popup width and 0.23 high.
	/// </summary>
	protected GameObject CreateDescription(Vector2 size, string text) {
		GameObject gameObject = new GameObject("Text");
		CCText ccText = gameObject.AddComponent<CCText>();

		gameObject.AddComponent<LocalizedCCText>();

		ccText.Text = galrerel.Language.Get(text);
		ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		ccText.Alignment = CCText.AlignmentMode.Center;
		ccText.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.PopupProvider.materialChallengeDescription;
		ccText.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialChallengeDescription);
		ccText.Color = Color.white;

		FitTextBoxInSpace(ccText, size.x * 0.85f, 0.23f, FONT_SIZE_TEXT);

		ccText.gameObject.transform.localPosition = new Vector3(0, 0, -1);

		return ccText.gameObject;
	}
}
