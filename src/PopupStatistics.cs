using System;
using System.Collections.Generic;
using UnityEngine;
using galrerel;

/// <summary>
/// Scrollable statistics panel; static fields hold the single live instance, so only one can be
/// built at a time.
/// </summary>
public class PopupStatistics : Popup
{
	private Action mCloseCallback;

	private Vector3 screenPosition;

	private PopupInputhandler mInputHandler;

	private static PopupStatistics mPopup;

	private static GameObject textCarrier;

	private static ScrollAreaModule mScrollModule;

	private Vector2 mSize;

	private static float densityScale;

	private List<StatisticsManager.StatisticsToken> mStatistics;

	private static Transform shaderBackground;

	private static bool isMainmenu = false;

	protected Vector3 mScreenOffset = Vector3.zero;

	public static Popup Create(PopupQueue.PopupStatisticsParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		Vector2 vector = new Vector2(2.6f, 2f);
		float num = vector.y * 0.09f;
		densityScale = ScreenData.densityScale;
		float num2 = 0f;
		// Resets the recorded oldest-living age before scanning the flock; a flock with no sheep
		// leaves the "-" placeholder.
		GlobalGameObjects.StatisticsManager.UpdateSheepAge("-", 0f);
		for (int i = 0; i < GlobalGameObjects.FlockManager.mSheeps.Count; i++)
		{
			FlockSheep flockSheep = GlobalGameObjects.FlockManager.mSheeps[i];
			if (flockSheep.statisticsLifeTime > num2)
			{
				num2 = flockSheep.statisticsLifeTime;
				GlobalGameObjects.StatisticsManager.UpdateSheepAge(flockSheep.Name, num2);
				// The age is written again negated immediately after the positive write; both
				// calls are kept in this order.
				GlobalGameObjects.StatisticsManager.UpdateSheepAge(flockSheep.Name, 0f - num2);
			}
		}
		isMainmenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		// In the main menu only density scaling applies; in game the panel also shrinks to the
		// height left beside the ad.
		float num3 = ((!isMainmenu) ? (Config.GetAvailableScreenHeight(true) * densityScale) : densityScale);
		// Border unit derived from the UI camera's top world edge, so borders scale with the
		// visible world height.
		float num4 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f)).y / 15.75f;
		int num5 = LayerMask.NameToLayer("UI");
		GameObject gameObject = CreateBackgroundWithHeadline(vector, param.Headline, num4, num);
		gameObject.layer = num5;
		// mPopup must be assigned before CreateTextBox and CreateScrollbar, which read its
		// statistics and ForceScroll.
		mPopup = gameObject.AddComponent<PopupStatistics>();
		mPopup.screenPosition = param.Target.transform.position;
		mPopup.mPauseGame = param.ShouldPause;
		mPopup.mBlockInputs = true;
		mPopup.backbuttonCallback += param.CallbackClose;
		mPopup.mStatistics = GlobalGameObjects.StatisticsManager.savedStatistics;
		float num6 = num4 / 4f;
		GameObject gameObject2 = CreateCloseButton(PopupConfiguration.CloseButtonPurple(), mPopup.ClosePopup, mPopup.transform);
		gameObject2.transform.localPosition = new Vector3(vector.x - num4 / 6f, vector.y - num4 / 6f, -0.05f);
		gameObject2.transform.localScale = Vector3.one * num6;
		Vector3 vector2 = Vector3.zero;
		// In game the centre is taken from the screen height minus the ad height, keeping the
		// panel centred in the usable area.
		vector2 = ((!isMainmenu) ? GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)(Screen.height - Config.GetAdHeight(true)) * 0.5f, 1f)) : GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 1f)));
		vector2.x -= vector.x * 0.5f * num3;
		vector2.y -= vector.y * 0.5f * num3;
		gameObject.transform.position = vector2;
		CreateTextBox(gameObject, vector, num4);
		gameObject.transform.localScale = Vector3.one * num3;
		Transform[] componentsInChildren = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform obj in componentsInChildren)
		{
			obj.gameObject.layer = num5;
		}
		// Must run after scaling and layer assignment so the stored resting position matches the
		// final world position of the text.
		mScrollModule.SetDefaultPosition(new Vector3(textCarrier.transform.position.x, textCarrier.transform.position.y, -1.6f));
		GoogleAnalyticsHandler.LogView("STATISTICS_POPUP");
		return mPopup;
	}

	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
	{
		GameObject gameObject = new GameObject("Popup_Statistics");
		Vector2 size2 = PopupConfiguration.StatisticsHeadlineSize();
		GameObject gameObject2 = CreateHeadline(size2, headline, PopupConfiguration.StatisticsIcon(), new Vector4(213f / 255f, 142f / 255f, 234f / 255f, 1f), FONT_SIZE_TEXT);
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
		stretchBox2.SetColor(new Color(0.9411765f, 238f / 255f, 190f / 255f, 1f));
		StretchBox stretchBox3 = new StretchBox(border / 3f, border / 3f, border / 3f, PopupConfiguration.CloseStretchBox(), PopupConfiguration.PopupBackgroundMaterial(), false);
		stretchBox3.gameObject.transform.parent = gameObject.transform;
		stretchBox3.gameObject.transform.localPosition = new Vector3(size.x - border / 3f, size.y - border / 3f, -0.01f);
		stretchBox3.gameObject.layer = gameObject.gameObject.layer;
		stretchBox3.SetColor(new Vector4(213f / 255f, 142f / 255f, 234f / 255f, 1f));
		return gameObject;
	}

	private static GameObject CreateTextBox(GameObject parent, Vector2 size, float border)
	{
		GameObject gameObject = new GameObject("TextBox");
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localPosition = Vector3.zero;
		StretchBox stretchBox = new StretchBox(0.8f * size.x, 0.65f * size.y, border * FONT_SIZE_TEXT, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		shaderBackground = stretchBox.gameObject.transform;
		shaderBackground.parent = gameObject.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3(FONT_SIZE_TEXT * size.x, 0.13f * size.y, -0.05f);
		stretchBox.SetColor(new Color(254f / 255f, 254f / 255f, 218f / 255f, 1f));
		stretchBox.gameObject.AddComponent<BoxCollider>();
		ModularInputHandler modularInputHandler = stretchBox.gameObject.AddComponent<ModularInputHandler>();
		mScrollModule = stretchBox.gameObject.AddComponent<ScrollAreaModule>();
		textCarrier = CreateScrollbarText(stretchBox, border * 0.05f, mPopup.mStatistics, isMainmenu, modularInputHandler, PopupConfiguration.StatisticsTextLight(), PopupConfiguration.StatisticsNumbersLight(), PopupConfiguration.StatisticsNumbersFontLight(), PopupConfiguration.StatisticsTextDark(), PopupConfiguration.StatisticsNumbersDark(), PopupConfiguration.StatisticsNumbersFontDark());
		textCarrier.transform.parent = gameObject.transform;
		textCarrier.transform.localPosition = new Vector3(stretchBox.gameObject.transform.localPosition.x + border * 0.05f, stretchBox.gameObject.transform.localPosition.y + stretchBox.height - border * 0.05f, -0.1f);
		float num = 0f;
		for (int i = 0; i < textCarrier.transform.childCount; i++)
		{
			num = Mathf.Max(num, Mathf.Abs(textCarrier.transform.GetChild(i).localPosition.y));
		}
		// Adds the last row's line height to its offset, giving total content height; an empty
		// statistics list leaves no child and this lookup fails.
		Transform child = textCarrier.transform.GetChild(textCarrier.transform.childCount - 1);
		num += (float)child.GetComponent<CCText>().LineCount * child.GetComponent<CCText>().LineHeight * child.localScale.y;
		// Scroll travel is content height minus visible box height plus border, in the same
		// screen-scaled units as the panel.
		float barLength = (num - stretchBox.gameObject.transform.GetComponent<MeshRenderer>().bounds.size.y + border * FONT_SIZE_TEXT) * densityScale * ((!isMainmenu) ? Config.GetAvailableScreenHeight(true) : 1f);
		GameObject gameObject2 = CreateScrollbar(new Vector2(0.06f, 0.65f * size.y), num, border * 0.03f);
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localPosition = new Vector3(stretchBox.gameObject.transform.localPosition.x + stretchBox.width + 0.05f * border - 0.03f, stretchBox.gameObject.transform.localPosition.y, -0.1f);
		mScrollModule.Init(textCarrier.transform, ScrollAreaModule.ScrollDirection.kScrollVertical, 0.5f, barLength, gameObject2);
		// Scrolling stays paused until something resumes it; closing pauses it again.
		mScrollModule.PauseUpdate(true);
		return gameObject;
	}

	public static GameObject CreateScrollbar(Vector2 size, float textLength, float border)
	{
		GameObject gameObject = new GameObject("Scrollbar");
		Scrollbar scrollbar = gameObject.AddComponent<Scrollbar>();
		Vector4 color = new Vector4(0.76862746f, 0.76862746f, 0.56078434f, 1f);
		Vector4 colorHandle = Vector4.one;
		scrollbar.Init(size, textLength, 12000f, border, PopupConfiguration.StatisticsScrollbarBack(), color, PopupConfiguration.StatisticsScollbarFront(), colorHandle, PopupConfiguration.SettingsProgressbarMaterial(), mPopup.ForceScroll);
		return gameObject;
	}

	/// <summary>
	/// Lays rows top-down as a label on the left and a right-aligned value, alternating light and
	/// dark materials per visible row.
	/// </summary>
	protected static GameObject CreateScrollbarText(StretchBox box, float border, List<StatisticsManager.StatisticsToken> tokens, bool isMainMenu, ModularInputHandler scrollInputHandler, Material color, Material numberColor, CCFont numberFont, Material color2 = null, Material numberColor2 = null, CCFont numberFont2 = null)
	{
		GameObject gameObject = new GameObject("TextCarrier");
		gameObject.transform.localPosition = Vector3.zero;
		float width = box.width - DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON * border;
		float num = 0f;
		int num2 = 0;
		for (int i = 0; i < mPopup.mStatistics.Count; i++)
		{
			// Age tokens are not shown as rows; their values are appended in days to the matching
			// oldest-sheep rows.
			if (mPopup.mStatistics[i].identifier == StatisticsManager.StatisticsTokenIdentifier.OldestSheepAge || mPopup.mStatistics[i].identifier == StatisticsManager.StatisticsTokenIdentifier.OldestLivingSheepAge)
			{
				continue;
			}
			string number_Text_ = galrerel.Language.Get(mPopup.mStatistics[i].text);
			string text = galrerel.Language.Get(mPopup.mStatistics[i].value);
			num2++;
			if (mPopup.mStatistics[i].identifier == StatisticsManager.StatisticsTokenIdentifier.OldestSheep)
			{
				float num3 = float.Parse(GlobalGameObjects.StatisticsManager.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.OldestSheepAge));
				// Converts stored seconds to whole in-game days, e.g. 250 s at a 100 s day gives 2
				// and the plural "T_DAYS" text.
				num3 /= GlobalGameObjects.DayController.dayDuration;
				num3 = Mathf.Floor(num3);
				string text2 = ((!(num3 == 1f)) ? galrerel.Language.GetStringWithParams("T_DAYS", "number", num3.ToString()) : galrerel.Language.GetStringWithParams("T_DAY", "number", num3.ToString()));
				text = text + " (" + text2 + ")";
			}
			else if (mPopup.mStatistics[i].identifier == StatisticsManager.StatisticsTokenIdentifier.OldestLivingSheep && text != "-")
			{
				float num4 = float.Parse(GlobalGameObjects.StatisticsManager.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.OldestLivingSheepAge));
				num4 /= GlobalGameObjects.DayController.dayDuration;
				num4 = Mathf.Floor(num4);
				string text3 = ((!(num4 == 1f)) ? galrerel.Language.GetStringWithParams("T_DAYS", "number", num4.ToString()) : galrerel.Language.GetStringWithParams("T_DAY", "number", num4.ToString()));
				text = text + " (" + text3 + ")";
			}
			float num5 = FONT_SIZE_TEXT;
			GameObject gameObject2;
			GameObject gameObject3;
			if (num2 % 2 != 0 && color2 != null)
			{
				gameObject2 = CreateText(number_Text_, color2);
				gameObject3 = CreateText(text, color2);
			}
			else
			{
				gameObject2 = CreateText(number_Text_, color);
				gameObject3 = CreateText(text, color);
			}
			gameObject2.GetComponent<CCText>().Width = width * (1f / num5);
			gameObject2.GetComponent<CCText>().mesh.RecalculateBounds();
			// Each text is laid out at full width once to measure it, then narrowed to its
			// measured width plus 0.05.
			gameObject2.GetComponent<CCText>().Width = gameObject2.GetComponent<MeshRenderer>().bounds.size.x + 0.05f;
			gameObject2.transform.localScale = Vector3.one * num5;
			gameObject2.transform.parent = gameObject.transform;
			gameObject2.transform.localPosition = new Vector3(0f, 0f - num, 0f);
			gameObject3.GetComponent<CCText>().Width = width * (1f / num5);
			gameObject3.GetComponent<CCText>().mesh.RecalculateBounds();
			gameObject3.GetComponent<CCText>().Width = gameObject3.GetComponent<MeshRenderer>().bounds.size.x + 0.05f;
			gameObject3.GetComponent<CCText>().Alignment = CCText.AlignmentMode.Right;
			gameObject3.transform.localScale = Vector3.one * num5;
			gameObject3.transform.parent = gameObject.transform;
			gameObject3.transform.localPosition = new Vector3(width - gameObject3.GetComponent<MeshRenderer>().bounds.size.x, 0f - num, 0f);
			// When label and value together exceed the row width, the value drops to a second
			// line, and the row advance grows with its line count.
			if (gameObject3.GetComponent<CCText>().Width + gameObject2.GetComponent<CCText>().Width > width * (1f / num5))
			{
				gameObject3.GetComponent<CCText>().Text = "\n" + gameObject3.GetComponent<CCText>().Text;
				gameObject3.GetComponent<CCText>().mesh.RecalculateBounds();
			}
			num += gameObject3.GetComponent<CCText>().LineHeight * num5 * (float)gameObject3.GetComponent<CCText>().LineCount + 0.025f;
		}
		return gameObject;
	}

	/// <summary>
	/// Text shaders clip against the scroll background, so its matrix is refreshed every frame as
	/// the panel moves or scales.
	/// </summary>
	private void Update()
	{
		PopupConfiguration.StatisticsTextLight().SetMatrix("_Matrix", shaderBackground.worldToLocalMatrix);
		PopupConfiguration.StatisticsTextDark().SetMatrix("_Matrix", shaderBackground.worldToLocalMatrix);
	}

	public void ForceScroll(float value)
	{
		mScrollModule.ForcePosition(value);
	}

	protected override Vector3 GetPositionForRootObject()
	{
		return screenPosition;
	}

	public override void ClosePopup()
	{
		if (CanProcessInputs())
		{
			mScrollModule.PauseUpdate(true);
			if (mCancelCallback != null)
			{
				mCancelCallback();
			}
			// Closing returns to the settings menu rather than just dismissing.
			GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainmenu, true);
			RemovePopup(base.gameObject);
		}
	}

	protected override PopupInputhandler AddPopupInputhandler()
	{
		PopupInputhandler popupInputhandler = GetComponent<StatisticsInputhandler>();
		if (popupInputhandler == null)
		{
			popupInputhandler = base.gameObject.AddComponent<StatisticsInputhandler>();
		}
		mInputHandler = popupInputhandler;
		return mInputHandler;
	}
}
