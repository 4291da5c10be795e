using UnityEngine;
using Xunit;

/// <summary>
/// What the pasture pays: the happy stars the sheep drop, collected with a tap into a storage that
/// can grow, and the experience that levels the player up.
/// </summary>
public class ResourceTests
{
	// A happy sheep jumps and drops its star; the star is returned once the star appears. The star
	// is due now, as TutorialDisrupt makes it (forceHappyStar): a star dropped while the game was
	// being entered put the next one 30 s off.
	static GameObject HappyStar(FlockSheep sheep)
	{
		sheep.GetComponent<PlanController>().forceHappyStar();
		SheepTests.DecideNow(sheep);
		SheepTests.RunUntil<StateHappyStarGain>(sheep, 900);
		SheepTests.RunUntil<StateIdle>(sheep, 300);
		return Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceStar));
	}

	static int Stars()
	{
		return GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars];
	}

	[Fact]
	public void HappySheepDropsAStarThatATapCollects()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game, "TutorialHappyStars");
			SheepTests.ToTheMiddle(sheep);
			int stars = Stars();
			GameObject star = HappyStar(sheep);
			EngineLoop.RunFrames(30);

			game.Tap(SheepTests.OnScreen(star.GetComponent<Collider>().bounds.center));
			EngineLoop.RunFrames(150);

			Assert.Equal(stars + 1, Stars());
		}
	}

	[Fact]
	public void StarTappedIntoFullStorageOffersMoreRoomForGems()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game, "TutorialHappyStars", "TutorialIncreaseStorage");
			SheepTests.ToTheMiddle(sheep);
			ResourceManager resources = GlobalGameObjects.ResourceManager;
			resources.AddResource(Resource.HappyStars, 100);
			Assert.Equal(15, Stars());
			int gems = resources.ResourceAmounts[Resource.Gem];
			GameObject star = HappyStar(sheep);
			EngineLoop.RunFrames(30);

			game.Tap(SheepTests.OnScreen(star.GetComponent<Collider>().bounds.center));
			EngineLoop.RunFrames(60);
			Assert.Equal(15, Stars());
			game.Tap("Root");
			EngineLoop.RunFrames(60);

			Assert.Equal(20, resources.ResourceMax[Resource.HappyStars]);
			Assert.Equal(gems - 12, resources.ResourceAmounts[Resource.Gem]);
		}
	}

	[Fact]
	public void FullStarsDisplayTappedSellsMoreRoomForGems()
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game, "TutorialIncreaseStorage");
			ResourceManager resources = GlobalGameObjects.ResourceManager;
			resources.AddResource(Resource.HappyStars, 100);
			int gems = resources.ResourceAmounts[Resource.Gem];

			game.Tap("ResourceAmountDisplay_HappyStars");
			EngineLoop.RunFrames(60);
			// The star shop's tile that makes room, beside the one that sells stars.
			Collider upgrade = Object.FindObjectOfType<UpgradeResourceStorageModule>().GetComponentInChildren<Collider>();
			game.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(upgrade.bounds.center));
			EngineLoop.RunFrames(60);

			Assert.Equal(20, resources.ResourceMax[Resource.HappyStars]);
			Assert.Equal(gems - 12, resources.ResourceAmounts[Resource.Gem]);
		}
	}

	// A tree gives wood and a flower petals: once it glitters, a tap shakes one out, which flies
	// into the storage by itself.
	[Theory]
	[InlineData(ObjectPool.ObjectType.kPropTree, Resource.Wood)]
	[InlineData(ObjectPool.ObjectType.kConsumableFlower, Resource.Petal)]
	public void GlitteringPlantTappedGivesItsResource(ObjectPool.ObjectType plant, Resource resource)
	{
		using (GameSession game = new GameSession())
		{
			// The sheep stands aside, where it does not walk in front of the plant.
			SheepTests.ToTheMiddle(SheepTests.Play(game, "TutorialWood", "TutorialPickFlowers"));
			int stored = GlobalGameObjects.ResourceManager.ResourceAmounts[resource];
			GameObject spawner = ObjectPool.GetInstance().GetObject(plant, 0, false, true, new Vector3(Camera.main.transform.position.x + 3f, 0f, 4f));
			// Its first wait (30 to 60 s) is over, as TutorialIncreasePasture shortens a tree's.
			spawner.GetComponent<ItemSpawner>().timeUntilAvailable = 1f;
			EngineLoop.RunFrames(40);

			game.Tap(SheepTests.OnScreen(spawner.GetComponent<Collider>().bounds.center));
			EngineLoop.RunFrames(150);

			Assert.Equal(stored + 1, GlobalGameObjects.ResourceManager.ResourceAmounts[resource]);
		}
	}

	[Fact]
	public void ExperienceBubblesOneOverTheLevelBringTheNextLevel()
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game);
			PlayerStats player = GlobalGameObjects.PlayerStats;

			// What a tutorial's level-up or a balloon pays out.
			ExpBubbles.Spawn(player.GetExperienceLeftForLevelUp() + 1, Vector3.up);
			EngineLoop.RunFrames(600);

			Assert.Equal(2, player.Level);
			Assert.Equal(1, player.Experience);
		}
	}
}
