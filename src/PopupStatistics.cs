/*
 * Builds a statistics popup. It first records the oldest living sheep, then builds a headline
 * frame with a close button centred on screen, then a scrolling list of statistic rows. The static
 * fields mPopup, textCarrier, mScrollModule, shaderBackground, isMainmenu and densityScale carry
 * state between the static builders. Create must therefore set mPopup and its mStatistics before
 * CreateTextBox runs, and it tracks one popup at a time. Update copies the list box's
 * world-to-local matrix into both text materials every frame. Closing reopens the settings menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using galrerel;

public class PopupStatistics : Popup
{
	private Action mCloseCallback;

	private Vector3 screenPosition;

	private PopupInputhandler mInputHandler;

	/// <summary>
	/// Most recently created popup; CreateTextBox, CreateScrollbar and CreateScrollbarText read it.
	/// </summary>
	private static PopupStatistics mPopup;

	/// <summary>
	/// Row container returned by CreateScrollbarText; the scroll module moves it.
	/// </summary>
	private static GameObject textCarrier;

	private static ScrollAreaModule mScrollModule;

	private Vector2 mSize;

	private static float densityScale;

	private List<StatisticsManager.StatisticsToken> mStatistics;

	/// <summary>
	/// Transform of the list's background box, whose matrix Update passes to the text materials.
	/// </summary>
	private static Transform shaderBackground;

	/// <summary>
	/// True when the popup was opened in the menu state. It changes the scale, the vertical
	/// centring and how the settings menu is reopened.
	/// </summary>
	private static bool isMainmenu = false;

	protected Vector3 mScreenOffset = Vector3.zero;

	public static Popup Create(PopupQueue.PopupStatisticsParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		// Unscaled popup size; the headline drops 9% of the height.
		Vector2 popupSize = new Vector2(2.6f, 2f);
		float headlineOffset = popupSize.y * 0.09f;
		densityScale = ScreenData.densityScale;
		float oldestLifeTime = 0f;
		// Resets the oldest-sheep record to "-" and 0, so an empty flock leaves that placeholder.
		GlobalGameObjects.StatisticsManager.UpdateSheepAge("-", 0f);
		// Linear scan for the largest statisticsLifeTime. The record is updated each time a sheep
		// beats the current maximum.
		for (int i = 0; i < GlobalGameObjects.FlockManager.mSheeps.Count; i++)
		{
			FlockSheep flockSheep = GlobalGameObjects.FlockManager.mSheeps[i];
			if (flockSheep.statisticsLifeTime > oldestLifeTime)
			{
				oldestLifeTime = flockSheep.statisticsLifeTime;
				GlobalGameObjects.StatisticsManager.UpdateSheepAge(flockSheep.Name, oldestLifeTime);
				GlobalGameObjects.StatisticsManager.UpdateSheepAge(flockSheep.Name, 0f - oldestLifeTime);
			}
		}
		isMainmenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		// In game, the scale is available screen height × density scale; in the menu, density
		// scale alone.
		float rootScale = ((!isMainmenu) ? (Config.GetAvailableScreenHeight(true) * densityScale) : densityScale);
		// Border is the UI-world y of the top-right screen corner divided by 15.75.
		float border = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f)).y / 15.75f;
		int layer = LayerMask.NameToLayer("UI");
		GameObject root = CreateBackgroundWithHeadline(popupSize, param.Headline, border, headlineOffset);
		root.layer = layer;
		mPopup = root.AddComponent<PopupStatistics>();
		mPopup.screenPosition = param.Target.transform.position;
		mPopup.mPauseGame = param.ShouldPause;
		mPopup.mBlockInputs = true;
		mPopup.backbuttonCallback += param.CallbackClose;
		// Must be assigned before CreateTextBox, which reads mPopup.mStatistics.
		mPopup.mStatistics = GlobalGameObjects.StatisticsManager.savedStatistics;
		float closeButtonScale = border / 4f;
		GameObject closeButton = CreateCloseButton(PopupConfiguration.CloseButtonPurple(), mPopup.ClosePopup, mPopup.transform);
		// Close button is inset border/6 from the top-right corner, slightly in front of the
		// frame.
		closeButton.transform.localPosition = new Vector3(popupSize.x - border / 6f, popupSize.y - border / 6f, -0.05f);
		closeButton.transform.localScale = Vector3.one * closeButtonScale;
		Vector3 position = Vector3.zero;
		// Centres on the screen area above the ad strip in game, or the full screen in the menu.
		// The root is then moved back by half the scaled size because it is anchored at its
		// lower-left corner. Example: width 2.6 at scale 1 shifts x by 1.3.
		position = ((!isMainmenu) ? GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)(Screen.height - Config.GetAdHeight(true)) * 0.5f, 1f)) : GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 1f)));
		position.x -= popupSize.x * 0.5f * rootScale;
		position.y -= popupSize.y * 0.5f * rootScale;
		root.transform.position = position;
		CreateTextBox(root, popupSize, border);
		// Scaling happens after the children are built in local units, and the layer pass after it
		// reaches every child.
		root.transform.localScale = Vector3.one * rootScale;
		Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>();
		foreach (Transform obj in componentsInChildren)
		{
			obj.gameObject.layer = layer;
		}
		// Set only after the final scale and position, so the default scroll position matches
		// where the text actually sits.
		mScrollModule.SetDefaultPosition(new Vector3(textCarrier.transform.position.x, textCarrier.transform.position.y, -1.6f));
		GoogleAnalyticsHandler.LogView("STATISTICS_POPUP");
		return mPopup;
	}

	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
	{
		GameObject root = new GameObject("Popup_Statistics");
		Vector2 headlineSize = PopupConfiguration.StatisticsHeadlineSize();
		GameObject headlineObject = CreateHeadline(headlineSize, headline, PopupConfiguration.StatisticsIcon(), new Vector4(213f / 255f, 142f / 255f, 234f / 255f, 1f), FONT_SIZE_TEXT);
		headlineObject.transform.parent = root.transform;
		// Headline is centred horizontally near the top, pulled down by 15% of the border.
		headlineObject.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);
		headlineObject.layer = root.gameObject.layer;
		StretchBox backBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		backBox.gameObject.transform.parent = root.transform;
		backBox.gameObject.layer = root.gameObject.layer;
		StretchBox frontBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
		frontBox.gameObject.transform.parent = root.transform;
		// Front box sits 0.02 in front of the back box; the tinted box is drawn over it.
		frontBox.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.02f);
		frontBox.gameObject.layer = root.gameObject.layer;
		frontBox.SetColor(new Color(0.9411765f, 238f / 255f, 190f / 255f, 1f));
		// Small square of border/3 tucked into the top-right corner under the close button.
		StretchBox closeBox = new StretchBox(border / 3f, border / 3f, border / 3f, PopupConfiguration.CloseStretchBox(), PopupConfiguration.PopupBackgroundMaterial(), false);
		closeBox.gameObject.transform.parent = root.transform;
		closeBox.gameObject.transform.localPosition = new Vector3(size.x - border / 3f, size.y - border / 3f, -0.01f);
		closeBox.gameObject.layer = root.gameObject.layer;
		closeBox.SetColor(new Vector4(213f / 255f, 142f / 255f, 234f / 255f, 1f));
		return root;
	}

	/// <summary>
	/// The list area is 80% × 65% of the popup. It needs a collider and input handler for
	/// scrolling; the rows are placed at its top-left, inset by border × 0.05.
	/// </summary>
	private static GameObject CreateTextBox(GameObject parent, Vector2 size, float border)
	{
		GameObject textBox = new GameObject("TextBox");
		textBox.transform.parent = parent.transform;
		textBox.transform.localPosition = Vector3.zero;
		StretchBox stretchBox = new StretchBox(0.8f * size.x, 0.65f * size.y, border * FONT_SIZE_TEXT, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		shaderBackground = stretchBox.gameObject.transform;
		shaderBackground.parent = textBox.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3(FONT_SIZE_TEXT * size.x, 0.13f * size.y, -0.05f);
		stretchBox.SetColor(new Color(254f / 255f, 254f / 255f, 218f / 255f, 1f));
		stretchBox.gameObject.AddComponent<BoxCollider>();
		ModularInputHandler modularInputHandler = stretchBox.gameObject.AddComponent<ModularInputHandler>();
		mScrollModule = stretchBox.gameObject.AddComponent<ScrollAreaModule>();
		textCarrier = CreateScrollbarText(stretchBox, border * 0.05f, mPopup.mStatistics, isMainmenu, modularInputHandler, PopupConfiguration.StatisticsTextLight(), PopupConfiguration.StatisticsNumbersLight(), PopupConfiguration.StatisticsNumbersFontLight(), PopupConfiguration.StatisticsTextDark(), PopupConfiguration.StatisticsNumbersDark(), PopupConfiguration.StatisticsNumbersFontDark());
		textCarrier.transform.parent = textBox.transform;
		textCarrier.transform.localPosition = new Vector3(stretchBox.gameObject.transform.localPosition.x + border * 0.05f, stretchBox.gameObject.transform.localPosition.y + stretchBox.height - border * 0.05f, -0.1f);
		float contentHeight = 0f;
		// Content height is the largest row offset plus the height of the last created child, the
		// bottom value text.
		for (int i = 0; i < textCarrier.transform.childCount; i++)
		{
			contentHeight = Mathf.Max(contentHeight, Mathf.Abs(textCarrier.transform.GetChild(i).localPosition.y));
		}
		Transform child = textCarrier.transform.GetChild(textCarrier.transform.childCount - 1);
		contentHeight += (float)child.GetComponent<CCText>().LineCount * child.GetComponent<CCText>().LineHeight * child.localScale.y;
		// Scroll length is the content height beyond the box height plus a margin, converted with
		// the same scale factors as the root.
		float barLength = (contentHeight - stretchBox.gameObject.transform.GetComponent<MeshRenderer>().bounds.size.y + border * FONT_SIZE_TEXT) * densityScale * ((!isMainmenu) ? Config.GetAvailableScreenHeight(true) : 1f);
		GameObject scrollbar = CreateScrollbar(new Vector2(0.06f, 0.65f * size.y), contentHeight, border * 0.03f);
		scrollbar.transform.parent = textBox.transform;
		scrollbar.transform.localPosition = new Vector3(stretchBox.gameObject.transform.localPosition.x + stretchBox.width + 0.05f * border - 0.03f, stretchBox.gameObject.transform.localPosition.y, -0.1f);
		// The scroll module starts paused; ClosePopup pauses it again.
		mScrollModule.Init(textCarrier.transform, ScrollAreaModule.ScrollDirection.kScrollVertical, 0.5f, barLength, scrollbar);
		mScrollModule.PauseUpdate(true);
		return textBox;
	}

	public static GameObject CreateScrollbar(Vector2 size, float textLength, float border)
	{
		GameObject root = new GameObject("Scrollbar");
		Scrollbar scrollbar = root.AddComponent<Scrollbar>();
		Vector4 color = new Vector4(0.76862746f, 0.76862746f, 0.56078434f, 1f);
		Vector4 colorHandle = Vector4.one;
		// Scrollbar changes call mPopup.ForceScroll, which moves the scroll module directly.
		scrollbar.Init(size, textLength, 12000f, border, PopupConfiguration.StatisticsScrollbarBack(), color, PopupConfiguration.StatisticsScollbarFront(), colorHandle, PopupConfiguration.SettingsProgressbarMaterial(), mPopup.ForceScroll);
		return root;
	}

	/// <summary>
	/// Lays out label/value rows from mPopup.mStatistics top to bottom, lowering offsetY after each
	/// row. It returns the unparented carrier.
	/// </summary>
	protected static GameObject CreateScrollbarText(StretchBox box, float border, List<StatisticsManager.StatisticsToken> tokens, bool isMainMenu, ModularInputHandler scrollInputHandler, Material color, Material numberColor, CCFont numberFont, Material color2 = null, Material numberColor2 = null, CCFont numberFont2 = null)
	{
		GameObject carrier = new GameObject("TextCarrier");
		carrier.transform.localPosition = Vector3.zero;
		float width = box.width - DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON * border;
		float offsetY = 0f;
		int visibleRow = 0;
		for (int i = 0; i < mPopup.mStatistics.Count; i++)
		{
			// Age tokens are not listed; their values are appended to the matching sheep rows.
			if (mPopup.mStatistics[i].identifier == StatisticsManager.StatisticsTokenIdentifier.OldestSheepAge || mPopup.mStatistics[i].identifier == StatisticsManager.StatisticsTokenIdentifier.OldestLivingSheepAge)
			{
				continue;
			}
			string labelText = galrerel.Language.Get(mPopup.mStatistics[i].text);
			string valueText = galrerel.Language.Get(mPopup.mStatistics[i].value);
			// Counts only shown rows, so skipped tokens do not break the light/dark alternation.
			visibleRow++;
			if (mPopup.mStatistics[i].identifier == StatisticsManager.StatisticsTokenIdentifier.OldestSheep)
			{
				// Age in days is floor(age / dayDuration). Example: 250 with dayDuration 100 gives
				// 2, using "T_DAYS"; exactly 1 uses "T_DAY".
				float days = float.Parse(GlobalGameObjects.StatisticsManager.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.OldestSheepAge));
				days /= GlobalGameObjects.DayController.dayDuration;
				days = Mathf.Floor(days);
				string daysText = ((!(days == 1f)) ? galrerel.Language.GetStringWithParams("T_DAYS", "number", days.ToString()) : galrerel.Language.GetStringWithParams("T_DAY", "number", days.ToString()));
				valueText = valueText + " (" + daysText + ")";
			}
			else if (mPopup.mStatistics[i].identifier == StatisticsManager.StatisticsTokenIdentifier.OldestLivingSheep && valueText != "-")
			{
				float days = float.Parse(GlobalGameObjects.StatisticsManager.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.OldestLivingSheepAge));
				days /= GlobalGameObjects.DayController.dayDuration;
				days = Mathf.Floor(days);
				string daysText = ((!(days == 1f)) ? galrerel.Language.GetStringWithParams("T_DAYS", "number", days.ToString()) : galrerel.Language.GetStringWithParams("T_DAY", "number", days.ToString()));
				valueText = valueText + " (" + daysText + ")";
			}
			float textScale = FONT_SIZE_TEXT;
			GameObject label;
			GameObject value;
			// Odd rows use color2 when it is given; otherwise every row uses color.
			if (visibleRow % 2 != 0 && color2 != null)
			{
				label = CreateText(labelText, color2);
				value = CreateText(valueText, color2);
			}
			else
			{
				label = CreateText(labelText, color);
				value = CreateText(valueText, color);
			}
			// Lays the text out at full row width, measures its mesh, then shrinks the width to
			// the measured text plus 0.05.
			label.GetComponent<CCText>().Width = width * (1f / textScale);
			label.GetComponent<CCText>().mesh.RecalculateBounds();
			label.GetComponent<CCText>().Width = label.GetComponent<MeshRenderer>().bounds.size.x + 0.05f;
			label.transform.localScale = Vector3.one * textScale;
			label.transform.parent = carrier.transform;
			label.transform.localPosition = new Vector3(0f, 0f - offsetY, 0f);
			value.GetComponent<CCText>().Width = width * (1f / textScale);
			value.GetComponent<CCText>().mesh.RecalculateBounds();
			value.GetComponent<CCText>().Width = value.GetComponent<MeshRenderer>().bounds.size.x + 0.05f;
			value.GetComponent<CCText>().Alignment = CCText.AlignmentMode.Right;
			value.transform.localScale = Vector3.one * textScale;
			value.transform.parent = carrier.transform;
			// The value is right-aligned by placing its left edge at the row width minus its own
			// width.
			value.transform.localPosition = new Vector3(width - value.GetComponent<MeshRenderer>().bounds.size.x, 0f - offsetY, 0f);
			// If label and value together exceed the row, a newline moves the value onto the next
			// line.
			if (value.GetComponent<CCText>().Width + label.GetComponent<CCText>().Width > width * (1f / textScale))
			{
				value.GetComponent<CCText>().Text = "\n" + value.GetComponent<CCText>().Text;
				value.GetComponent<CCText>().mesh.RecalculateBounds();
			}
			// Advances by the value's line count × line height × scale plus a 0.025 gap. A wrapped
			// value therefore takes two lines.
			offsetY += value.GetComponent<CCText>().LineHeight * textScale * (float)value.GetComponent<CCText>().LineCount + 0.025f;
		}
		return carrier;
	}

	private void Update()
	{
		// Keeps "_Matrix" on both text materials equal to the list box's current world-to-local
		// transform.
		PopupConfiguration.StatisticsTextLight().SetMatrix("_Matrix", shaderBackground.worldToLocalMatrix);
		PopupConfiguration.StatisticsTextDark().SetMatrix("_Matrix", shaderBackground.worldToLocalMatrix);
	}

	public void ForceScroll(float value)
	{
		mScrollModule.ForcePosition(value);
	}

	protected override Vector3 GetPositionForRootObject()
	{
		// Holds the target's world position, stored in Create.
		return screenPosition;
	}

	public override void ClosePopup()
	{
		// Ignored while inputs cannot be processed. Otherwise it stops scrolling, runs the cancel
		// callback, and reopens settings for the current menu state.
		if (CanProcessInputs())
		{
			mScrollModule.PauseUpdate(true);
			if (mCancelCallback != null)
			{
				mCancelCallback();
			}
			GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainmenu, true);
			RemovePopup(base.gameObject);
		}
	}

	protected override PopupInputhandler AddPopupInputhandler()
	{
		// Reuses an existing StatisticsInputhandler, or adds one, and remembers it.
		PopupInputhandler popupInputhandler = GetComponent<StatisticsInputhandler>();
		if (popupInputhandler == null)
		{
			popupInputhandler = base.gameObject.AddComponent<StatisticsInputhandler>();
		}
		mInputHandler = popupInputhandler;
		return mInputHandler;
	}
}
