/*
 * Receives social gaming callbacks and forwards the achievement-related ones to the global
 * AchievementManager. A login of any module triggers a fresh achievement request, and closing the
 * social UI re-enables input. All other callbacks, covering login failure, logout, scores,
 * requests, quests and avatars, have empty bodies, so those events are dropped.
 */
using UnityEngine;
using galrerel;
using System.Collections.Generic;
using miberen;

public class SocialGamingDelegate : SocialGamingManager.Delegate {

  public void OnLogin(string moduleIdentifier, SocialGamingManager.PlayerProfile player) {
    // Skips the request when no AchievementManager is registered.
    if (GlobalGameObjects.AchievementManager != null) {
      GlobalGameObjects.AchievementManager.RequestAchievementInformation();
    }
  }
  
  /// <summary>
  /// Login failure, logout and all score callbacks have empty bodies.
  /// </summary>
  public void OnLoginFailed(string moduleIdentifier) { }
  public void OnLogout(string moduleIdentifier) { }
  public void OnScoreSubmitted(string moduleIdentifier, string leaderboardIdentifier, long score) { }
  public void OnFailedToSubmitScore(string moduleIdentifier, string leaderboardIdentifier, long score) { }
  public void OnScoresReceived(string moduleIdentifier, string leaderboardIdentifier, List<SocialGamingManager.ScoreEntry> scoreList) { }
  public void OnFailedToReceiveScores(string moduleIdentifier, string leaderboardIdentifier) { }
  /// <summary>
  /// The received list is passed on as is; the module identifier is dropped here and in each
  /// achievement callback below.
  /// </summary>
  public void OnAchievementsReceived(string moduleIdentifier, List<SocialGamingManager.Achievement> achievementList) {
    GlobalGameObjects.AchievementManager.OnAchievementsReceived(achievementList);
  }
  
  public void OnFailedToReceiveAchievements(string moduleIdentifier) {
    GlobalGameObjects.AchievementManager.OnFailedToReceiveAchievements();
  }
  
  /// <summary>
  /// Unlock, submit and submit-failure events forward only the achievement identifier.
  /// </summary>
  public void OnAchievementUnlocked(string moduleIdentifier, string achievementIdentifier) {
    GlobalGameObjects.AchievementManager.OnAchievementUnlocked(achievementIdentifier);
  }
  
  public void OnAchievementSubmitted(string moduleIdentifier, string achievementIdentifier) {
    GlobalGameObjects.AchievementManager.OnAchievementSubmitted(achievementIdentifier);
  }
  
  public void OnFailedToSubmitAchievement(string moduleIdentifier, string achievementIdentifier) {
    GlobalGameObjects.AchievementManager.OnFailedToSubmitAchievement(achievementIdentifier);
  }
  
  /// <summary>
  /// Request and quest callbacks, including the icon and banner textures, have empty bodies.
  /// </summary>
  public void OnRequestSent(string moduleIdentifier) { }
  public void OnFailedToSendRequest(string moduleIdentifier, bool userCancelled) { }
  public void OnRequestAccepted(string moduleIdentifier, SocialGamingManager.Request request) { }
  public void OnFailedToAcceptRequest(string moduleIdentifier, SocialGamingManager.Request request) { }
  public void OnRequestDismissed(string moduleIdentifier, SocialGamingManager.Request request) { }
  public void OnFailedToDismissRequest(string moduleIdentifier, SocialGamingManager.Request request) { }
  public void OnReceivedRequests(string moduleIdentifier, System.Collections.Generic.List<SocialGamingManager.Request> requestList) { }
  public void OnFailedToReceiveRequests(string moduleIdentifier) { }
  public void OnRequestReceived(string moduleIdentifier, SocialGamingManager.Request request) { }
  public void OnRequestRemoved(string moduleIdentifier, SocialGamingManager.Request request) { }
  public void OnRequestsSelected(string moduleIdentifier, List<SocialGamingManager.Request> requestList) { }
  public void OnQuestsLoaded(string moduleIdentifier, List<SocialGamingManager.Quest> questList) { }
  public void OnFailedToLoadQuests(string moduleIdentifier) { }
  public void OnQuestAccepted(string moduleIdentifier, SocialGamingManager.Quest quest) { }
  public void OnFailedToAcceptQuest(string moduleIdentifier, string questIdentifier) { }
  public void OnQuestCompleted(string moduleIdentifier, SocialGamingManager.Quest quest) { }
  public void OnQuestClaimed(string moduleIdentifier, SocialGamingManager.Quest quest) { }
  public void OnFailedToClaimQuest(string moduleIdentifier, string questIdentifier) { }
  public void OnQuestIconReceived(string moduleIdentifier, SocialGamingManager.Quest quest, Texture2D icon) { }
  public void OnQuestBannerReceived(string moduleIdentifier, SocialGamingManager.Quest quest, Texture2D banner) { }
  
  public void OnSocialGamingUIClosed(string moduleIdentifier) {
    // Passing false to BlockAllInputs lifts the global input block once the social UI closes.
    GlobalGameObjects.InputMaster.BlockAllInputs(false);
  }
  
  /// <summary>
  /// Received avatar textures are ignored.
  /// </summary>
  public void OnPlayerAvatarReceived(string moduleIdentifier, SocialGamingManager.PlayerProfile player, Texture2D texture) { }

}
