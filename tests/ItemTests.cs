using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop's items used as a player uses them: dragged from the open shop onto a sheep, or onto
/// the pasture and accepted there, then moved and thrown away; and the pasture's things the
/// sheep use.
/// </summary>
public class ItemTests
{
	// Into the game with the tutorials that hold the sheep done, every item unlocked (as later
	// levels and tutorials unlock them) and resources to pay with.
	static FlockSheep Play(GameSession game)
	{
		FlockSheep sheep = SheepTests.Play(game, "TutorialSplitClouds", "TutorialTree");
		foreach (ShopItem item in ShopItemHolder.GetInstance().GetAllShopItems().Where(i => i.IsLocked()))
		{
			item.Unlock(false);
		}
		foreach (Resource resource in new[] { Resource.HappyStars, Resource.Wood, Resource.Petal })
		{
			GlobalGameObjects.ResourceManager.AddResource(resource, 10);
		}
		return sheep;
	}

	// The shop opened at the item, and a finger drags it out onto the pasture at the point; then
	// the accept or cancel button over it is pressed.
	internal static void Place(ItemEnum item, Vector3 point, string button)
	{
		GlobalGameObjects.ShopHud.OpenShop(new List<ItemEnum> { item });
		EngineLoop.RunFrames(10);
		ShopHudItem hudItem = GlobalGameObjects.ShopHud.GetComponentsInChildren<ShopHudItem>().First(i => i.GetShopItem().itemIdentifier == item);
		ShopTests.Touch(GlobalGameObjects.UICamera.WorldToScreenPoint(hudItem.transform.position), () => point, 10);
		ShopTests.Press(button);
	}

	static List<GameObject> InPasture(ObjectPool.ObjectType type)
	{
		return ObjectPool.GetInstance().GetObjectsInPasture(type);
	}

	static Vector3 OnScreen(GameObject thing)
	{
		return Camera.main.WorldToScreenPoint(thing.GetComponent<Collider>().bounds.center);
	}

	[Fact]
	public void SleepingPillSendsTheSheepToSleepAndAnInjectionWakesAndHealsIt()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);

			ShopTests.DragToSheep(ItemEnum.ItemSleepingPill);
			SheepTests.RunUntil<StateSleeping>(sheep, 60);
			sheep.health.value = -40f;
			sheep.poison.value = -40f;
			ShopTests.DragToSheep(ItemEnum.ItemInjection);

			SheepTests.RunUntil<StateWakeUp>(sheep, 30);
			SheepTests.RunUntil<StateWaitForEndOfAnimation>(sheep, 120);
			Assert.True(sheep.health.value > -25f);
			Assert.True(sheep.poison.value > -25f);
		}
	}

	[Fact]
	public void HatDraggedOnTheSheepIsWornUntilNoHatTakesItOff()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			BaseAnimationController look = sheep.GetComponent<BaseAnimationController>();

			ShopTests.DragToSheep(ItemEnum.ItemHatBasecap);
			Assert.Equal(HatSpriteProvider.Hat.kHatBasecap, look.GetHatSprite());
			EngineLoop.RunFrames(60);
			ShopTests.DragToSheep(ItemEnum.ItemHatNone);

			Assert.Equal(HatSpriteProvider.Hat.kHatNone, look.GetHatSprite());
		}
	}

	[Fact]
	public void PubertyItemGrowsALambUpAndIsNotSoldForAGrownSheep()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			SheepTests.ToTheMiddle(sheep);
			int stars = ShopTests.Amount(Resource.HappyStars);
			ShopTests.DragToSheep(ItemEnum.ItemPuberty);
			EngineLoop.RunFrames(30);
			Assert.Equal(stars, ShopTests.Amount(Resource.HappyStars));

			// A lamb beside the sheep takes the item and grows up.
			FlockSheep lamb = GlobalGameObjects.SheepSpawner.SpawnBaby(sheep.transform.position + new Vector3(-2f, 0f, 0f)).GetComponent<FlockSheep>();
			EngineLoop.RunFrames(30);
			ShopTests.DragToSheep(ItemEnum.ItemPuberty, lamb);
			SheepTests.RunUntil<StateGrowUpBaby>(lamb, 120);
			Assert.Equal(stars - 1, ShopTests.Amount(Resource.HappyStars));
		}
	}

	[Fact]
	public void SwingPlacedFromTheShopIsMovedAndThrownAway()
	{
		using (GameSession game = new GameSession())
		{
			// The sheep sleeps behind, out of the swing's way.
			FlockSheep sheep = Play(game);
			SheepTests.ToTheMiddle(sheep);
			sheep.GetComponent<PlanController>().StartNewPlan<PlanSleep>(false);
			int wood = ShopTests.Amount(Resource.Wood);
			Place(ItemEnum.ItemSwing, new Vector3(350f, 200f), "Button_Cancel");
			Assert.Empty(InPasture(ObjectPool.ObjectType.kPropSwing));

			Place(ItemEnum.ItemSwing, new Vector3(350f, 200f), "Button_Accept");
			GameObject swing = Assert.Single(InPasture(ObjectPool.ObjectType.kPropSwing));
			Assert.Equal(wood - 1, ShopTests.Amount(Resource.Wood));

			// Held for a second, the swing follows the finger until accepted.
			Vector3 from = OnScreen(swing);
			float x = swing.transform.position.x;
			ShopTests.Touch(from, () => from, 40);
			ShopTests.Touch(from, () => from + new Vector3(200f, 0f), 10);
			ShopTests.Press("Button_Accept");
			Assert.True(swing.transform.position.x > x + 1f);

			from = OnScreen(swing);
			ShopTests.Touch(from, () => from, 40);
			ShopTests.Press("Button_DustBin");
			ShopTests.Press("ButtonYes");
			Assert.Empty(InPasture(ObjectPool.ObjectType.kPropSwing));
		}
	}

	[Fact]
	public void TreeSeedlingPlantedFromTheShopGrowsIntoATree()
	{
		using (GameSession game = new GameSession())
		{
			Play(game);
			int petals = ShopTests.Amount(Resource.Petal);
			int trees = InPasture(ObjectPool.ObjectType.kPropTree).Count;

			Place(ItemEnum.ItemTreeSeedling, new Vector3(640f, 200f), "Button_Accept");
			Assert.Single(InPasture(ObjectPool.ObjectType.kPropTreeSeedling));
			Assert.Equal(petals - 1, ShopTests.Amount(Resource.Petal));
			// Fifteen times as fast, the game's own key for it: a seedling grows in 30 to 60 seconds.
			Input.TapKey(KeyCode.KeypadDivide);
			EngineLoop.RunFrames(125);

			Assert.Empty(InPasture(ObjectPool.ObjectType.kPropTreeSeedling));
			Assert.Equal(trees + 1, InPasture(ObjectPool.ObjectType.kPropTree).Count);
		}
	}

	[Fact]
	public void WateringCanRainsPuddlesOnThePasture()
	{
		using (GameSession game = new GameSession())
		{
			Play(game);
			int puddles = InPasture(ObjectPool.ObjectType.kPuddlePuddle).Count;

			Place(ItemEnum.ItemWateringCan, new Vector3(640f, 200f), "Button_Accept");
			EngineLoop.RunFrames(150);

			Assert.True(InPasture(ObjectPool.ObjectType.kPuddlePuddle).Count > puddles);
		}
	}

	[Fact]
	public void BoredSheepPlaysOnTheSeesaw()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			SheepTests.ToTheMiddle(sheep);
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropSeesaw, 0, false, true, sheep.transform.position + new Vector3(2f, 0f, 0f));
			sheep.playValue.value = -90f;
			SheepTests.DecideNow(sheep);

			SheepTests.RunUntil<StateUseSeeSaw>(sheep, 300);
		}
	}

	// A well beside the sheep in the middle is tapped and gives its bucket.
	static GameObject TapWell(GameSession game, FlockSheep sheep)
	{
		SheepTests.ToTheMiddle(sheep);
		GameObject well = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropWell, 0, false, true, sheep.transform.position + new Vector3(2.5f, 0f, 0f));
		// The well has water again after 30 to 60 seconds; no grass lies closer to the sheep than
		// the bucket.
		well.GetComponent<WellSpawner>().SetTimer(0f);
		foreach (Consumable grass in Object.FindObjectsOfType<Consumable>())
		{
			grass.Remove();
		}
		EngineLoop.RunFrames(5);
		game.Tap(OnScreen(well));
		EngineLoop.RunFrames(90);
		return Assert.Single(InPasture(ObjectPool.ObjectType.kDefaultWaterBucket));
	}

	[Fact]
	public void TappedWellGivesABucketThatASheepDroppedBesideItDrinks()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			GameObject bucket = TapWell(game, sheep);
			sheep.water.value = -20f;

			// The finger carries the sheep in front of the bucket, stops and lets go.
			Vector2 from = SheepTests.OnScreen(sheep.transform.position + Vector3.up * 0.6f);
			Vector2 to = SheepTests.OnScreen(bucket.transform.position + new Vector3(-0.8f, 0.6f, -0.5f));
			Input.BeginTouch(0, from);
			for (int i = 1; i <= 20; i++)
			{
				EngineLoop.RunFrame();
				Input.MoveTouch(0, Vector2.Lerp(from, to, i / 20f));
			}
			EngineLoop.RunFrames(15);
			Input.EndTouch(0);

			SheepTests.RunUntil<StateDrinkFromWaterbucket>(sheep, 300);
			SheepTests.RunUntil<StateIdle>(sheep, 120);
			Assert.True(sheep.water.value > -10f);
		}
	}

	[Fact]
	public void ThirstySheepNearTheWellsBucketDrinksFromItByItself()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			TapWell(game, sheep);
			sheep.water.value = -70f;
			SheepTests.DecideNow(sheep);

			SheepTests.RunUntilPlan<PlanDrinkWater>(sheep, 900);
			SheepTests.RunUntil<StateDrinkFromWaterbucket>(sheep, 600);
			SheepTests.RunUntil<StateIdle>(sheep, 300);
			Assert.True(sheep.water.value > -60f);
		}
	}
}
