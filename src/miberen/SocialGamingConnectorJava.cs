/*
 * Android implementation that forwards each call to a static method of a single Java class, with
 * ModuleIdentifier as the first argument so the Java side can tell modules apart. All instances
 * share the Java class handle and a live-connector counter. The first connector to be constructed
 * while the counter is zero triggers configure. The expected order is construct (which
 * configures), then Create, then Init, then any calls, then Dispose, which calls the Java dispose
 * and then decrements the counter. ShowUserProfile and SetActivePlayer make no Java call.
 */
#define HG_PLUGINS
#define HG_SOCIALGAMINGBACKEND
#define HG_ANDROID
#define HG_JAVA_1_0

#region

using UnityEngine;

using galrerel;

#endregion

namespace miberen
{
    /// <summary>
    /// Connector class linking the native social gaming services with the generic social gaming manager system.
    /// All calls are forwarded to the Java manager class.
    /// </summary>
    internal class SocialGamingConnectorJava : SocialGamingConnector
    {
        #region Fields

        /// <summary>
        /// Shared by all instances of this class. It is created on the first ConfigureStaticData
        /// call and is not cleared anywhere here.
        /// </summary>
        private static AndroidJavaClass sManagerClass = null;
        /// <summary>
        /// Counts live Java connectors and gates configure. For example, two constructions take the
        /// count 0→1 (configure runs), then 1→2. Disposing both returns it to 0, so the next
        /// construction runs configure again.
        /// </summary>
        private static int sConnectorCount = 0;

        #endregion

        #region Construction

        public SocialGamingConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
            : base(moduleIdentifier, moduleType, moduleClass)
        {
            ConfigureStaticData();
        }

        /// <summary>
        /// This method is public, and each call adds one to the count, so every call must be
        /// matched by a DisposeStaticData call or configure will not run again.
        /// </summary>
        public static void ConfigureStaticData()
        {
            if (sManagerClass == null)
            {
                sManagerClass = new AndroidJavaClass("com.hg.framework.SocialGamingManager");
            }

            if (sConnectorCount == 0)
            {
                // Hands the Java side the SocialGamingManager receiver id. This is the same id the
                // dummy connector fires its callbacks to.
                sManagerClass.CallStatic("configure", SocialGamingManager.Instance.GetReceiverId());
            }

            sConnectorCount++;
        }

        /// <summary>
        /// Only lowers the count; the Java class handle is kept for later connectors.
        /// </summary>
        public static void DisposeStaticData()
        {
            sConnectorCount--;
        }

        #endregion

        #region SocialGamingConnector

        public override bool Create()
        {
            // Passes the module identifier, the Java class name and the converted backend settings
            // to the Java side, and returns its boolean result as this module's creation outcome.
            return sManagerClass.CallStatic<bool>("create", ModuleIdentifier, ModuleClass, convertDictionary(SocialGamingManager.Instance.GetBackendData(ModuleIdentifier)));
        }

        public override void Init()
        {
            sManagerClass.CallStatic("init", ModuleIdentifier);
        }

        public override void Dispose()
        {
            // The Java dispose runs before the count drops. If this is the last live connector,
            // the next construction will call configure again.
            sManagerClass.CallStatic("dispose", ModuleIdentifier);

            DisposeStaticData();
        }

        public override void Login()
        {
            sManagerClass.CallStatic("login", ModuleIdentifier);
        }

        public override void Logout()
        {
            sManagerClass.CallStatic("logout", ModuleIdentifier);
        }

        public override void RequestImage(string objectIdentifier, SocialGamingManager.ImageRequestType requestType, string imageUrl)
        {
            // The enum is sent as its integer value.
            sManagerClass.CallStatic("requestImage", ModuleIdentifier, objectIdentifier, (int) requestType, imageUrl);
        }

        /// <summary>
        /// Makes no Java call, so on this platform the request has no effect.
        /// </summary>
        public override void ShowUserProfile(string userIdentifier)
        {
        }

        /// <summary>
        /// Makes no Java call, so the given player is not passed on.
        /// </summary>
        public override void SetActivePlayer(SocialGamingManager.PlayerProfile player)
        {
        }

        public override void SendScore(string leaderboardIdentifier, long score)
        {
            // The score is passed as a long, matching the C# signature.
            sManagerClass.CallStatic("sendScore", ModuleIdentifier, leaderboardIdentifier, score);
        }

        public override void RequestScores(string leaderboardIdentifier, int context, int timescope, bool includePlayer)
        {
            sManagerClass.CallStatic("requestScores", ModuleIdentifier, leaderboardIdentifier, context, timescope, includePlayer);
        }

        public override void ShowLeaderboard(string leaderboardIdentifier, int context, int timescope)
        {
            sManagerClass.CallStatic("showLeaderboard", ModuleIdentifier, leaderboardIdentifier, context, timescope);
        }

        public override void RequestAchievements()
        {
            sManagerClass.CallStatic("requestAchievements", ModuleIdentifier);
        }

        public override void UnlockAchievement(string achievementIdentifier, bool forceSend)
        {
            sManagerClass.CallStatic("unlockAchievement", ModuleIdentifier, achievementIdentifier, forceSend);
        }

        public override void SetAchievementProgress(string achievementIdentifier, int steps, int totalSteps, bool forceSend)
        {
            sManagerClass.CallStatic("setAchievementProgress", ModuleIdentifier, achievementIdentifier, steps, totalSteps, forceSend);
        }

        public override void ShowAchievements()
        {
            sManagerClass.CallStatic("showAchievements", ModuleIdentifier);
        }

        public override void AcceptRequest(string requestIdentifier)
        {
            sManagerClass.CallStatic("acceptRequest", ModuleIdentifier, requestIdentifier);
        }

        public override void DismissRequest(string requestIdentifier)
        {
            sManagerClass.CallStatic("dismissRequest", ModuleIdentifier, requestIdentifier);
        }

        public override void SendRequest(int requestType, byte[] requestData, byte[] iconData, string description)
        {
            sManagerClass.CallStatic("sendRequest", ModuleIdentifier, requestType, requestData, iconData, description);
        }

        public override void LoadRequests(bool queryInbox)
        {
            // On the Java side this request is named getRequests, not loadRequests.
            sManagerClass.CallStatic("getRequests", ModuleIdentifier, queryInbox);
        }

        public override void ShowRequests()
        {
            sManagerClass.CallStatic("showRequests", ModuleIdentifier);
        }

        public override void ShowQuests(string questIdentifier)
        {
            sManagerClass.CallStatic("showQuests", ModuleIdentifier, questIdentifier);
        }

        public override void LoadQuests()
        {
            sManagerClass.CallStatic("loadQuests", ModuleIdentifier);
        }

        public override void AcceptQuest(string questIdentifier)
        {
            sManagerClass.CallStatic("acceptQuest", ModuleIdentifier, questIdentifier);
        }

        public override void ClaimQuest(string questIdentifier, string milestoneId)
        {
            sManagerClass.CallStatic("claimQuest", ModuleIdentifier, questIdentifier, milestoneId);
        }

        public override void SendQuestEvent(string eventIdentifier, int increment)
        {
            sManagerClass.CallStatic("sendQuestEvent", ModuleIdentifier, eventIdentifier, increment);
        }

        /// <summary>
        /// Both overloads call the same Java method name. The int or string argument determines
        /// which Java overload is matched.
        /// </summary>
        public override void SendQuestEvent(string eventIdentifier, string eventValue)
        {
            sManagerClass.CallStatic("sendQuestEvent", ModuleIdentifier, eventIdentifier, eventValue);
        }

        #endregion
    }
}
