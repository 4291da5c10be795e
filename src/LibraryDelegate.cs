/*
 * Starts the third-party service managers in two phases. The pre-load phase sets up localization,
 * bitmaps, ads, purchases, the notification permission request and social gaming when
 * preLoadSocialGaming is true. The post-load phase runs after the save manager finishes loading,
 * or at once if none exists. It covers dialogs, interstitials, virtual currencies and, otherwise,
 * social gaming. Each manager gets its backend data and delegate before its Init call.
 */
using UnityEngine;
using galrerel;
using miberen;

public class LibraryDelegate : MonoBehaviour
{
    /// <summary>
    /// One delegate per manager, created with this component and handed to the matching manager
    /// during setup.
    /// </summary>
    private AdDelegate mAdDelegate = new AdDelegate();
    private InterstitialDelegate mInterstitialDelegate = new InterstitialDelegate();
    private InAppPurchaseDelegate mIapDelegate = new InAppPurchaseDelegate();
    private SocialGamingDelegate mSocialGamingDelegate = new SocialGamingDelegate();
    private VirtualCurrencyDelegate mVirtualCurrencyDelegate = new VirtualCurrencyDelegate();


    //place this on top if you support backends that are used in the ingame scene and need early access (iap, social...)
    private bool preLoadSocialGaming = true;

    private void Awake()
    {
       // The static flag means only the first LibraryDelegate to wake runs setup; later instances,
       // such as ones in reloaded scenes, return early.
       if(initialized)
        {
            return;
        }
        initialized = true;

        // Keeps the device screen from dimming or sleeping while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        PluginRegistry.Startup();
        PluginRegistry.DumpRegistry();

        AnalyticsManager.Instance.Init();

        InitBackendPreLoad();
        // Post-load setup reads GlobalGameObjects.Config values, so it is deferred until the save
        // manager reports loading finished, or runs at once when no SaveGameManager is found.
        SaveGameManager manager = FindObjectOfType<SaveGameManager>();
        if (manager != null)
        {
            manager.OnFinishedLoading += InitBackendPostLoad;
        }
        else
        {
            InitBackendPostLoad();
        }
    }

    /// <summary>
    /// Static, so it survives across instances and scene loads for the whole process.
    /// </summary>
    private static bool initialized = false;

    private void InitBackendPreLoad()
    {
        galrerel.Language.Load("Localization");
        BitmapManager.Load();

        SetupAds();
        SetupInAppPurchases();

        Framework.RequestNotificationPermission();

        if (preLoadSocialGaming)
        {
            SetupSocialGaming();
        }
    }

    private void InitBackendPostLoad()
    {
        SetupDialogs();
        SetupInterstitials();

        SetupVirtualCurrencies();

        // With preLoadSocialGaming set to true, this branch is skipped and social gaming was
        // already set up in the pre-load phase.
        if (!preLoadSocialGaming)
        {
            SetupSocialGaming();
        }
    }

    private void SetupDialogs()
    {
        // The four rate-me timeouts are passed as strings and must be set before
        // DialogManager.Init reads them.
        DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.0", GlobalGameObjects.Config.configData.rateMeTimeout0.ToString());
        DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.1", GlobalGameObjects.Config.configData.rateMeTimeout1.ToString());
        DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.2", GlobalGameObjects.Config.configData.rateMeTimeout2.ToString());
        DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.3", GlobalGameObjects.Config.configData.rateMeTimeout3.ToString());
      
        DialogManager.Instance.Init();
    }

    private void SetupAds()
    {
        AdManager.Instance.AddDelegate(mAdDelegate);
        AdManager.Instance.Init();
    }

    private void SetupInterstitials()
    {
        // Weights for the three interstitial backends are registered under "VideoInterstitials",
        // the same placement key InterstitialManager requests and shows. They are set before the
        // delegate is added and Init is called.
        galrerel.InterstitialManager.Instance.SetBackendData("VideoInterstitials", "AdColonyInterstitials", GlobalGameObjects.Config.configData.interstitialWeightAdColony.ToString());
        galrerel.InterstitialManager.Instance.SetBackendData("VideoInterstitials", "AdmobInterstitials", GlobalGameObjects.Config.configData.interstitialWeightAdMob.ToString());
        galrerel.InterstitialManager.Instance.SetBackendData("VideoInterstitials", "ChartboostInterstitials", GlobalGameObjects.Config.configData.interstitialWeightChartboost.ToString());
        galrerel.InterstitialManager.Instance.AddDelegate(mInterstitialDelegate);
        galrerel.InterstitialManager.Instance.Init();
    }

    private void SetupVirtualCurrencies()
    {
        // Offerwall weights are passed as strings before the delegate is added and
        // VirtualCurrencyManager.Init is called.
        VirtualCurrencyManager.Instance.SetBackendData("VirtualCurrencyManager", "SponsorPayOfferwall.weight", GlobalGameObjects.Config.configData.offerWallWeightSponsorPay.ToString());
        VirtualCurrencyManager.Instance.SetBackendData("VirtualCurrencyManager", "SuperSonicOfferwall.weight", GlobalGameObjects.Config.configData.offerWallWeightSuperSonic.ToString());
        VirtualCurrencyManager.Instance.AddDelegate(mVirtualCurrencyDelegate);
        VirtualCurrencyManager.Instance.Init();
    }

    private void SetupInAppPurchases()
    {
        BillingManager.Instance.AddDelegate(mIapDelegate);
        BillingManager.Instance.Init();
    }

    private void SetupSocialGaming() {
        SocialGamingManager.Instance.AddDelegate(mSocialGamingDelegate);
        SocialGamingManager.Instance.Init();
    }
}
