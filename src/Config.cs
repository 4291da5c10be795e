using System;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// The game's settings and the layout facts that follow from them. What the player chooses (sound
/// and music volume, notifications, analytics consent, removed ads, cheats, the unlocked shop) is
/// kept in the save game through the Config object among the managers, so it comes back after a
/// restart. The instance in the scene also carries the tuning values of the ad and dialog backends
/// in configData.
/// </summary>
public class Config : MonoBehaviour, ISavegameSerializeable
{
	[Serializable]
	public class ConfigData
	{
		public int rateMeTimeout0 = 1;
		public int rateMeTimeout1 = 3;
		public int rateMeTimeout2 = 7;
		public int rateMeTimeout3 = 14;

		public int interstitialWeightAdColony = 1;
		public int interstitialWeightAdMob = 1;
		public int interstitialWeightChartboost = 1;

		public int offerWallWeightSponsorPay = 1;
		public int offerWallWeightSuperSonic = 1;

		/// <summary>
		/// Seconds of play between two video interstitials, and before the first rewarded video.
		/// </summary>
		public float interstitialRequestInterval = 300f;
		public float rewardedInterstitialRequestInterval = 180f;
	}

	public delegate void ConfigChanged();

	/// <summary>
	/// Raised when the ad banner is shown again after HideAds(true).
	/// </summary>
	public static event ConfigChanged OnAdsEnabled;
	/// <summary>
	/// Raised once when the ads are removed; HasAds is false from then on.
	/// </summary>
	public static event ConfigChanged OnAdsDisabled;
	public static event ConfigChanged OnLayoutChanged;

	public const float TapDuration = 0.3f;
	public const float LongPressDuration = 1f;
	public const float AxisPressedRatio = 0.5f;
	public const int MaxResourceInstancesAtOnce = 20;

	/// <summary>
	/// Height of the ad banner and the padding at the screen edges, in density independent pixels
	/// (one of them is one pixel at 160 dpi).
	/// </summary>
	private const float AD_BANNER_HEIGHT = 50f;
	private const float SCREEN_PADDING = 8f;
	private const float DEFAULT_DPI = 160f;

	/// <summary>
	/// Set when the application quits, so OnDestroy and OnDisable handlers can skip work on objects
	/// that are being torn down with it.
	/// </summary>
	public static bool applicationHasQuit = false;

	/// <summary>
	/// Makes every shop item affordable; off unless a developer turns it on.
	/// </summary>
	public static bool ShopItemsForFree = false;

	public ConfigData configData = new ConfigData();

	private static float mSoundVolume = 1f;
	private static float mMusicVolume = 1f;
	// The game starts in the main menu, where the banner is hidden until the game is entered.
	private static bool mAdsHidden = true;
	private static bool mAllowNotifications = true;
	private static bool mTvLayout = false;
	private static long mLastUniqueId = 0;

	private void OnApplicationQuit()
	{
		applicationHasQuit = true;
	}

	#region ISavegameSerializeable implementation

	[SaveGameValue]
	public static float soundVolume
	{
		get { return mSoundVolume; }
		set
		{
			mSoundVolume = value;
			MasterAudio.MasterVolumeLevel = value;
		}
	}

	[SaveGameValue]
	public static float musicVolume
	{
		get { return mMusicVolume; }
		set
		{
			mMusicVolume = value;
			MasterAudio.PlaylistMasterVolume = value;
			MasterAudio.SetBusVolumeByName("Music", value);
		}
	}

	[SaveGameValue]
	public static bool AllowNotifications
	{
		get { return mAllowNotifications; }
		set { mAllowNotifications = value; }
	}

	/// <summary>
	/// The player's answer to the consent popup; no consent until it is answered.
	/// </summary>
	[SaveGameValue]
	public static bool AllowGoogleAnalytics { get; set; }

	/// <summary>
	/// Becomes true when the shop is enabled for the first time and stays so.
	/// </summary>
	[SaveGameValue]
	public static bool ShowShop { get; set; }

	[SaveGameValue]
	public static bool SAVEGAME_ONLY_cheatsEnabled { get; set; }

	[SaveGameValue]
	public static bool SAVEGAME_ONLY_adsRemoved { get; set; }

	/// <summary>
	/// Applies the loaded volumes, or the defaults when there was no save game.
	/// </summary>
	public void OnLoad()
	{
		MasterAudio.MasterVolumeLevel = soundVolume;
		MasterAudio.PlaylistMasterVolume = musicVolume;
		MasterAudio.SetBusVolumeByName("Music", musicVolume);
	}

	#endregion

	#region Settings

	/// <summary>
	/// True while no save game was there to load, that is in the first run of the game.
	/// </summary>
	public static bool IsFirstStart
	{
		get { return !SaveGameManager.loadedFromSavegame; }
	}

	public static bool CheatsEnabled()
	{
		return SAVEGAME_ONLY_cheatsEnabled;
	}

	public static void EnableCheats(bool enable)
	{
		SAVEGAME_ONLY_cheatsEnabled = enable;
	}

	/// <summary>
	/// Silences sound and music while paused, for example while the offer wall is open; unpausing
	/// brings back the player's volumes.
	/// </summary>
	public static void PauseSoundAndMusic(bool pause)
	{
		MasterAudio.MasterVolumeLevel = pause ? 0f : soundVolume;
		MasterAudio.PlaylistMasterVolume = pause ? 0f : musicVolume;
		MasterAudio.SetBusVolumeByName("Music", pause ? 0f : musicVolume);
	}

	/// <summary>
	/// A new id on every read. Ids are taken from the clock, so they stay unique across restarts
	/// without being stored; two reads within one tick still get different ids.
	/// </summary>
	public static long uniqueId
	{
		get
		{
			long id = DateTime.UtcNow.Ticks;
			if (id <= mLastUniqueId)
			{
				id = mLastUniqueId + 1;
			}
			mLastUniqueId = id;
			return id;
		}
	}

	#endregion

	#region Ads

	/// <summary>
	/// True until the ads are removed.
	/// </summary>
	public static bool HasAds
	{
		get { return !SAVEGAME_ONLY_adsRemoved; }
	}

	/// <summary>
	/// Called when the purchase that removes the ads succeeded or was restored.
	/// </summary>
	public static void OnRemoveAdsSucceeded()
	{
		if (HasAds)
		{
			SAVEGAME_ONLY_adsRemoved = true;
			if (OnAdsDisabled != null)
			{
				OnAdsDisabled();
			}
		}
	}

	/// <summary>
	/// Hides the ad banner while the main menu is open. Only showing it again raises an event, so
	/// the hud moves back below the banner; the camera resizes itself through its caller.
	/// </summary>
	public static void HideAds(bool hide)
	{
		bool wasHidden = mAdsHidden;
		mAdsHidden = hide;
		if (wasHidden && !hide && HasAds && OnAdsEnabled != null)
		{
			OnAdsEnabled();
		}
	}

	/// <summary>
	/// Height of the ad banner at the top of the screen in pixels; 0 once the ads are removed. With
	/// checkAdVisibility a hidden banner counts as 0 too.
	/// </summary>
	public static float GetAdHeight(bool checkAdVisibility = true)
	{
		if (!HasAds || (checkAdVisibility && mAdsHidden))
		{
			return 0f;
		}
		return AD_BANNER_HEIGHT * ScreenData.dpi / DEFAULT_DPI;
	}

	/// <summary>
	/// The part of the screen height left below the ad banner, from 0 to 1.
	/// </summary>
	public static float GetAvailableScreenHeight(bool checkAdVisibility = true)
	{
		return (Screen.height - GetAdHeight(checkAdVisibility)) / Screen.height;
	}

	#endregion

	#region Layout

	/// <summary>
	/// The margin kept from the screen edges, in world units of the UI camera at depth z.
	/// </summary>
	public static float GetPaddingForZPosition(float z)
	{
		Camera camera = GlobalGameObjects.UICamera;
		float padding = SCREEN_PADDING * ScreenData.dpi / DEFAULT_DPI;
		return camera.ScreenToWorldPoint(new Vector3(padding, 0f, z)).x - camera.ScreenToWorldPoint(new Vector3(0f, 0f, z)).x;
	}

	public static bool IsTvLayout()
	{
		return mTvLayout;
	}

	/// <summary>
	/// The TV layout keeps a border around the screen for televisions that cut off its edges.
	/// </summary>
	public static void UseTvLayout(bool useTvLayout)
	{
		mTvLayout = useTvLayout;
		if (OnLayoutChanged != null)
		{
			OnLayoutChanged();
		}
	}

	#endregion
}
