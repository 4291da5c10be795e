#define HG_SOCIAL_GAMING_MANAGER

#region

using UnityEngine;

using galrerel;

#endregion

namespace miberen
{
    /// <summary>
    /// Dummy Connector for testing purposes
    /// </summary>
    public class SocialGamingBackendDummy : SocialGamingConnector
    {
        #region Construction

        /// <summary>
        /// Every call here but RequestAchievements is a no-op and Create always succeeds, so the
        /// manager can run without the native service.
        /// </summary>
        public SocialGamingBackendDummy(string moduleIdentifier) : base(moduleIdentifier, "dummy", string.Empty) {}

        /// <summary>
        /// Create does no setup work, so there is nothing for Init or Dispose to start or release.
        /// </summary>
        public override bool Create()
        {
            return true;
        }

        public override void Init()
        {
        }

        public override void Dispose()
        {
        }

        #endregion

        #region SocialGamingConnector

        /// <summary>
        /// No login result is fired back, so anything waiting on a login outcome from this module
        /// receives nothing.
        /// </summary>
        public override void Login()
        {
        }

        public override void Logout()
        {
        }

        /// <summary>
        /// No image callback follows, so image requests on this module stay unanswered.
        /// </summary>
        public override void RequestImage(string objectIdentifier, SocialGamingManager.ImageRequestType requestType, string imageUrl)
        {
        }

        public override void ShowUserProfile(string userIdentifier)
        {
        }

        public override void SetActivePlayer(SocialGamingManager.PlayerProfile player)
        {
        }

        /// <summary>
        /// The score is discarded, and later RequestScores calls cannot return it.
        /// </summary>
        public override void SendScore(string leaderboardIdentifier, long score)
        {
        }

        /// <summary>
        /// No scores callback is fired, so a caller waiting for leaderboard data from this module
        /// gets no reply.
        /// </summary>
        public override void RequestScores(string leaderboardIdentifier, int context, int timescope, bool includePlayer)
        {
        }

        public override void ShowLeaderboard(string leaderboardIdentifier, int context, int timescope)
        {
        }

        public override void RequestAchievements()
        {
            // Fires the failed-to-receive callback (11) at once, so the game waiting for its online
            // progress counts its achievements on its own.
            NativeMessageHandler.FireNativeCallback(SocialGamingManager.Instance.GetReceiverId(), 11, ModuleIdentifier);
        }

        public override void UnlockAchievement(string achievementIdentifier, bool forceSend)
        {
        }

        public override void SetAchievementProgress(string achievementIdentifier, int steps, int totalSteps, bool forceSend)
        {
        }

        public override void ShowAchievements()
        {
        }

        public override void AcceptRequest(string requestIdentifier)
        {
        }

        public override void DismissRequest(string requestIdentifier)
        {
        }

        public override void SendRequest(int requestType, byte[] requestData, byte[] iconData, string description)
        {
        }

        /// <summary>
        /// No request list is loaded or reported back, so the connector's Requests dictionary stays
        /// empty.
        /// </summary>
        public override void LoadRequests(bool queryInbox)
        {
        }

        public override void ShowRequests()
        {
        }

        public override void ShowQuests(string questIdentifier)
        {
        }

        /// <summary>
        /// No quests are loaded or reported back, so the connector's Quests dictionary stays empty.
        /// </summary>
        public override void LoadQuests()
        {
        }

        public override void AcceptQuest(string questId)
        {
        }

        public override void ClaimQuest(string questId, string milestoneId)
        {
        }

        public override void SendQuestEvent(string eventId, int increment)
        {
        }

        /// <summary>
        /// Both SendQuestEvent overloads discard the event, whether it carries an increment or a
        /// string value.
        /// </summary>
        public override void SendQuestEvent(string eventId, string eventValue)
        {
        }

        #endregion
    }
}
