/*
 * Builds and runs the settings popup, which appears either over the main menu or during play.
 * Create computes the panel size, which is taller when a Game Center or Google Play module is
 * active, and builds the background and headline. It then adds the right, left and optional bottom
 * button columns, the close button and the music and sound sliders, and finally centres and scales
 * the whole tree on the UI camera. Static flags record the menu context and services for each
 * Create call and are read by the builders and handlers. A shared buttonPress latch lets only the
 * first button action of a popup take effect.
 */
using System;
using UnityEngine;
using galrerel;

public class PopupSettings : Popup 
{
	protected Vector3 mScreenOffset = Vector3.zero;
	private Vector3 screenPosition;
	/// <summary>
	/// Cached copy of ScreenData.densityScale, refreshed on every Create call and used there to
	/// scale the main-menu popup.
	/// </summary>
	private static float densityScale;

	// Input delegation
	private PopupInputhandler mInputHandler;

	// General Arguments
	private static bool isMainMenu;
	private static bool hasPlayServices;
	private static bool hasGameCenter;

	/// <summary>
	/// One-shot latch shared by all instances: Create clears it, and the first close or navigation
	/// action sets it so that later taps are ignored until the next Create.
	/// </summary>
	private static bool buttonPress = false;
	/// <summary>
	/// World-space bounds of the info button sprite, measured in GetRightButtons and used by
	/// GetLeftButtons and GetBottomButtons to lay out their buttons, so the right column must be
	/// built first.
	/// </summary>
	private Vector2 defaultButtonSize;

	/// <summary>
	/// Starts at -1 so that the first slider value, which lies in the slider's 0 to 1 range, always
	/// differs by more than the 0.01 threshold in the volume setters.
	/// </summary>
	private float soundSliderVolume = -1f;
	private static Action bee;

	/// <summary>
	/// Entry point: builds the full popup hierarchy under a root left at its initial transform,
	/// then moves and scales the root as a last step. Because of that order, every child's local
	/// offset is expressed in unscaled popup units with the origin at the bottom-left corner.
	/// </summary>
	public static Popup Create(PopupQueue.PopupSettingsParameters param) 
	{
		// Pause game
		if(param.ShouldPause) 
		{
			StopTimeScale();
		}

		// Check for services (usually one)
		bool _hasPlayServices = SocialGamingManager.Instance.GetModuleType("DefaultModule") == "googleplay";
		bool _hasGameCenter = SocialGamingManager.Instance.GetModuleType("DefaultModule") == "gamecenter";
		hasPlayServices = _hasPlayServices;
		hasGameCenter = _hasGameCenter;
		PopupSettings.isMainMenu = param.isMainmenu;
		PopupSettings.buttonPress = false;

		// Create content
		Vector2 _size = (_hasPlayServices || _hasGameCenter) ? new Vector2(2.25f, 1.7f) : new Vector2(2.25f, 1.45f);
		float 	_headlineOffset = _size.y * 0.09f;
		densityScale = ScreenData.densityScale;

		// In the main menu only the density scale applies. In game it is multiplied by the
		// available screen height, for example 0.9 * 2 gives a scale of 1.8.
		float _scalingValue = param.isMainmenu ? densityScale : Config.GetAvailableScreenHeight(true) * densityScale;
		// The border width is one fifteen-point-seventy-fifth of the world-space height at the top
		// of the screen, so frames and padding keep a fixed share of the screen height.
		float _borderDistance = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width,
		                                                                                  Screen.height, 0f)).y / 15.75f;
		int _layer = LayerMask.NameToLayer("UI");
		GameObject _baseGameObject = CreateBackgroundWithHeadline(_size, param.Headline, _borderDistance, _headlineOffset);
		_baseGameObject.layer = _layer;

		// Add popup controller
		PopupSettings _settingsPopup = _baseGameObject.AddComponent<PopupSettings>();
		// Kept for GetPositionForRootObject, which returns this target position.
		_settingsPopup.screenPosition = param.Target.transform.position;
		_settingsPopup.mPauseGame = param.ShouldPause;
		_settingsPopup.mBlockInputs = true;

		// Add buttons
		GameObject _rightButtonCarrier = _settingsPopup.GetRightButtons(_size, param.ShouldPause, _borderDistance);
		// Setting localPosition before parenting gives the same result as after, because the root
		// still has its initial transform until the end of Create.
		_rightButtonCarrier.transform.localPosition = new Vector3(
			_rightButtonCarrier.transform.localPosition.x,
			_size.y - _borderDistance * 0.5f,
			_rightButtonCarrier.transform.localPosition.z
		);
		_rightButtonCarrier.transform.parent = _baseGameObject.transform;

		// Left buttons
		GameObject _leftButtonCarrier = _settingsPopup.GetLeftButtons(_size, param.ShouldPause, _borderDistance);
		_leftButtonCarrier.transform.parent = 	_baseGameObject.transform;
		_leftButtonCarrier.transform.localPosition = new Vector3(
			_leftButtonCarrier.transform.localPosition.x,
			_size.y - _borderDistance * 0.5f,
			_leftButtonCarrier.transform.localPosition.z
		);

		// Bottom buttons
		if(_hasGameCenter || _hasPlayServices) 
		{
			// Its position is not set here, because GetBottomButtons already places its children
			// in popup units.
			GameObject _bottomButtonCarrier = _settingsPopup.GetBottomButtons(_size, param.ShouldPause, _borderDistance);
			_bottomButtonCarrier.transform.parent 	= _baseGameObject.transform;
		}

		// Close button
		float _iconSize = _borderDistance / 4;
		GameObject _closeButton 	= CreateCloseButton(
			PopupConfiguration.CloseButton(),
			_settingsPopup.ClosePopup,
			_settingsPopup.transform
		);
		_closeButton.transform.localPosition 	= new Vector3(_size.x - _borderDistance / 6, _size.y - _borderDistance / 6, -0.05f);
		_closeButton.transform.localScale 		= Vector3.one * _iconSize;

		// SliderBox
		Vector2 _sliderContainerSize 	= new Vector2(_size.x * 0.5f, 0.65f);
		GameObject _sliderCarrier 	= PopupSettings.CreateSliderBox(_sliderContainerSize, PopupSettings.FONT_SIZE_TEXT, _settingsPopup);
		_sliderCarrier.transform.parent 		= _baseGameObject.transform;
		_sliderCarrier.transform.localPosition 	= new Vector3((_size.x - _sliderContainerSize.x) * 0.5f, _size.y - _sliderContainerSize.y - _borderDistance / 2f, -0.075f);

		// Position and scale root object
		Vector3 _position = Vector3.zero;
		if(PopupSettings.isMainMenu) 
		{
			// The main menu centres on the whole screen. In game the ad height is subtracted
			// first, so the popup centres in the area above the ad.
			_position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 1f));
		} 
		else 
		{
			_position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight(true)) * 0.5f, 1f));
		}
		// The root's origin is its bottom-left corner, so half the scaled size is subtracted. For
		// example, with size (2.25, 1.7) and scale 1 it moves by 1.125 left and 0.85 down.
		_position.x -= _size.x * 0.5f * _scalingValue;
		_position.y -= _size.y * 0.5f * _scalingValue;
		_baseGameObject.transform.position = _position;
		_baseGameObject.transform.localScale = Vector3.one * _scalingValue;

		// Layer
		Transform[] _transforms = _baseGameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in _transforms) 
		{
			t.gameObject.layer = _layer;
		}

		// Analytics
		GoogleAnalyticsHandler.LogView("SETTINGS_POPUP");

		return _settingsPopup;
	}

	/// <summary>
	/// Builds the root node with the headline above two stacked frames (back, then a tinted front
	/// 0.02 closer to the camera) and a small frame in the top-right corner for the close button.
	/// The headlineOffset argument is not read.
	/// </summary>
	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset) 
	{
		GameObject parentNode = new GameObject("Popup_Settings");

		// Headline
		Vector2 _headlineSize 	= PopupConfiguration.SettingsHeadlineSize();
		GameObject _headlineReference 	= Popup.CreateHeadline(
			_headlineSize, 
			headline, 
			PopupConfiguration.IconSettingsGear(),
			new Vector4(174f/255f, 218f/255f, 1f, 1f),
			PopupSettings.FONT_SIZE_TEXT
		);
		_headlineReference.transform.parent 	 		= parentNode.transform;
		// The headline is centred horizontally and placed just under the top edge, inset by 15
		// percent of the border.
		_headlineReference.transform.localPosition 	 	= new Vector3(size.x * 0.5f, size.y - _headlineSize.y - border * 0.15f, -0.075f);
		_headlineReference.layer 						= parentNode.gameObject.layer;

		// Boarders
		StretchBox _back 		= new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial());  
		_back.gameObject.transform.parent 				= parentNode.transform;
		_back.gameObject.layer 							= parentNode.gameObject.layer;

		StretchBox _front 		= new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial());  
		_front.gameObject.transform.parent 				= parentNode.transform;
		_front.gameObject.transform.localPosition 		= new Vector3(0f, 0f, -0.02f);
		_front.gameObject.layer 						= parentNode.gameObject.layer;
		_front.SetColor(new Color(240f/255, 238f/255f, 190f/255f, 1f));

		// The frame is one third of the border on each side, and its corner sits one third of a
		// border in from the panel's top-right corner.
		StretchBox _close 		= new StretchBox(border / 3, border / 3, border / 3, PopupConfiguration.CloseStretchBox(), PopupConfiguration.PopupBackgroundMaterial());  
		_close.gameObject.transform.parent 				= parentNode.transform;
		_close.gameObject.transform.localPosition 		= new Vector3(size.x - border / 3, size.y - border / 3, -0.01f);
		_close.gameObject.layer 						= parentNode.gameObject.layer;
		_close.SetColor(new Vector4(174f/255f, 218f/255f, 1f, 1f));

		return parentNode;
	}

	/// <summary>
	/// Creates a tinted box with two horizontal sliders, music in the upper part and sound in the
	/// lower part. Each slider covers 90 percent of the box width with 5 percent margins, and its
	/// callback writes the matching Config volume.
	/// </summary>
	private static GameObject CreateSliderBox(Vector2 size, float border, PopupSettings popup) 
	{
		GameObject parentNode = new GameObject("Sliders");

		StretchBox _box = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		_box.gameObject.transform.parent 		= parentNode.transform;
		_box.SetColor(new Color(254f/255f, 254f/255f, 218f/255f, 1f));

		// Define colors
		Vector4 _progressbarColor	= new Vector4(196f/255f, 196f/255f, 143f/255f, 1f);
		Vector4 _fillColor			= new Vector4(110f/255f, 159f/255f, 202f/255f, 1f);
		Vector4 _thumbColor			= new Vector4(1f, 1f, 1f, 1f);

		// Music slider
		Vector3 _soundSliderPosition 	= new Vector3(
			parentNode.transform.position.x + size.x * 0.05f, 
			parentNode.transform.position.y + size.y * 0.675f,
			parentNode.transform.position.z - 0.05f
		);
		GameObject 	_soundSliderGameObject 	= new GameObject("MusicSlider");
		Slider 		_soundSlider 			= _soundSliderGameObject.AddComponent<Slider>();
		_soundSlider.Init(
			_soundSliderPosition,
			new Vector2(size.x * 0.9f, size.y * 0.065f),
			12000,
			border * 0.5f,
			PopupConfiguration.SettingsProgressbarBackground(), _progressbarColor,
			PopupConfiguration.SettingsProgressbarBackground(), _fillColor,
			PopupConfiguration.SettingsProgressbarThumb(), _thumbColor,
			PopupConfiguration.SettingsProgressbarMusicIcon(),
			0.24f,
			0f, 1f, 0.5f,
			PopupConfiguration.SettingsProgressbarMaterial(),
			popup.SetMusicVolume,
			"MusicSliderSound"
		);
		_soundSliderGameObject.transform.parent 	= parentNode.transform;
		// Loads the saved music volume, so the popup opens showing the current setting.
		_soundSlider.SetValue(Config.musicVolume);

		// Sound slider
		_soundSliderPosition 							= new Vector3(
			parentNode.transform.position.x + size.x * 0.05f, 
			parentNode.transform.position.y + size.y * 0.265f,
			parentNode.transform.position.z - 0.05f
		);
		GameObject 	_sliderGameObject 	= new GameObject("SoundSlider");
		Slider 		_slider 			= _sliderGameObject.AddComponent<Slider>();
		_slider.Init(
			_soundSliderPosition,
			new Vector2(size.x * 0.9f, size.y * 0.065f),
			12000,
			border * 0.5f,
			PopupConfiguration.SettingsProgressbarBackground(), _progressbarColor,
			PopupConfiguration.SettingsProgressbarBackground(), _fillColor,
			PopupConfiguration.SettingsProgressbarThumb(), _thumbColor,
			PopupConfiguration.SettingsProgressbarSoundIcon(),
			0.24f,
			0f, 1f, 0.5f,
			PopupConfiguration.SettingsProgressbarMaterial(),
			popup.SetSoundVolume,
			"SoundEffectsSliderSound"
		);
		_sliderGameObject.transform.parent 	= parentNode.transform;
		_slider.SetValue(Config.soundVolume);

		// Default inputhandler
		popup.defaultInputHandler = _sliderGameObject.GetComponent<InputHandler>();

		return parentNode;
	}

	protected override Vector3 GetPositionForRootObject() 
	{
		return screenPosition;
	}

	protected virtual GameObject GetLeftButtons(Vector2 size, bool shouldPauseGame, float borderDistance) 
	{
		// Converts a horizontal screen-pixel length of StretchBoxBorderSize times the panel width
		// into world units by taking the difference of two camera projections.
		Vector3 _edgeDistanceHelper1 = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
		Vector3 _edgeDistanceHelper2 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(PopupConfiguration.StretchBoxBorderSize() * size.x, 0f, 0f));
		float _edgeDistance = _edgeDistanceHelper2.x - _edgeDistanceHelper1.x;

		// Addiotional padding
		float _additionalvPadding = 0f;
		// For a panel 2.25 wide, the buttons are scaled to 0.28125.
		float iconSize = size.x * 0.125f;
		float _padding = 0.25f;

		// Carrier
		GameObject _buttonCarrier = new GameObject("buttonCarrier");

		// Main menu differes a bit from other menues
		if(PopupSettings.isMainMenu) 
		{

			// Statistics button
			GameObject _statisticsButton = BasicButton.CreateButton(
				"button_stats",
				PopupConfiguration.ButtonStats(),
				OpenStatisticsPopup,
				_buttonCarrier.transform
			);
			// The vertical offset accumulates downwards: each later button subtracts half a scaled
			// button height plus a fraction of the padding from it.
			_additionalvPadding = -defaultButtonSize.y * iconSize * 0.85f; 
			_statisticsButton.transform.parent = _buttonCarrier.transform;
			_statisticsButton.transform.localPosition = new Vector3(
				defaultButtonSize.x / 2 * iconSize + _edgeDistance / iconSize + _padding - (borderDistance * 0.05f),
				_additionalvPadding,
				-0.1f
			);
			// A negative x scale mirrors the sprite, so the icons in the left column face the
			// opposite way to those in the right column.
			_statisticsButton.transform.localScale = new Vector3(-1f, 1f, 1f) * iconSize;


			// Notification button
			GameObject _notificationButton = BasicButton.CreateButton(
				"button_notify",
				PopupConfiguration.ButtonNotifications(),
				OpenNotificationsPopup,
				_buttonCarrier.transform
			);
			_additionalvPadding  -= 0.5f * defaultButtonSize.y * iconSize + 0.775f * _padding; 
			_notificationButton.transform.parent = _buttonCarrier.transform;
			_notificationButton.transform.localPosition = new Vector3(
				defaultButtonSize.x / 2 * iconSize + _edgeDistance / iconSize + _padding - (borderDistance * 0.05f),
				_additionalvPadding,
				-0.1f
			);
			_notificationButton.transform.localScale = new Vector3(-1f, 1f, 1f) * iconSize;

		}
		// Ingame menues differ a bit from the main menu
		else 
		{
			// Main menu button
			GameObject _mainMenuButton = BasicButton.CreateButton(
				"button_home",
				PopupConfiguration.ButtonHome(),
				OpenMainMenu,
				_buttonCarrier.transform
			);
			_additionalvPadding = -defaultButtonSize.y * iconSize * 0.3f; 
			_mainMenuButton.transform.parent = _buttonCarrier.transform;
			_mainMenuButton.transform.localPosition = new Vector3(
				defaultButtonSize.x / 2 * iconSize + _edgeDistance / iconSize + _padding - (borderDistance * 0.05f),
				_additionalvPadding,
				-0.1f
			);
			_mainMenuButton.transform.localScale = new Vector3(-1f, 1f, 1f) * iconSize;

			// Statistics button
			GameObject _statisticsButton = BasicButton.CreateButton(
				"button_stats",
				PopupConfiguration.ButtonStats(),
				OpenStatisticsPopup,
				_buttonCarrier.transform
			);
			_additionalvPadding -= 0.5f * defaultButtonSize.y * iconSize + 0.7f * _padding; 
			_statisticsButton.transform.parent = _buttonCarrier.transform;
			_statisticsButton.transform.localPosition = new Vector3(
				defaultButtonSize.x / 2 * iconSize + _edgeDistance / iconSize + _padding - (borderDistance * 0.05f),
				_additionalvPadding,
				-0.1f
			);
			_statisticsButton.transform.localScale = new Vector3(-1f, 1f, 1f) * iconSize;

			// Notification button
			GameObject _notificationButton = BasicButton.CreateButton(
				"button_notify",
				PopupConfiguration.ButtonNotifications(),
				OpenNotificationsPopup,
				_buttonCarrier.transform
			);
			_additionalvPadding  -= 0.5f * defaultButtonSize.y * iconSize + 0.7f * _padding; 
			_notificationButton.transform.parent 		= _buttonCarrier.transform;
			_notificationButton.transform.localPosition = new Vector3(
				defaultButtonSize.x / 2 * iconSize + _edgeDistance / iconSize + _padding - (borderDistance * 0.05f),
				_additionalvPadding,
				-0.1f
			);
			_notificationButton.transform.localScale = new Vector3(-1f, 1f, 1f) * iconSize;

		}

		return _buttonCarrier;
	}

	/// <summary>
	/// Builds the leaderboard and achievement row for the active service. If neither service flag
	/// is set, it returns an empty carrier, although Create calls it only when one is set.
	/// </summary>
	protected virtual GameObject GetBottomButtons(Vector2 size, bool shouldPauseGame, float borderDistance) 
	{
		Vector3 _edgeDistanceHelper1 = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
		Vector3 _edgeDistanceHelper2 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(PopupConfiguration.StretchBoxBorderSize() * size.x, 0f, 0f));
		float _edgeDistance = _edgeDistanceHelper2.x - _edgeDistanceHelper1.x;

		// Size of one icon
		float iconSize = size.x * 0.125f;
		// Amount that two icons are aligned with
		float _horizontalPadding = 0.25f;
		// Padding in relation to the overall height
		float _verticalHeightPercent = 0.13f;
		// Carrier
		GameObject _buttonCarrier = new GameObject("bottomButtonCarrier");

		// Game Center takes priority if both flags were set. Its backing box is 0.555 of the width
		// and starts at 0.2225, so it is centred: 0.2225 + 0.2775 = 0.5.
		if(hasGameCenter) 
		{
			// Background
			StretchBox _backBottom 		= new StretchBox(size.x * .555f, size.y * 0.115f, PopupSettings.FONT_SIZE_TEXT, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);  
			_backBottom.gameObject.transform.parent 			= _buttonCarrier.transform;
			_backBottom.gameObject.transform.localPosition 		= new Vector3(size.x * 0.2225f, size.y * 0.14f, -0.05f);
			_backBottom.SetColor(new Color(254f/255f, 254f/255f, 218f/255f, 1f));

			// Apples GameCenter Services
			GameObject _leaderboardButton = BasicButton.CreateButton(
				// Button ref
				"button_leaderboard",
				// Sprite for appearances
				PopupConfiguration.ButtonAppleLeaderboard(),
				// Callback
				OpenLeaderbord,
				// Parent transform
				_buttonCarrier.transform
			);
			_leaderboardButton.transform.parent 		= _buttonCarrier.transform;
			// The leaderboard button is placed left of the horizontal centre by half a button
			// width plus the edge distance and padding. The achievement button mirrors this on the
			// right, and both sit 13 percent up from the bottom.
			_leaderboardButton.transform.localPosition = new Vector3(
				0.5f * size.x - defaultButtonSize.x / 2 * iconSize - _edgeDistance / iconSize - 0.75f * _horizontalPadding,
				size.y * _verticalHeightPercent + defaultButtonSize.y / 2 * iconSize,
				-0.15f
			);
			_leaderboardButton.transform.localScale = new Vector3(1f, 1f, 1f) * iconSize;

			GameObject achievementButton = BasicButton.CreateButton(
				// Button ref
				"button_achievements",
				// Sprite for appearances
				PopupConfiguration.ButtonAppleAchievements(),
				// Callback
				OpenAchievements,
				// Parent transform
				_buttonCarrier.transform
			);
			achievementButton.transform.parent 		= _buttonCarrier.transform;
			achievementButton.transform.localPosition = new Vector3(
				0.5f * size.x + defaultButtonSize.x / 2 * iconSize + _edgeDistance / iconSize + 0.75f * _horizontalPadding,
				size.y * _verticalHeightPercent + defaultButtonSize.y / 2 * iconSize,
				-0.15f
			);
			achievementButton.transform.localScale = new Vector3(1f, 1f, 1f) * iconSize;
		}
		// Google PlayServices
		else if(hasPlayServices) 
		{
			// The wider 0.7 box starting at 0.15 is also centred on 0.5, and it leaves room for
			// the Play Games logo at its left end.
			StretchBox _backBottom 		= new StretchBox(size.x * .7f, size.y * 0.115f, PopupSettings.FONT_SIZE_TEXT, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);  
			_backBottom.gameObject.transform.parent 			= _buttonCarrier.transform;
			_backBottom.gameObject.transform.localPosition 		= new Vector3(size.x * 0.15f, size.y * 0.14f, -0.05f);
			_backBottom.SetColor(new Color(254f/255f, 254f/255f, 218f/255f, 1f));
			// The logo is parented to the box itself, so its small local offset moves with the
			// box.
			GameObject _googleService 	= new GameObject("Icon");
			_googleService.transform.parent 			= _backBottom.gameObject.transform;
			_googleService.transform.localPosition 		= new Vector3(0.06f, 0f, -0.1f);
			_googleService.transform.localScale 		= Vector3.one * iconSize;
			SpriteRenderer _googleRenderer 				= _googleService.AddComponent<SpriteRenderer>();
			_googleRenderer.sprite 						= PopupConfiguration.IconGooglePlayServices();

			GameObject _leaderboardButton = BasicButton.CreateButton(
				// Button ref
				"button_leaderboard",
				// Sprite for appearances
				PopupConfiguration.ButtonGoogleLeaderboard(),
				// Callback
				OpenLeaderbord,
				// Parent transform
				_buttonCarrier.transform
			);
			_leaderboardButton.transform.parent 		= _buttonCarrier.transform;
			_leaderboardButton.transform.localPosition = new Vector3(
				0.5f * size.x - defaultButtonSize.x / 2 * iconSize - _edgeDistance / iconSize - 0.75f * _horizontalPadding,
				size.y * _verticalHeightPercent + defaultButtonSize.y / 2 * iconSize,
				-0.15f
			);
			_leaderboardButton.transform.localScale = new Vector3(1f, 1f, 1f) * iconSize;

			GameObject achievementButton = BasicButton.CreateButton(
				// Button ref
				"button_achievements",
				// Sprite for appearances
				PopupConfiguration.ButtonGoogleAchievements(),
				// Callback
				OpenAchievements,
				// Parent transform
				_buttonCarrier.transform
			);
			achievementButton.transform.parent 		= _buttonCarrier.transform;
			achievementButton.transform.localPosition = new Vector3(
				0.5f * size.x + defaultButtonSize.x / 2 * iconSize + _edgeDistance / iconSize + 0.75f * _horizontalPadding,
				size.y * _verticalHeightPercent + defaultButtonSize.y / 2 * iconSize,
				-0.15f
			);
			achievementButton.transform.localScale = new Vector3(1f, 1f, 1f) * iconSize;
		}

		return _buttonCarrier;
	}

	/// <summary>
	/// Builds the info and help column at the right edge, plus a cheats button in debug builds when
	/// the popup is not over the main menu.
	/// </summary>
	protected virtual GameObject GetRightButtons(Vector2 size, bool shouldPauseGame, float borderDistance) 
	{
		Vector3 _edgeDistanceHelper1 = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
		Vector3 _edgeDistanceHelper2 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(PopupConfiguration.StretchBoxBorderSize() * size.x, 0f, 0f));
		float _edgeDistance = _edgeDistanceHelper2.x - _edgeDistanceHelper1.x;

		// Addiotional padding
		float _additionalvPadding = 0f;
		float iconSize = size.x * 0.125f;
		float _padding = 0.25f;

		// Carrier
		GameObject _buttonCarrier = new GameObject("buttonCarrier");

		// Info button
		GameObject _infoButton = BasicButton.CreateButton(
			"button_info",
			PopupConfiguration.ButtonInfo(),
			OpenInfoPopup,
			_buttonCarrier.transform
		);
		Renderer renderer 	= _infoButton.GetComponent<Renderer>();
		// The info button's rendered bounds become the reference size for every other button
		// layout, so this line must stay before any use of defaultButtonSize.
		defaultButtonSize 	= new Vector2(renderer.bounds.size.x, renderer.bounds.size.y);
		// The column starts 0.85 of a scaled button height below the carrier in the main menu and
		// 1.5 heights below it in game, which leaves room above the info button for the cheats
		// button.
		_additionalvPadding = (PopupSettings.isMainMenu) ? -defaultButtonSize.y * iconSize * 0.85f : -defaultButtonSize.y * iconSize * 1.5f; 
		_infoButton.transform.parent = _buttonCarrier.transform;
		_infoButton.transform.localPosition = new Vector3(
			size.x - defaultButtonSize.x / 2 * iconSize - _edgeDistance / iconSize - _padding + borderDistance * 0.05f,
			_additionalvPadding,
			-0.1f
		);
		_infoButton.transform.localScale = Vector3.one * iconSize;

		// Cheats button
		if(!PopupSettings.isMainMenu) 
		{
			// The cheats button exists only in development builds.
			if(Debug.isDebugBuild) 
			{
				GameObject _cheatsButton = BasicButton.CreateButton(
					"button_cheats",
					PopupConfiguration.LockIcon(),
					OpenCheats,
				_buttonCarrier.transform
				);
				_cheatsButton.transform.parent = _buttonCarrier.transform;
				_cheatsButton.transform.localPosition = new Vector3(
					size.x - 0.75f * defaultButtonSize.x * iconSize - _edgeDistance / iconSize - _padding + borderDistance * 0.05f,
					-0.5f * defaultButtonSize.y * iconSize * 0.75f,
					-0.1f
				);
				_cheatsButton.transform.localScale = new Vector3(-1f, 1f, 1f) * iconSize;
			}
		}


		// Help button
		GameObject _helpButton = BasicButton.CreateButton(
			"button_help",
			PopupConfiguration.ButtonHelp(),
			OpenHelpPopup,
			_buttonCarrier.transform
		);
		// Help goes below info, with the gap reduced by 0.8 of the padding in the main menu and by
		// 0.7 in game.
		_additionalvPadding -= (PopupSettings.isMainMenu) ? 
			0.5f * defaultButtonSize.y * iconSize + 0.8f * _padding : 
			0.5f * defaultButtonSize.y * iconSize + 0.7f * _padding; 
		_helpButton.transform.parent = _buttonCarrier.transform;
		_helpButton.transform.localPosition = new Vector3(
			size.x - defaultButtonSize.x / 2 * iconSize - _edgeDistance / iconSize - _padding + borderDistance * 0.05f,
			_additionalvPadding,
			-0.1f
		);
		_helpButton.transform.localScale = Vector3.one * iconSize;

		return _buttonCarrier;
	}

	/// <summary>
	/// Runs only when the base popup accepts input and no other action has fired. It calls the
	/// cancel callback, and in the main menu it returns input to the menu's default handler before
	/// closing the menu's settings state.
	/// </summary>
	public override void ClosePopup() 
	{
		if (CanProcessInputs() && !buttonPress) 
		{
			buttonPress = true;
			if (mCancelCallback != null) 
			{
				mCancelCallback();
			}

			if(PopupSettings.isMainMenu) 
			{
				mInputHandler.GiveInputsToHandler(GlobalGameObjects.MainMenuController.GetDefaultHandler());
				GlobalGameObjects.MainMenuController.CloseSettingsMenu();
			}
				
			RemovePopup(gameObject);
		}
	}

	/// <summary>
	/// Keeps the handler created by the base class so that ClosePopup can pass input focus on when
	/// the popup closes.
	/// </summary>
	protected override PopupInputhandler AddPopupInputhandler() 
	{
		mInputHandler = base.AddPopupInputhandler();
		return mInputHandler;
	}

	/// <summary>
	/// Goes back to the main menu and removes this popup, guarded by the same one-shot latch.
	/// </summary>
	public void OpenMainMenu() 
	{
		if(!buttonPress) 
		{
			buttonPress = true;
			GlobalGameObjects.MainMenuController.OpenMainMenu();
			RemovePopup(gameObject);
		}
	}

	/// <summary>
	/// Localizes each key and joins the results with the given number of newlines. For example, (2,
	/// "A", "B") gives Get("A") + "\n\n" + Get("B"). At least one key is required, because texts[0]
	/// is read directly.
	/// </summary>
	private string CombineTexts(int linebreaks, params string[] texts) 
	{
		string textCombination 	= galrerel.Language.Get(texts[0]);
		string extraBreaks 		= string.Empty;
		for(int i = 0 ; i < linebreaks ; ++i) 
		{
			extraBreaks += "\n"; 
		}
		for(int i = 1 ; i < texts.Length ; ++i) 
		{
			textCombination = textCombination + extraBreaks + galrerel.Language.Get(texts[i]);
		}

		return textCombination;
	}

	public void OpenInfoPopup() 
	{
		// Does nothing if the info popup is already the current popup or if another action has
		// already fired.
		if (PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupInfoParameters || buttonPress) 
		{
			return;
		}
		buttonPress		= true;

		// The font-credit keys are joined with a blank line between them.
		string _infoText = CombineTexts(2,
			"T_INFO_FONT_TITAN_ONE",
			"T_INFO_FONT_LUCKIEST_GUY",
			"T_INFO_FONT_M_PLUS_2P",
			"T_INFO_FONT_BM_HANNA",
			"T_INFO_FONT_SOURCE_HAN_SANS",
			"T_INFO_FONT_CHONBURI"
		);

		// Replace game name
		_infoText = Framework.GetDefaultInfoText(_infoText);

		// Open popup
		PopupQueue.CreatePopup<PopupInfo>(
			new PopupQueue.PopupInfoParameters
			{
				Headline 						= galrerel.Language.Get("T_INFO_TITLE"),
				Text 							= _infoText,
				Target 							= GlobalGameObjects.PauseButtonController.gameObject,
				ShouldPause 					= true,
				AddBackgroundPlane 				= true,
				ResourceDisplayVisibility 		= PopupQueue.Visibility.kHide,
				XpBarVisibility 				= PopupQueue.Visibility.kHide,
				ShopVisibility 					= PopupQueue.Visibility.kHide,
				CallbackClose					= ReopenPopup
			}
		);
		// The settings popup is removed as soon as the replacement has been queued. Its static
		// flags stay set, which lets ReopenPopup read isMainMenu afterwards.
		RemovePopup(gameObject);
	}

	/// <summary>
	/// Uses the static isMainMenu flag, which still holds the value from the last Create call.
	/// </summary>
	private void ReopenPopup() 
	{
		GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainMenu, true);
	}

	public void OpenHelpPopup() 
	{
		// Same guard pattern as OpenInfoPopup. The help board receives the menu context but has no
		// close callback here.
		if (PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupHelpBoardParameters || buttonPress) 
		{
			return;
		}
		buttonPress		= true;

		// Open popup
		PopupQueue.CreatePopup<PopupHelpBoard>(
			new PopupQueue.PopupHelpBoardParameters
			{
				ShopVisibility 							= PopupQueue.Visibility.kHide,
				ResourceDisplayVisibility 				= PopupQueue.Visibility.kHide,
				AddBackgroundPlane 						= true,
				isMainMenu								= isMainMenu
			}
		);
		RemovePopup(gameObject);
	}

	/// <summary>
	/// Opens the notifications popup over the pause button target, hides the HUD displays and
	/// removes this popup.
	/// </summary>
	public void OpenNotificationsPopup() 
	{
		if(PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupNotificationsParameters || buttonPress) 
		{
			return;
		}
		buttonPress = true;

		PopupQueue.PopupNotificationsParameters param 
								= new PopupQueue.PopupNotificationsParameters();
		param.Headline 			= galrerel.Language.Get("T_NOTIFICATION_TITLE");
		param.Target 			= GlobalGameObjects.PauseButtonController.gameObject;
		param.ShouldPause 		= true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility 
								= PopupQueue.Visibility.kHide;
		param.XpBarVisibility 	= PopupQueue.Visibility.kHide;
		param.ShopVisibility 	= PopupQueue.Visibility.kHide;
		param.AddBackgroundPlane = true;
		PopupQueue.CreatePopup<PopupNotifications>(
			param
		);
		RemovePopup(gameObject);
	}

	/// <summary>
	/// Works like OpenNotificationsPopup, but for the statistics popup.
	/// </summary>
	public void OpenStatisticsPopup() 
	{
		if(PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupStatisticsParameters || buttonPress) 
		{
			return;
		}
		buttonPress = true;

		PopupQueue.PopupStatisticsParameters param 
							= new PopupQueue.PopupStatisticsParameters();
		param.Headline 		= galrerel.Language.Get("T_STATISTICS_TITLE");
		param.Target 		= GlobalGameObjects.PauseButtonController.gameObject;
		param.ShouldPause 	= true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility 
							= PopupQueue.Visibility.kHide;
		param.XpBarVisibility 
							= PopupQueue.Visibility.kHide;
		param.ShopVisibility 
							= PopupQueue.Visibility.kHide;
		param.AddBackgroundPlane = true;
		PopupQueue.CreatePopup<PopupStatistics>(
			param
		);
		RemovePopup(gameObject);
	}

	/// <summary>
	/// Shows an OK message that sign-in to Game Center was cancelled. Confirming it reopens the
	/// settings popup in the same context.
	/// </summary>
	public void OpenNoGameCenterPopup() 
	{
		if(PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupOKTextParameters || buttonPress) 
		{
			return;
		}
		buttonPress = true;

		PopupQueue.PopupOKTextParameters param 
							= new PopupQueue.PopupOKTextParameters();
		param.Title 		= galrerel.Language.Get("T_GAMECENTER_TITLE");
		param.Text 			= galrerel.Language.Get("T_GAMECENTER_ERROR_CANCELLED");
		param.ShouldPause 	= true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility 
							= PopupQueue.Visibility.kHide;
		param.XpBarVisibility 
							= PopupQueue.Visibility.kHide;
		param.ShopVisibility 
							= PopupQueue.Visibility.kHide;
		param.AddBackgroundPlane = true;
		param.TextBoxHeight = 0.425f;
		param.CallbackConfirm = () => {
            GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainMenu, true);
		};
		PopupQueue.CreatePopup<PopupOKText>(
			param
		);
		RemovePopup(gameObject);
	}

	/// <summary>
	/// If a player is signed in, all input is blocked and the leaderboard UI is shown. Otherwise a
	/// login starts, and on Game Center the error popup also opens at once.
	/// </summary>
	public void OpenLeaderbord() 
	{
		if(SocialGamingManager.Instance.GetActivePlayer("DefaultModule") != null) 
		{
			GlobalGameObjects.InputMaster.BlockAllInputs(true);
			GlobalGameObjects.LeaderboardManager.ShowLeaderboardPopup();
		} 
		else 
		{
			SocialGamingManager.Instance.Login(null);
			if(hasGameCenter) 
			{
				OpenNoGameCenterPopup();
			}
		}
	}

	/// <summary>
	/// Mirrors OpenLeaderbord, but shows the achievements UI.
	/// </summary>
	public void OpenAchievements() 
	{
		if(SocialGamingManager.Instance.GetActivePlayer("DefaultModule") != null) 
		{
			GlobalGameObjects.InputMaster.BlockAllInputs(true);
			GlobalGameObjects.AchievementManager.ShowAchievementPopup();
		} 
		else 
		{
			SocialGamingManager.Instance.Login(null);
			if(hasGameCenter) 
			{
				OpenNoGameCenterPopup();
			}
		}
	}

	/// <summary>
	/// Does nothing when a player is signed in. On Game Center without a player it shows the error
	/// popup without starting a login, and on other modules it starts a login.
	/// </summary>
	public void OpenQuests() 
	{
		if(SocialGamingManager.Instance.GetActivePlayer("DefaultModule") != null) 
		{
		} 
		else if(hasGameCenter) 
		{
			OpenNoGameCenterPopup();
		}
		else 
		{
			SocialGamingManager.Instance.Login(null);
		}
	}

	/// <summary>
	/// Works only in debug builds: it pauses through the pause handler and removes the popup,
	/// guarded by the latch.
	/// </summary>
	public void OpenCheats() 
	{
		if(Debug.isDebugBuild && !buttonPress) 
		{
			buttonPress = true;
			GlobalGameObjects.PauseHandler.Pause();
			RemovePopup(gameObject);
		}
	}

	/// <summary>
	/// Every call writes the music volume to Config. The tracked value changes only on moves of
	/// more than 0.01, for example from 0.50 to 0.52 but not from 0.50 to 0.505.
	/// </summary>
	public void SetMusicVolume(float volume) 
	{

		if(Mathf.Abs(volume - soundSliderVolume) > 0.01f) 
		{
			soundSliderVolume = volume;
		}

		Config.musicVolume = volume;
	}

	/// <summary>
	/// Same as SetMusicVolume, but writes Config.soundVolume and updates the same tracked field.
	/// </summary>
	public void SetSoundVolume(float volume) 
	{

		if(Mathf.Abs(volume - soundSliderVolume) > 0.01f) 
		{
			soundSliderVolume = volume;
		}
		
		Config.soundVolume = volume;
	}
}
