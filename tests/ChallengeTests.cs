using UnityEngine;
using Xunit;

public class ChallengeTests
{
	[Fact]
	public void AcceptedChallengeIsSolvedByTheReportedDrinksAndPaysItsReward()
	{
		GameObject managers = new GameObject("ChallengeTestManagers");
		managers.AddComponent<PlayerStats>().MaxLevel = 10;
		ResourceManager resourceManager = managers.AddComponent<ResourceManager>();
		managers.AddComponent<StatisticsManager>();
		managers.AddComponent<AchievementManager>();
		managers.AddComponent<TutorialSystem>();
		managers.AddComponent<CheckmarkController>();
		managers.AddComponent<MessageSystem>().displayDuration = 1f;
		managers.AddComponent<NotificationController>();
		managers.AddComponent<MainMenuController>().enabled = false;
		// Another popup is open, so the challenge's popup waits in the queue and the test answers
		// it as its OK button does.
		managers.AddComponent<PopupManager>().PopupOpened();
		ObjectPool.GetInstance().Initialize(true);
		ChallengeController controller = managers.AddComponent<ChallengeController>();
		controller.ChallengeIcons = new ChallengeController.ChallengeIcon[] { new ChallengeController.ChallengeIcon { TypeName = "ChallengeSheepDrink", Icon = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero) } };
		controller.Rewards = new ChallengeController.ChallengeRewardType[0];
		EngineLoop.RunFrame();

		Challenge challenge = controller.StartChallenge(typeof(ChallengeSheepDrink), null);
		controller.GetChallengeAcceptedCallback(challenge, null, true)();
		int stars = resourceManager.ResourceAmounts[Resource.HappyStars];
		for (int i = 0; i < challenge.targetAmount; i++)
		{
			// What ItemWater reports for each sheep it lets drink.
			controller.OnChallengeProgress(typeof(ChallengeSheepDrink), 1, true, ItemEnum.PlaceHolder, Vector3.zero);
		}
		EngineLoop.RunFrames(300);

		Assert.True(challenge.IsSolved());
		Assert.Null(controller.GetChallenge(typeof(ChallengeSheepDrink)));
		Assert.Equal(stars + challenge.rewardAmount, resourceManager.ResourceAmounts[Resource.HappyStars]);
		Object.DestroyImmediate(managers);
	}
}
