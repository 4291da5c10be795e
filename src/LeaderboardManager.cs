/*
 * Shows the global all-time leaderboard and submits the player's current level from PlayerStats as
 * the score, using a fixed leaderboard identifier.
 */
using galrerel;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour,  ISavegameSerializeable
{
    private const string MODULE_IDENTIFIER = "DefaultModule";
    private const string LEADERBOARD_IDENTIFIER = "grp.com.hg.cloudsandsheep2.lb.level";

    [SaveGameValue]
    private int level = 0;

    public void ShowLeaderboardPopup()
    {
        SocialGamingManager.Instance.ShowLeaderboard(LEADERBOARD_IDENTIFIER, SocialGamingManager.LeaderboardContext.GLOBAL, SocialGamingManager.LeaderboardTimescope.COMPLETE);
    }

    public void UpdateLeaderboard()
    {
        SocialGamingManager.Instance.SendScore(LEADERBOARD_IDENTIFIER, GlobalGameObjects.PlayerStats.Level);
    }

    /// <summary>
    /// Empty load callback required by ISavegameSerializeable; nothing needs rebuilding after
    /// loading.
    /// </summary>
    public void OnLoad() { }
}
