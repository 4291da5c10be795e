using System;
using System.Collections.Generic;
using miberen;
using UnityEngine;

namespace galrerel
{
/**
 * @brief Helper/singleton class that provides the public interface for interacting with the SocialGamingSDK.
 *
 * The social gaming functionality allows to let users sign in using their game services account, retrieve
 * and unlock achievements, send and submit high scores, send requests (gifts/wishes) to other players and manage quests.
 */
[Plugin]
public class SocialGamingManager : AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>, INativeMessageReceiver
{
    /// <summary>
    /// Only the last pending selection is kept, and it is shared by all modules.
    /// </summary>
    private List<SocialGamingManager.Request> mPendingGameRequests = new List<SocialGamingManager.Request>();

    /**
     * @brief Specifies the scope of a particular player profile.
     */
    public class PlayerProfile
    {
        public PlayerProfile(string playerIdentifier, string playerName, string avatarUrl)
        {
            PlayerIdentifier    = playerIdentifier;
            PlayerName          = playerName;
            AvatarUrl = avatarUrl;
        }

        public string PlayerIdentifier  { get; private set; }
        public string PlayerName        { get; private set; }
        public string AvatarUrl         { get; private set; }
    }

    // **********************************************************************
    // SCORE MANAGEMENT
    // **********************************************************************

    public class ScoreEntry
    {
        public ScoreEntry(PlayerProfile profile, long score)
        {
            Player = profile;
            Score  = score;
        }

        public long Score               { get; private set; }
        public PlayerProfile Player     { get; private set; }
    }

    // **********************************************************************
    // ACHIEVEMENT MANAGEMENT
    // **********************************************************************

    /**
     * @brief May you be interested in achievements - check this class and RequestAchievements/UnlockAchievement.
     */
    public class Achievement
    {
        public Achievement(string achievementIdentifier, int progress, bool isUnlocked)
        {
            AchievementIdentifier = achievementIdentifier;
            Progress            = progress;
            IsUnlocked          = isUnlocked;
        }

        public string AchievementIdentifier { get; private set; }
        public int Progress           { get; private set; }
        public bool IsUnlocked              { get; private set; }
    }

    // **********************************************************************
    // REQUESTS MANAGEMENT (gifts/wishes
    // **********************************************************************

    /**
     * @brief Specifies whether a request is a 'gift' or a 'wish'.
     */
    public enum RequestType
    {
        GIFT = 0,
        WISH = 1
    };

    /**
     * @brief Indicates the status of a recipient in the request.
     */
    public enum RecipientStatus
    {
        RECIPIENT_STATUS_PENDING = 0,
        RECIPIENT_STATUS_ACCEPTED = 1
    };

    private class RecipientData
    {
        public RecipientData()
        {

        }

        public string ReipientIdentifier    { get; set; }
        public RecipientStatus Status       { get; set; }
        public bool Consumed                { get; set; }

    };

    /**
     * @brief Defines a request sent by a player to one or more recipients.
     *
     * A request carries a type ('gift' or 'wish'), its sender, arbitrary payload data and
     * the status of each of its recipients.
     */
    public class Request
    {
        public Request(string requestIdentifier, PlayerProfile sender, RequestType type, byte[] data)
        {
            RequestIdentifier = requestIdentifier;
            Sender = sender;
            Type = type;
            Data = data;

            mRecipientData = new Dictionary<string, RecipientData>();
            mRecipientsCache = null;
        }

        public string RequestIdentifier     { get; private set; }
        public PlayerProfile Sender         { get; private set; }
        public RequestType Type             { get; private set; }
        public byte[] Data                  { get; private set; }


        private Dictionary<string, RecipientData> mRecipientData;
        private List<string> mRecipientsCache;

        /// <summary>
        /// The recipient list is built lazily from recipient data and reused until updateRecipient
        /// clears it. Callers get the shared cached list, so changing it alters what later readers
        /// see.
        /// </summary>
        public List<string> Recipients { get{
            return RefreshRecipientsCache();
        }}

        /// <summary>
        /// This adds the recipient if it is new, otherwise it overwrites it, so repeating an update
        /// for the same id keeps a single entry. The cache is cleared so the next Recipients read
        /// rebuilds it.
        /// </summary>
        public void updateRecipient(string recipientIdentifier, RecipientStatus status, bool consumed)
        {
            RecipientData data = null;

            if(!mRecipientData.TryGetValue(recipientIdentifier, out data))
            {
                data = new RecipientData();
                mRecipientData.Add(recipientIdentifier, data);
            }

            data.ReipientIdentifier = recipientIdentifier;
            data.Status             = status;
            data.Consumed           = consumed;

            // reset recipient cache, will be created on demand
            mRecipientsCache        = null;
        }

        public bool IsConsumed(string recipientIdentifier)
        {
            RecipientData data = null;

            if(mRecipientData.TryGetValue(recipientIdentifier, out data))
            {
                return data.Consumed;
            }

            // An unknown recipient counts as not consumed.
            return false;
        }

        public RecipientStatus GetRecipientStatus(string recipientIdentifier)
        {
            RecipientData data = null;

            if(mRecipientData.TryGetValue(recipientIdentifier, out data))
            {
                return data.Status;
            }

            // An unknown recipient reads as pending, the same as one that has not accepted yet.
            return RecipientStatus.RECIPIENT_STATUS_PENDING;
        }



        private List<string> RefreshRecipientsCache()
        {
            if(mRecipientsCache == null)
            {
                int count = mRecipientData.Count;

                mRecipientsCache = new List<string>(count);

                foreach (RecipientData element in mRecipientData.Values)
                {
                    mRecipientsCache.Add(element.ReipientIdentifier);
                }
            }

            return mRecipientsCache;
        }

    }

    // **********************************************************************
    // QUESTS MANAGEMENT
    // **********************************************************************
    public class Quest
    {
        public enum State
        {
            STATE_UNKNOWN = 0,
            STATE_UPCOMING,
            STATE_OPEN,
            STATE_ACCEPTED,
            STATE_COMPLETED,
            STATE_CLAIMED,
            STATE_EXPIRED,
            STATE_FAILED,
        }

        public Quest(string questId, string name, string description, string milestoneId, long currentProgress, long totalProgress, string iconImageUrl, string bannerImageUrl, ulong startTimestamp, ulong endTimestamp, State state, byte[] rewardData)
        {
            QuestIdentifier             = questId;
            QuestName                   = name;
            QuestDescription            = description;
            MilestoneIdentifier         = milestoneId;
            CurrentProgress             = currentProgress;
            TotalProgress               = totalProgress;
            IconImageUrl                = iconImageUrl;
            BannerImageUrl              = bannerImageUrl;
            StartTimestamp              = startTimestamp;
            EndTimeStame                = endTimestamp;
            QuestState                  = state;
            RewardData                  = rewardData;
        }

        public string QuestIdentifier    { get; private set; }
        public string QuestName          { get; private set; }
        public string QuestDescription   { get; private set; }
        public string MilestoneIdentifier{ get; private set; }
        public long CurrentProgress      { get; private set; }
        public long TotalProgress        { get; private set; }

        public string IconImageUrl      { get; private set; }
        public string BannerImageUrl    { get; private set; }

        public ulong StartTimestamp     { get; private set; }
        public ulong EndTimeStame       { get; private set; }

        public State QuestState         { get; private set; }

        public byte[] RewardData        { get; private set; }

        /// <summary>
        /// The identifier, image URLs and timestamps stay as they were first received. Only the
        /// progress, text, state and reward change.
        /// </summary>
        public void updateQuest(string name, string description, string milestoneId, long currentProgress, long totalProgress, State state, byte[] rewardData)
        {
            QuestName                   = name;
            QuestDescription            = description;
            MilestoneIdentifier         = milestoneId;
            CurrentProgress             = currentProgress;
            TotalProgress               = totalProgress;
            QuestState                  = state;
            RewardData                  = rewardData;
        }
    }

    // Requests
    public interface Delegate
    {

        /// <summary>
        /// Indicates that a user logged into a given social gaming network as a player.
        /// </summary>
        void OnLogin(string moduleIdentifier, PlayerProfile player);


        /// <summary>
        /// Occurs if the login using the social gaming accounts selected failed.
        /// </summary>
        void OnLoginFailed(string moduleIdentifier);

        /**
         * @brief Indicates that the user logged out of the social gaming network.
         */
        void OnLogout(string moduleIdentifier);

        /**
         * @brief Fired if a score was successfully submitted via a call to SendScore.
         *
         */
        void OnScoreSubmitted(string moduleIdentifier, string leaderboardIdentifier, long score);

        /**
         * @brief Fired if a score could not be submitted via a call to SendScore.
         */
        void OnFailedToSubmitScore(string moduleIdentifier, string leaderboardIdentifier, long score);


        /**
         * @brief Once RequestScores successfully synced the highscores from the system, this delegate will be
         * triggered.
         */
        void OnScoresReceived(string moduleIdentifier, string leaderboardIdentifier, List<ScoreEntry> scoreList);

        void OnFailedToReceiveScores(string moduleIdentifier, string leaderboardIdentifier);

        /**
        *  @brief Whenever an achievement request is fullfilled. Use RequestAchievements to start the request.
        *  If you receive an empty list, there are no achievements registered at all.
        */
        void OnAchievementsReceived(string moduleIdentifier, List<Achievement> achievementList);

        /**
        *  @brief Whenever an achievement request has failed - typically this means you need to retry later.
        */
        void OnFailedToReceiveAchievements(string moduleIdentifier);

        /**
        *  @brief Whenever an achievement was successfully unlocked.
        */
        void OnAchievementUnlocked(string moduleIdentifier, string achievementIdentifier);

        /**
        *  @brief Whenever an achievement was successfully submitted to the social gaming system.
        *         This does not mean the achievement was unlocked.
        */
        void OnAchievementSubmitted(string moduleIdentifier, string achievementIdentifier);


        /**
        *  @brief Called whenever submitting an achievement failed.
        */
        void OnFailedToSubmitAchievement(string moduleIdentifier, string achievementIdentifier);


        /**
         * @brief Once a request has been successfully sent.
         */
        void OnRequestSent(string moduleIdentifier);


        /**
         * @brief In case sending of a request went wrong. Check the <userCancelled> flag
         * if your user just decided to abort before completion.
         *
         * @param userCancelled Flag indicating the user aborted prior to completion.
         */
        void OnFailedToSendRequest(string moduleIdentifier, bool userCancelled);

        /**
         * @brief A request the user has accepted via a call to 'AcceptRequest' has been processed.
         *
         * @param request request that was accepted.
         */
        void OnRequestAccepted(string moduleIdentifier, Request request);


        /**
         * @brief In case a request could not be accepted.
         *
         * @param request The request that caused the error.
         */
        void OnFailedToAcceptRequest(string moduleIdentifier, Request request);

        /**
         * @brief Will be called when a request has been successfully dismissed via a call to the DismissRequest method.
         *
         * @param request The request that was dismissed.
         */
        void OnRequestDismissed(string moduleIdentifier, Request request);


        /**
         * @brief Called when a request could not be properly dismissed.
         *
         * @param request The request that could not be dimissed.
         */
        void OnFailedToDismissRequest(string moduleIdentifier, Request request);

        /**
         * @brief The requests the authenticated player currently receives have been determined and successfully been received. This does not mean, that there are any.
         */
        void OnReceivedRequests(string moduleIdentifier, List<Request> requestList);

        /**
         * @brief In case for some reason we could not succesfully communicate with the remote service to retrieve the recent request set.
         */
        void OnFailedToReceiveRequests(string moduleIdentifier);


        void OnRequestReceived(string moduleIdentifier, Request request);


        /**
         * @brief Gets fired when a request has been removed.
         *
         * @param request The request that just has been removed successfully.
         */
        void OnRequestRemoved(string moduleIdentifier, Request request);


        /**
         * @brief Called whenever the user has opened specific requests. The callback handler should check these requests and handle them.
         *
         * @param requestList the requests that have been selected.
         */
        void OnRequestsSelected(string moduleIdentifier, List<Request> requestList);

        /**
         * @brief Gets fired after a call to LoadQuests has successfully finished. The <questList> will contain a list of all
         * quests that are currently known.
         *
         * @param questList A list of all current game quests.
         */
        void OnQuestsLoaded(string moduleIdentifier, List<Quest> questList);

        void OnFailedToLoadQuests(string moduleIdentifier);

        /**
         * @brief Gets fired after a call to AcceptQuest created has successfully finished.
         *
         * @param quest The quest that has been accepted as part of the process.
         */
        void OnQuestAccepted(string moduleIdentifier, Quest quest);

        /**
         * @brief Gets fired if a call to AcceptQuest gone wrong.
         *
         * @param questIdentifier The quest that has failed to accept.
         */
        void OnFailedToAcceptQuest(string moduleIdentifier, string questIdentifier);

        void OnQuestCompleted(string moduleIdentifier, Quest quest);

        void OnQuestClaimed(string moduleIdentifier, Quest quest);

        /**
         * @brief Gets fired if a call to ClaimQuest gone wrong.
         *
         * @param questIdentifier The quest that was not claimed successfully.
         */
        void OnFailedToClaimQuest(string moduleIdentifier, string questIdentifier);


        /**
         * @brief Indicates that a social gaming ui (as of authentication, displaying achievements, etc..) has been closed.
         */
        void OnSocialGamingUIClosed(string moduleIdentifier);


        /**
         * @brief Indicates that an user specific avatar has been downloaded from the social gaming network.
         */
        void OnPlayerAvatarReceived(string moduleIdentifier, PlayerProfile player, Texture2D texture);

        /**
         * @brief Fired when a quest's icon image has been successfully requested and downloaded.
         */
        void OnQuestIconReceived(string moduleIdentifier, Quest quest, Texture2D icon);

        /**
         * @brief Fired when a quest's banner image has been successfully requested and downloaded.
         */
        void OnQuestBannerReceived(string moduleIdentifier, Quest quest, Texture2D banner);

    }

    public enum ImageRequestType
    {
        IMAGE_REQUEST_PLAYER_AVATAR = 0,
        IMAGE_REQUEST_QUEST_ICON    = 1,
        IMAGE_REQUEST_QUEST_BANNER  = 2,
    };

    private enum CallbackMethods
    {
        CALLBACK_FIRE_ON_LOGIN = 0,
        CALLBACK_FIRE_ON_LOGIN_FAILED,
        CALLBACK_FIRE_ON_LOGOUT,
        CALLBACK_FIRE_ON_CREATE_PLAYER,
        CALLBACK_FIRE_ON_IMAGE_LOADED,
        CALLBACK_FIRE_ON_SOCIAL_GAMING_UI_CLOSED,
        CALLBACK_FIRE_ON_SCORE_SUBMITTED,
        CALLBACK_FIRE_ON_FAILED_TO_SUBMIT_SCORE,
        CALLBACK_FIRE_ON_SCORES_RECEIVED,
        CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_SCORES,
        CALLBACK_FIRE_ON_ACHIEVEMENTS_RECEIVED,
        CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_ACHIEVEMENTS,
        CALLBACK_FIRE_ON_ACHIEVEMENT_UNLOCKED,
        CALLBACK_FIRE_ON_ACHIEVEMENT_SUBMITTED,
        CALLBACK_FIRE_ON_FAILED_TO_SUBMIT_ACHIEVEMENT,
        CALLBACK_FIRE_ON_CREATE_NATIVE_REQUEST,
        CALLBACK_FIRE_ON_ADD_NATIVE_REQUEST_RECIPIENT,
        CALLBACK_FIRE_ON_REQUEST_SENT,
        CALLBACK_FIRE_ON_FAILED_TO_SEND_REQUEST,
        CALLBACK_FIRE_ON_REQUEST_ACCEPTED,
        CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_REQUEST,
        CALLBACK_FIRE_ON_REQUEST_DISMISSED,
        CALLBACK_FIRE_ON_FAILED_TO_DISMISS_REQUEST,
        CALLBACK_FIRE_ON_RECEIVED_REQUESTS,
        CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_REQUESTS,
        CALLBACK_FIRE_ON_REQUEST_RECEIVED,
        CALLBACK_FIRE_ON_REQUEST_REMOVED,
        CALLBACK_FIRE_ON_REQUESTS_SELECTED,
        CALLBACK_FIRE_ON_QUEST_ACCEPTED,
        CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_QUEST,
        CALLBACK_FIRE_ON_QUEST_CLAIMED,
        CALLBACK_FIRE_ON_FAILED_TO_CLAIM_QUEST,
        CALLBACK_FIRE_ON_QUEST_RECEIVED,
        CALLBACK_FIRE_ON_QUESTS_LOADED,
        CALLBACK_FIRE_ON_FAILED_TO_LOAD_QUESTS,
        CALLBACK_FIRE_ON_QUEST_COMPLETED
    };

    public enum LeaderboardContext
    {
        GLOBAL  = 0,
        FRIENDS = 1,
        USER_ONLY = 2
    }

    public enum LeaderboardTimescope
    {
        DAY = 0,
        WEEK = 1,
        MONTH = 2,
        YEAR = 3,
        COMPLETE = 4,
    }

    public static void RegisterPlugin()
    {
        PluginRegistry.RegisterPlugin(new PluginDescriptor("SocialGamingManager", "2.0.0", string.Empty));
    }

    /// <summary>
    /// This backend is used when a module has no native connector.
    /// </summary>
    protected override SocialGamingConnector CreateDummyConnector(string moduleIdentifier)
    {
        return new SocialGamingBackendDummy(moduleIdentifier);
    }

    /// <summary>
    /// Dispatches one native callback. The message identifier is cast straight to CallbackMethods,
    /// so the enum's member order is the wire protocol: the first member is 0 and each later one
    /// counts up by one, and inserting or reordering members shifts every code after it. Unknown
    /// identifiers land in the default branch and are dropped. Argument positions are fixed per
    /// message and are read without length checks, so a short argument array throws
    /// IndexOutOfRangeException.
    /// </summary>
    public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData)
    {
        CallbackMethods method = (CallbackMethods)messageIdentifier;
        switch (method)
        {
            case CallbackMethods.CALLBACK_FIRE_ON_LOGIN:
            {
                // The login only reaches listeners if the player was cached earlier by
                // CREATE_PLAYER. If it was not, CurrentPlayer is set to null and no listener is
                // told at all, not even of a failure.
                string playerIdentifier = messageArguments[0];
                PlayerProfile profile = null;

                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if (connector != null)
                {
                    connector.Players.TryGetValue(playerIdentifier, out profile);
                    connector.CurrentPlayer = profile;
                }

                if (profile != null)
                {
                    List<Delegate> delegates = GetDelegates(moduleIdentifier);
                    int count = delegates.Count;
                    for (int index = 0; index < count; index++)
                    {
                        delegates[index].OnLogin(moduleIdentifier, profile);
                    }
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_LOGIN_FAILED:
                SocialGamingConnector failedLoginConnector = GetModule(moduleIdentifier);
                if (failedLoginConnector != null)
                {
                    failedLoginConnector.CurrentPlayer = null;
                }

                List<Delegate> loginFailedDelegates = GetDelegates(moduleIdentifier);
                int loginFailedCount = loginFailedDelegates.Count;
                for(int index = 0; index < loginFailedCount; index++)
                {
                    loginFailedDelegates[index].OnLoginFailed(moduleIdentifier);
                }

                break;

            case CallbackMethods.CALLBACK_FIRE_ON_LOGOUT:
            {
                // Listeners are notified before CurrentPlayer is cleared, so GetActivePlayer still
                // returns the player who is logging out while OnLogout runs.
                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for (int index = 0; index < count; index++)
                {
                    delegates[index].OnLogout(moduleIdentifier);
                }

                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if (connector != null)
                {
                    connector.CurrentPlayer = null;
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_CREATE_PLAYER:
            {
                string playerIdentifier = messageArguments[0];
                string playerName       = messageArguments[1];
                string playerAvatarUrl  = messageArguments[2];

                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if(connector != null)
                {
                    PlayerProfile player = null;
                    // The first profile seen for an identifier is kept. A later CREATE_PLAYER with
                    // a new name or avatar url for the same id does not change the cached profile.
                    if(!connector.Players.TryGetValue(playerIdentifier, out player))
                    {
                        player = new PlayerProfile(playerIdentifier, playerName, playerAvatarUrl);
                        connector.Players.Add(playerIdentifier, player);
                    }
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_IMAGE_LOADED:
            {
                string elementIdentifier = messageArguments[0];
                // Argument 1 selects the image kind. A value outside ImageRequestType matches no
                // case and is ignored. Arguments 2 and 3 are read only after the element is found
                // in the cache.
                ImageRequestType requestType = (ImageRequestType) Convert.ToInt32(messageArguments[1]);

                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if(connector != null)
                {
                    switch(requestType)
                    {
                        case ImageRequestType.IMAGE_REQUEST_PLAYER_AVATAR:
                            PlayerProfile player = null;
                            if(connector.Players.TryGetValue(elementIdentifier, out player))
                            {
                                Texture2D texture = null;

                                int textureWidth = Convert.ToInt32(messageArguments[2]);
                                int textureHeight = Convert.ToInt32(messageArguments[3]);

                                // If the width or height is zero or less, listeners get a null
                                // texture. This is how a failed download reaches them. Otherwise
                                // LoadImage decodes binaryData and may resize the texture from the
                                // size given here.
                                if (textureWidth > 0 && textureHeight > 0)
                                {
                                    texture = new Texture2D(textureWidth, textureHeight);
                                    texture.LoadImage(binaryData);
                                }

                                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                                int count = delegates.Count;
                                for (int index = 0; index < count; index++)
                                {
                                    delegates[index].OnPlayerAvatarReceived(moduleIdentifier, player, texture);
                                }
                            }
                            break;
                        case ImageRequestType.IMAGE_REQUEST_QUEST_ICON:
                        {
                            Quest quest;
                            Texture2D icon = null;
                            if (connector.Quests.TryGetValue(elementIdentifier, out quest))
                            {
                                int textureWidth = Convert.ToInt32(messageArguments[2]);
                                int textureHeight = Convert.ToInt32(messageArguments[3]);

                                if (textureWidth > 0 && textureHeight > 0)
                                {
                                    icon = new Texture2D(textureWidth, textureHeight);
                                    icon.LoadImage(binaryData);
                                }

                                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                                int count = delegates.Count;
                                for (int index = 0; index < count; index++)
                                {
                                    delegates[index].OnQuestIconReceived(moduleIdentifier, quest, icon);
                                }
                            }
                            break;
                        }

                        case ImageRequestType.IMAGE_REQUEST_QUEST_BANNER:
                        {
                            Quest quest;
                            Texture2D banner = null;
                            if (connector.Quests.TryGetValue(elementIdentifier, out quest))
                            {
                                int textureWidth = Convert.ToInt32(messageArguments[2]);
                                int textureHeight = Convert.ToInt32(messageArguments[3]);

                                if (textureWidth > 0 && textureHeight > 0)
                                {
                                    banner = new Texture2D(textureWidth, textureHeight);
                                    banner.LoadImage(binaryData);
                                }

                                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                                int count = delegates.Count;
                                for (int index = 0; index < count; index++)
                                {
                                    delegates[index].OnQuestBannerReceived(moduleIdentifier, quest, banner);
                                }
                            }
                            break;
                        }
                    }
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_SOCIAL_GAMING_UI_CLOSED:
            {
                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnSocialGamingUIClosed(moduleIdentifier);
                }
                break;
            }


            case CallbackMethods.CALLBACK_FIRE_ON_SCORE_SUBMITTED:
            {
                string leaderboardIdentifier = messageArguments[0];
                long score = Convert.ToInt64(messageArguments[1]);

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnScoreSubmitted(moduleIdentifier, leaderboardIdentifier, score);
                }
                break;
            }


            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_SUBMIT_SCORE:
            {
                string leaderboardIdentifier = messageArguments[0];
                long score = Convert.ToInt64(messageArguments[1]);

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToSubmitScore(moduleIdentifier, leaderboardIdentifier, score);
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_SCORES_RECEIVED:
            {
                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if(connector == null)
                {
                    break;
                }

                string leaderboardIdentifier = messageArguments[0];

                List<SocialGamingManager.ScoreEntry> scoreList = new List<ScoreEntry>();

                // Arguments after the leaderboard id come in pairs of player id and score. For
                // example, [lb, p1, "120", p2, "95"] gives two entries. A pair whose player is not
                // cached yet is skipped, so players must arrive through CREATE_PLAYER first. An
                // odd trailing player id that is found in the cache reads past the end of the
                // array.
                for(int index = 1; index < messageArguments.Length; index += 2)
                {
                    PlayerProfile profile = null;

                    if(connector.Players.TryGetValue(messageArguments[index], out profile))
                    {
                        long score = Convert.ToInt64(messageArguments[index+1]);

                        scoreList.Add(new ScoreEntry(profile, score));
                    }
                }

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnScoresReceived(moduleIdentifier, leaderboardIdentifier, scoreList);
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_SCORES:
            {
                string leaderboardIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToReceiveScores(moduleIdentifier, leaderboardIdentifier);
                }

                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_ACHIEVEMENTS_RECEIVED:
            {
                // AchievementIdentifier Progress IsUnlocked
                List<SocialGamingManager.Achievement> achievementList = new List<Achievement>();
                if(messageArguments != null)
                {
                    // Achievements come as triples of identifier, progress and unlocked flag. For
                    // example, [a, "40", "0", b, "100", "1"] gives two entries, and only b is
                    // unlocked. A null argument array gives an empty list, which is still sent to
                    // listeners. If the length is not a multiple of 3, indexing throws.
                    for(int index = 0; index < messageArguments.Length; index += 3)
                    {
                        string achievementIdentifier = messageArguments[index + 0];
                        int progress           = Convert.ToInt32(messageArguments[index + 1]);
                        bool isUnlocked             = (Convert.ToInt32(messageArguments[index + 2]) == 1);

                        achievementList.Add(new Achievement(achievementIdentifier, progress, isUnlocked));
                    }
                }

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnAchievementsReceived(moduleIdentifier, achievementList);
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_ACHIEVEMENTS:
            {
                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToReceiveAchievements(moduleIdentifier);
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_ACHIEVEMENT_UNLOCKED:
            {
                string achievementIdentifier = messageArguments[0];
                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnAchievementUnlocked(moduleIdentifier, achievementIdentifier);
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_ACHIEVEMENT_SUBMITTED:
            {
                string achievementIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnAchievementSubmitted(moduleIdentifier, achievementIdentifier);
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_SUBMIT_ACHIEVEMENT:
            {
                string achievementIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToSubmitAchievement(moduleIdentifier, achievementIdentifier);
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_CREATE_NATIVE_REQUEST:
            {
                // Requests are cached per module only once. A repeated CREATE_NATIVE_REQUEST for
                // an id that is already known keeps the original sender, type and data. The sender
                // is null if that player is not cached.
                if(IsInitialized)
                {
                    SocialGamingConnector connector;
                    if((connector = GetModule(moduleIdentifier)) != null)
                    {
                        string requestIdentifier = messageArguments[0];
                        Request request = GetRequest(requestIdentifier, moduleIdentifier);
                        if(request == null)
                        {
                            PlayerProfile sender    = GetPlayer(messageArguments[1], moduleIdentifier);
                            RequestType type        = (RequestType)Convert.ToInt32(messageArguments[2]);

                            request = new Request(requestIdentifier, sender, type, binaryData);
                            connector.Requests.Add(requestIdentifier, request);
                        }
                    }
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_ADD_NATIVE_REQUEST_RECIPIENT:
            {
                if(IsInitialized)
                {
                    SocialGamingConnector connector;
                    if((connector = GetModule(moduleIdentifier)) != null)
                    {
                        string requestIdentifier = messageArguments[0];
                        Request request = GetRequest(requestIdentifier, moduleIdentifier);

                        // A recipient update for a request that is not cached yet is dropped, so
                        // CREATE_NATIVE_REQUEST must arrive first.
                        if(request != null)
                        {
                            string recipientIdentifier  = messageArguments[1];
                            int androidStatus           = Convert.ToInt32(messageArguments[2]);
                            bool consumed               = (Convert.ToInt32(messageArguments[3]) == 1);

                            // The native status integer is cast to RecipientStatus with no range
                            // check, and consumed is true only for 1.
                            request.updateRecipient(recipientIdentifier, (RecipientStatus)androidStatus, consumed);
                        }
                    }
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_REQUEST_SENT:
            {
                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnRequestSent(moduleIdentifier);
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_SEND_REQUEST:
            {
                bool userCancelled = (Convert.ToInt32(messageArguments[0]) == 1);

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToSendRequest(moduleIdentifier, userCancelled);
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_REQUEST_ACCEPTED:
            {
                string requestIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    // The request is looked up again for each listener. If the id is not cached,
                    // listeners get null. The same applies to the other request callbacks that
                    // pass GetRequest directly.
                    delegates[index].OnRequestAccepted(moduleIdentifier, GetRequest(requestIdentifier, moduleIdentifier));
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_REQUEST:
            {
                string requestIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToAcceptRequest(moduleIdentifier, GetRequest(requestIdentifier, moduleIdentifier));
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_REQUEST_DISMISSED:
            {
                string requestIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnRequestDismissed(moduleIdentifier, GetRequest(requestIdentifier, moduleIdentifier));
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_DISMISS_REQUEST:
            {
                string requestIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToDismissRequest(moduleIdentifier, GetRequest(requestIdentifier, moduleIdentifier));
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_RECEIVED_REQUESTS:
            {
                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if(connector == null)
                {
                    break;
                }

                List<Request> requestList = new List<Request>();

                for(int index = 0, count = messageArguments.Length; index < count; index++)
                {
                    // Every argument is a request identifier. Unknown identifiers still add a null
                    // entry, so the list length always equals the argument count. If there are no
                    // arguments, listeners get an empty list.
                    requestList.Add(GetRequest(messageArguments[index], moduleIdentifier));
                }

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int delegateCount = delegates.Count;
                for(int index = 0; index < delegateCount; index++)
                {
                    delegates[index].OnReceivedRequests(moduleIdentifier, requestList);
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_REQUESTS:
            {
                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToReceiveRequests(moduleIdentifier);
                }

                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_REQUEST_RECEIVED:
            {
                string requestIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnRequestReceived(moduleIdentifier, GetRequest(requestIdentifier, moduleIdentifier));
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_REQUEST_REMOVED:
            {
                string requestIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnRequestRemoved(moduleIdentifier, GetRequest(requestIdentifier, moduleIdentifier));
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_REQUESTS_SELECTED:
            {
                // Argument 0 is a 0/1 flag and any value other than 1 counts as not pending. The
                // request identifiers start at index 1.
                bool pending = (Convert.ToInt32(messageArguments[0]) == 1);

                List<Request> requestList = new List<Request>();

                for(int index = 1, count = messageArguments.Length; index < count; index++)
                {
                    // Identifiers not in the request cache add null entries, so listeners can
                    // receive a list that holds nulls.
                    requestList.Add(GetRequest(messageArguments[index], moduleIdentifier));
                }

                if(pending)
                {
                    // A pending selection is only stored, not sent to listeners, and it replaces
                    // any earlier stored list as a whole. This field is shared across modules, so
                    // a pending selection from one module overwrites another's.
                    mPendingGameRequests = requestList;
                }
                else
                {
                    List<Delegate> delegates = GetDelegates(moduleIdentifier);
                    int count = delegates.Count;
                    for(int index = 0; index < count; index++)
                    {
                        delegates[index].OnRequestsSelected(moduleIdentifier, requestList);
                    }
                }

                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_QUEST_ACCEPTED:
            {
                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if (connector == null)
                {
                    break;
                }

                Quest quest;
                // An accepted, claimed or completed quest is only reported if QUEST_RECEIVED
                // cached it first. Unknown ids are silently dropped.
                if (connector.Quests.TryGetValue(messageArguments[0], out quest))
                {
                    List<Delegate> delegates = GetDelegates(moduleIdentifier);
                    int count = delegates.Count;
                    for(int index = 0; index < count; index++)
                    {
                        delegates[index].OnQuestAccepted(moduleIdentifier, quest);
                    }
                }

                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_QUEST:
            {
                string questIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToAcceptQuest(moduleIdentifier, questIdentifier);
                }

                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_QUEST_CLAIMED:
            {
                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if (connector == null)
                {
                    break;
                }

                Quest quest;
                if (connector.Quests.TryGetValue(messageArguments[0], out quest))
                {
                    List<Delegate> delegates = GetDelegates(moduleIdentifier);
                    int count = delegates.Count;
                    for(int index = 0; index < count; index++)
                    {
                        delegates[index].OnQuestClaimed(moduleIdentifier, quest);
                    }
                }

                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_CLAIM_QUEST:
            {
                string questIdentifier = messageArguments[0];

                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToClaimQuest(moduleIdentifier, questIdentifier);
                }

                break;
            }
            case CallbackMethods.CALLBACK_FIRE_ON_QUEST_RECEIVED:
            {
                string questIdentifier = messageArguments[0];
                string name = messageArguments[1];
                string description = messageArguments[2];
                string milestoneIdentifier = messageArguments[3];

                long currentProgress = Convert.ToInt64(messageArguments[4]);
                long totalProgress = Convert.ToInt64(messageArguments[5]);

                string iconUrl = messageArguments[6];
                string bannerUrl = messageArguments[7];

                UInt64 startTimestamp = Convert.ToUInt64(messageArguments[8]);
                UInt64 endTimestamp = Convert.ToUInt64(messageArguments[9]);

                // Argument 10 is cast to Quest.State with no range check. binaryData becomes the
                // reward payload and is not copied.
                Quest.State state = (Quest.State)Convert.ToInt32(messageArguments[10]);

                byte[] data = binaryData;

                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if (connector != null)
                {
                    Quest quest;
                    // A new quest id is added to the cache. A known id is updated in place, so
                    // references that listeners already hold see the new values. The URLs and
                    // timestamps of a known quest are never updated.
                    if (!connector.Quests.TryGetValue(questIdentifier, out quest))
                    {
                        quest = new Quest(questIdentifier, name, description, milestoneIdentifier, currentProgress, totalProgress, iconUrl, bannerUrl, startTimestamp, endTimestamp,state, data);
                        connector.Quests.Add(questIdentifier, quest);
                    }
                    else
                    {
                        quest.updateQuest(name, description, milestoneIdentifier, currentProgress, totalProgress, state, data);
                    }
                }

                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_QUESTS_LOADED:
            {
                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if (connector != null)
                {
                    // The whole cache of this module is sent, not just quests from the latest
                    // load. Quests are never removed here, so stale ones stay.
                    List<Quest> quests = new List<Quest>();
                    foreach (Quest quest in connector.Quests.Values)
                    {
                        quests.Add(quest);
                    }

                    List<Delegate> delegates = GetDelegates(moduleIdentifier);
                    int count = delegates.Count;
                    for(int index = 0; index < count; index++)
                    {
                        delegates[index].OnQuestsLoaded(moduleIdentifier, quests);
                    }
                }
                break;
            }

            case CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_LOAD_QUESTS:
            {
                List<Delegate> delegates = GetDelegates(moduleIdentifier);
                int count = delegates.Count;
                for(int index = 0; index < count; index++)
                {
                    delegates[index].OnFailedToLoadQuests(moduleIdentifier);
                }

                break;
            }
            case CallbackMethods.CALLBACK_FIRE_ON_QUEST_COMPLETED:
            {
                SocialGamingConnector connector = GetModule(moduleIdentifier);
                if (connector == null)
                {
                    break;
                }

                Quest quest;
                if (connector.Quests.TryGetValue(messageArguments[0], out quest))
                {
                    List<Delegate> delegates = GetDelegates(moduleIdentifier);
                    int count = delegates.Count;
                    for(int index = 0; index < count; index++)
                    {
                        delegates[index].OnQuestCompleted(moduleIdentifier, quest);
                    }
                }
                break;
            }


            default:
                break;
        }
    }

    // =====================================================================
    // INTERFACTE CODE
    // PUBLIC API
    // =====================================================================

    /**
     * @brief Triggers the login process.
     * Calls OnLogin()/OnLoginFailed accordingly
     */
    public void Login(string moduleIdentifier = null)
    {
        // Like every public call here, this does nothing when the manager is not initialized or no
        // module matches. No failure callback is fired in that case.
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.Login();
            }
        }
    }

    /**
     * Triggers the logout process and signs out a player from a provider service.
     */
    public void Logout(string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.Logout();
            }
        }
    }

    /**
     * @brief Requests a given player's avatar image.
     *
     */

    public void RequestPlayerAvatar(PlayerProfile player, string moduleIdentifier = null)
    {
        // A null player is ignored, and no callback follows.
        if(IsInitialized && player != null)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.RequestImage(player.PlayerIdentifier, ImageRequestType.IMAGE_REQUEST_PLAYER_AVATAR, player.AvatarUrl);
            }
        }
    }

    /**
     * @brief Requests a quest's icon image.
     */
    public void RequestQuestIcon(Quest quest, string moduleIdentifier = null)
    {
        if (IsInitialized && quest != null)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.RequestImage(quest.QuestIdentifier, ImageRequestType.IMAGE_REQUEST_QUEST_ICON, quest.IconImageUrl);
            }
        }
    }

    /**
     * @brief Requests a quest's banner image.
     */
    public void RequestQuestBanner(Quest quest, string moduleIdentifier = null)
    {
        if (IsInitialized && quest != null)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.RequestImage(quest.QuestIdentifier, ImageRequestType.IMAGE_REQUEST_QUEST_BANNER, quest.BannerImageUrl);
            }
        }
    }

    /**
     * @brief Show a profile for a given user.
     */
    public void ShowUserProfile(string userIdentifier, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.ShowUserProfile(userIdentifier);
            }
        }
    }

    /**
     * Returns the current player or null if there is none.
     */
    public PlayerProfile GetActivePlayer(string moduleIdentifier = null)
    {
        if(IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                return connector.CurrentPlayer;
            }
        }

        return null;
    }

    /**
     * @brief Sets the active player/user
     */
    public void SetActivePlayer(PlayerProfile player, string moduleIdentifier = null)
    {
        if(IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                // The local CurrentPlayer is set before the connector is told, so it changes even
                // if the native side rejects the player.
                connector.CurrentPlayer = player;
                connector.SetActivePlayer(player);
            }
        }
    }

    /**
     * @brief A request for scores.
     *
     * @param leaderboardIdentifier The leaderboard identifier.
     * @param <context> Indicates what high scores to load from the system:
     *        0 global high scores
     *        1 high scores of user's friends
     *        2 scores reported by the current user only
     *
     * @param <timescope> Indicate the time frame to request high scores for
     *        0 day
     *        1 week
     *        2 month
     *        3 year
     *        4 all time high scores
     *
     * @param <includePlayer> If true, the player is included in the result set.
     */
    public void RequestScores(string leaderboardIdentifier, LeaderboardContext context, LeaderboardTimescope timescope, bool includePlayer, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.RequestScores(leaderboardIdentifier,(int)context, (int)timescope, includePlayer);
            }
        }
    }

    /**
     * @brief Submit a high score for a player.
     */
    public void SendScore(string leaderboardIdentifier, long score, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.SendScore (leaderboardIdentifier, score);
            }
        }
    }


    /**
     * @brief Shows the native user interface to display loeaderboards..
     */
    public void ShowLeaderboard(string leaderboardIdentifier, LeaderboardContext context, LeaderboardTimescope timescope, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.ShowLeaderboard(leaderboardIdentifier,(int)context, (int)timescope);
            }
        }
    }

    /**
     * @brief Retrieve a list of (known) achievements.
     */
    public void RequestAchievements(string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.RequestAchievements();
            }
        }
    }

    /**
     * @brief Sets a currently known achievement as fullfilled.
     *
     * @param achievementIdentifier the achievement identifier.
     */
    public void UnlockAchievement(string achievementIdentifier, bool forceSend, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.UnlockAchievement(achievementIdentifier, forceSend);
            }
        }
    }

    /**
     * @brief Set achievement progress.
     *
     * @param achievementIdentifier the achievement identifier.
     */
    public void SetAchievementProgress(string achievementIdentifier, int steps, int totalSteps, bool forceSend, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.SetAchievementProgress(achievementIdentifier, steps, totalSteps, forceSend);
            }
        }
    }

    /**
     * @brief Shows the native user interface to display unlocked achievments..
     */
    public void ShowAchievements(string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.ShowAchievements();
            }
        }
    }

    /**
     * @brief Shows the native user interface for requests ('gifts' or 'wishes').
     */
    public void ShowRequests(string moduleIdentifier = null)
    {
        if(IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.ShowRequests();
            }
        }
    }

    /**
     * @brief Sends a new request.
     *
     * @param requestType Whether the request is a gift or a wish.
     *
     * @param data The request payload.
     *
     * @param iconData The icon shown with the request.
     *
     * @param requestDescription The message the other users receive.
     */
    public void SendRequest(RequestType requestType, byte[] data, byte[] iconData, string requestDescription, string moduleIdentifier = null)
    {
        if(IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.SendRequest((int)requestType, data, iconData, requestDescription);
            }
        }
    }

    /**
     * @brief Used to load the most recent requests known to the social gaming system.
     */
    public void LoadRequests(bool queryInbox, string moduleIdentifier = null)
    {
        if(IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.LoadRequests(queryInbox);
            }
        }
    }

    /**
     * @brief Use this method if you want to mark a request as accepted.
     *
     * As soon as the request was accepted a call to OnRequestAccepted() will follow. Or OnFailedToAcceptRequest() on error.
     */
    public void AcceptRequest(string requestIdentifier, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.AcceptRequest(requestIdentifier);
            }
        }
    }

    /**
     * @brief Dismisses the request with the given identifier.
     *
     * Will be followed by a call to OnRequestDismissed() or OnFailedToDismissRequest() on error.
     */
    public void DismissRequest(string requestIdentifier, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.DismissRequest(requestIdentifier);
            }
        }
    }

    /// <summary>
    /// The module identifier is not used. The same shared pending list comes back for every module,
    /// and it is the live list, not a copy.
    /// </summary>
    public List<SocialGamingManager.Request> GetPendingRequests(string moduleIdentifier = null)
    {
        return mPendingGameRequests;
    }


    /**
     * @brief Shows the quest UI.
     */
    public void ShowQuests(string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                // An empty identifier asks for the general quest list instead of a single quest.
                connector.ShowQuests(string.Empty);
            }
        }
    }

    /**
     * @brief Shows the given quests's UI if the quest exists.
     */
    public void ShowQuest(string questIdentifier, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.ShowQuests(questIdentifier);
            }
        }
    }

    /**
     * @brief Starts loading quest meta data - the OnQuestsLoaded delegate will be called after this process is done.
     * Currently known and active quest instances can be evaluated through the GetQuests() method.
     */
    public void LoadQuests(string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.LoadQuests();
            }
        }
    }

    /**
    * @brief Tries to accept the quest with the given quest/identifier.
    *
    * This might result in a return call on OnQuestAccepted's delegate
    * method or OnFailedToAcceptQuest delegate method.
    *
    * @param questIdentifier The quest to be accepted.
    */
    public void AcceptQuest(string questIdentifier, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.AcceptQuest(questIdentifier);
            }
        }
    }

    /**
    * @brief Tries to claim the quest using the quest's milestone identifier.
    *
    * @param questIdentifier
    */
    public void ClaimQuest(string questIdentifier, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                Quest quest = null;
                // The cached milestone id is sent with the claim. A quest that is not cached yet
                // is ignored without any callback, so call LoadQuests first.
                if (connector.Quests.TryGetValue(questIdentifier, out quest))
                {
                    connector.ClaimQuest(questIdentifier, quest.MilestoneIdentifier);
                }
            }
        }
    }

    /**
     * @brief Send quest milestone event to the social gaming system.
     */
    public void SendQuestEvent(string eventIdentifer, int increment, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.SendQuestEvent(eventIdentifer, increment);
            }
        }
    }

    /**
     * @brief Send quest milestone event to the social gaming system.
     */
    public void SendQuestEvent(string eventIdentifer, string eventValue, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                connector.SendQuestEvent(eventIdentifer, eventValue);
            }
        }
    }

    /**
     * @brief Returns a cached SocialGamingManager.PlayerProfile object with the given identifier or null.
     *
     * @param playerIdentifier The player's identifier to look up.
     *
     * @return A SocialGamingManager.PlayerProfile instance or null.
     */
    public PlayerProfile GetPlayer(string playerIdentifier, string moduleIdentifier = null)
    {
        if(IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                PlayerProfile profile = null;
                connector.Players.TryGetValue(playerIdentifier, out profile);

                return profile;
            }
        }

        return null;
    }

    // helper function to get cached Request instances by their requestIdentifier
    public Request GetRequest(string requestIdentifier, string moduleIdentifier = null)
    {
        if(IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                Request request = null;
                connector.Requests.TryGetValue(requestIdentifier, out request);


                return request;
            }
        }

        return null;
    }

    /**
     * @brief Returns a cached SocialGamingManager.Quest instance with a given identifier.
     *
     * @param questIdentifier The quest identifier you are looking for.
     *
     * @return A SocialGamingManager.Quest instance or null.
     */
    public Quest GetQuest(string questIdentifier, string moduleIdentifier = null)
    {
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                Quest quest = null;
                connector.Quests.TryGetValue(questIdentifier, out quest);

                return quest;
            }
        }

        return null;
    }

    /**
     * @brief Returns the list of currently cached quest instances.
     *
     * Before calling GetQuests() you should LoadQuests to make sure the
     * list is up to date.
     *
     * @return A list containing all currently known quest instances.
     */
    public List<Quest> GetQuests(string moduleIdentifier = null)
    {
        // This always returns a new list, which is empty when the manager is not initialized or
        // the module is missing. Changing the list does not affect the cache.
        List<Quest> quests = new List<Quest>();
        if (IsInitialized)
        {
            SocialGamingConnector connector;
            if((connector = GetModule(moduleIdentifier)) != null)
            {
                Dictionary<string, Quest>.ValueCollection values = connector.Quests.Values;
                quests.AddRange(values);
            }
        }

        return quests;
    }

}
}
