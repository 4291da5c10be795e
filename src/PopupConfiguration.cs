/*
 * Holds the sprites, materials, fonts, colors and layout numbers that popups are drawn with. They
 * are assigned in the Unity Inspector on one scene object and read through static accessor
 * methods. Every accessor goes through the lazily cached instance property, so callers need no
 * reference to the object, but an active PopupConfiguration must be in the scene before any
 * accessor is called. When it starts, the component measures four headlines (settings,
 * notifications, info, statistics) with a temporary text object and lowers headlineScale to the
 * smallest scale found. HeadlineScale therefore returns the Inspector value until Start has run
 * and the fitted value afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour so its serialized fields can be set in the Inspector; all fields are private, so
/// the static methods below are how other code reads them.
/// </summary>
public class PopupConfiguration : MonoBehaviour 
{
	/// <summary>
	/// Cache for the instance property; stays null until the first lookup that finds an object.
	/// </summary>
	private static PopupConfiguration _instance;

    /// <summary>
    /// HeaderAttribute only groups the following fields under a title in the Inspector and has no
    /// runtime effect. Fields without an initializer keep zero or null unless they are assigned in
    /// the Inspector.
    /// </summary>
    [HeaderAttribute("General")]

    [SerializeField]
    private float stretchBoxBorderSize;

    [SerializeField]
	private Sprite popupBackgroundSprite;

    [SerializeField]
    private Sprite popupBackgroundOverlaySprite;

    [SerializeField]
    private Color popupBackgroundOverlayColor;

	[SerializeField]
	private Material popupBackgroundMaterial;

    [SerializeField]
    private Sprite buttonAccept;

	[SerializeField]
	private Sprite buttonIconCancel;

    [SerializeField]
    private Sprite buttonDustBin;

    /// <summary>
    /// Has no initializer, so HeadlineHeightPercentage returns 0 unless a value is set in the
    /// Inspector; the same holds for headlineWidthPercentage below.
    /// </summary>
    [SerializeField]
    private float headlineHeightPercentage;

    [SerializeField]
    private float headlineWidthPercentage;

    [SerializeField]
    private Sprite[] highlightFrames;

	[SerializeField]
	private Material saturationMaterial;

	[SerializeField]
	private Sprite lockIcon;

	[SerializeField]
	private Material lockedTextMaterial;

    [SerializeField]
    private Material textShadowSmall;

    [SerializeField]
    private CCFont numberFontBig;

    [SerializeField]
    private CCFont numberFontSmall;

    [HeaderAttribute("Increase Pasutre Popup")]
    [SerializeField]
	private Sprite iconFlocksize;

	[SerializeField]
	private Sprite progressbarStretchbox;

    [HeaderAttribute("Speechbubble Popup")]
    [SerializeField]
    private Sprite speechbubbleStretchbox;

    [SerializeField]
    private Sprite speechbubbleArrow;

    [SerializeField]
    [HeaderAttribute("Tutorial Board Popup")]
    private Sprite tutorialBoard;

    [SerializeField]
    private Material unlitColorMaterial;

    [SerializeField]
    private Sprite boardDescriptionBackground;

    [SerializeField]
    private Sprite buttonBoardConfirm;

    [SerializeField]
    private Sprite buttonShadowRight;

    [SerializeField]
    private GameObject tutorialAnimationPrefab;

    [SerializeField]
    private Material tutorialAnimationMaterial;

    [SerializeField]
    private Material tutorialAnimationTextMaterial;


    [SerializeField]
    [HeaderAttribute("Help Board Popup")]
    private Sprite buttonArrowLeft;

    [SerializeField]
    private Sprite buttonArrowRight;

    [SerializeField]
    private Sprite pageCounter;

    [SerializeField]
    private Material pageCounterMaterial;

    [SerializeField]
    private CCFont pageCounterFont;

    [SerializeField]
    [HeaderAttribute("Challenge Popup")]
    private Sprite challengeBackground;

    [SerializeField]
    private Sprite challengeDescriptionBackground;

    [SerializeField]
    private Sprite challengeDescriptionBackgroundOverlay;

    [SerializeField]
    private Color challengeDescriptionBackgroundOverlayColor;

    [SerializeField]
    private Sprite challengeRewardBackground;

    [HeaderAttribute("Reward Popups")]
    [SerializeField]
    private Sprite rewardBackground;

    [SerializeField]
    private Sprite rewardGlow;

    [SerializeField]
    private Material rewardTextMaterial;

    [SerializeField]
    private Material rewardTitleMaterial;

    [SerializeField]
    private Sprite transparentBubble;


	[HeaderAttribute("Environment Popup")]
	[SerializeField]
	private Sprite environmentBackground;

	[SerializeField]
	private Material environmentTitleMaterial;

	[SerializeField]
	private Sprite environmentStretchboxFront;

	[SerializeField]
	private Sprite environmentStretchboxBack;

    [SerializeField]
    private Sprite environmentStretchboxActive;

    [SerializeField]
	private Material environmentIconTitleMaterial;

	[HeaderAttribute("Settings Popup")]
	[SerializeField]
	private Sprite iconSettingsGear;

	[SerializeField]
	private Sprite iconGooglePlayServices;

    [SerializeField]
    private Sprite buttonHome;

    [SerializeField]
    private Sprite buttonInfo;

    [SerializeField]
    private Sprite buttonHelp;

    [SerializeField]
    private Sprite buttonStats;

    [SerializeField]
    private Sprite buttonNotifications;

    [SerializeField]
    private Sprite buttonAppleLeaderboard;

    [SerializeField]
    private Sprite buttonAppleAchievements;

    [SerializeField]
    private Sprite buttonGoogleLeaderboard;

    [SerializeField]
    private Sprite buttonGoogleAchievements;

    [SerializeField]
    private Sprite buttonGoogleQuests;

    [SerializeField]
	private Sprite closeStretchBox;

	[SerializeField]
	private Sprite closeButton;

	[SerializeField]
	private Sprite settingsBackgroundBack;

	[SerializeField]
	private Sprite settingsBackgroundFront;

	[SerializeField]
	private Sprite settingsSliderBackground;

	[SerializeField]
	private Sprite settingsProgressbarBackground;

	[SerializeField]
	private Sprite settingsProgressbarForeground;

	[SerializeField]
	private Sprite settingsProgressbarMusicIcon;

	[SerializeField]
	private Sprite settingsProgressbarSoundIcon;

	[SerializeField]
	private Sprite settingsProgressbarThumb;

	[SerializeField]
	private Material settingsProgressbarThumbMaterial;

	[SerializeField]
	private Material settingsProgressbarMaterial;

    [SerializeField]
	[HeaderAttribute("Notifications Popup")]
	private Sprite closeButtonOrange;

	[SerializeField]
	private Sprite iconNotificationsOn;

	[SerializeField]
	private Sprite iconNotificationsOff;

	[SerializeField]
	private Sprite notificationsIcon;

	[SerializeField]
	private Material notificationTextToggled;

	[SerializeField]
	private Material notificationTextUntoggled;

	[SerializeField]
	private Material notificationTextDescription;

    [SerializeField]
	[HeaderAttribute("Statistics Popup")]
	private Sprite closeButtonPurple;

	[SerializeField]
	private Sprite statisticsIcon;

	[SerializeField]
	private Sprite statisticsScrollbarBack;

	[SerializeField]
	private Sprite statisticsScrollbarFront;

	[SerializeField]
	private Material statisticsTextLight;

	[SerializeField]
	private Material statisticsTextDark;

	[SerializeField]
	private Material statisticsNumberLight;

	[SerializeField]
	private Material statisticsNumberDark;

	[SerializeField]
	private CCFont statisticsNumberFontLight;

	[SerializeField]
	private CCFont statisticsNumberFontDark;

    [SerializeField]
	[HeaderAttribute("Info Popup")]
	private Material infoText;

	[SerializeField]
	private Sprite closeButtonYellow;

	[SerializeField]
	private Sprite infoIcon;

    [HeaderAttribute("Screenshot Popup")]
    [SerializeField]
    private Sprite screenshotPopupBackground;

    [SerializeField]
    private Sprite screenshotPopupFrame;

    [SerializeField]
    private Sprite screenshotPopupGlow;

    [SerializeField]
    private Material screenshotMaterial;

    [SerializeField]
    private Sprite screenshotZoomButton;

    [SerializeField]
    private Sprite screenshotSaveLocalButton;

    [SerializeField]
    private Sprite screenshotSaveSuccessfulButton;

    [SerializeField]
    private Sprite screenshotShareButton;

    [HeaderAttribute("Daily Reward Popup")]
    [SerializeField]
    private Material dailyRewardOutlineMaterialInner;

    [SerializeField]
    private Material dailyRewardOutlineMaterialOuter;

    [SerializeField]
    private Material dailyRewardHighlightedMaterial;

    [SerializeField]
    private Material dailyRewardLaterMaterial;

    [SerializeField]
    private Sprite doubleRewardIcon;

    [SerializeField]
    private Sprite doubleRewardButton;

    [SerializeField]
    private Sprite doubleRewardSpinner;

    [SerializeField]
    private Sprite rewardGem;

    [SerializeField]
    private Sprite checkmark;

    [HeaderAttribute("Google Analytics Popup")]
    [SerializeField]
    private Material privacyPolicyTextMaterial;

    [SerializeField]
    private Sprite privacyPolicyButtonBack;

    [SerializeField]
    private Sprite privacyPolicyButtonFront;

    [HeaderAttribute("Press To Continue Popup")]
    [SerializeField]
    private Material pressToContinueTextMaterial;

    [SerializeField]
    [HeaderAttribute("Gem Shop Extension")]
    private Sprite removeAdsButton;

    [SerializeField]
    private Sprite removedAdsButton;

    [SerializeField]
    private Sprite restoreTransactionsButton;

    [SerializeField]
    private Material shopExtensionMaterial;

    [SerializeField]
    private Sprite shopPriceTag;

    [SerializeField]
    private Sprite shopPriceTagBackground;

    [SerializeField]
    private Material shopPriceTagMaterial;

    [SerializeField]
    private Material shopPriceMaterial;

    [SerializeField]
    private Material shopPriceNumberMaterial;

    /// <summary>
    /// Only a starting value. Start replaces it with the minimum of itself and the scale each
    /// measured headline ends with, so at runtime it can go down but never up.
    /// </summary>
    [HeaderAttribute("Popup Headlines")]
    [SerializeField]
    private float headlineScale = 0.19f;

    /// <summary>
    /// A language key, translated through galrerel.Language.Get when measured, not display text.
    /// </summary>
    [SerializeField]
    private string settingsHeadline = "T_SETTINGS_TITLE";
    /// <summary>
    /// Target box for the settings headline in local units. x is the width the scaled title text
    /// plus its icon must fit into. y, plus extraStretch in Start, sets the icon's larger side, and
    /// it also sets the height handed to the text fit.
    /// </summary>
    [SerializeField]
    private Vector2 settingsHeadlineSize = new Vector2(1.6875f, 0.15f);

    /// <summary>
    /// Same pairing of language key and target size as the settings headline, measured the same way
    /// in Start; the statistics and info pairs below follow the same pattern.
    /// </summary>
    [SerializeField]
    private string notificationsHeadline = "T_NOTIFICATION_TITLE";
    [SerializeField]
    private Vector2 notificationsHeadlineSize = new Vector2(1.5f, 0.15f);

    [SerializeField]
    private string statisticsHeadline = "T_STATISTICS_TITLE";
    [SerializeField]
    private Vector2 statisticsHeadlineSize = new Vector2(1.95f, 0.15f);

    [SerializeField]
    private string infoHeadline = "T_INFO_TITLE";
    [SerializeField]
    private Vector2 infoHeadlineSize = new Vector2(1.95f, 0.15f);

    /// <summary>
    /// Rebuilt in Start and only read there. Entry order only changes the order of measurement, not
    /// the result, because only the minimum scale is kept.
    /// </summary>
    private List<HeadlineStruct> mHeadlines;

    /// <summary>
    /// Bundles a headline's language key, target size and icon; the setters are private, so the
    /// values are fixed when the object is constructed.
    /// </summary>
    public class HeadlineStruct
    {
        public HeadlineStruct(string _title, Vector2 _size, Sprite _icon)
        {
            this.title = _title;
            this.size = _size;
            this.icon = _icon;
        }

        public string title {get; private set;}

        public Vector2 size {get; private set;}

        public Sprite icon {get; private set;}
    }

    //static getter for the instance
    private static PopupConfiguration instance
    {
        // Searches the scene with FindObjectOfType only while the cache is null. Unity's
        // overloaded == treats a destroyed component as null, so after this object is destroyed
        // the next access searches again. If no active PopupConfiguration exists, this returns
        // null and every static accessor throws NullReferenceException when it dereferences it.
        get
        {
            //if instance is null
            if (_instance == null)
            {
                //get instance
                _instance = FindObjectOfType<PopupConfiguration>();
            }

            //return
            return _instance;
        }
    }

    /// <summary>
    /// Each accessor from here on reads one serialized field through instance without caching it,
    /// so a value changed in the Inspector at runtime shows up on the next call.
    /// </summary>
    public static float StretchBoxBorderSize()
    {
        return instance.stretchBoxBorderSize;
    }

    public static Sprite PopupBackgroundSprite()
    {
		return instance.popupBackgroundSprite;
    }

    public static Sprite PopupBackgroundOverlaySprite()
    {
        return instance.popupBackgroundOverlaySprite;
    }

    /// <summary>
    /// Color is a struct, so callers get a copy, and changing it leaves the configured value alone;
    /// the same applies to every Color and Vector2 accessor here.
    /// </summary>
    public static Color PopupBackgroundOverlayColor()
    {
        return instance.popupBackgroundOverlayColor;
    }

	public static Material PopupBackgroundMaterial()
	{
		return instance.popupBackgroundMaterial;
    }

	public static Sprite ButtonAccept() 
	{
		return instance.buttonAccept;
	}

	public static Sprite ButtonIconCancel()
	{
		return instance.buttonIconCancel;
	}

    public static Sprite ButtonHome()
    {
        return instance.buttonHome;
    }

    public static Sprite ButtonInfo() 
	{
        return instance.buttonInfo;
    }

    public static Sprite ButtonHelp()
    {
        return instance.buttonHelp;
    }

    public static Sprite ButtonStats()
    {
        return instance.buttonStats;
    }

    public static Sprite ButtonNotifications()
    {
        return instance.buttonNotifications;
    }

    public static Sprite ButtonAppleLeaderboard()
    {
        return instance.buttonAppleLeaderboard;
    }

    public static Sprite ButtonAppleAchievements()
    {
        return instance.buttonAppleAchievements;
    }

    public static Sprite ButtonGoogleLeaderboard()
    {
        return instance.buttonGoogleLeaderboard;
    }

    public static Sprite ButtonGoogleAchievements()
    {
        return instance.buttonGoogleAchievements;
    }

    public static Sprite ButtonGoogleQuests()
    {
        return instance.buttonGoogleQuests;
    }

    public static Sprite IconSettingsGear() 
	{
		return instance.iconSettingsGear;
	}

	/// <summary>
	/// Returns iconNotificationsOn; NotificationsOff below returns the matching off icon from the
	/// Notifications Popup group.
	/// </summary>
	public static Sprite NotificationsOn() 
	{
		return instance.iconNotificationsOn;
	}

	public static Sprite NotificationsOff() 
	{
		return instance.iconNotificationsOff;
	}

	public static Sprite IconGooglePlayServices() 
	{
		return instance.iconGooglePlayServices;
	}

	public static Sprite CloseStretchBox()
	{
		return instance.closeStretchBox;
	}

	public static Sprite CloseButton()
	{
		return instance.closeButton;
	}

	public static Sprite CloseButtonOrange()
	{
		return instance.closeButtonOrange;
	}

	public static Sprite SettingsBackgroundBack() 
	{
		return instance.settingsBackgroundBack;
	}

	public static Sprite SettingsBackgroundFront() 
	{
		return instance.settingsBackgroundFront;
	}

	public static Sprite SettingsSliderBackground() 
	{
		return instance.settingsSliderBackground;
	}

    public static float HeadlineHeightPercentage()
    {
        return instance.headlineHeightPercentage;
    }

    public static float HeadlineWidthPercentage()
    {
        return instance.headlineWidthPercentage;
    }

	public static Sprite SettingsProgressbarBackground() 
	{
		return instance.settingsProgressbarBackground;
	}

	public static Sprite SettingsProgressbarForeground() 
	{
		return instance.settingsProgressbarForeground;
	}

	public static Sprite SettingsProgressbarMusicIcon() 
	{
		return instance.settingsProgressbarMusicIcon;
	}

	public static Sprite SettingsProgressbarSoundIcon() 
	{
		return instance.settingsProgressbarSoundIcon;
	}

	public static Sprite NotificationsIcon() 
	{
		return instance.notificationsIcon;
	}

	public static Sprite SettingsProgressbarThumb() 
	{
		return instance.settingsProgressbarThumb;
	}

	public static Material SettingsProgressbarMaterial()
	{
		return instance.settingsProgressbarMaterial;
	}

	public static Material SettingsProgressbarThumbMaterial()
	{
		return instance.settingsProgressbarThumbMaterial;
	}

	public static Sprite StatisticsIcon() 
	{
		return instance.statisticsIcon;
	}

	public static Sprite StatisticsScollbarFront() 
	{
		return instance.statisticsScrollbarFront;
	}

	public static Sprite StatisticsScrollbarBack() 
	{
		return instance.statisticsScrollbarBack;
	}

	public static Sprite CloseButtonPurple() 
	{
		return instance.closeButtonPurple;
	}

	public static Material StatisticsTextLight() 
	{
		return instance.statisticsTextLight;
	}

	public static Material StatisticsTextDark() 
	{
		return instance.statisticsTextDark;
	}

	public static Material StatisticsNumbersLight() 
	{
		return instance.statisticsNumberLight;
	}

	public static Material StatisticsNumbersDark() 
	{
		return instance.statisticsNumberDark;
	}

	public static CCFont StatisticsNumbersFontLight()
	{
		return instance.statisticsNumberFontLight;
	}

	public static CCFont StatisticsNumbersFontDark()
	{
		return instance.statisticsNumberFontDark;
	}

	public static Material InfoText() 
	{
		return instance.infoText;
	}

	public static Sprite InfoIcon() 
	{
		return instance.infoIcon;
	}

	public static Sprite CloseButtonYellow()
	{
		return instance.closeButtonYellow;
	}

	public static Sprite IconFlocksize() 
	{
		return instance.iconFlocksize;
	}

	public static Sprite ProgressbarStretchbox() 
	{
		return instance.progressbarStretchbox;
	}

    /// <summary>
    /// Returns the serialized array itself, not a copy, so an element a caller replaces is replaced
    /// for every other caller as well.
    /// </summary>
    public static Sprite[] HighlightFrames()
    {
        return instance.highlightFrames;
    }

    public static Sprite SpeechbubbleStretchbox() 
	{
		return instance.speechbubbleStretchbox;
	}

	public static Sprite SpeechbubbleArrow() 
	{
		return instance.speechbubbleArrow;
	}

    public static Sprite TutorialBoard()
    {
        return instance.tutorialBoard;
    }

    public static Material UnlitColorMaterial()
    {
        return instance.unlitColorMaterial;
    }

    public static Sprite BoardDescriptionBackground()
    {
        return instance.boardDescriptionBackground;
    }

    /// <summary>
    /// BoardArrowLeft and BoardArrowRight read the buttonArrowLeft and buttonArrowRight fields of
    /// the Help Board Popup group.
    /// </summary>
    public static Sprite BoardArrowLeft()
    {
        return instance.buttonArrowLeft;
    }

    public static Sprite BoardArrowRight()
    {
        return instance.buttonArrowRight;
    }

    public static Sprite PageCounter()
    {
        return instance.pageCounter;
    }

    public static Material PageCounterMaterial()
    {
        return instance.pageCounterMaterial;
    }

    public static CCFont PageCounterFont()
    {
        return instance.pageCounterFont;
    }

    public static Sprite ButtonBoardConfirm()
    {
        return instance.buttonBoardConfirm;
    }

    public static Sprite ButtonShadowRight()
    {
        return instance.buttonShadowRight;
    }

    /// <summary>
    /// Hands back the serialized prefab reference as assigned, not a new instance of it.
    /// </summary>
    public static GameObject TutorialAnimationPrefab()
    {
        return instance.tutorialAnimationPrefab;
    }

    public static Sprite ChallengeBackground()
    {
        return instance.challengeBackground;
    }

    public static Sprite ChallengeDescriptionBackground()
    {
        return instance.challengeDescriptionBackground;
    }

    public static Sprite ChallengeDescriptionBackgroundOverlay()
    {
        return instance.challengeDescriptionBackgroundOverlay;
    }

    public static Color ChallengeDescriptionBackgroundOverlayColor()
    {
        return instance.challengeDescriptionBackgroundOverlayColor;
    }

    public static Sprite ButtonDustBin()
    {
        return instance.buttonDustBin;
    }

    public static Sprite ChallengeRewardBackground()
    {
        return instance.challengeRewardBackground;
    }

    public static Sprite RewardBackground()
    {
        return instance.rewardBackground;
    }

    public static Sprite RewardGlow()
    {
        return instance.rewardGlow;
    }

    public static Material RewardTextMaterial()
    {
        return instance.rewardTextMaterial;
    }

    public static Material RewardTitleMaterial()
    {
        return instance.rewardTitleMaterial;
    }

    public static Material NotificationTextToggled()
    {
        return instance.notificationTextToggled;
    }

    public static Material NotificationTextUntoggled()
    {
        return instance.notificationTextUntoggled;
    }

    public static Material NotificationTextDescription()
    {
        return instance.notificationTextDescription;
    }

    public static Sprite TransparentBubble()
    {
        return instance.transparentBubble;
    }
	
	public static Sprite EnvironmentBackground()
	{
		return instance.environmentBackground;
	}

	public static Material EnvironmentTitleMaterial()
	{
		return instance.environmentTitleMaterial;
	}

	public static Material EnvironmentIconTitleMaterial()
	{
		return instance.environmentIconTitleMaterial;
	}

	public static Sprite EnvironmentStretchboxFront()
	{
		return instance.environmentStretchboxFront;
	}

	public static Sprite EnvironmentStretchboxBack()
	{
		return instance.environmentStretchboxBack;
	}

    public static Sprite EnvironmentStretchboxActive()
    {
        return instance.environmentStretchboxActive;
    }

    public static Material SaturationMaterial()
    {
        return instance.saturationMaterial;
    }

    public static Material LockedTextMaterial()
    {
        return instance.lockedTextMaterial;
    }

    public static Sprite LockIcon()
    {
        return instance.lockIcon;
    }
	
     public static Sprite ScreenshotPopupBackground()
    {
        return instance.screenshotPopupBackground;
    }

    public static Sprite ScreenshotPopupFrame()
    {
        return instance.screenshotPopupFrame;
    }

    public static Sprite ScreenshotPopupGlow()
    {
        return instance.screenshotPopupGlow;
    }

    public static Material ScreenshotMaterial()
    {
        return instance.screenshotMaterial;
    }

    public static Sprite ScreenshotZoomButton()
    {
        return instance.screenshotZoomButton;
    }

    public static Sprite ScreenshotSaveLocalButton()
    {
        return instance.screenshotSaveLocalButton;
    }

    public static Sprite ScreenshotSaveSuccessfulButton()
    {
        return instance.screenshotSaveSuccessfulButton;
    }

    public static Sprite ScreenshotShareButton()
    {
        return instance.screenshotShareButton;
    }

    public static Material DailyRewardOutlineMaterialInner()
    {
        return instance.dailyRewardOutlineMaterialInner;
    }

    public static Material DailyRewardOutlineMaterialOuter()
    {
        return instance.dailyRewardOutlineMaterialOuter;
    }

    public static Material DailyRewardHighlightedMaterial()
    {
        return instance.dailyRewardHighlightedMaterial;
    }

    public static Material DailyRewardLaterMaterial()
    {
        return instance.dailyRewardLaterMaterial;
    }

    public static Sprite DailyRewardDoubleIcon()
    {
        return instance.doubleRewardIcon;
    }

    public static Sprite DailyRewardDoubleButton()
    {
        return instance.doubleRewardButton;
    }

    public static Sprite DailyRewardDoubleSpinner()
    {
        return instance.doubleRewardSpinner;
    }

    public static Sprite RewardGem()
    {
        return instance.rewardGem;
    }

    public static Sprite Checkmark()
    {
        return instance.checkmark;
    }

    public static Material TextShadowSmall()
    {
        return instance.textShadowSmall;
    }

    public static Material PrivacyPolicyTextMaterial()
    {
        return instance.privacyPolicyTextMaterial;
    }

    public static Sprite PrivacyPolicyButtonBack()
    {
        return instance.privacyPolicyButtonBack;
    }

    public static Sprite PrivacyPolicyButtonFront()
    {
        return instance.privacyPolicyButtonFront;
    }

    public static Material PressToContinueTextMaterial()
    {
        return instance.pressToContinueTextMaterial;
    }

    public static Material TutorialAnimationMaterial()
    {
        return instance.tutorialAnimationMaterial;
    }

    public static Material TutorialAnimationTextMaterial()
    {
        return instance.tutorialAnimationTextMaterial;
    }

    public static Sprite RemoveAdsButton()
    {
        return instance.removeAdsButton;
    }

    public static Sprite RemovedAdsButton()
    {
        return instance.removedAdsButton;
    }

    public static Sprite RestoreTransactionsButton()
    {
        return instance.restoreTransactionsButton;
    }

    public static Material ShopExtensionMaterial()
    {
        return instance.shopExtensionMaterial;
    }

    public static Sprite ShopPriceTag()
    {
        return instance.shopPriceTag;
    }

    public static Sprite ShopPriceTagBackground()
    {
        return instance.shopPriceTagBackground;
    }

    public static Material ShopPriceTagMaterial()
    {
        return instance.shopPriceTagMaterial;
    }

    public static Material ShopPriceMaterial()
    {
        return instance.shopPriceMaterial;
    }

    public static Material ShopPriceNumberMaterial()
    {
        return instance.shopPriceNumberMaterial;
    }

    public static CCFont NumberFontBig()
    {
        return instance.numberFontBig;
    }

    public static CCFont NumberFontSmall()
    {
        return instance.numberFontSmall;
    }

    /// <summary>
    /// Reads the Inspector size directly; Start uses the field itself, not this accessor, when it
    /// measures the headline.
    /// </summary>
    public static Vector2 SettingsHeadlineSize()
    {
        return instance.settingsHeadlineSize;
    }

    public static Vector2 NotificationsHeadlineSize()
    {
        return instance.notificationsHeadlineSize;
    }

    public static Vector2 StatisticsHeadlineSize()
    {
        return instance.statisticsHeadlineSize;
    }

    public static Vector2 InfoHeadlineSize()
    {
        return instance.infoHeadlineSize;
    }

    /// <summary>
    /// Before this component's Start has run this is the Inspector value; afterwards it is the
    /// fitted minimum computed there.
    /// </summary>
    public static float HeadlineScale()
    {
        return instance.headlineScale;
    }

    /// <summary>
    /// Measures each headline once at startup. Unity calls Start only for an enabled component, so
    /// if this component is disabled headlineScale stays at its Inspector value.
    /// </summary>
    void Start()
    {
        // extraStretch makes the icon's target size larger than the headline height, and a quarter
        // of it is added to the height passed to the text fit. extraSpace is the gap allowed
        // between text and icon in the overflow test.
        float extraStretch = 0.1f;
        float extraSpace = 0.05f;

        // Each icon listed here must be assigned, because the loop reads iconSprite.bounds and
        // would throw on a missing sprite.
        mHeadlines = new List<HeadlineStruct>();
        mHeadlines.Add(new HeadlineStruct(settingsHeadline, settingsHeadlineSize, iconSettingsGear));
        mHeadlines.Add(new HeadlineStruct(notificationsHeadline, notificationsHeadlineSize, notificationsIcon));
        mHeadlines.Add(new HeadlineStruct(infoHeadline, infoHeadlineSize, infoIcon));
        mHeadlines.Add(new HeadlineStruct(statisticsHeadline, statisticsHeadlineSize, statisticsIcon));

        // One temporary text object is reused for every headline. It is parented under this
        // component while it exists and destroyed after the loop.
        GameObject titleObj = new GameObject("Title");
        titleObj.transform.parent = transform;
        CCText title = titleObj.AddComponent<CCText>();

        for(int i = 0; i < mHeadlines.Count; ++i)
        {
            // Reset before each measurement. The previous pass narrowed Width to fit its own text,
            // and keeping that would measure a longer title against a narrower box. Word wrap is
            // turned off so the mesh width is the full single-line width.
            title.Width = 20.0f;
            title.WordWrap = false;

            string text = mHeadlines[i].title;
            Vector2 size = mHeadlines[i].size;
            Sprite iconSprite = mHeadlines[i].icon;
            // Scales the icon so its larger side equals size.y + extraStretch while keeping its
            // aspect ratio. Example for settings: size.y 0.15 gives 0.25, so an icon with bounds
            // 1.0 by 0.5 gets the factor 0.25 / 1.0 and iconSize becomes (0.25, 0.125).
            Vector2 iconSize = iconSprite.bounds.size * ((size.y + extraStretch)/ Mathf.Max(iconSprite.bounds.size.x, iconSprite.bounds.size.y));

            // The key is translated before measuring, so the width found is the width of the text
            // in the current language.
            title.Text = galrerel.Language.Get(text);
            // Material and font both come from materialChallengeTitle on
            // GlobalGameObjects.PopupProvider, so that provider must already be set when this
            // Start runs.
            title.GetComponent<Renderer>().material = GlobalGameObjects.PopupProvider.materialChallengeTitle;
            title.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialChallengeTitle);
            title.LineHeight = 1.0f;
            // Bounds are recalculated after the text, font and line height change, so the width
            // read on the next line belongs to the new text.
            title.mesh.RecalculateBounds();
            // Width is tightened to the text plus 0.25 units, and the object then gets a 0.22
            // scale, the same value passed as the last argument of the fit call below.
            title.Width = title.mesh.bounds.size.x + 0.25f;
            title.gameObject.transform.localScale = Vector3.one * 0.22f;

            // Overflow test in scaled units: text width times 0.22, plus the icon width, plus
            // extraSpace, compared with size.x. Example for settings (size.x 1.6875, iconSize.x
            // 0.25): a 6-unit mesh gives 1.32 + 0.25 + 0.05 = 1.62 and fits. A 7-unit mesh gives
            // 1.54 + 0.30 = 1.84 and is fitted.
            if (title.mesh.bounds.size.x * title.gameObject.transform.localScale.x + iconSize.x + extraSpace > size.x)
            {
                // The text gets the headline width minus 1.25 icon widths, and the headline height
                // plus a quarter of extraStretch. With the numbers above that is 1.6875 - 0.3125 =
                // 1.375 wide by 0.15 + 0.025 = 0.175 high.
                Popup.FitTextBoxInSpace(title, size.x - 1.25f * iconSize.x, size.y + 0.25f * extraStretch, 0.22f);
            }
            // Only the minimum is kept. A title that needed no fit keeps scale 0.22, which is
            // above the 0.19 default and leaves headlineScale unchanged. headlineScale only drops
            // when a title's scale after the fit is below the current value.
            headlineScale = Mathf.Min(headlineScale, title.transform.localScale.x);
        }

        // Unity defers Destroy until the end of the current frame. After that, headlineScale is
        // the only result of this measurement that other code can read through an accessor.
        Destroy(titleObj);
    }
}
