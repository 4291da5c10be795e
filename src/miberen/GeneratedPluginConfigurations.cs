/*
 * Registers plugin modules with the manager singletons and loads each module's settings as string
 * key/value pairs. Each static read...Configuration method works on one manager's Instance. It
 * calls CreateModule with a module name, a backend type string and Platform.ALL, then calls
 * SetBackendData with that same module name for each setting. In every method, each SetBackendData
 * call names a module created earlier in that same method. The methods share no state in this
 * class and do not call each other, so the caller chooses which ones run and in what order; two
 * "metaconfig" modules and the billing module refer to other modules by name.
 */
using System.Security.Cryptography;
using UnityEngine;
using System.Security.Cryptography.X509Certificates;

namespace miberen
{
    using galrerel;
    /// <summary>
    /// Holds only static configuration methods; the empty constructor creates an instance with no
    /// state, and none of the methods needs an instance.
    /// </summary>
    public class GeneratedPluginConfigurations
    {
        //
        // init all non's core engine plugin's
        //

        public GeneratedPluginConfigurations ()
        {
        }

        /// <summary>
        /// Creates the "AdmobDFP" banner module on AdManager and sets its unit ids, border flags
        /// and logging switch.
        /// </summary>
        public static void readAdManagerConfiguration() {
          
          // The first argument is the module name that every later call in this method repeats;
          // the second, "admob", is the backend type, which readInterstitialManagerConfiguration
          // reuses under another module name.
          AdManager.Instance.CreateModule("AdmobDFP", "admob", Platform.ALL);
          // The banner and leaderboard keys receive the same value, so as configured here both
          // sizes share one unit id.
          AdManager.Instance.SetBackendData("AdmobDFP", "admob.banner.id", "YOUR_DFP_BANNER_AD_UNIT_ID");
          AdManager.Instance.SetBackendData("AdmobDFP", "admob.leaderboard.id", "YOUR_DFP_BANNER_AD_UNIT_ID");
          // Booleans are passed as the strings "true" and "false", as is every other value in this
          // file.
          AdManager.Instance.SetBackendData("AdmobDFP", "admob.use.dfp", "true");
          AdManager.Instance.SetBackendData("AdmobDFP", "admob.border.enabled", "true");
          // The color is passed as a hexadecimal string rather than an integer, so whatever reads
          // this key has to parse it.
          AdManager.Instance.SetBackendData("AdmobDFP", "admob.border.colorARGB", "0xFF000000");
          AdManager.Instance.SetBackendData("AdmobDFP", "admob.debug.logs", "false");
          
        }
    
        /// <summary>
        /// Creates the single "GoogleAnalytics" module; this module name is also the value the
        /// billing module stores under "googleplay.analytics.module".
        /// </summary>
        public static void readAnalyticsManagerConfiguration() {
          
          AnalyticsManager.Instance.CreateModule("GoogleAnalytics", "google", Platform.ALL);
          AnalyticsManager.Instance.SetBackendData("GoogleAnalytics", "google.application.identifier", "YOUR_GOOGLE_ANALYTICS_TRACKING_ID");
          AnalyticsManager.Instance.SetBackendData("GoogleAnalytics", "google.debug.logs", "false");
          
        }
    
        /// <summary>
        /// Registers the store module "IAP_Android" with five consumable product ids and one
        /// managed product id, plus a license key and a link to the analytics module.
        /// </summary>
        public static void readBillingManagerConfiguration() {
          
          BillingManager.Instance.CreateModule("IAP_Android", "googleplay", Platform.ALL);
          // The consumable keys are numbered 0 through 4 with no gaps, so a new consumable would
          // take index 5 to continue the series.
          BillingManager.Instance.SetBackendData("IAP_Android", "billingmanager.consumable.item.0", "com.hg.cloudsandsheep2free_gem_package_01");
          BillingManager.Instance.SetBackendData("IAP_Android", "billingmanager.consumable.item.1", "com.hg.cloudsandsheep2free_gem_package_02");
          BillingManager.Instance.SetBackendData("IAP_Android", "billingmanager.consumable.item.2", "com.hg.cloudsandsheep2free_gem_package_03");
          BillingManager.Instance.SetBackendData("IAP_Android", "billingmanager.consumable.item.3", "com.hg.cloudsandsheep2free_gem_package_04");
          BillingManager.Instance.SetBackendData("IAP_Android", "billingmanager.consumable.item.4", "com.hg.cloudsandsheep2free_gem_package_05");
          BillingManager.Instance.SetBackendData("IAP_Android", "googleplay.developer.key", "YOUR_GOOGLE_PLAY_LICENSE_KEY");
          // This value is a module name rather than a setting: it matches the module created in
          // readAnalyticsManagerConfiguration, so renaming that module means changing this string
          // as well.
          BillingManager.Instance.SetBackendData("IAP_Android", "googleplay.analytics.module", "GoogleAnalytics");
          // Managed items have their own index series, which starts again at 0 and is separate
          // from the consumable series.
          BillingManager.Instance.SetBackendData("IAP_Android", "billingmanager.managed.item.0", "com.hg.cloudsandsheep2free_remove_ads");
        }
    
        /// <summary>
        /// Registers nothing, so calling it has no effect.
        /// </summary>
        public static void readCoreFrameworkConfiguration() {
          
        }
    
        /// <summary>
        /// Creates two independent dialog modules, and each one is followed by its own settings.
        /// </summary>
        public static void readDialogManagerConfiguration() {
          
          DialogManager.Instance.CreateModule("FacebookDialog", "facebook", Platform.ALL);
          DialogManager.Instance.SetBackendData("FacebookDialog", "facebook.like.url", "https://www.facebook.com/examplestudio");
          // This module receives only a logging switch here.
          DialogManager.Instance.CreateModule("RateMeDialog", "rateme", Platform.ALL);
          DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.debug.logs", "false");
          
        }
    
        /// <summary>
        /// Creates one module whose name equals its manager's class name, using the "googleplay"
        /// backend type with a public key and a logging switch.
        /// </summary>
        public static void readExpansionFileManagerConfiguration() {
          
          // The billing and social gaming methods also use the "googleplay" backend type, each
          // under its own module name on a different manager.
          ExpansionFileManager.Instance.CreateModule("ExpansionFileManager", "googleplay", Platform.ALL);
          ExpansionFileManager.Instance.SetBackendData("ExpansionFileManager", "googleplay.public.key", "YOUR_GOOGLE_PLAY_LICENSE_KEY");
          ExpansionFileManager.Instance.SetBackendData("ExpansionFileManager", "googleplay.debug.logs", "false");
          
        }
    
        /// <summary>
        /// Creates five ad modules and one "metaconfig" module, VideoInterstitials, which lists
        /// three of them by name and gives each a weight.
        /// </summary>
        public static void readInterstitialManagerConfiguration() {
          
          // The three modules below share the "adcolony" backend type, but each one sets its own
          // application and zone keys, so no setting passes from one module to another here.
          InterstitialManager.Instance.CreateModule("AdColonyInterstitials", "adcolony", Platform.ALL);
          InterstitialManager.Instance.SetBackendData("AdColonyInterstitials", "adcolony.application.identifier", "YOUR_ADCOLONY_APP_ID");
          InterstitialManager.Instance.SetBackendData("AdColonyInterstitials", "adcolony.zone.identifier", "YOUR_ADCOLONY_INTERSTITIAL_ZONE_ID");
          InterstitialManager.Instance.SetBackendData("AdColonyInterstitials", "adcolony.debug.logs", "false");
          // The rewarded module sets "adcolony.use.rewarded.interstitial" to "true", while the
          // AdColonyInterstitials module above never sets that key.
          InterstitialManager.Instance.CreateModule("AdColonyRewarded", "adcolony", Platform.ALL);
          InterstitialManager.Instance.SetBackendData("AdColonyRewarded", "adcolony.use.rewarded.interstitial", "true");
          InterstitialManager.Instance.SetBackendData("AdColonyRewarded", "adcolony.reward.show.results.dialog", "false");
          InterstitialManager.Instance.SetBackendData("AdColonyRewarded", "adcolony.application.identifier", "YOUR_ADCOLONY_APP_ID");
          InterstitialManager.Instance.SetBackendData("AdColonyRewarded", "adcolony.zone.identifier", "YOUR_ADCOLONY_REWARDED_ZONE_ID");
          InterstitialManager.Instance.SetBackendData("AdColonyRewarded", "adcolony.debug.logs", "false");
          // Uses the same keys as AdColonyRewarded except the results-dialog key, and has its own
          // zone id value.
          InterstitialManager.Instance.CreateModule("AdColonyDoubleDaily", "adcolony", Platform.ALL);
          InterstitialManager.Instance.SetBackendData("AdColonyDoubleDaily", "adcolony.use.rewarded.interstitial", "true");
          InterstitialManager.Instance.SetBackendData("AdColonyDoubleDaily", "adcolony.zone.identifier", "YOUR_ADCOLONY_DOUBLE_DAILY_ZONE_ID");
          InterstitialManager.Instance.SetBackendData("AdColonyDoubleDaily", "adcolony.application.identifier", "YOUR_ADCOLONY_APP_ID");
          InterstitialManager.Instance.SetBackendData("AdColonyDoubleDaily", "adcolony.debug.logs", "false");
          // The interstitial module takes its id through "admob.application.identifier", unlike
          // the banner module in readAdManagerConfiguration, which uses banner and leaderboard
          // keys.
          InterstitialManager.Instance.CreateModule("AdmobInterstitials", "admob", Platform.ALL);
          InterstitialManager.Instance.SetBackendData("AdmobInterstitials", "admob.application.identifier", "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID");
          InterstitialManager.Instance.SetBackendData("AdmobInterstitials", "admob.debug.logs", "false");
          // Besides the identifier, this backend takes the signature key that the next call sets.
          InterstitialManager.Instance.CreateModule("ChartboostInterstitials", "chartboost", Platform.ALL);
          InterstitialManager.Instance.SetBackendData("ChartboostInterstitials", "chartboost.application.identifier", "YOUR_CHARTBOOST_APP_ID");
          InterstitialManager.Instance.SetBackendData("ChartboostInterstitials", "chartboost.application.signature", "YOUR_CHARTBOOST_APP_SIGNATURE");
          InterstitialManager.Instance.SetBackendData("ChartboostInterstitials", "chartboost.debug.logs", "false");
          // The "metaconfig" module holds no ad settings of its own: its "backend.N" keys name
          // other modules of this manager, and its "<module>.weight" keys give a weight to each
          // named module. AdColonyRewarded and AdColonyDoubleDaily are created above but are not
          // listed here.
          InterstitialManager.Instance.CreateModule("VideoInterstitials", "metaconfig", Platform.ALL);
          // Each backend.N value equals the name of a module created earlier in this method.
          InterstitialManager.Instance.SetBackendData("VideoInterstitials", "backend.0", "AdColonyInterstitials");
          InterstitialManager.Instance.SetBackendData("VideoInterstitials", "AdColonyInterstitials.weight", "1");
          InterstitialManager.Instance.SetBackendData("VideoInterstitials", "<multiple values>.weight", "0");
          // The indices run 0, 1 and 2, while weights are keyed by module name rather than by
          // index, so the order of these calls does not link a weight to an index.
          InterstitialManager.Instance.SetBackendData("VideoInterstitials", "backend.1", "AdmobInterstitials");
          InterstitialManager.Instance.SetBackendData("VideoInterstitials", "backend.2", "ChartboostInterstitials");
          // Each of the three listed backends has weight "1", which gives a total of 3 across
          // backend.0 to backend.2.
          InterstitialManager.Instance.SetBackendData("VideoInterstitials", "AdmobInterstitials.weight", "1");
          InterstitialManager.Instance.SetBackendData("VideoInterstitials", "ChartboostInterstitials.weight", "1");
          InterstitialManager.Instance.SetBackendData("VideoInterstitials", ".weight", "0");
          
        }
    
        /// <summary>
        /// Creates one module named "DefaultModule" with no settings.
        /// </summary>
        public static void readMoreGamesManagerConfiguration() {
          
          MoreGamesManager.Instance.CreateModule("DefaultModule", "moregames", Platform.ALL);
          
        }
    
        /// <summary>
        /// Creates "DefaultModule" on the social gaming manager, then maps the game's achievement
        /// and leaderboard names to the platform's ids.
        /// </summary>
        public static void readSocialGamingManagerConfiguration() {
          
          // MoreGamesManager also uses the module name "DefaultModule", but each call goes through
          // its own manager's Instance, so the two modules belong to different managers.
          SocialGamingManager.Instance.CreateModule("DefaultModule", "googleplay", Platform.ALL);
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.debug.logs", "false");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "", "YOUR_ACHIEVEMENT_ID_WOOLYJUMPER");
          // Each key is "googleplay.map.achievement." followed by the game's own achievement name,
          // and the value is the platform id for that achievement; each achievement gets one call.
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.woolyjumper", "YOUR_ACHIEVEMENT_ID_WOOLYJUMPER");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.sheephappens", "YOUR_ACHIEVEMENT_ID_SHEEPHAPPENS");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.sheepcounter", "YOUR_ACHIEVEMENT_ID_SHEEPCOUNTER");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.skyscraper", "YOUR_ACHIEVEMENT_ID_SKYSCRAPER");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.shearleader", "YOUR_ACHIEVEMENT_ID_SHEARLEADER");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.woolylooping", "YOUR_ACHIEVEMENT_ID_WOOLYLOOPING");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.idontgivealamb", "YOUR_ACHIEVEMENT_ID_IDONTGIVEALAMB");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.sheepimpact", "YOUR_ACHIEVEMENT_ID_SHEEPIMPACT");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.iloveewe", "YOUR_ACHIEVEMENT_ID_ILOVEEWE");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.cloudburst", "YOUR_ACHIEVEMENT_ID_CLOUDBURST");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.rainmaker", "YOUR_ACHIEVEMENT_ID_RAINMAKER");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.sheephitthefan", "YOUR_ACHIEVEMENT_ID_SHEEPHITTHEFAN");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.lawnmower", "YOUR_ACHIEVEMENT_ID_LAWNMOWER");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.baadhatter", "YOUR_ACHIEVEMENT_ID_BAADHATTER");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.paintingbynumbers", "YOUR_ACHIEVEMENT_ID_PAINTINGBYNUMBERS");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.captainblackbaa", "YOUR_ACHIEVEMENT_ID_CAPTAINBLACKBAA");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.billythesheep", "YOUR_ACHIEVEMENT_ID_BILLYTHESHEEP");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.sheepweek", "YOUR_ACHIEVEMENT_ID_SHEEPWEEK");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.godofthunder", "YOUR_ACHIEVEMENT_ID_GODOFTHUNDER");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.artcollector", "YOUR_ACHIEVEMENT_ID_ARTCOLLECTOR");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.notamomenttoosoon", "YOUR_ACHIEVEMENT_ID_NOTAMOMENTTOOSOON");
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.achievement.grp.com.hg.cloudsandsheep2.thegoodshepherd", "YOUR_ACHIEVEMENT_ID_THEGOODSHEPHERD");
          // The leaderboard uses the same mapping form with "leaderboard" in place of
          // "achievement", and it is the only leaderboard entry here.
          SocialGamingManager.Instance.SetBackendData("DefaultModule", "googleplay.map.leaderboard.grp.com.hg.cloudsandsheep2.lb.level", "YOUR_LEADERBOARD_ID_LEVEL");
          
        }
    
        /// <summary>
        /// Creates two offerwall modules and a "metaconfig" module that lists both of them, each
        /// with a weight.
        /// </summary>
        public static void readVirtualCurrencyManagerConfiguration() {
          
          VirtualCurrencyManager.Instance.CreateModule("SponsorPayOfferwall", "sponsorpay", Platform.ALL);
          VirtualCurrencyManager.Instance.SetBackendData("SponsorPayOfferwall", "sponsorpay.application.identifier", "YOUR_SPONSORPAY_APP_ID");
          // The currency name is a display string and is passed like any other value.
          VirtualCurrencyManager.Instance.SetBackendData("SponsorPayOfferwall", "sponsorpay.currency.name", "Gems");
          VirtualCurrencyManager.Instance.SetBackendData("SponsorPayOfferwall", "sponsorpay.debug.logs", "false");
          VirtualCurrencyManager.Instance.SetBackendData("SponsorPayOfferwall", "sponsorpay.security.token", "YOUR_SPONSORPAY_SECURITY_TOKEN");
          // The second offerwall backend has its own identifier along with test-mode and
          // local-callback switches.
          VirtualCurrencyManager.Instance.CreateModule("SuperSonicOfferwall", "supersonic", Platform.ALL);
          VirtualCurrencyManager.Instance.SetBackendData("SuperSonicOfferwall", "supersonic.application.identifier", "YOUR_SUPERSONIC_APP_KEY");
          VirtualCurrencyManager.Instance.SetBackendData("SuperSonicOfferwall", "supersonic.debug.logs", "false");
          VirtualCurrencyManager.Instance.SetBackendData("SuperSonicOfferwall", "supersonic.debug.testmode", "false");
          VirtualCurrencyManager.Instance.SetBackendData("SuperSonicOfferwall", "supersonic.application.name", "Clouds & Sheep 2");
          VirtualCurrencyManager.Instance.SetBackendData("SuperSonicOfferwall", "supersonic.use.local.callbacks", "true");
          // This metaconfig module takes its manager's class name as its module name, unlike
          // VideoInterstitials.
          VirtualCurrencyManager.Instance.CreateModule("VirtualCurrencyManager", "metaconfig", Platform.ALL);
          // backend.0 and backend.1 name the two modules created above, and each has weight "1",
          // which gives a total of 2.
          VirtualCurrencyManager.Instance.SetBackendData("VirtualCurrencyManager", "backend.0", "SponsorPayOfferwall");
          VirtualCurrencyManager.Instance.SetBackendData("VirtualCurrencyManager", "SponsorPayOfferwall.weight", "1");
          VirtualCurrencyManager.Instance.SetBackendData("VirtualCurrencyManager", "backend.1", "SuperSonicOfferwall");
          VirtualCurrencyManager.Instance.SetBackendData("VirtualCurrencyManager", "SuperSonicOfferwall.weight", "1");
          
        }
    
    }
}
