/*
 * Credits gems reported by the virtual currency manager and hands offerwall closing on to the
 * currency system.
 */
using System.Collections.Generic;
using UnityEngine;
using galrerel;
using miberen;

class VirtualCurrencyDelegate : VirtualCurrencyManager.Delegate {
   private static Dictionary<string, int> adt;

   public void OnCurrencyUpdate(string moduleIdentifier, int deltaCoins) {
      Debug.Log("OnCurrencyUpdate from " + moduleIdentifier + " with " + deltaCoins + " gems!");

      // Only positive deltas from the three recognised module identifiers are logged to analytics,
      // added as gems and announced; any other identifier returns before anything is credited.
      if(deltaCoins > 0)
      {
        switch(moduleIdentifier)
        {
          case "SuperSonicOfferwall":
            GoogleAnalyticsHandler.LogEvent("SUPERSONIC_OFFERWALL_FREE_GEMS", "free gems", deltaCoins);
            break;
          case "SponsorPayOfferwall":
            GoogleAnalyticsHandler.LogEvent("SPONSORPAY_OFFERWALL_FREE_GEMS", "free gems", deltaCoins);
            break;
          case "VirtualCurrencyManager":
            GoogleAnalyticsHandler.LogEvent("METACONFIG_OFFERWALL_FREE_GEMS", "free gems", deltaCoins);
            break;
          default:
            return;
        }
        GlobalGameObjects.ResourceManager.AddResource(Resource.Gem, deltaCoins);
        MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(true, deltaCoins, galrerel.Language.Get("T_REWARDED_VIDEO_TEXT_SUCCESS"));
      }
   }

   public void OnOfferwallClosed(string moduleIdentifier) {
      // VirtualCurrencySystem then resumes audio and fires its closed action.
      GlobalGameObjects.VirtualCurrencySystem.OnOfferwallClosed();
   }
}
