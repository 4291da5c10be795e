/*
 * Abstract contract that each social gaming backend implements for SocialGamingManager. The
 * constructor gives each connector its own empty Players, Quests and Requests dictionaries, all
 * keyed by string, plus a settable CurrentPlayer. The abstract methods cover login, profiles and
 * images, leaderboards, achievements, requests and quests. Each method takes plain values and
 * returns nothing, so results have to come back by some other route.
 */
#define HG_SOCIAL_GAMING_MANAGER

#region

using System.Collections.Generic;

using UnityEngine;

using galrerel;

#endregion

namespace miberen
{
    /// <summary>
    /// Abstract connector class between SocialGamingManager and any native classes
    /// </summary>
    public abstract class SocialGamingConnector : AbstractBackendConnector
    {
        #region Construction

        public SocialGamingConnector(string moduleIdentifier, string moduleType, string moduleClass)
            : base(moduleIdentifier, moduleType, moduleClass)
        {
            // The dictionaries are created here, and their setters are private to this class.
            // Subclasses and callers can change the entries but cannot replace a dictionary or set
            // it to null.
            Players   = new Dictionary<string, SocialGamingManager.PlayerProfile>();
            Quests    = new Dictionary<string, SocialGamingManager.Quest>();
            Requests  = new Dictionary<string, SocialGamingManager.Request>();
        }

        #endregion

        #region Properties
        public Dictionary<string, SocialGamingManager.PlayerProfile> Players { get; private set; }

        /// <summary>
        /// CurrentPlayer is not assigned here, so it stays null until something sets it.
        /// </summary>
        public SocialGamingManager.PlayerProfile CurrentPlayer { get; set; }

        public Dictionary<string, SocialGamingManager.Quest> Quests { get; private set; }

        public Dictionary<string, SocialGamingManager.Request> Requests { get; private set; }
        #endregion

        #region Connector connectivity

        public abstract void Login();

        public abstract void Logout();

        public abstract void RequestImage(string objectIdentifier, SocialGamingManager.ImageRequestType requestType, string imageUrl);

        public abstract void ShowUserProfile(string userIdentifier);

        public abstract void SetActivePlayer(SocialGamingManager.PlayerProfile player);



        public abstract void SendScore(string leaderboardIdentifier, long score);

        /// <summary>
        /// context and timescope are plain integers that implementations forward unchanged. This
        /// base class gives them no range checks or meaning.
        /// </summary>
        public abstract void RequestScores(string leaderboardIdentifier, int context, int timescope, bool includePlayer);

        public abstract void ShowLeaderboard(string leaderboardIdentifier, int context, int timescope);



        public abstract void RequestAchievements();

        /// <summary>
        /// forceSend is passed through to the implementation as given.
        /// </summary>
        public abstract void UnlockAchievement(string achievementIdentifier, bool forceSend);

        public abstract void SetAchievementProgress(string achievementIdentifier, int steps, int totalSteps, bool forceSend);

        public abstract void ShowAchievements();



        public abstract void ShowRequests();

        /// <summary>
        /// The request payload and the icon are raw byte arrays, with no format imposed at this
        /// level.
        /// </summary>
        public abstract void SendRequest(int requestType, byte[] requestData, byte[] iconData, string description);

        public abstract void LoadRequests(bool queryInbox);

        public abstract void AcceptRequest(string requestIdentifier);

        public abstract void DismissRequest(string requestIdentifier);



        public abstract void ShowQuests(string questIdentifier);

        public abstract void LoadQuests();

        public abstract void AcceptQuest(string questId);

        public abstract void ClaimQuest(string questId, string milestoneId);

        /// <summary>
        /// Two overloads exist: one takes an integer increment and the other takes a string value.
        /// </summary>
        public abstract void SendQuestEvent(string eventId, int increment);

        public abstract void SendQuestEvent(string eventId, string eventValue);

        #endregion
    }
}
