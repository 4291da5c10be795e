/*
 * Drives the challenge system through a running game session. Challenges are started directly or
 * offered by tutorials and sheep, and are accepted by tapping the confirm button. They advance
 * through progress reports, taps on a sheep or collected resources, and the tests check that they
 * are solved, removed, paid, shown on balloons and brought back after a restart. Each test opens
 * its own GameSession, advances the engine by fixed frame counts between inputs, and reads the
 * shared controller and resource manager through GlobalGameObjects. Balloon finds a challenge's
 * balloon by its type name, and kGemQuestResources maps each gem quest to the pooled resource that
 * advances it.
 */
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
			// Starting the challenge on the first sheep brings up its offer; the 60 frames let the
			// popup appear before the confirm tap accepts it.
			Challenge challenge = controller.StartChallenge(typeof(ChallengeSheepDrink), GlobalGameObjects.FlockManager.mSheeps[0].gameObject);
			EngineLoop.RunFrames(60);
			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(30);
			// The stars are read only after acceptance, so the final assertion counts just the
			// reward paid for solving.
			int stars = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars];
			// One report of one unit is sent for each unit of the target, so a target of 5 takes
			// five calls.
			for (int i = 0; i < challenge.targetAmount; i++)
			{
				// What ItemWater reports for each sheep it lets drink.
				controller.OnChallengeProgress(typeof(ChallengeSheepDrink), 1, true, ItemEnum.PlaceHolder, Vector3.zero);
			}
			// The 300 frames give the controller time to mark the challenge solved, drop it and
			// pay the reward.
			EngineLoop.RunFrames(300);

			Assert.True(challenge.IsSolved());
			// A solved challenge is no longer held by the controller, so the lookup by its type
			// returns null.
			Assert.Null(controller.GetChallenge(typeof(ChallengeSheepDrink)));
			Assert.Equal(stars + challenge.rewardAmount, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars]);
		}
	}

	[Fact]
	public void AcceptedChallengesBalloonIsBackOnTheScreenWithItsProgressAfterARestart()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			ChallengeController controller = GlobalGameObjects.ChallengeController;
			controller.StartChallenge(typeof(ChallengeSheepDrink), GlobalGameObjects.FlockManager.mSheeps[0].gameObject);
			EngineLoop.RunFrames(60);
			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(30);
			// The pause stands for the device sending the game away, which gives the game its
			// chance to save before the restart loads that save.
			EngineLoop.SendApplicationPause(true);

			// The controller fetched before the restart is still asked afterwards, so the test
			// relies on it outliving the scene reload and holding the loaded challenges.
			game.Restart();
			EngineLoop.RunFrames(100);
			game.Tap("PlayButton");
			EngineLoop.RunFrames(600);

			Challenge challenge = controller.GetChallenge(typeof(ChallengeSheepDrink));
			ChallengeBalloon balloon = Balloon<ChallengeBalloon>(challenge);
			// The balloon's world position is projected through the main camera; each coordinate
			// must lie strictly inside the screen, and the point is the failure message.
			Vector3 point = Camera.main.WorldToScreenPoint(balloon.transform.position);
			Assert.True(point.x > 0 && point.x < Screen.width && point.y > 0 && point.y < Screen.height, point.ToString());
			// The balloon's text shows progress as a whole percentage, so a progress of 0.4 reads
			// "40 %".
			Assert.Contains(balloon.GetComponentsInChildren<CCText>(), x => x.Text == string.Format("{0:0} %", challenge.GetProgress() * 100));
		}
	}

	[Fact]
	public void ChallengeSavedWithoutBalloonItemAndSecondsIsLoadedBack()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			ChallengeController controller = GlobalGameObjects.ChallengeController;
			// What a save written before the balloon position, item and active seconds holds.
			controller.saveCurrentChallenges = "ChallengeSheepDrink; 2; 1; 5; 3; 9; null||";

			// Assigning the string loads it back at once, so the lookup right after finds the
			// challenge, and its fourth field, 5, becomes the target amount.
			Challenge challenge = controller.GetChallenge(typeof(ChallengeSheepDrink));
			Assert.NotNull(challenge);
			Assert.Equal(5, challenge.targetAmount);
		}
	}

	// The balloon that shows a challenge above the pasture, once it is accepted.
	static T Balloon<T>(Challenge challenge) where T : BalloonModule
	{
		// Balloons are kept under the challenge's full type name, as ToString of its Type gives
		// it.
		return GlobalGameObjects.ChallengeController.GetBalloon<T>(challenge.GetType().ToString());
	}

	[Fact]
	public void TutorialChallengeIsOfferedAndShownOnItsBalloonAndATapOnTheSheepChecksItOffAndPays()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game);
			SheepTests.ToTheMiddle(sheep);
			// What the feeding tutorial does once the sheep has eaten.
			TutorialTests.ShowAndTapThrough<TutorialTurnSheep>(game, sheep);
			// The tutorial leaves the challenge offer open, and its parameters hold the reward
			// that the solved challenge must pay.
			PopupQueue.PopupChallengeParameters offer = Assert.IsType<PopupQueue.PopupChallengeParameters>(PopupQueue.currentlyOpenPopupParameters);
			int stars = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars];

			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(30);
			Challenge challenge = GlobalGameObjects.ChallengeController.GetChallenge(typeof(ChallengeTurnSheepSingle));
			Assert.NotNull(Balloon<ChallengeBalloon>(challenge));
			// The tap lands 0.6 units above the sheep's origin, on its body, and is the action the
			// challenge asks for.
			game.Tap(SheepTests.OnScreen(sheep.transform.position + Vector3.up * 0.6f));
			// The sheep turns and its head shows the checkmark.
			for (int i = 0; i < 30 && Object.FindObjectsOfType<Checkmark>().Length == 0; i++)
			{
				EngineLoop.RunFrame();
			}

			// The wait loop above stops as soon as a checkmark exists or after 30 frames; this
			// assertion fails if none appeared in that time.
			Assert.NotEmpty(Object.FindObjectsOfType<Checkmark>());
			EngineLoop.RunFrames(150);
			// The 150 extra frames let the challenge settle as solved, pay the offered amount and
			// finish the tutorial.
			Assert.True(challenge.IsSolved());
			Assert.Equal(stars + offer.SolvedResourceAmount, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars]);
			Assert.Equal(Tutorial.TutorialState.kStateDone, TutorialTests.State<TutorialTurnSheep>());
		}
	}

	[Fact]
	public void ChallengeIsOfferedOnASheepsExclamationMarkAndShownOnItsBalloonOnceAccepted()
	{
		using (GameSession game = new GameSession())
		{
			// Play is given the tutorials already done, so the game stands where the campfire
			// tutorial ends.
			FlockSheep sheep = SheepTests.Play(game, "TutorialSplitClouds", "TutorialTree", "TutorialCampfire");
			// What the campfire tutorial does when it ends.
			GlobalGameObjects.ChallengeController.SkipWaitTime();
			EngineLoop.RunFrames(2);
			// With the wait skipped, two frames are enough for the sheep to show its exclamation
			// mark.
			Assert.True(sheep.GetComponent<SheepChallengeHandler>().hasExclamationMark);
			SheepTests.ToTheMiddle(sheep);

			game.Tap(SheepTests.OnScreen(sheep.transform.position + Vector3.up * 0.6f));
			EngineLoop.RunFrames(30);
			Assert.IsType<PopupQueue.PopupChallengeParameters>(PopupQueue.currentlyOpenPopupParameters);
			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(30);

			// Accepting the offer clears the mark, and the only balloon in the scene belongs to
			// the accepted challenge.
			Assert.False(sheep.GetComponent<SheepChallengeHandler>().hasExclamationMark);
			ChallengeBalloon balloon = Object.FindObjectOfType<ChallengeBalloon>();
			Assert.NotNull(balloon);
			// Its progress: none yet, or its check mark where the tap on the sheep has already done it.
			Assert.True(balloon.checkMark.activeSelf || System.Array.Exists(balloon.GetComponentsInChildren<CCText>(), x => x.Text == "0 %"));
		}
	}

	[Fact]
	public void TreeSeedlingBoughtAndPlantedSolvesTheTreeTutorialsChallenge()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game, "TutorialSplitClouds");
			SheepTests.ToTheMiddle(sheep);
			// What the flower picking tutorial does when it ends.
			TutorialTests.ShowAndTapThrough<TutorialTree>(game, sheep);
			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(30);
			Challenge challenge = GlobalGameObjects.ChallengeController.GetChallenge(typeof(ChallengeBuyTree));
			// The challenge starts with no progress, so the tree planted next is the only thing
			// that can solve it.
			Assert.Equal(0f, challenge.GetProgress());

			// The shop opens at the seedling, which is dragged to screen point (640, 200) and
			// accepted; the 150 frames let the planting count toward the challenge.
			ItemTests.Place(ItemEnum.ItemTreeSeedling, new Vector3(640f, 200f), "Button_Accept");
			EngineLoop.RunFrames(150);

			Assert.True(challenge.IsSolved());
			Assert.Equal(Tutorial.TutorialState.kStateDone, TutorialTests.State<TutorialTree>());
		}
	}

	[Fact]
	public void LightningOnTheMushroomTutorialsMushroomBringsAGemQuestOnTheSheepWhoseResourcesCollectedPayGems()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game, "TutorialSplitClouds", "TutorialTree", "TutorialCampfire", "TutorialThunderCloud");
			SheepTests.ToTheMiddle(sheep);
			// What the thunder cloud tutorial does when it ends.
			TutorialTests.ShowAndTapThrough<TutorialMushroom>(game, sheep);
			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(30);
			// Assert.Single also fails if the tutorial spawned no mushroom or more than one.
			GameObject mushroom = Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableMushroom));
			// The mushroom lies beside the sheep, where no button lies over it; a thunder cloud
			// drifts over it and the finger taps it.
			Vector3 beside = sheep.transform.position + new Vector3(2f, 0f, 0f);
			// The mushroom is set at the ground height 2 units beside the sheep.
			beside.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(beside);
			mushroom.transform.position = beside;
			Vector3 over = mushroom.transform.position;
			over.y = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(over.z);
			// The cloud sits at the cloud layer height over the mushroom's x and z, at the largest
			// size the cloud controller allows.
			GameObject thunder = GlobalGameObjects.CloudMaster.CreateCloud(over, Cloud.CloudSizeController.MAX_SIZE);
			EngineLoop.RunFrame();
			// The tap on the cloud makes it strike; 30 frames later the mushroom tutorial must be
			// done.
			game.Tap(SheepTests.OnScreen(thunder.transform.position));
			EngineLoop.RunFrames(30);
			Assert.Equal(Tutorial.TutorialState.kStateDone, TutorialTests.State<TutorialMushroom>());

			// The next sheep with an exclamation mark offers the gem quest.
			GlobalGameObjects.ChallengeController.SkipWaitTime();
			EngineLoop.RunFrames(2);
			SheepTests.ToTheMiddle(sheep);
			game.Tap(SheepTests.OnScreen(sheep.transform.position + Vector3.up * 0.6f));
			EngineLoop.RunFrames(30);
			PopupQueue.PopupGemChallengeParameters offer = Assert.IsType<PopupQueue.PopupGemChallengeParameters>(PopupQueue.currentlyOpenPopupParameters);
			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(30);
			Challenge quest = null;
			// Only one gem quest is taken on, so the loop keeps the first type the controller
			// holds, and ?? stops later lookups from replacing it.
			foreach (System.Type type in kGemQuestResources.Keys)
			{
				quest = quest ?? GlobalGameObjects.ChallengeController.GetChallenge(type);
			}
			Assert.NotNull(Balloon<ChallengeGemBalloon>(quest));
			int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];

			// The finger collects the resource it asks for, one at a time.
			ObjectPool.ObjectType resource = kGemQuestResources[quest.GetType()];
			for (int i = 0; i < quest.targetAmount; i++)
			{
				// Each resource is spawned 1.5 units beside and 0.5 above the sheep; one frame
				// lets it settle before the tap aims at the center of its collider.
				GameObject item = ObjectPool.GetInstance().GetObject(resource, 0, false, true, sheep.transform.position + new Vector3(1.5f, 0.5f, 0f));
				EngineLoop.RunFrame();
				game.Tap(SheepTests.OnScreen(item.GetComponent<Collider>().bounds.center));
			}
			EngineLoop.RunFrames(150);

			// The 150 frames let the last collection count, so the quest is solved and its gem
			// reward is paid.
			Assert.True(quest.IsSolved());
			Assert.Equal(gems + offer.SolvedResourceAmount, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
		}
	}

	/// <summary>
	/// A gem quest type missing here would leave quest null at the balloon check, or throw
	/// KeyNotFoundException at the resource lookup.
	/// </summary>
	static readonly System.Collections.Generic.Dictionary<System.Type, ObjectPool.ObjectType> kGemQuestResources = new System.Collections.Generic.Dictionary<System.Type, ObjectPool.ObjectType>
	{
		{ typeof(GemChallengeCollectHappystars), ObjectPool.ObjectType.kDefaultResourceStar },
		{ typeof(GemChallengeCollectPetals), ObjectPool.ObjectType.kDefaultResourcePetal },
		{ typeof(GemChallengeCollectWood), ObjectPool.ObjectType.kDefaultResourceWood },
		{ typeof(GemChallengeCollectWool), ObjectPool.ObjectType.kDefaultResourceWool },
	};
}
