using galrerel;
using miberen;
using UnityEngine;
using Xunit;

public class SocialGamingTests
{
	[Fact]
	public void AchievementReportedThroughNativeCallbackIsUnlockedInTheGame()
	{
		PluginRegistry.Startup();
		SocialGamingManager.Instance.Init();
		SocialGamingManager.Instance.AddDelegate(new SocialGamingDelegate());
		AchievementManager achievements = new GameObject("AchievementManager").AddComponent<AchievementManager>();
		AchievementManager.Achievement rainMaker = achievements.savedAchievements.Find(achievement => achievement.steps == 3);

		// 10 is the manager's achievements-received callback: identifier, progress, unlocked flag.
		NativeMessageHandler.FireNativeCallback(SocialGamingManager.Instance.GetReceiverId(), 10, "DefaultModule", new string[] { rainMaker.identifier, "3", "1" });

		Assert.True(rainMaker.IsDone());
	}
}
