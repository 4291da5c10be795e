using UnityEngine;
using Xunit;

/// <summary>
/// The pasture's size: its signs widen it for happy stars (made up with gems), and the flock it
/// holds is limited.
/// </summary>
public class PastureTests
{
	// A game played past the pasture tutorial, whose save game shows the signs.
	static FlockSheep Play(GameSession game, params string[] doneTutorials)
	{
		FlockSheep sheep = SheepTests.Play(game, doneTutorials);
		GlobalGameObjects.PastureLimitter.signsVisible = true;
		EngineLoop.RunFrames(30);
		return sheep;
	}

	static GameObject RightSign()
	{
		PastureIncreaseHandler[] signs = Object.FindObjectsOfType<PastureIncreaseHandler>();
		return System.Array.Find(signs, x => x.side == PastureLimitter.PastureSide.kSideRight).gameObject;
	}

	[Fact]
	public void SignTappedAndPaidWidensThePastureForTwoMoreSheep()
	{
		using (GameSession game = new GameSession())
		{
			Play(game, "TutorialIncreasePasture");
			WorldConstraints world = GlobalGameObjects.WorldConstraints;
			ResourceManager resources = GlobalGameObjects.ResourceManager;
			float right = world.worldMax.x;
			int maxSheep = GlobalGameObjects.FlockManager.maxSheep;
			int gems = resources.ResourceAmounts[Resource.Gem];

			game.Tap(SheepTests.OnScreen(RightSign().GetComponent<Collider>().bounds.center));
			EngineLoop.RunFrames(30);
			// 50 happy stars, of which 5 are there: the other 45 are paid in gems.
			game.Tap("ButtonYes");
			EngineLoop.RunFrames(30);
			game.Tap("ButtonYes");
			EngineLoop.RunFrames(60);

			Assert.Equal(right + 4f, world.worldMax.x);
			Assert.Equal(maxSheep + 2, GlobalGameObjects.FlockManager.maxSheep);
			Assert.Equal(0, resources.ResourceAmounts[Resource.HappyStars]);
			Assert.Equal(gems - 45, resources.ResourceAmounts[Resource.Gem]);
		}
	}

	[Fact]
	public void FullPastureRevivesNoSheepButOffersToWidenIt()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, "TutorialSplitClouds", "TutorialTree", "TutorialHeart", "TutorialIncreasePasture");
			FlockManager flock = GlobalGameObjects.FlockManager;
			while (flock.mSheeps.Count <= flock.maxSheep)
			{
				GlobalGameObjects.SheepSpawner.SpawnSheep(new Vector3(flock.mSheeps.Count - 3f, 0f, 6f));
				EngineLoop.RunFrame();
			}
			// It dies in front of the others, where its tombstone is in reach.
			SheepTests.ToTheMiddle(sheep);
			sheep.health.value = -90f;
			SheepTests.RunUntil<StateDying>(sheep, 30);
			EngineLoop.RunFrames(150);
			Tombstone tombstone = Object.FindObjectOfType<Tombstone>();

			game.Tap(SheepTests.OnScreen(tombstone.GetComponent<Collider>().bounds.center));
			EngineLoop.RunFrames(30);

			Assert.IsType<PopupQueue.PopupIncreasePastureParameters>(PopupQueue.currentlyOpenPopupParameters);
			Assert.Equal(flock.maxSheep, flock.mSheeps.Count);
		}
	}

	[Fact]
	public void SheepBoughtOnAFullPastureWhoseRightIsWidenedToTheEndOffersToWidenTheLeft()
	{
		using (GameSession game = new GameSession())
		{
			Play(game, "TutorialIncreasePasture");
			PastureLimitter limitter = GlobalGameObjects.PastureLimitter;
			FlockManager flock = GlobalGameObjects.FlockManager;
			float left = GlobalGameObjects.WorldConstraints.worldMin.x;
			while (limitter.GetPriceForUpgrade(PastureLimitter.PastureSide.kSideRight) != null)
			{
				// What a tap on the right sign does; the happy stars are made up with gems.
				limitter.OpenPastureIncreasePopup(PastureLimitter.PastureSide.kSideRight);
				ShopTests.Press("ButtonYes");
				ShopTests.Press("ButtonYes");
				for (int i = 0; i < 900 && limitter.PastureGetsUpdated(); i++)
				{
					EngineLoop.RunFrame();
				}
			}
			while (flock.mSheeps.Count < flock.maxSheep)
			{
				GlobalGameObjects.SheepSpawner.SpawnSheep(new Vector3(flock.mSheeps.Count - 3f, 0f, 6f));
				EngineLoop.RunFrame();
			}

			// As the shop's tutorial unlocks it.
			System.Array.Find(ShopItemHolder.GetInstance().GetAllShopItems(), x => x.itemIdentifier == ItemEnum.ItemBuySheep).Unlock(false);
			// A finger drags a new sheep out of the shop.
			GlobalGameObjects.ShopHud.OpenShop(new System.Collections.Generic.List<ItemEnum> { ItemEnum.ItemBuySheep });
			EngineLoop.RunFrames(10);
			ShopHudItem hudItem = System.Array.Find(GlobalGameObjects.ShopHud.GetComponentsInChildren<ShopHudItem>(), x => x.GetShopItem().itemIdentifier == ItemEnum.ItemBuySheep);
			ShopTests.Touch(GlobalGameObjects.UICamera.WorldToScreenPoint(hudItem.transform.position), () => new Vector3(640f, 200f), 10);
			ShopTests.Press("ButtonYes");
			ShopTests.Press("ButtonYes");
			EngineLoop.RunFrames(60);

			Assert.True(GlobalGameObjects.WorldConstraints.worldMin.x < left);
		}
	}

	[Fact]
	public void PastureWidenedInItsTutorialLetsTheFarmsTreeGiveWoodForTheWoodTutorial()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game, "TutorialHeart");
			SheepTests.ToTheMiddle(sheep);
			// What the heart tutorial queues when it ends; its board brings the signs.
			TutorialTests.ShowAndTapThrough<TutorialIncreasePasture>(game, sheep);
			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(60);
			game.Tap(SheepTests.OnScreen(RightSign().GetComponent<Collider>().bounds.center));
			EngineLoop.RunFrames(30);
			game.Tap("ButtonYes");
			EngineLoop.RunFrames(30);
			game.Tap("ButtonYes");
			TutorialTests.RunUntil<TutorialWood>(Tutorial.TutorialState.kStateActive, 300);
			int wood = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood];

			// The tree the farm starts with glitters, and three taps on it give its wood.
			GameObject tree = Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTree));
			for (int i = 0; i < 5 && SheepTests.OnScreen(tree.transform.position).x < 300f; i++)
			{
				// A finger swipes the pasture towards it.
				ShopTests.Touch(new Vector2(500f, 150f), () => new Vector3(900f, 150f), 10);
				EngineLoop.RunFrames(30);
			}
			for (int i = 0; i < 3; i++)
			{
				game.Tap(SheepTests.OnScreen(tree.GetComponent<Collider>().bounds.center));
				EngineLoop.RunFrames(30);
			}
			EngineLoop.RunFrames(120);

			Assert.Equal(wood + 3, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood]);
			Assert.Equal(Tutorial.TutorialState.kStateDone, TutorialTests.State<TutorialWood>());
		}
	}
}
