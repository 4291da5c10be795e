/*
 * Gives the rest of the game static, cached access to single scene objects. Each property reads
 * its private field and, only when that field compares equal to null, searches the loaded scene
 * and stores the result, so later reads skip the search. Most properties search by type. UICamera
 * searches by tag, PropsParent by name, and ShopItemHolder asks ShopItemHolder.GetInstance.
 * Unity's overloaded null check treats a destroyed object as null, so a reference left over from
 * an unloaded scene causes a fresh search on the next read. ResetAllGameObjects clears most fields
 * so that a reloaded scene is searched again.
 */
using UnityEngine;

/// <summary>
/// The class is static, so its cached references live for the whole run rather than with one scene.
/// A reference can therefore outlive the scene that held it.
/// </summary>
public static class GlobalGameObjects
{
	/// <summary>
	/// These are the backing caches for the properties below, and each starts out null. A field
	/// stays null while no matching object is loaded, and in that case every read repeats the scene
	/// search and returns null.
	/// </summary>
	private static WorldConstraints _worldConstraints;
	private static PauseHandler _pauseHandler;
	private static InputMaster _inputMaster;
	private static CameraController _cameraController;
	private static DayController _dayController;
	private static FlockManager _flockManager;
	private static Cloud.CloudMaster _cloudMaster;
	private static ShopItemHolder _shopitemHolder;
	private static Camera _uiCamera;
	private static GameObject _propsParent;
	private static ShopHud _shopHud;
	private static ResourceDisplay _resourceDisplay;
	private static PopupProvider _popupProvider;
	private static ChallengeController _challengeController;
	private static CheckmarkController _checkmarkController;
	private static LightningController _lightningController;
	private static ResourceManager _resourceManager;
	private static ConsumablesSpawnManager _consumablesSpawnManager;
	private static WorldGenerator _worldGenerator;
	private static Cloud.CloudSpriteProvider _cloudSpriteProvider;
	private static Cloud.CloudDensityController _cloudDensityController;
	private static ObjectHighlightHandler _objectHighlightHandler;
	private static GamePadHints _gamePadHints;
	private static PlaceableObjectManager _placeableObjectManager;
	private static PopupManager _popupManager;
	private static ExperienceDisplay _experienceDisplay;
	private static Cheats _cheats;
	private static MessageSystem _messageSystem;
	private static PlayerStats _playerStats;
	private static PastureLimitter _pastureLimitter;
	private static SheepSpawner _sheepSpawner;
	private static WoolSpriteProvider _woolSpriteProvider;
	private static TutorialDisplay _tutorialDisplay;
	private static Config _config;
	private static FlockSizeDisplay _flockSizeDisplay;
	private static PauseButtonController _pauseButtonController;
	private static SheepNeedManager _sheepNeedManager;
	private static StateHandler _stateHandler;
	private static MainMenuController _mainMenuController;
	private static EnvironmentsManager _environmentsManager;
	private static SaveGameManager _saveGameManager;
	private static AmbientMusicController _ambientMusicController;
	private static WeatherController _weatherController;
	private static NotificationController _notificationController;
	private static DailyRewardManager _dailyRewardManager;
	private static ScreenshotDisplay _screenshotDisplay;
	private static ScreenshotManager _screenshotManager;
	private static ColorizeManager _colorizeManager;
	private static InterstitialManager _interstitialManager;
	private static TombstoneManager _tombstoneManager;
	private static InAppPurchaseManager _inAppPurchaseManager;
	private static AchievementManager _achievementManager;
	private static LeaderboardManager _leaderboardManager;
	private static StatisticsManager _statisticsManager;
	private static VirtualCurrencySystem _virtualCurrencySystem;
	private static DialogSystem _dialogSystem;
	private static PrefabPreloader _prefabPreloader;

	/// <summary>
	/// PastureLimitCheck.CheckInsideLimits reads worldMin and worldMax from this. FindObjectOfType
	/// returns one active instance, so with several WorldConstraints in the scene only one of them
	/// is ever used.
	/// </summary>
	public static WorldConstraints WorldConstraints
	{
		get
		{
			// The test is true both for a field that was never set and for a component whose
			// GameObject has been destroyed. In either case the search below runs again.
			if (_worldConstraints == null)
			{
				// FindObjectOfType skips inactive objects and walks every loaded object. Caching
				// the result means the walk happens once per found instance instead of on every
				// read.
				_worldConstraints = GameObject.FindObjectOfType<WorldConstraints>();
			}
			return _worldConstraints;
		}
	}
	/// <summary>
	/// Returns null when no active PauseHandler is loaded. Callers receive that null without any
	/// error from this getter.
	/// </summary>
	public static PauseHandler PauseHandler
	{
		get
		{
			if (_pauseHandler == null)
			{
				_pauseHandler = GameObject.FindObjectOfType<PauseHandler>();
			}
			return _pauseHandler;
		}
    }
    /// <summary>
    /// The search is the same by-type lookup. If the InputMaster object starts inactive, it is not
    /// found until it has been activated.
    /// </summary>
    public static InputMaster InputMaster
    {
        get
        {
            if (_inputMaster == null)
            {
                _inputMaster = GameObject.FindObjectOfType<InputMaster>();
            }
            return _inputMaster;
        }
    }
    /// <summary>
    /// ResetAllGameObjects clears this field, so after a reload the camera controller of the new
    /// scene is found.
    /// </summary>
    public static CameraController CameraController
    {
        get
        {
            if (_cameraController == null)
            {
                _cameraController = GameObject.FindObjectOfType<CameraController>();
            }
            return _cameraController;
        }
    }
    public static DayController DayController
    {
        get
        {
            if (_dayController == null)
            {
                _dayController = GameObject.FindObjectOfType<DayController>();
            }
            return _dayController;
        }
    }
    public static FlockManager FlockManager
    {
        get
        {
            if (_flockManager == null)
            {
                _flockManager = GameObject.FindObjectOfType<FlockManager>();
            }
            return _flockManager;
        }
    }
    /// <summary>
    /// The type lives in the Cloud namespace, as do CloudSpriteProvider and CloudDensityController
    /// below. The lookup and reset behaviour are the same as for the other by-type properties.
    /// </summary>
    public static Cloud.CloudMaster CloudMaster
    {
        get
        {
            if (_cloudMaster == null)
            {
                _cloudMaster = GameObject.FindObjectOfType<Cloud.CloudMaster>();
            }
            return _cloudMaster;
        }
    }
    /// <summary>
    /// Unlike the other properties, this one is filled from ShopItemHolder.GetInstance instead of a
    /// scene search. ResetAllGameObjects does not clear _shopitemHolder, so the same holder comes
    /// back after a reload unless it compares equal to null.
    /// </summary>
    public static ShopItemHolder ShopItemHolder
	{
		get
		{
			if (_shopitemHolder == null)
			{
				_shopitemHolder = ShopItemHolder.GetInstance();
			}
			return _shopitemHolder;
		}
	}
	/// <summary>
	/// Found by the tag UI_Camera, so other cameras in the scene are not picked up. FindWithTag
	/// returns null when no active object carries that tag, and GetComponent is then called on that
	/// result. The tagged camera must therefore exist the first time this is read.
	/// </summary>
	public static Camera UICamera
	{
		get
		{
			if (_uiCamera == null)
			{
				_uiCamera = GameObject.FindWithTag("UI_Camera").GetComponent<Camera>();
			}
			return _uiCamera;
		}
	}
    /// <summary>
    /// Found by the exact name Props. GameObject.Find sees only active objects and returns just one
    /// of them when several share the name.
    /// </summary>
    public static GameObject PropsParent
    {
        get
        {
            if (_propsParent == null)
            {
                _propsParent = GameObject.Find("Props");
            }
            return _propsParent;
        }
    }
    /// <summary>
    /// Both ShopHud and ResourceDisplay below follow the same pattern: a by-type search and a cache
    /// that ResetAllGameObjects clears.
    /// </summary>
    public static ShopHud ShopHud
    {
        get
        {
            if (_shopHud == null)
            {
                _shopHud = GameObject.FindObjectOfType<ShopHud>();
            }
            return _shopHud;
        }
    }
    public static ResourceDisplay ResourceDisplay
    {
        get
        {
            if (_resourceDisplay == null)
            {
                _resourceDisplay = GameObject.FindObjectOfType<ResourceDisplay>();
            }
            return _resourceDisplay;
        }
    }
    public static PopupProvider PopupProvider
    {
        get
        {
            if (_popupProvider == null)
            {
                _popupProvider = GameObject.FindObjectOfType<PopupProvider>();
            }
            return _popupProvider;
        }
    }
    public static ChallengeController ChallengeController
    {
        get
        {
            if (_challengeController == null)
            {
                _challengeController = GameObject.FindObjectOfType<ChallengeController>();
            }
            return _challengeController;
        }
    }
    /// <summary>
    /// ResetAllGameObjects leaves _checkmarkController and _lightningController set. They are
    /// searched again only once their objects are destroyed and compare equal to null.
    /// </summary>
    public static CheckmarkController CheckmarkController
    {
        get
        {
            if (_checkmarkController == null)
            {
                _checkmarkController = GameObject.FindObjectOfType<CheckmarkController>();
            }
            return _checkmarkController;
        }
    }
    public static LightningController LightningController
    {
        get
        {
            if (_lightningController == null)
            {
                _lightningController = GameObject.FindObjectOfType<LightningController>();
            }
            return _lightningController;
        }
    }
    public static ResourceManager ResourceManager
    {
        get
        {
            if (_resourceManager == null)
            {
                _resourceManager = GameObject.FindObjectOfType<ResourceManager>();
            }
            return _resourceManager;
        }
    }
    public static ConsumablesSpawnManager ConsumablesSpawnManager
    {
        get
        {
            if (_consumablesSpawnManager == null)
            {
                _consumablesSpawnManager = GameObject.FindObjectOfType<ConsumablesSpawnManager>();
            }
            return _consumablesSpawnManager;
        }
    }
    /// <summary>
    /// MoveToGround calls GetGroundHeight through this property whenever its position has changed.
    /// The cache spares those frames a scene search.
    /// </summary>
    public static WorldGenerator WorldGenerator
    {
        get
        {
            if (_worldGenerator == null)
            {
                _worldGenerator = GameObject.FindObjectOfType<WorldGenerator>();
            }
            return _worldGenerator;
        }
    }
    public static Cloud.CloudSpriteProvider CloudSpriteProvider
    {
        get
        {
            if (_cloudSpriteProvider == null)
            {
                _cloudSpriteProvider = GameObject.FindObjectOfType<Cloud.CloudSpriteProvider>();
            }
            return _cloudSpriteProvider;
        }
    }
    public static Cloud.CloudDensityController CloudDensityController
    {
        get
        {
            if (_cloudDensityController == null)
            {
                _cloudDensityController = GameObject.FindObjectOfType<Cloud.CloudDensityController>();
            }
            return _cloudDensityController;
        }
    }
    public static ObjectHighlightHandler ObjectHighlightHandler
    {
        get
        {
            if (_objectHighlightHandler == null)
            {
                _objectHighlightHandler = GameObject.FindObjectOfType<ObjectHighlightHandler>();
            }
            return _objectHighlightHandler;
        }
    }
    public static GamePadHints GamePadHints
    {
        get
        {
            if (_gamePadHints == null)
            {
                _gamePadHints = GameObject.FindObjectOfType<GamePadHints>();
            }
            return _gamePadHints;
        }
    }
    public static PlaceableObjectManager PlaceableObjectManager
    {
        get
        {
            if (_placeableObjectManager == null)
            {
                _placeableObjectManager = GameObject.FindObjectOfType<PlaceableObjectManager>();
            }
            return _placeableObjectManager;
        }
    }
    public static PopupManager PopupManager
    {
        get
        {
            if (_popupManager == null)
            {
                _popupManager = GameObject.FindObjectOfType<PopupManager>();
            }
            return _popupManager;
        }
    }
    public static ExperienceDisplay ExperienceDisplay
    {
        get
        {
            if (_experienceDisplay == null)
            {
                _experienceDisplay = GameObject.FindObjectOfType<ExperienceDisplay>();
            }
            return _experienceDisplay;
        }
    }
    /// <summary>
    /// Returns null in scenes that hold no Cheats object. Code reaching for it has to check for
    /// that.
    /// </summary>
    public static Cheats Cheats
    {
        get
        {
            if (_cheats == null)
            {
                _cheats = GameObject.FindObjectOfType<Cheats>();
            }
            return _cheats;
        }
    }
    public static MessageSystem MessageSystem
    {
        get
        {
            if (_messageSystem == null)
            {
                _messageSystem = GameObject.FindObjectOfType<MessageSystem>();
            }
            return _messageSystem;
        }
    }
    public static PlayerStats PlayerStats
    {
        get
        {
            if (_playerStats == null)
            {
                _playerStats = GameObject.FindObjectOfType<PlayerStats>();
            }
            return _playerStats;
        }
    }
    /// <summary>
    /// PastureIncreaseHandler uses this to open the increase popup. PastureLimitCheck uses it to
    /// subscribe to and unsubscribe from OnLimitsChanged, and its OnDeactivated checks this value
    /// for null before unsubscribing.
    /// </summary>
    public static PastureLimitter PastureLimitter
    {
        get
        {
            if (_pastureLimitter == null)
            {
                _pastureLimitter = GameObject.FindObjectOfType<PastureLimitter>();
            }
            return _pastureLimitter;
        }
    }
    public static SheepSpawner SheepSpawner
    {
        get
        {
            if (_sheepSpawner == null)
            {
                _sheepSpawner = GameObject.FindObjectOfType<SheepSpawner>();
            }
            return _sheepSpawner;
        }
    }
    public static WoolSpriteProvider WoolSpriteProvider
    {
        get
        {
            if (_woolSpriteProvider == null)
            {
                _woolSpriteProvider = GameObject.FindObjectOfType<WoolSpriteProvider>();
            }
            return _woolSpriteProvider;
        }
    }
    public static TutorialDisplay TutorialDisplay
    {
        get
        {
            if (_tutorialDisplay == null)
            {
                _tutorialDisplay = GameObject.FindObjectOfType<TutorialDisplay>();
            }
            return _tutorialDisplay;
        }
    }
    /// <summary>
    /// Config is looked up like any other component. A read before its object is loaded returns
    /// null and leaves the cache empty.
    /// </summary>
    public static Config Config
    {
        get
        {
            if (_config == null)
            {
                _config = GameObject.FindObjectOfType<Config>();
            }
            return _config;
        }
    }
    public static FlockSizeDisplay FlockSizeDisplay
    {
        get
        {
            if (_flockSizeDisplay == null)
            {
                _flockSizeDisplay = GameObject.FindObjectOfType<FlockSizeDisplay>();
            }
            return _flockSizeDisplay;
        }
    }
    public static PauseButtonController PauseButtonController
    {
        get
        {
            if (_pauseButtonController == null)
            {
                _pauseButtonController = GameObject.FindObjectOfType<PauseButtonController>();
            }
            return _pauseButtonController;
        }
    }
    public static SheepNeedManager SheepNeedManager
    {
        get
        {
            if (_sheepNeedManager == null)
            {
                _sheepNeedManager = GameObject.FindObjectOfType<SheepNeedManager>();
            }
            return _sheepNeedManager;
        }
    }
    /// <summary>
    /// Cleared by ResetAllGameObjects together with _mainMenuController and _environmentsManager.
    /// </summary>
    public static StateHandler StateHandler
    {
        get
        {
            if (_stateHandler == null)
            {
                _stateHandler = GameObject.FindObjectOfType<StateHandler>();
            }
            return _stateHandler;
        }
    }
    public static MainMenuController MainMenuController
    {
        get
        {
            if (_mainMenuController == null)
            {
                _mainMenuController = GameObject.FindObjectOfType<MainMenuController>();
            }
            return _mainMenuController;
        }
    }
    public static EnvironmentsManager EnvironmentsManager
    {
        get
        {
            if (_environmentsManager == null)
            {
                _environmentsManager = GameObject.FindObjectOfType<EnvironmentsManager>();
            }
            return _environmentsManager;
        }
    }
    /// <summary>
    /// PastureLimitCheck.OnLoad checks this for null and runs its limit check at once when no
    /// SaveGameManager is loaded. ResetAllGameObjects does not clear _saveGameManager.
    /// </summary>
    public static SaveGameManager SaveGameManager
    {
        get
        {
            if (_saveGameManager == null)
            {
                _saveGameManager = GameObject.FindObjectOfType<SaveGameManager>();
            }
            return _saveGameManager;
        }
    }
    /// <summary>
    /// ResetAllGameObjects also leaves _ambientMusicController set, so this keeps returning the
    /// same controller across a reload while that object survives.
    /// </summary>
    public static AmbientMusicController AmbientMusicController
    {
        get
        {
            if (_ambientMusicController == null)
            {
                _ambientMusicController = GameObject.FindObjectOfType<AmbientMusicController>();
            }
            return _ambientMusicController;
        }
    }
    /// <summary>
    /// Backed by _weatherController, which ResetAllGameObjects does clear.
    /// </summary>
    public static WeatherController Weathercontroller
	{
		get
		{
			if (_weatherController == null)
			{
				_weatherController = GameObject.FindObjectOfType<WeatherController>();
			}
			return _weatherController;
		}
	}
    public static NotificationController NotificationController
    {
        get
        {
            if (_notificationController == null)
            {
                _notificationController = GameObject.FindObjectOfType<NotificationController>();
            }
            return _notificationController;
        }
    }
    public static DailyRewardManager DailyRewardManager
    {
        get
        {
            if (_dailyRewardManager == null)
            {
                _dailyRewardManager = GameObject.FindObjectOfType<DailyRewardManager>();
            }
            return _dailyRewardManager;
        }
    }
    /// <summary>
    /// Here the field is accessed with the class name as qualifier. The behaviour is identical to
    /// the unqualified getters.
    /// </summary>
    public static ScreenshotDisplay ScreenshotDisplay
    {
        get
        {
            if (GlobalGameObjects._screenshotDisplay == null)
            {
                GlobalGameObjects._screenshotDisplay = GameObject.FindObjectOfType<ScreenshotDisplay>();
            }
            return GlobalGameObjects._screenshotDisplay;
        }
    }
    public static ScreenshotManager ScreenshotManager
    {
        get
        {
            if (GlobalGameObjects._screenshotManager == null)
            {
                GlobalGameObjects._screenshotManager = GameObject.FindObjectOfType<ScreenshotManager>();
            }
            return GlobalGameObjects._screenshotManager;
        }
    }
    public static ColorizeManager ColorizeManager
    {
        get
        {
            if (_colorizeManager == null)
            {
                _colorizeManager = GameObject.FindObjectOfType<ColorizeManager>();
            }
            return _colorizeManager;
        }
    }
    /// <summary>
    /// _interstitialManager is another field that ResetAllGameObjects does not clear.
    /// </summary>
    public static InterstitialManager InterstitialManager
    {
        get
        {
            if (_interstitialManager == null)
            {
                _interstitialManager = GameObject.FindObjectOfType<InterstitialManager>();
            }
            return _interstitialManager;
        }
    }
    public static TombstoneManager TombstoneManager
    {
        get
        {
            if (_tombstoneManager == null)
            {
                _tombstoneManager = GameObject.FindObjectOfType<TombstoneManager>();
            }
            return _tombstoneManager;
        }
    }
    public static InAppPurchaseManager InAppPurchaseManager
    {
        get
        {
            if (_inAppPurchaseManager == null)
            {
                _inAppPurchaseManager = GameObject.FindObjectOfType<InAppPurchaseManager>();
            }
            return _inAppPurchaseManager;
        }
    }
    public static AchievementManager AchievementManager
    {
        get
        {
            if (_achievementManager == null)
            {
                _achievementManager = GameObject.FindObjectOfType<AchievementManager>();
            }
            return _achievementManager;
        }
    }
    public static LeaderboardManager LeaderboardManager
    {
        get
        {
            if (_leaderboardManager == null)
            {
                _leaderboardManager = GameObject.FindObjectOfType<LeaderboardManager>();
            }
            return _leaderboardManager;
        }
    }
    public static StatisticsManager StatisticsManager
    {
        get
        {
            if (_statisticsManager == null)
            {
                _statisticsManager = GameObject.FindObjectOfType<StatisticsManager>();
            }
            return _statisticsManager;
        }
    }
    public static VirtualCurrencySystem VirtualCurrencySystem
    {
        get
        {
            if (_virtualCurrencySystem == null)
            {
                _virtualCurrencySystem = GameObject.FindObjectOfType<VirtualCurrencySystem>();
            }
            return _virtualCurrencySystem;
        }
    }
    /// <summary>
    /// _dialogSystem is not cleared by ResetAllGameObjects either, so it is searched again only
    /// after its object is destroyed.
    /// </summary>
    public static DialogSystem DialogSystem
    {
        get
        {
            if (_dialogSystem == null)
            {
                _dialogSystem = GameObject.FindObjectOfType<DialogSystem>();
            }
            return _dialogSystem;
        }
    }

    /// <summary>
    /// This is the last cached lookup. Any new cache field needs a matching null assignment in
    /// ResetAllGameObjects if it must be found again after a reload.
    /// </summary>
    public static PrefabPreloader PrefabPreloader
    {
        get
        {
            if (_prefabPreloader == null)
            {
                _prefabPreloader = GameObject.FindObjectOfType<PrefabPreloader>();
            }
            return _prefabPreloader;
        }
    }
        
    //call this when we reload the game so that all gameobjects are found again
    public static void ResetAllGameObjects()
    {
        // The method only nulls fields; the next read of each property runs its search. Fields not
        // listed here keep their references: _shopitemHolder, _uiCamera, _propsParent,
        // _checkmarkController, _lightningController, _saveGameManager, _ambientMusicController,
        // _interstitialManager and _dialogSystem. Those are searched again only once they compare
        // equal to null.
        _worldConstraints = null;
        _inputMaster = null;
        _cameraController = null;
        _dayController = null;
        _flockManager = null;
        _cloudMaster = null;
        _shopHud = null;
        _pauseHandler = null;
        _shopHud = null;
        _resourceDisplay = null;
        _popupProvider = null;
        _challengeController = null;
        _resourceManager = null;
        _consumablesSpawnManager = null;
        _worldGenerator = null;
        _cloudSpriteProvider = null;
        _cloudDensityController = null;
        _objectHighlightHandler = null;
        _gamePadHints = null;
        _placeableObjectManager = null;
        _popupManager = null;
        _experienceDisplay = null;
        _cheats = null;
        _messageSystem = null;
        _playerStats = null;
        _pastureLimitter = null;
        _sheepSpawner = null;
        _woolSpriteProvider = null;
        _tutorialDisplay = null;
        _config = null;
        _flockSizeDisplay = null;
        _pauseButtonController = null;
        _sheepNeedManager = null;
        _stateHandler = null;
        _environmentsManager = null;
        _mainMenuController = null;
        _weatherController = null;
        _notificationController = null;
        _dailyRewardManager = null;
        _screenshotDisplay = null;
        _screenshotManager = null;
        _colorizeManager = null;
        _tombstoneManager = null;
        _inAppPurchaseManager = null;
        _achievementManager = null;
        _leaderboardManager = null;
        _statisticsManager = null;
        _virtualCurrencySystem = null;
        _prefabPreloader = null;
    }
}
