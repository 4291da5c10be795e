using System;
using UnityEngine;

/// <summary>
/// Settings popup with one on/off toggle that writes Config.AllowNotifications directly and reopens
/// the settings menu when closed.
/// </summary>
public class PopupNotifications : Popup
{
	/// <summary>
	/// Builds the popup in local units of a 2 x 1.35 box, then scales and centres the whole root at
	/// the end, so child positions below are in those units.
	/// </summary>
	public static Popup Create(PopupQueue.PopupNotificationsParameters param)
	{
		// Time is stopped before anything is built, so the popup opens on a frozen scene when the
		// caller asks for a pause.
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		Vector2 vector = new Vector2(2f, 1.35f);
		// Headline offset is 9% of the box height: 1.35 * 0.09 = 0.1215.
		float num = vector.y * 0.09f;
		float num2 = ScreenData.densityScale;
		// Cached in a static because ClosePopup needs it later to tell the settings menu where to
		// reopen; a second popup created in another state overwrites it.
		PopupNotifications.isMainmenu = (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu);
		// In the main menu only the density scale applies; in game it is multiplied by the
		// available screen height as well.
		float num3 = PopupNotifications.isMainmenu ? num2 : (Config.GetAvailableScreenHeight(true) * num2);
		// Border thickness is one 15.75th of the UI camera's top world edge; the close button and
		// border boxes are sized from it.
		float num4 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width, (float)Screen.height, 0f)).y / 15.75f;
		int num5 = LayerMask.NameToLayer("UI");
		string headline = param.Headline;
		GameObject gameObject = PopupNotifications.CreateBackgroundWithHeadline(vector, headline, num4, num);
		gameObject.layer = num5;
		PopupNotifications popupNotifications = gameObject.AddComponent<PopupNotifications>();
		popupNotifications.screenPosition = param.Target.transform.position;
		popupNotifications.mPauseGame = param.ShouldPause;
		popupNotifications.mBlockInputs = true;
		// The close callback is appended to the back-button chain rather than replacing it, so
		// back runs both.
		popupNotifications.backbuttonCallback = (System.Action)Delegate.Combine(popupNotifications.backbuttonCallback, param.CallbackClose);
		float num6 = num4 / 4f;
		GameObject gameObject2 = Popup.CreateCloseButton(PopupConfiguration.CloseButtonOrange(), new ButtonInputHandler.InputEndDelegate(popupNotifications.ClosePopup), popupNotifications.transform);
		// Inset from the top-right corner by a sixth of the border, in front of the background at
		// z -0.05.
		gameObject2.transform.localPosition = new Vector3(vector.x - num4 / 6f, vector.y - num4 / 6f, -0.05f);
		gameObject2.transform.localScale = Vector3.one * num6;
		Vector2 vector2 = new Vector2(vector.x * 0.8f, vector.y * 0.225f);
		GameObject gameObject3 = PopupNotifications.CreateToggleBox(vector2, Popup.FONT_SIZE_TEXT, popupNotifications);
		gameObject3.transform.parent = gameObject.transform;
		// The toggle box is centred horizontally and sits at 55% of the leftover height, slightly
		// above the vertical middle.
		gameObject3.transform.localPosition = new Vector3((vector.x - vector2.x) * 0.5f, (vector.y - vector2.y) * 0.55f, -0.1f);
		GameObject gameObject4 = new GameObject("TextDescription");
		CCText ccText = gameObject4.AddComponent<CCText>();
		ccText.transform.parent = gameObject.transform;
		ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		string textID = "T_NOTIFICATION_DESC";
		string text = galrerel.Language.Get(textID);
		Popup.SetUpTextBox(ccText, text, PopupConfiguration.NotificationTextDescription());
		Vector2 size = new Vector2(vector.x * 0.8f, vector.y * 0.2f);
		Popup.FitTextBoxInSpace(ccText, size.x, size.y, Popup.FONT_SIZE_TEXT);
		ccText.LineHeight = 1.075f;
		ccText.gameObject.transform.localPosition = new Vector3(vector.x * 0.5f, vector.y * 0.27f, -0.075f);
		Vector3 a = Vector3.zero;
		if (PopupNotifications.isMainmenu)
		{
			// The main menu has no ad strip, so the popup centres on the full screen.
			a = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 1f));
		}
		else
		{
			// In game the centre is taken over the height left after the ad, keeping the popup
			// clear of the banner.
			a = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, ((float)Screen.height - Config.GetAdHeight(true)) * 0.5f, 1f));
		}
		// The root's origin is its lower-left corner, so half the scaled size is subtracted to
		// centre it; this needs num3 to be the same factor applied to localScale below.
		a.x -= vector.x * 0.5f * num3;
		a.y -= vector.y * 0.5f * num3;
		gameObject.transform.position = a;
		gameObject.transform.localScale = Vector3.one * num3;
		// Children made by helpers may start on other layers; every transform is forced onto UI so
		// only the UI camera draws them.
		foreach (Transform transform in gameObject.GetComponentsInChildren<Transform>())
		{
			transform.gameObject.layer = num5;
		}
		GoogleAnalyticsHandler.LogView("NOTIFICATION_POPUP");
		return popupNotifications;
	}

	/// <summary>
	/// Layers, back to front: back stretch box at z 0, corner box at -0.01, front box at -0.02,
	/// headline at -0.075; more negative z draws nearer.
	/// </summary>
	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
	{
		GameObject gameObject = new GameObject("Popup_Notifications");
		Vector2 size2 = PopupConfiguration.NotificationsHeadlineSize();
		GameObject gameObject2 = Popup.CreateHeadline(size2, headline, PopupConfiguration.NotificationsIcon(), new Vector4(1f, 0.7058824f, 0f, 1f), Popup.FONT_SIZE_TEXT);
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localPosition = new Vector3(size.x * 0.5f, size.y - size2.y - border * 0.15f, -0.075f);
		gameObject2.layer = gameObject.gameObject.layer;
		StretchBox stretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		stretchBox.gameObject.transform.parent = gameObject.transform;
		stretchBox.gameObject.layer = gameObject.gameObject.layer;
		StretchBox stretchBox2 = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
		stretchBox2.gameObject.transform.parent = gameObject.transform;
		stretchBox2.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.02f);
		stretchBox2.gameObject.layer = gameObject.gameObject.layer;
		stretchBox2.SetColor(new Color(0.9411765f, 0.93333334f, 0.74509805f, 1f));
		// Small square behind the close button, a third of the border on each side, tinted in the
		// same orange as the headline.
		StretchBox stretchBox4 = new StretchBox(border / 3f, border / 3f, border / 3f, PopupConfiguration.CloseStretchBox(), PopupConfiguration.PopupBackgroundMaterial(), false);
		stretchBox4.gameObject.transform.parent = gameObject.transform;
		stretchBox4.gameObject.transform.localPosition = new Vector3(size.x - border / 3f, size.y - border / 3f, -0.01f);
		stretchBox4.gameObject.layer = gameObject.gameObject.layer;
		stretchBox4.SetColor(new Vector4(1f, 0.7058824f, 0f, 1f));
		return gameObject;
	}

	/// <summary>
	/// Builds the toggle with an "off" label left of it and an "on" label right of it; the starting
	/// sprite and label materials follow the current Config.AllowNotifications.
	/// </summary>
	private static GameObject CreateToggleBox(Vector2 size, float border, PopupNotifications popup)
	{
		GameObject gameObject = new GameObject("ToggleBox");
		StretchBox stretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		GameObject gameObject2 = stretchBox.gameObject;
		gameObject2.transform.parent = gameObject.transform;
		Color color = new Color(0.99607843f, 0.99607843f, 0.85490197f, 1f);
		stretchBox.SetColor(color);
		Vector4 vector = new Vector4(0.76862746f, 0.76862746f, 0.56078434f, 1f);
		Vector4 vector2 = new Vector4(0.43137255f, 0.62352943f, 0.7921569f, 1f);
		Vector4 vector3 = new Vector4(1f, 1f, 1f, 1f);
		GameObject gameObject3 = new GameObject("Toggle");
		// The component is stored on the popup so ToggleSwitch can later swap its sprite.
		popup.mToggle = gameObject3.AddComponent<Toggle>();
		Sprite toggleSprite = Config.AllowNotifications ? PopupConfiguration.NotificationsOn() : PopupConfiguration.NotificationsOff();
		popup.mToggle.Init(new Vector2(size.x * 0.5f - size.x * 0.15f, size.y * 0.5f - size.y * 0.25f), new Vector2(size.x * 0.3f, size.y * 0.5f), 12000f, size.y * Popup.FONT_SIZE_TEXT, PopupConfiguration.SettingsProgressbarBackground(), vector, PopupConfiguration.SettingsProgressbarBackground(), vector2, PopupConfiguration.SettingsProgressbarThumb(), vector3, toggleSprite, Config.AllowNotifications, PopupConfiguration.SettingsProgressbarMaterial(), new Action<bool>(popup.ToggleSwitch));
		gameObject3.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		gameObject3.transform.parent = gameObject.transform;
		// Whichever label matches the current setting gets the toggled material, the other the
		// untoggled one.
		Material material = Config.AllowNotifications ? PopupConfiguration.NotificationTextUntoggled() : PopupConfiguration.NotificationTextToggled();
		GameObject gameObject4 = new GameObject("TextOff");
		popup.textBoxOff = gameObject4.AddComponent<CCText>();
		popup.textBoxOff.transform.parent = gameObject.transform;
		popup.textBoxOff.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		popup.textBoxOff.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		// The looked-up text is passed to Language.Get a second time below; the shown label is the
		// result of that second lookup.
		string textID = galrerel.Language.Get("T_NOTIFICATION_OFF");
		popup.textBoxOff.Alignment = CCText.AlignmentMode.Right;
		popup.textBoxOff.Text = galrerel.Language.Get(textID);
		popup.textBoxOff.GetComponent<Renderer>().sharedMaterial = material;
		popup.textBoxOff.Font = BitmapManager.GetFont(material);
		popup.textBoxOff.Color = Color.white;
		Vector2 size2 = new Vector2(size.x * 0.32f, size.y * 0.5f);
		Popup.FitTextBoxInSpace(popup.textBoxOff, size2.x, size2.y, Popup.FONT_SIZE_TEXT);
		popup.textBoxOff.LineHeight = 1.075f;
		Material material2 = Config.AllowNotifications ? PopupConfiguration.NotificationTextToggled() : PopupConfiguration.NotificationTextUntoggled();
		GameObject gameObject5 = new GameObject("TextOn");
		popup.textBoxOn = gameObject5.AddComponent<CCText>();
		popup.textBoxOn.transform.parent = gameObject.transform;
		popup.textBoxOn.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		popup.textBoxOn.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		textID = galrerel.Language.Get("T_NOTIFICATION_ON");
		popup.textBoxOn.Alignment = CCText.AlignmentMode.Left;
		popup.textBoxOn.Text = galrerel.Language.Get(textID);
		popup.textBoxOn.GetComponent<Renderer>().sharedMaterial = material2;
		popup.textBoxOn.Font = BitmapManager.GetFont(material2);
		popup.textBoxOn.Color = Color.white;
		size2 = new Vector2(size.x * 0.32f, size.y * 0.33f);
		Popup.FitTextBoxInSpace(popup.textBoxOn, size2.x, size2.y, Popup.FONT_SIZE_TEXT);
		popup.textBoxOn.LineHeight = 1.075f;
		// Both labels share the smaller of their two fitted scales so they read at one size next
		// to the toggle.
		float d = Mathf.Min(gameObject5.transform.localScale.y, gameObject4.transform.localScale.y);
		gameObject5.transform.localScale = Vector3.one * d;
		gameObject4.transform.localScale = Vector3.one * d;
		// Labels sit at 32.5% and 67.5% of the width, lowered by half a line so they are
		// vertically centred.
		gameObject4.transform.localPosition = new Vector3(size.x * 0.325f, size.y * 0.5f - 0.5f * popup.textBoxOff.LineHeight * d, -0.075f);
		gameObject5.transform.localPosition = new Vector3(size.x * 0.675f, size.y * 0.5f - 0.5f * popup.textBoxOn.LineHeight * d, -0.075f);
		return gameObject;
	}

	protected override Vector3 GetPositionForRootObject()
	{
		return this.screenPosition;
	}

	/// <summary>
	/// Speech-bubble background with one centred text; nothing in this class calls it.
	/// </summary>
	protected static GameObject CreateBackgroundWithText(Vector2 size, string text, float borderDistance)
	{
		GameObject gameObject = new GameObject("Popup_Notifications");
		float num = PopupConfiguration.StretchBoxBorderSize();
		float border = num * size.x;
		StretchBox stretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.EnvironmentTitleMaterial(), true);
		GameObject gameObject2 = stretchBox.gameObject;
		gameObject2.transform.parent = gameObject.transform;
		GameObject gameObject3 = new GameObject("TextboxCarrier");
		CCText ccText = gameObject3.AddComponent<CCText>();
		ccText.transform.parent = gameObject.transform;
		ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		Popup.SetUpTextBox(ccText, text, GlobalGameObjects.PopupProvider.materialText);
		ccText.LineHeight = 1f;
		Material component = GlobalGameObjects.PopupProvider.materialSpeechBubble;
		// A new material is built from the shared one so changes to this text do not reach other
		// users of that material.
		Material material = new Material(component);
		ccText.GetComponent<Renderer>().material = material;
		Vector3 a = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
		Vector3 a2 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0f, num * size.x, 0f));
		Popup.FitTextBoxInSpace(ccText, size.x * 0.8f, 0.4f * size.y, 0.15f);
		// One border thickness converted from screen pixels to world height by the UI camera.
		float num2 = a2.y - a.y;
		float num3 = size.y * 0.55f - num2;
		ccText.gameObject.transform.localPosition = new Vector3(size.x / 2f, size.y - num3 * 0.5f - num2, -0.1f);
		return gameObject;
	}

	/// <summary>
	/// Acts only when the value differs from the stored setting, so repeated events with the same
	/// value change nothing.
	/// </summary>
	public void ToggleSwitch(bool value)
	{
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

	/// <summary>
	/// Ignored while the base class does not accept input, so a close during a blocked state
	/// neither fires callbacks nor removes the popup.
	/// </summary>
	public override void ClosePopup()
	{
		if (!base.CanProcessInputs())
		{
			return;
		}
		if (this.mCancelCallback != null)
		{
			this.mCancelCallback();
		}
		// The settings menu is reopened before this popup is removed, returning to the menu
		// matching where the popup was opened.
		GlobalGameObjects.MainMenuController.OpenSettingsMenu(PopupNotifications.isMainmenu, true);
		Popup.RemovePopup(base.gameObject);
	}

	protected override PopupInputhandler AddPopupInputhandler()
	{
		this.mInputHandler = base.AddPopupInputhandler();
		return this.mInputHandler;
	}

	private static bool isMainmenu = false;

	private System.Action mCloseCallback;

	private Vector3 screenPosition;

	protected Vector3 mScreenOffset = Vector3.zero;

	private PopupInputhandler mInputHandler;

	private Toggle mToggle;

	private CCText textBoxOff;

	private CCText textBoxOn;
}
