/*
 * Builds the notification-settings popup, where the player switches notifications on or off.
 * Create can pause time and records in a static flag whether the game is in the menu state. It
 * then builds a framed background with a headline and close box, a toggle row with on and off
 * labels, and a description text. Finally it centres and scales the root according to that flag.
 * The toggle calls ToggleSwitch, which writes Config.AllowNotifications and swaps the sprite and
 * label materials. ClosePopup reopens the settings menu using the same static flag, so the most
 * recent Create decides where every instance returns.
 */
using System;
using UnityEngine;

public class PopupNotifications : Popup
{
	public static Popup Create(PopupQueue.PopupNotificationsParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		// Layout is in local units of a 2 by 1.35 box whose origin is its lower-left corner; child
		// positions below are fractions of this size, and the whole root is scaled once at the
		// end.
		Vector2 popupSize = new Vector2(2f, 1.35f);
		float headlineOffset = popupSize.y * 0.09f;
		float densityScale = ScreenData.densityScale;
		// Kept in a static field so ClosePopup can tell the settings menu which context to reopen;
		// a later Create overwrites it for every open instance.
		PopupNotifications.isMainmenu = (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu);
		// In the menu only the density scale applies; in game it is also multiplied by the
		// available screen height, e.g. density 1 and available height 0.9 give a scale of 0.9.
		float rootScale = PopupNotifications.isMainmenu ? densityScale : (Config.GetAvailableScreenHeight(true) * densityScale);
		// The border follows the UI camera's view: it is the world y of the top-right screen
		// corner divided by 15.75, so a top y of 5 gives about 0.317.
		float border = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width, (float)Screen.height, 0f)).y / 15.75f;
		int layer = LayerMask.NameToLayer("UI");
		string headline = param.Headline;
		GameObject root = PopupNotifications.CreateBackgroundWithHeadline(popupSize, headline, border, headlineOffset);
		root.layer = layer;
		PopupNotifications popupNotifications = root.AddComponent<PopupNotifications>();
		// The target's world position captured here is what GetPositionForRootObject later
		// returns.
		popupNotifications.screenPosition = param.Target.transform.position;
		popupNotifications.mPauseGame = param.ShouldPause;
		popupNotifications.mBlockInputs = true;
		// Delegate.Combine appends the close callback to any existing back-button callback instead
		// of replacing it; a null CallbackClose leaves it unchanged.
		popupNotifications.backbuttonCallback = (System.Action)Delegate.Combine(popupNotifications.backbuttonCallback, param.CallbackClose);
		float closeButtonScale = border / 4f;
		GameObject closeButton = Popup.CreateCloseButton(PopupConfiguration.CloseButtonOrange(), new ButtonInputHandler.InputEndDelegate(popupNotifications.ClosePopup), popupNotifications.transform);
		// Sits border/6 in from the top-right corner, over the small close box that
		// CreateBackgroundWithHeadline places there at z -0.01.
		closeButton.transform.localPosition = new Vector3(popupSize.x - border / 6f, popupSize.y - border / 6f, -0.05f);
		closeButton.transform.localScale = Vector3.one * closeButtonScale;
		Vector2 toggleBoxSize = new Vector2(popupSize.x * 0.8f, popupSize.y * 0.225f);
		// CreateToggleBox also fills mToggle, textBoxOn and textBoxOff on this instance, so it
		// must run after the component has been added.
		GameObject toggleBox = PopupNotifications.CreateToggleBox(toggleBoxSize, Popup.FONT_SIZE_TEXT, popupNotifications);
		toggleBox.transform.parent = root.transform;
		// Horizontally the 1.6-wide box is centred with 0.2 on each side; vertically its bottom
		// sits at 55% of the leftover height, (1.35 - 0.30375) * 0.55, about 0.575.
		toggleBox.transform.localPosition = new Vector3((popupSize.x - toggleBoxSize.x) * 0.5f, (popupSize.y - toggleBoxSize.y) * 0.55f, -0.1f);
		GameObject description = new GameObject("TextDescription");
		CCText ccText = description.AddComponent<CCText>();
		ccText.transform.parent = root.transform;
		ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		string textID = "T_NOTIFICATION_DESC";
		string text = galrerel.Language.Get(textID);
		Popup.SetUpTextBox(ccText, text, PopupConfiguration.NotificationTextDescription());
		Vector2 size = new Vector2(popupSize.x * 0.8f, popupSize.y * 0.2f);
		// The description must fit in 80% of the width by 20% of the height, 1.6 by 0.27 units.
		Popup.FitTextBoxInSpace(ccText, size.x, size.y, Popup.FONT_SIZE_TEXT);
		ccText.LineHeight = 1.075f;
		ccText.gameObject.transform.localPosition = new Vector3(popupSize.x * 0.5f, popupSize.y * 0.27f, -0.075f);
		Vector3 a = Vector3.zero;
		if (PopupNotifications.isMainmenu)
		{
			a = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 1f));
		}
		else
		{
			// In game the ad height is taken off the screen height first, so the popup centres on
			// the span from the screen bottom up to Screen.height minus the ad height.
			a = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, ((float)Screen.height - Config.GetAdHeight(true)) * 0.5f, 1f));
		}
		// The root's origin is its lower-left corner, so half the scaled size is subtracted to
		// centre it; this needs rootScale to be the same factor applied to localScale below.
		a.x -= popupSize.x * 0.5f * rootScale;
		a.y -= popupSize.y * 0.5f * rootScale;
		root.transform.position = a;
		root.transform.localScale = Vector3.one * rootScale;
		// GetComponentsInChildren includes the root's own Transform, so this loop moves the root
		// and every object built above, including those from helpers, onto the UI layer.
		foreach (Transform transform in root.GetComponentsInChildren<Transform>())
		{
			transform.gameObject.layer = layer;
		}
		GoogleAnalyticsHandler.LogView("NOTIFICATION_POPUP");
		return popupNotifications;
	}

	/// <summary>
	/// Builds the unscaled root: a headline near the top edge, full-size back and tinted front
	/// stretch boxes, and a small tinted box in the top-right corner. The z offsets 0, -0.01, -0.02
	/// and -0.075 keep these layers apart.
	/// </summary>
	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
	{
		GameObject root = new GameObject("Popup_Notifications");
		Vector2 headlineSize = PopupConfiguration.NotificationsHeadlineSize();
		GameObject headlineObject = Popup.CreateHeadline(headlineSize, headline, PopupConfiguration.NotificationsIcon(), new Vector4(1f, 0.7058824f, 0f, 1f), Popup.FONT_SIZE_TEXT);
		headlineObject.transform.parent = root.transform;
		// The headline is centred horizontally, with its bottom headlineSize.y plus 15% of the
		// border below the top edge.
		headlineObject.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);
		// This copies the layer of a freshly created object; Create later sets every descendant to
		// the UI layer anyway.
		headlineObject.layer = root.gameObject.layer;
		StretchBox backBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		backBox.gameObject.transform.parent = root.transform;
		backBox.gameObject.layer = root.gameObject.layer;
		StretchBox frontBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
		frontBox.gameObject.transform.parent = root.transform;
		frontBox.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.02f);
		frontBox.gameObject.layer = root.gameObject.layer;
		frontBox.SetColor(new Color(0.9411765f, 0.93333334f, 0.74509805f, 1f));
		StretchBox closeBox = new StretchBox(border / 3f, border / 3f, border / 3f, PopupConfiguration.CloseStretchBox(), PopupConfiguration.PopupBackgroundMaterial(), false);
		closeBox.gameObject.transform.parent = root.transform;
		// The close box is border/3 square with its lower-left corner border/3 in from the
		// top-right, so it ends exactly at the popup's corner.
		closeBox.gameObject.transform.localPosition = new Vector3(size.x - border / 3f, size.y - border / 3f, -0.01f);
		closeBox.gameObject.layer = root.gameObject.layer;
		closeBox.SetColor(new Vector4(1f, 0.7058824f, 0f, 1f));
		return root;
	}

	/// <summary>
	/// Builds the toggle row and stores the toggle and both labels on the popup. Materials and
	/// sprite reflect Config.AllowNotifications at build time, and ToggleSwitch swaps them
	/// afterwards.
	/// </summary>
	private static GameObject CreateToggleBox(Vector2 size, float border, PopupNotifications popup)
	{
		GameObject root = new GameObject("ToggleBox");
		StretchBox stretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		GameObject background = stretchBox.gameObject;
		background.transform.parent = root.transform;
		Color color = new Color(0.99607843f, 0.99607843f, 0.85490197f, 1f);
		stretchBox.SetColor(color);
		Vector4 backColor = new Vector4(0.76862746f, 0.76862746f, 0.56078434f, 1f);
		Vector4 frontColor = new Vector4(0.43137255f, 0.62352943f, 0.7921569f, 1f);
		Vector4 thumbColor = new Vector4(1f, 1f, 1f, 1f);
		GameObject toggle = new GameObject("Toggle");
		popup.mToggle = toggle.AddComponent<Toggle>();
		Sprite toggleSprite = Config.AllowNotifications ? PopupConfiguration.NotificationsOn() : PopupConfiguration.NotificationsOff();
		// The toggle spans the middle 30% of the width and 50% of the height: lower-left at
		// (0.35w, 0.25h), size 0.3w by 0.5h. It starts in the current AllowNotifications state and
		// reports changes to ToggleSwitch.
		popup.mToggle.Init(new Vector2(size.x * 0.5f - size.x * 0.15f, size.y * 0.5f - size.y * 0.25f), new Vector2(size.x * 0.3f, size.y * 0.5f), 12000f, size.y * Popup.FONT_SIZE_TEXT, PopupConfiguration.SettingsProgressbarBackground(), backColor, PopupConfiguration.SettingsProgressbarBackground(), frontColor, PopupConfiguration.SettingsProgressbarThumb(), thumbColor, toggleSprite, Config.AllowNotifications, PopupConfiguration.SettingsProgressbarMaterial(), new Action<bool>(popup.ToggleSwitch));
		// The ToggleBox root is still at the world origin with unit scale here, so setting the
		// position before parenting gives the same local offset.
		toggle.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		toggle.transform.parent = root.transform;
		// The label of the inactive side gets the untoggled material: with notifications on, Off
		// is untoggled and On is toggled.
		Material offMaterial = Config.AllowNotifications ? PopupConfiguration.NotificationTextUntoggled() : PopupConfiguration.NotificationTextToggled();
		GameObject textOff = new GameObject("TextOff");
		popup.textBoxOff = textOff.AddComponent<CCText>();
		popup.textBoxOff.transform.parent = root.transform;
		popup.textBoxOff.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		popup.textBoxOff.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		string textID = galrerel.Language.Get("T_NOTIFICATION_OFF");
		popup.textBoxOff.Alignment = CCText.AlignmentMode.Right;
		popup.textBoxOff.Text = galrerel.Language.Get(textID);
		popup.textBoxOff.GetComponent<Renderer>().sharedMaterial = offMaterial;
		popup.textBoxOff.Font = BitmapManager.GetFont(offMaterial);
		popup.textBoxOff.Color = Color.white;
		Vector2 labelSize = new Vector2(size.x * 0.32f, size.y * 0.5f);
		Popup.FitTextBoxInSpace(popup.textBoxOff, labelSize.x, labelSize.y, Popup.FONT_SIZE_TEXT);
		popup.textBoxOff.LineHeight = 1.075f;
		Material onMaterial = Config.AllowNotifications ? PopupConfiguration.NotificationTextToggled() : PopupConfiguration.NotificationTextUntoggled();
		GameObject textOn = new GameObject("TextOn");
		popup.textBoxOn = textOn.AddComponent<CCText>();
		popup.textBoxOn.transform.parent = root.transform;
		popup.textBoxOn.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		popup.textBoxOn.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		textID = galrerel.Language.Get("T_NOTIFICATION_ON");
		popup.textBoxOn.Alignment = CCText.AlignmentMode.Left;
		popup.textBoxOn.Text = galrerel.Language.Get(textID);
		popup.textBoxOn.GetComponent<Renderer>().sharedMaterial = onMaterial;
		popup.textBoxOn.Font = BitmapManager.GetFont(onMaterial);
		popup.textBoxOn.Color = Color.white;
		// The On label is fitted into a third of the row height, while the Off label gets half;
		// the shared scale below evens them out.
		labelSize = new Vector2(size.x * 0.32f, size.y * 0.33f);
		Popup.FitTextBoxInSpace(popup.textBoxOn, labelSize.x, labelSize.y, Popup.FONT_SIZE_TEXT);
		popup.textBoxOn.LineHeight = 1.075f;
		// Both labels take the smaller of the two scales FitTextBoxInSpace left, so they show at
		// the same size; e.g. 0.12 and 0.1 both become 0.1.
		float d = Mathf.Min(textOn.transform.localScale.y, textOff.transform.localScale.y);
		textOn.transform.localScale = Vector3.one * d;
		textOff.transform.localScale = Vector3.one * d;
		// The right-anchored Off label ends at 32.5% of the width and the left-anchored On label
		// starts at 67.5%, just outside the toggle's 35% to 65% span. Each is lowered by half a
		// scaled line so one line centres on the row; LineHeight 1.075 at scale 0.1 lowers it by
		// about 0.054.
		textOff.transform.localPosition = new Vector3(size.x * 0.325f, size.y * 0.5f - 0.5f * popup.textBoxOff.LineHeight * d, -0.075f);
		textOn.transform.localPosition = new Vector3(size.x * 0.675f, size.y * 0.5f - 0.5f * popup.textBoxOn.LineHeight * d, -0.075f);
		return root;
	}

	protected override Vector3 GetPositionForRootObject()
	{
		// Returns the target position stored by Create, not a value derived from the screen.
		return this.screenPosition;
	}

	/// <summary>
	/// Builds a speech-bubble stretch box with centred text; the border is StretchBoxBorderSize
	/// times the width.
	/// </summary>
	protected static GameObject CreateBackgroundWithText(Vector2 size, string text, float borderDistance)
	{
		GameObject root = new GameObject("Popup_Notifications");
		float borderFraction = PopupConfiguration.StretchBoxBorderSize();
		float border = borderFraction * size.x;
		StretchBox stretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.EnvironmentTitleMaterial(), true);
		GameObject background = stretchBox.gameObject;
		background.transform.parent = root.transform;
		GameObject textboxCarrier = new GameObject("TextboxCarrier");
		CCText ccText = textboxCarrier.AddComponent<CCText>();
		ccText.transform.parent = root.transform;
		ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		Popup.SetUpTextBox(ccText, text, GlobalGameObjects.PopupProvider.materialText);
		ccText.LineHeight = 1f;
		Material speechBubbleMaterial = GlobalGameObjects.PopupProvider.materialSpeechBubble;
		// new Material copies the provider's speech-bubble material, so changes to this text's
		// material leave the shared one untouched.
		Material material = new Material(speechBubbleMaterial);
		ccText.GetComponent<Renderer>().material = material;
		Vector3 screenBottom = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
		Vector3 borderTop = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0f, borderFraction * size.x, 0f));
		Popup.FitTextBoxInSpace(ccText, size.x * 0.8f, 0.4f * size.y, 0.15f);
		// borderHeight is the world height of a screen span of borderFraction * size.x pixels,
		// measured through the UI camera.
		float borderHeight = borderTop.y - screenBottom.y;
		float textAreaHeight = size.y * 0.55f - borderHeight;
		// The text is centred in a band that runs from below the top border down to 55% of the
		// height, e.g. size.y 1 and borderHeight 0.1 give a band 0.45 high centred at y 0.675.
		ccText.gameObject.transform.localPosition = new Vector3(size.x / 2f, size.y - textAreaHeight * 0.5f - borderHeight, -0.1f);
		return root;
	}

	public void ToggleSwitch(bool value)
	{
		// The switch acts only when the value differs from Config.AllowNotifications, so repeated
		// callbacks with the same value change nothing. The chosen side's label gets the toggled
		// material and the other side's the untoggled one.
		if (value && !Config.AllowNotifications)
		{
			Config.AllowNotifications = true;
			this.mToggle.ReplaceToggleSprite(PopupConfiguration.NotificationsOn());
			this.textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.NotificationTextToggled();
			this.textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.NotificationTextUntoggled();
			return;
		}
		if (!value && Config.AllowNotifications)
		{
			Config.AllowNotifications = false;
			this.mToggle.ReplaceToggleSprite(PopupConfiguration.NotificationsOff());
			this.textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.NotificationTextToggled();
			this.textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.NotificationTextUntoggled();
		}
	}

	public override void ClosePopup()
	{
		// Returns without closing while the base class reports that inputs cannot be processed.
		if (!base.CanProcessInputs())
		{
			return;
		}
		if (this.mCancelCallback != null)
		{
			this.mCancelCallback();
		}
		// Reopens the settings menu in the context recorded by the most recent Create, before this
		// popup is removed.
		GlobalGameObjects.MainMenuController.OpenSettingsMenu(PopupNotifications.isMainmenu, true);
		Popup.RemovePopup(base.gameObject);
	}

	protected override PopupInputhandler AddPopupInputhandler()
	{
		// Keeps the handler the base class creates, as well as returning it.
		this.mInputHandler = base.AddPopupInputhandler();
		return this.mInputHandler;
	}

	/// <summary>
	/// Static, so it is shared by every instance and set by each call to Create.
	/// </summary>
	private static bool isMainmenu = false;

	private System.Action mCloseCallback;

	private Vector3 screenPosition;

	protected Vector3 mScreenOffset = Vector3.zero;

	private PopupInputhandler mInputHandler;

	/// <summary>
	/// Set by CreateToggleBox and used by ToggleSwitch to replace the sprite; the two labels below
	/// follow the same pattern.
	/// </summary>
	private Toggle mToggle;

	private CCText textBoxOff;

	private CCText textBoxOn;
}
