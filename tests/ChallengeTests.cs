using UnityEngine;
using Xunit;

public class ChallengeTests
{
	[Fact]
	public void AcceptedChallengeIsSolvedByTheReportedDrinksAndPaysItsReward()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			ChallengeController controller = GlobalGameObjects.ChallengeController;
			Challenge challenge = controller.StartChallenge(typeof(ChallengeSheepDrink), GlobalGameObjects.FlockManager.mSheeps[0].gameObject);
			EngineLoop.RunFrames(60);
			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(30);
			int stars = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars];
			for (int i = 0; i < challenge.targetAmount; i++)
			{
				// What ItemWater reports for each sheep it lets drink.
				controller.OnChallengeProgress(typeof(ChallengeSheepDrink), 1, true, ItemEnum.PlaceHolder, Vector3.zero);
			}
			EngineLoop.RunFrames(300);

			Assert.True(challenge.IsSolved());
			Assert.Null(controller.GetChallenge(typeof(ChallengeSheepDrink)));
			Assert.Equal(stars + challenge.rewardAmount, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars]);
		}
	}
}
