/*
 * Builds a modal info popup: a framed background with a headline and a corner close button, a
 * privacy-policy button, and a scrolling text area with its own scrollbar. Create assembles these
 * parts, then centers and scales the root object. The live popup, its scroll module, the text
 * carrier, the density scale and the main-menu flag are static fields that each Create call
 * overwrites. The helper methods read them, so Create has to set them before it builds the text
 * box. Closing runs the caller's close callback and removes the object, and the scrollbar moves
 * the text back through ForceScroll.
 */
using System;
using UnityEngine;

public class PopupInfo : Popup {
	
	private static bool isMainmenu = false;

	private Action mCloseCallback;
	
	public static Popup Create(PopupQueue.PopupInfoParameters param) {

		if (param.ShouldPause) {
			// Time is stopped before any object is built, and the same flag is stored on the popup
			// as mPauseGame.
			StopTimeScale();
		}

		//Position
		Vector3 screenPosition = (param.Target != null) ? param.Target.transform.position
			: GlobalGameObjects.UICamera.ViewportToWorldPoint (new Vector3 (0.5f, 0.5f, 0));

		//Size
		Vector2 size = new Vector2 (2.6f, 2.0f);
		float border = size.y * 0.09f;

		// Both statics must be set here because CreateTextBox, called later, reads them to size
		// the scroll length and to build the scrollbar text.
		densityScale = ScreenData.densityScale;
		isMainmenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		// In the main menu only the density scale applies; elsewhere it is also multiplied by the
		// available screen height, the same factor CreateTextBox applies to the scroll length.
		var scaling = isMainmenu
			? densityScale
			: Config.GetAvailableScreenHeight(true) * densityScale;
		// worldHeight is the world-space y of the screen's top-right corner divided by 15.75; it
		// drives the close button size, the frame border and the text box border.
		var worldHeight = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).y / 15.75f;

		//Layer
		int layer = LayerMask.NameToLayer("UI");

		//Background with Headline
		GameObject popupObject = CreateBackgroundWithHeadline (size, param.Headline, worldHeight, border);
		popupObject.layer = layer;

		// mPopup must be assigned before CreateTextBox runs, because CreateScrollbar binds the
		// scrollbar to mPopup.ForceScroll.
		mPopup = popupObject.AddComponent<PopupInfo> ();
		mPopup.screenPosition = screenPosition;
		mPopup.mPauseGame = param.ShouldPause;
		mPopup.mBlockInputs = true;

		// The caller's close callback joins the cancel callback that ClosePopup invokes, so it
		// also runs when the close button is used.
		mPopup.mCancelCallback += param.CallbackClose;

		#region Close button
		float buttonSize = worldHeight / 4.0f;
		GameObject closeButton = Popup.CreateCloseButton (PopupConfiguration.CloseButtonYellow (), mPopup.ClosePopup, mPopup.transform);
		// The button is inset by a sixth of worldHeight from (size.x, size.y), the frame's
		// top-right corner in local space.
		closeButton.transform.localPosition = new Vector3 (size.x - worldHeight / 6.0f, size.y - worldHeight / 6.0f, -0.05f);
		closeButton.transform.localScale = Vector3.one * buttonSize;
		#endregion

		#region Priacy Policy Button
		var buttonHeight = 0.175f;
		GameObject privacyPolicyButton = CreateTextButton (new Vector2 (Popup.DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON, buttonHeight));
		privacyPolicyButton.transform.parent = popupObject.transform;
		// Centered at half the frame width, a third of worldHeight above the frame bottom, and
		// pulled forward to z -1.
		privacyPolicyButton.transform.localPosition = new Vector3 (0.5f * size.x, worldHeight * 0.333f, -1f);
		#endregion

		#region Position in center of screen
		Vector3 localPopupPosition = Vector3.zero;
		if (isMainmenu) {
			localPopupPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint (new Vector3 (Screen.width * 0.5f, Screen.height * 0.5f, 1f));
		} else {
			// Outside the main menu the ad height is subtracted before halving, so the popup
			// centers within the screen height that remains after the ad.
			localPopupPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint (new Vector3 (Screen.width * 0.5f, (Screen.height - Config.GetAdHeight (true)) * 0.5f, 1f));
		}
		// Shifting by half the scaled size puts the frame's center, not its corner, on the target
		// point; for size 2.6 x 2.0 and scaling 1 that is 1.3 left and 1.0 down.
		localPopupPosition.x -= size.x * 0.5f * scaling;
		localPopupPosition.y -= size.y * 0.5f * scaling;
		popupObject.transform.position = localPopupPosition;
		#endregion

		//Scrolling text area inside the white back
		CreateTextBox (popupObject, new Vector2 (size.x, size.y - 0.2f), worldHeight, param.Text);
		// Scale is applied after the text box is built; CreateTextBox therefore multiplies its
		// scroll length by the same factor itself.
		popupObject.transform.localScale = Vector3.one * scaling;

		// All descendants, including those the helpers created, are moved to the UI layer.
		Transform[] popupTransforms = popupObject.GetComponentsInChildren<Transform> ();
		foreach (Transform t in popupTransforms) {
			t.gameObject.layer = layer;
		}
		// The default scroll position comes from the text carrier's world position after scaling,
		// with z forced to -1.6.
		mScrollModule.SetDefaultPosition (new Vector3 (textCarrier.transform.position.x, textCarrier.transform.position.y, -1.6f));

		GoogleAnalyticsHandler.LogView("INFO_POPUP");
		return mPopup;
	}

	/// <summary>
	/// Builds the frame from a headline, a back and a tinted front stretch box of the same size,
	/// and a small tinted box in the top-right corner; the distinct z offsets (0, -0.02, -0.01,
	/// -0.075) keep the layers apart.
	/// </summary>
	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset) {
		GameObject a = new GameObject("Popup_Info");
		Vector2 headlineSize = PopupConfiguration.InfoHeadlineSize();

		GameObject aHeadlineRoot = Popup.CreateHeadline(headlineSize, headline, PopupConfiguration.InfoIcon(), new Vector4(206, 194, 0, 255) / 255, FONT_SIZE_TEXT);
		aHeadlineRoot.transform.parent = a.transform;
		// The headline is centered horizontally, with its top sitting just below the frame top.
		aHeadlineRoot.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);
		aHeadlineRoot.layer = a.gameObject.layer;

		StretchBox sb = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial());
		sb.gameObject.transform.parent = a.transform;
		sb.gameObject.layer = a.gameObject.layer;

		StretchBox aBackgroundFront = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial());
		aBackgroundFront.gameObject.transform.parent = a.transform;
		aBackgroundFront.gameObject.transform.localPosition = new Vector3(0, 0, -0.02f);
		aBackgroundFront.gameObject.layer = a.gameObject.layer;
		aBackgroundFront.SetColor( new Color(240 / 255.0f, 238 / 255.0f, 190 / 255.0f, 1));

		StretchBox closeStretchBox = new StretchBox(border / 3, border / 3, border / 3, PopupConfiguration.CloseStretchBox(), PopupConfiguration.PopupBackgroundMaterial());
		closeStretchBox.gameObject.transform.parent = a.transform;
		closeStretchBox.gameObject.transform.localPosition = new Vector3(size.x - border / 3, size.y - border / 3, -0.01f);
		closeStretchBox.gameObject.layer = a.gameObject.layer;
		closeStretchBox.SetColor(new Vector4(206, 194, 0, 255) / 255);
		
		return a;
	}

	/// <summary>
	/// textCarrier and mScrollModule are set by CreateTextBox and later read by Create, ForceScroll
	/// and ClosePopup, so they hold only the most recently built popup.
	/// </summary>
	private static GameObject textCarrier;
	private static ScrollAreaModule mScrollModule;
	
	/// <summary>
	/// Builds the scroll area: a tinted stretch box with a collider and an input handler, the
	/// wrapped text above it, and a scrollbar to its right. It then initializes the scroll module
	/// with the length by which the text overflows the box.
	/// </summary>
	private static GameObject CreateTextBox(GameObject parent, Vector2 size, float border, string text) {

		float headlinePaddingFactor = 0.15f;

		GameObject textBox = new GameObject("TextBox");
		textBox.transform.parent = parent.transform;
		textBox.transform.localPosition = Vector3.zero;

		StretchBox sb = new StretchBox(size.x * 0.8f, size.y * 0.65f, border * FONT_SIZE_TEXT, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		shaderBackground = sb.gameObject.transform;
		shaderBackground.parent = textBox.transform;
		// The x offset is FONT_SIZE_TEXT times the width, the same constant used for the border; y
		// is 13% of the height plus the fixed 0.15 padding.
		sb.gameObject.transform.localPosition = new Vector3(FONT_SIZE_TEXT * size.x, size.y * 0.13f + headlinePaddingFactor, -0.05f);
		sb.SetColor(new Color(254 / 255f, 254 / 255f, 218 / 255f));
		sb.gameObject.AddComponent<BoxCollider>();
		
		ModularInputHandler mih = sb.gameObject.AddComponent<ModularInputHandler>();
		mScrollModule = sb.gameObject.AddComponent<ScrollAreaModule>();
		textCarrier = CreateScrollbarText(sb, border * 0.05f, text, isMainmenu, mih, PopupConfiguration.InfoText());
		textCarrier.transform.parent = textBox.transform;
		// The text starts at the box's top-left edge, since adding sb.height reaches the top, and
		// is inset by 5% of the border.
		textCarrier.transform.localPosition = new Vector3(sb.gameObject.transform.localPosition.x + border * 0.05f, sb.gameObject.transform.localPosition.y + sb.height - border * 0.05f, -0.1f);
		//Text field has to be recalculated
		var ccText = textCarrier.GetComponentInChildren<CCText>();
		// Turning wrap off and then on makes the text lay out again, so the mesh bounds measured
		// below reflect the wrapped text.
		ccText.WordWrap = false;
		ccText.WordWrap = true;
		ccText.mesh.RecalculateBounds();
		
		float maxHeight = 0f;
		// The tallest child renderer gives the height of the laid-out text.
		for (int i = 0; i < textCarrier.transform.childCount; i++) {
			maxHeight = Mathf.Max(maxHeight, textCarrier.transform.GetChild(i).GetComponent<MeshRenderer>().bounds.size.y);
		}
		// The scroll length is the amount by which the text is taller than the box, plus the box
		// border converted into renderer units by the ratio of rendered to layout height. It is
		// then scaled like the popup root, so it stays in step after Create scales the popup.
		float textLength = (maxHeight - sb.gameObject.transform.GetComponent<MeshRenderer>().bounds.size.y + border * FONT_SIZE_TEXT * (sb.gameObject.transform.GetComponent<MeshRenderer>().bounds.size.y / sb.height)) * densityScale * (!isMainmenu ? Config.GetAvailableScreenHeight(true) : 1f);
		// The scrollbar is 0.06 wide and 65% of the height, the same fraction used for the box.
		GameObject scrollbarCarrier = CreateScrollbar(new Vector2(0.06f, 0.65f * size.y), textLength, border * 0.03f);
		scrollbarCarrier.transform.parent = textBox.transform;
		scrollbarCarrier.transform.localPosition = new Vector3(sb.gameObject.transform.localPosition.x + sb.width + 0.05f * border - 0.03f, sb.gameObject.transform.localPosition.y, -0.1f);
		
		mScrollModule.Init(textCarrier.transform, ScrollAreaModule.ScrollDirection.kScrollVertical, 0.5f, textLength, scrollbarCarrier);
		// The module starts paused, and ClosePopup pauses it again on close.
		mScrollModule.PauseUpdate(true);
		return textBox;
	}

	/// <summary>
	/// The root sits at the button's center, and the back and front boxes are offset by half the
	/// size so they center on it. Both boxes share one new copy of the background material.
	/// </summary>
	private static GameObject CreateTextButton(Vector2 buttonSize) {

		var material = new Material(PopupConfiguration.PopupBackgroundMaterial());
		
		GameObject buttonObject = new GameObject("Button");
		buttonObject.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, 0);
		StretchBox aButtonBack = new StretchBox(buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonBack(), material);
		aButtonBack.gameObject.transform.parent = buttonObject.transform;
		aButtonBack.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, 0);
		StretchBox aButtonFront = new StretchBox(buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonFront(), material);
		aButtonFront.gameObject.transform.parent = buttonObject.transform;
		aButtonFront.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.05f);
		aButtonFront.SetColor(new Color(197 / 255f, 210 / 255f, 255 / 255f));

		GameObject textBox = new GameObject("Label");
		textBox.transform.parent = aButtonFront.gameObject.transform;
		textBox.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, -0.1f);
		string textName = galrerel.Language.Get("T_INFO_PRIVACY_POLICY");
		var aLabelText = Helper.CreateText( textBox, PopupConfiguration.PrivacyPolicyTextMaterial(), textName );
		// The localized label is shrunk to fit 75% of the button's width and height.
		FitTextBoxInSpace(aLabelText, buttonSize.x * 0.75f, buttonSize.y * 0.75f, 1);
		Helper.CreateTextShadow( textBox, PopupConfiguration.TextShadowSmall(), new Vector2(0, -0.01f), 0f, null);
		
		BoxCollider bc = buttonObject.AddComponent<BoxCollider>();
		// The collider matches the button size and sits 0.2 in front of the root.
		bc.size = new Vector3(buttonSize.x, buttonSize.y, 0.2f);
		bc.center = new Vector3(0, 0, -0.2f);
		
		ModularInputHandler mih = buttonObject.AddComponent<ModularInputHandler>();
		// This is the same priority value that CreateScrollbar passes to the scrollbar.
		mih.SetPriority(12000f);
		
		ButtonInputHandler button = buttonObject.AddComponent<ButtonInputHandler>();
		// Releasing the button calls ShowPrivacyPolicy, which opens a fixed URL.
		button.OnInputEnd += ShowPrivacyPolicy;
		return buttonObject;
	}
	
	private static void ShowPrivacyPolicy() {
		galrerel.Framework.OpenURL("http://play.games-portal.example/privacy");
	}
	
	/// <summary>
	/// mPopup must already be set, because the scrollbar's callback is mPopup.ForceScroll and
	/// dragging it moves the shared scroll module.
	/// </summary>
	public static GameObject CreateScrollbar(Vector2 size, float textLength, float border) {
		//Scrollbar control stuff
		GameObject scrollbarCarrier = new GameObject("Scrollbar");
		Scrollbar s = scrollbarCarrier.AddComponent<Scrollbar>();
		
		Vector4 scrollbarBackColor = new Vector4(196 / 255.0f, 196 / 255.0f, 143 / 255.0f, 1);
		Vector4 scrollbarFrontColor = new Vector4(1, 1, 1, 1);
		
		s.Init(size, textLength, 12000, border, PopupConfiguration.StatisticsScrollbarBack(), scrollbarBackColor, PopupConfiguration.StatisticsScollbarFront(), scrollbarFrontColor, PopupConfiguration.SettingsProgressbarMaterial(), mPopup.ForceScroll);
		
		return scrollbarCarrier;
	}
	
	void Update() {
		// Each frame the popup's world-to-local matrix is written into the shared info text
		// material's _Matrix property, so the shader follows the popup's position and scale.
		PopupConfiguration.InfoText().SetMatrix("_Matrix", transform.worldToLocalMatrix);
	}
	
	public void ForceScroll(float value) {
		// This forwards to the static module, so it acts on the most recently built popup.
		mScrollModule.ForcePosition(value);
	}
	
	protected override Vector3 GetPositionForRootObject() {
		return screenPosition;
	}
	
	public override void ClosePopup() {
		// Nothing happens while CanProcessInputs is false; otherwise scrolling is paused, the
		// cancel callbacks run and the object is removed.
		if (CanProcessInputs()) {
			mScrollModule.PauseUpdate(true);
			if (mCancelCallback != null) {
				mCancelCallback();
			}
			RemovePopup(gameObject);
		}
	}

	protected override PopupInputhandler AddPopupInputhandler() {
		// An existing InfoInputHandler is reused so that repeated calls do not add a second
		// component.
		PopupInputhandler popupHandler = GetComponent<InfoInputHandler>();
		if (popupHandler == null) {
			popupHandler = gameObject.AddComponent<InfoInputHandler>();
		}
		mInputHandler = popupHandler;
		return mInputHandler;
	}

	private PopupInputhandler mInputHandler;
	private Vector3 screenPosition;
	private static PopupInfo mPopup;
	private Vector2 mSize;
	private static float densityScale;
	private static Transform shaderBackground;
	protected Vector3 mScreenOffset = Vector3.zero;
	
}
