using UnityEngine;

/// <summary>
/// Follows up on the game's dialogs. onDailyRewardEnded is called when the daily reward has been
/// handed out. The gems promised for liking the social page wait in pendingFacebookReward until
/// the player is back in the game with no popup open; then they are credited with a banner.
/// </summary>
public class DialogSystem : MonoBehaviour
{
	public delegate void DialogEnded();

	public DialogEnded onDailyRewardEnded;

	public int pendingFacebookReward = 0;

	private void Update()
	{
		if (pendingFacebookReward > 0 && !GlobalGameObjects.PopupManager.IsPopupOpen())
		{
			int reward = pendingFacebookReward;
			pendingFacebookReward = 0;
			GlobalGameObjects.ResourceManager.AddResource(Resource.Gem, reward);
			MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(true, reward, galrerel.Language.Get("T_FACEBOOK_REWARD_TEXT"));
		}
	}
}
