/*
 * Plays achievement and statistics scenarios against the social gaming layer and the game. The
 * first test starts the plugin registry and the social gaming manager by hand and feeds an
 * achievement callback through the native message handler. The other tests run inside a
 * GameSession started through SheepTests.Play and drive it with taps and the ShopTests helpers.
 * Achievements are looked up in the achievement manager's saved list by identifier or by step
 * count, and the statistics popup is read with Row.
 */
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
		// The first saved achievement needing three steps; the callback below reports progress 3
		// of those 3 with the unlocked flag set.
		AchievementManager.Achievement rainMaker = achievements.savedAchievements.Find(achievement => achievement.steps == 3);

		// 10 is the manager's achievements-received callback: identifier, progress, unlocked flag.
		NativeMessageHandler.FireNativeCallback(SocialGamingManager.Instance.GetReceiverId(), 10, "DefaultModule", new string[] { rainMaker.identifier, "3", "1" });

		Assert.True(rainMaker.IsDone());
	}

	[Fact]
	public void TappedCloudsCountTowardsTheirAchievementWithTheDummyBackend()
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game);
			AchievementManager.Achievement skyscraper = GlobalGameObjects.AchievementManager.savedAchievements.Find(x => x.identifier == "grp.com.hg.cloudsandsheep2.skyscraper");
			// The cloud goes at the camera's x and depth 3, at the height of the cloud layer for
			// that depth, so it is in view where clouds fly.
			Vector3 at = new Vector3(Camera.main.transform.position.x, 0f, 3f);
			at.y = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(at.z);
			GameObject cloud = GlobalGameObjects.CloudMaster.CreateCloud(at, 4);
			EngineLoop.RunFrame();

			game.Tap(SheepTests.OnScreen(cloud.transform.position));

			// One tap on the cloud counts as one step of progress.
			Assert.Equal(1, skyscraper.progress);
		}
	}

	[Theory]
	[InlineData(Environments.kPirate, ItemEnum.ItemHatPirate, "grp.com.hg.cloudsandsheep2.captainblackbaa")]
	[InlineData(Environments.kWildWest, ItemEnum.ItemHatCowboy, "grp.com.hg.cloudsandsheep2.billythesheep")]
	public void WhiteRamWearingTheScenariosHatCountsTowardsItsAchievement(Environments environment, ItemEnum hat, string identifier)
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game);
			AchievementManager.Achievement achievement = GlobalGameObjects.AchievementManager.savedAchievements.Find(x => x.identifier == identifier);
			// The hat as its level unlocks it, and the scenario as the shop changes to it once bought.
			ShopItemHolder.GetInstance().GetItem(hat).Unlock(false);
			ShopTests.DragToSheep(hat);
			GlobalGameObjects.EnvironmentsManager.SetEnvironment(environment);
			ShopTests.Press("ButtonYes");

			Assert.Equal(1, achievement.progress);
		}
	}

	[Fact]
	public void StatisticsPopupOfTheSettingsShowsTheStarsCollectedAndTheExperienceEarned()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game);
			SheepTests.ToTheMiddle(sheep);
			// The sheep is in the middle of the screen, so a star 1.5 to its right and 0.5 above
			// it is in view for the tap.
			GameObject star = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceStar, 0, false, true, sheep.transform.position + new Vector3(1.5f, 0.5f, 0f));
			EngineLoop.RunFrame();
			game.Tap(SheepTests.OnScreen(star.GetComponent<Collider>().bounds.center));
			EngineLoop.RunFrames(90);
			// Past the first level's 20, as experience bubbles bring it.
			int earned = GlobalGameObjects.PlayerStats.Experience + 25;
			ShopTests.LevelUp(25);

			// Escape brings up the settings, whose stats button opens the statistics popup; 30
			// frames let each one open before it is read or tapped.
			Input.TapKey(KeyCode.Escape);
			EngineLoop.RunFrames(30);
			game.Tap("button_stats");
			EngineLoop.RunFrames(30);

			// Exactly one star was tapped, so the collected count reads "1".
			Assert.Equal("1", Row("T_STATISTICS_COLLECTED_HAPPY_STARS"));
			Assert.Equal(earned.ToString(), Row("T_STATISTICS_EXPERIENCE"));
		}
	}

	// The value shown in the statistics popup beside the label: each row is its label and then its
	// value.
	static string Row(string label)
	{
		Transform rows = Object.FindObjectOfType<PopupStatistics>().transform.Find("TextBox/TextCarrier");
		int index = 0;
		// Walks the children until one shows the label in the current language; if no child does,
		// GetChild runs past the last one.
		while (rows.GetChild(index).GetComponent<CCText>().Text != galrerel.Language.Get(label))
		{
			index++;
		}
		// The value is the child right after its label, so a label at index 4 has its value at
		// index 5.
		return rows.GetChild(index + 1).GetComponent<CCText>().Text;
	}
}
