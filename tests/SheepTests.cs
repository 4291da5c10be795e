using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The sheep of the pasture the game starts with, played as a player plays them: the first start
/// is answered (analytics question, play button, the gift of gems), then the sheep live, are
/// handled with the finger and pay their resources.
/// </summary>
public class SheepTests
{
	// Into the game from the first start; the tutorials named are done, as in a game played that
	// far, and the first one (feeding) is, so that no tutorial holds the sheep.
	internal static FlockSheep Play(GameSession game, params string[] doneTutorials)
	{
		string states = "TutorialFeedSheep,kStateDone;\n";
		foreach (string tutorial in doneTutorials)
		{
			states += tutorial + ",kStateDone;\n";
		}
		TutorialSystem.GetInstance().tutorialStates = states;
		game.Play("ButtonYes");
		FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps[0];
		sheep.ConstrainValues();
		return sheep;
	}

	// The sheep stands in the middle of the screen, where no button lies over it.
	internal static void ToTheMiddle(FlockSheep sheep)
	{
		Vector3 middle = new Vector3(Camera.main.transform.position.x, 0f, 3f);
		middle.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(middle);
		sheep.transform.position = middle;
	}

	// Where the finger touches a sheep: the middle of its body on the screen.
	internal static Vector2 OnScreen(Vector3 world)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(world);
		return new Vector2(point.x, point.y);
	}

	static Vector2 Body(FlockSheep sheep)
	{
		return OnScreen(sheep.transform.position + Vector3.up * 0.6f);
	}

	static ISheepState State(FlockSheep sheep)
	{
		return sheep.GetComponent<SheepStateMachine>().GetCurrentState();
	}

	// Runs frames until the sheep is in a state of that type.
	internal static T RunUntil<T>(FlockSheep sheep, int frames) where T : ISheepState
	{
		for (int i = 0; i < frames && !(State(sheep) is T); i++)
		{
			EngineLoop.RunFrame();
		}
		return Assert.IsType<T>(State(sheep));
	}

	[Fact]
	public void TappedSheepTurnsAroundAndWalksOff()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			ToTheMiddle(sheep);
			float facing = sheep.transform.localScale.x;

			game.Tap(Body(sheep));

			RunUntil<StateTurnAround>(sheep, 30);
			RunUntil<StateMove>(sheep, 120);
			Assert.Equal(-facing, sheep.transform.localScale.x);
		}
	}

	[Fact]
	public void LongPressedHungrySheepThinksOfFood()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			sheep.food.value = -40f;
			ToTheMiddle(sheep);

			Vector2 body = Body(sheep);
			Input.BeginTouch(0, body);
			EngineLoop.RunFrames(40);
			Input.EndTouch(0);
			EngineLoop.RunFrame();

			ThoughtBubble bubble = Assert.Single(UnityEngine.Object.FindObjectsOfType<ThoughtBubble>());
			Sprite shown = bubble.thoughtObject.GetComponent<SpriteRenderer>().sprite;
			Assert.Contains(GlobalGameObjects.SheepNeedManager.hungerSolutions, solution => solution.sprite == shown);
		}
	}

	[Fact]
	public void SheepFlickedUpwardsFliesAndLandsFurtherOn()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			ToTheMiddle(sheep);
			float x = sheep.transform.position.x;
			Vector2 body = Body(sheep);

			// The finger lifts the sheep off the ground as it flicks, over three frames.
			Input.BeginTouch(0, body);
			EngineLoop.RunFrame();
			for (int i = 1; i <= 3; i++)
			{
				Input.MoveTouch(0, body + new Vector2(100f, 150f) * i / 3f);
				EngineLoop.RunFrame();
			}
			Input.EndTouch(0);
			EngineLoop.RunFrame();

			RunUntil<StateFalling>(sheep, 1);
			RunUntil<StateLanding>(sheep, 300);
			Assert.True(sheep.transform.position.x > x + 1f);
		}
	}

	[Fact]
	public void SheepLiftedByAScenarioChangeFallBackOntoTheBackOfThePasture()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			Vector3 back = new Vector3(Camera.main.transform.position.x, 0f, 9f);
			back.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(back);
			sheep.transform.position = back;

			GlobalGameObjects.EnvironmentsManager.SetEnvironment(Environments.kPirate);
			EngineLoop.RunFrames(150);
			// The popup telling of the new scenario holds the game until it is closed.
			game.Tap("ButtonYes");

			RunUntil<StateFalling>(sheep, 60);
			RunUntil<StateLanding>(sheep, 300);
		}
	}

	[Fact]
	public void TailPulledAndLetGoRollsTheSheep()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			ToTheMiddle(sheep);
			float x = sheep.transform.position.x;
			Vector2 tail = OnScreen(sheep.GetComponentInChildren<SheepPartTailCollider>().transform.position);
			// Away from the head, which looks to the left unless the sheep is turned.
			Vector2 away = new Vector2(120f * Mathf.Sign(sheep.transform.localScale.x), 0f);

			Input.BeginTouch(0, tail);
			EngineLoop.RunFrame();
			RunUntil<StateUserInputRoll>(sheep, 1);
			Input.MoveTouch(0, tail + away);
			// Held past its charge (0.9 s), the sheep blinks at the finger.
			EngineLoop.RunFrames(30);
			Assert.Same(Animations.FullRollChargeIdleBlinking, sheep.GetComponent<BaseAnimationController>().currentAnim);
			Input.EndTouch(0);
			EngineLoop.RunFrame();

			RunUntil<StateRoll>(sheep, 1);
			RunUntil<StateIdle>(sheep, 600);
			Assert.True(Mathf.Abs(sheep.transform.position.x - x) > 1f);
		}
	}

	[Fact]
	public void SheepTappedWhileAShopItemIsSelectedTakesIt()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			ToTheMiddle(sheep);
			// The finger has touched the pasture before (the camera keeps each finger it has seen).
			game.Tap(new Vector2(640f, 150f));
			// A tap on the item's tile selects it, and the shop slides out of the way.
			GlobalGameObjects.ShopHud.OpenShop(new List<ItemEnum> { ItemEnum.ItemColorBlack });
			EngineLoop.RunFrames(5);
			ShopHudItem tile = Array.Find(GlobalGameObjects.ShopHud.GetComponentsInChildren<ShopHudItem>(), i => i.GetShopItem().itemIdentifier == ItemEnum.ItemColorBlack);
			game.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(tile.transform.position));
			EngineLoop.RunFrames(10);

			game.Tap(Body(sheep));
			EngineLoop.RunFrames(60);

			Assert.Equal(SheepColor.kBlack, sheep.GetComponent<BaseAnimationController>().GetWoolColorType());
			Assert.Null(GlobalGameObjects.ShopHud.GetSelectedShopItem());
		}
	}

	[Fact]
	public void WoollySheepShornWithTheScissorsGivesItsWool()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, "TutorialSplitClouds");
			WoolSizeController wool = sheep.GetComponent<WoolSizeController>();
			int stored = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool];
			// Grown wool makes the sheep's next plan growing it.
			sheep.wool = 20f;
			DecideNow(sheep);
			RunUntil<StateGrowWool>(sheep, 300);
			RunUntil<StateIdle>(sheep, 300);
			Assert.Equal(WoolSizeController.WoolSize.kSizeSmall, wool.GetWoolSize());

			ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemScissors).ActivateItem(sheep.GetInputHandler(), true);
			RunUntil<StateShearWool>(sheep, 1);
			EngineLoop.RunFrames(300);

			Assert.Equal(WoolSizeController.WoolSize.kSizeNone, wool.GetWoolSize());
			Assert.True(GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool] > stored);
		}
	}

	// The tutorials after which a sheep's needs sink below -49 (TutorialSplitClouds, TutorialTree).
	static readonly string[] kNeedsFree = { "TutorialSplitClouds", "TutorialTree" };

	// The sheep thinks about what to do next now, as it does when its last plan is over.
	internal static void DecideNow(FlockSheep sheep)
	{
		for (int i = 0; i < 60 && sheep.GetComponent<SheepMover>().IsTurning(); i++)
		{
			EngineLoop.RunFrame();
		}
		sheep.GetComponent<PlanController>().DecideNewPlan();
	}

	// Runs frames until the sheep follows a plan of that type.
	internal static T RunUntilPlan<T>(FlockSheep sheep, int frames) where T : Plan
	{
		PlanController plans = sheep.GetComponent<PlanController>();
		for (int i = 0; i < frames && !(plans.GetCurrentPlan() is T); i++)
		{
			EngineLoop.RunFrame();
		}
		return Assert.IsType<T>(plans.GetCurrentPlan());
	}

	[Fact]
	public void NeedsSinkOnlyToTheTutorialsFloorBeforeTheTutorialsAreDone()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			float water = sheep.water.value;
			float play = sheep.playValue.value;
			EngineLoop.RunFrames(300);
			Assert.True(sheep.water.value < water);
			Assert.True(sheep.playValue.value < play);

			sheep.water.value = -90f;

			Assert.Equal(-49f, sheep.water.value);
		}
	}

	[Theory]
	[InlineData(FlockSheep.Needs.kEat, typeof(PlanEatFood))]
	[InlineData(FlockSheep.Needs.kDrink, typeof(PlanDrinkWater))]
	[InlineData(FlockSheep.Needs.kHeat, typeof(PlanFindHeat))]
	[InlineData(FlockSheep.Needs.kEnergy, typeof(PlanSleep))]
	[InlineData(FlockSheep.Needs.kPlay, typeof(PlanPlayWithToy))]
	public void SheepWithALowNeedPicksItsPlan(FlockSheep.Needs need, Type planType)
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, kNeedsFree);
			Array.Find(sheep.GetSheepValues(), x => x.need == need).value = -90f;

			DecideNow(sheep);

			Assert.IsType(planType, sheep.GetComponent<PlanController>().GetCurrentPlan());
		}
	}

	[Fact]
	public void HungrySheepWalksToTheGrassAndEatsIt()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, kNeedsFree);
			ToTheMiddle(sheep);
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableGrass, 0, false, true, sheep.transform.position + new Vector3(2f, 0f, 0f));
			sheep.food.value = -70f;
			DecideNow(sheep);

			RunUntilPlan<PlanEatFood>(sheep, 900);
			StateEating eating = RunUntil<StateEating>(sheep, 600);
			// The nearest grass, which may be the pasture's own, grown only partly.
			Consumable grass = (Consumable)eating.target;
			float food = sheep.food.value;
			float left = grass.consumeValue;
			RunUntil<StateIdle>(sheep, 300);

			Assert.True(grass.consumeValue < left);
			Assert.True(sheep.food.value > food + (left - grass.consumeValue) * grass.foodFactor / 2f);
		}
	}

	[Fact]
	public void ThirstySheepWalksToThePuddleAndDrinks()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, kNeedsFree);
			ToTheMiddle(sheep);
			// A rain cloud's drops leave a puddle and fill it.
			GameObject puddle = GlobalGameObjects.WorldGenerator.SpawnPuddle(sheep.transform.position + new Vector3(2f, 0f, 0f));
			EngineLoop.RunFrame();
			puddle.GetComponent<PuddleWaterController>().HitByRain(200f);
			EngineLoop.RunFrames(40);
			sheep.water.value = -70f;
			DecideNow(sheep);

			RunUntilPlan<PlanDrinkWater>(sheep, 900);
			RunUntil<StateDrinking>(sheep, 600);
			float water = sheep.water.value;
			RunUntil<StateIdle>(sheep, 600);

			Assert.True(sheep.water.value > water + 10f);
		}
	}

	[Fact]
	public void ColdSheepWarmsUpAtTheCampfire()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, kNeedsFree);
			ToTheMiddle(sheep);
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropCampfire, 0, false, true, sheep.transform.position + new Vector3(2f, 0f, 0f));
			sheep.heat.value = -70f;
			DecideNow(sheep);

			RunUntilPlan<PlanFindHeat>(sheep, 900);
			RunUntil<StateWarmUp>(sheep, 600);
			EngineLoop.RunFrames(150);

			Assert.True(sheep.heat.value > -50f);
		}
	}

	[Fact]
	public void TiredSheepSleepsAndWakesUpRested()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, kNeedsFree);
			sheep.energy.value = -90f;

			RunUntilPlan<PlanSleep>(sheep, 900);
			RunUntil<StateSleeping>(sheep, 300);
			RunUntil<StateWakeUp>(sheep, 9000);

			Assert.True(sheep.energy.value > -60f);
		}
	}

	[Fact]
	public void WoollySheepTouchedInItsSleepShowsItsThighWoolAgain()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, kNeedsFree);
			// Grown wool makes the sheep's next plan growing it.
			sheep.wool = 20f;
			DecideNow(sheep);
			RunUntil<StateGrowWool>(sheep, 300);
			RunUntil<StateIdle>(sheep, 300);
			ToTheMiddle(sheep);
			sheep.energy.value = -90f;
			DecideNow(sheep);
			RunUntil<StateSleeping>(sheep, 600);
			// Lying asleep, the sheep hides the wool over its thighs.
			EngineLoop.RunFrames(200);

			Input.BeginTouch(0, Body(sheep));
			EngineLoop.RunFrames(3);
			Input.EndTouch(0);
			EngineLoop.RunFrames(60);

			Assert.All(sheep.GetComponentsInChildren<SheepPartWoolOverlay>(true), part => Assert.True(part.gameObject.activeSelf));
		}
	}

	// The tombstones on the pasture, plain and special.
	static List<GameObject> Tombstones()
	{
		List<GameObject> tombstones = new List<GameObject>(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTombstone));
		tombstones.AddRange(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTombstoneSpecial));
		return tombstones;
	}

	[Fact]
	public void SheepAtDeathsDoorDiesLeavesATombstoneAndIsRevivedForGems()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, "TutorialSplitClouds", "TutorialTree", "TutorialHeart");
			string name = sheep.Name;
			int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
			sheep.health.value = -90f;

			RunUntil<StateDying>(sheep, 30);
			EngineLoop.RunFrames(150);
			Assert.Empty(GlobalGameObjects.FlockManager.mSheeps);
			Tombstone tombstone = Assert.Single(Tombstones()).GetComponent<Tombstone>();
			Assert.Equal(name, tombstone.sheepName);

			game.Tap(OnScreen(tombstone.GetComponent<Collider>().bounds.center));
			EngineLoop.RunFrames(60);
			game.Tap("ButtonYes");
			EngineLoop.RunFrames(600);

			FlockSheep revived = Assert.Single(GlobalGameObjects.FlockManager.mSheeps);
			Assert.Equal(name, revived.Name);
			Assert.Equal(gems - 25, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
			Assert.Empty(Tombstones());
		}
	}

	[Fact]
	public void SheepInLoveFlirtCuddleAndTheirHeartHeldToACloudBringsALamb()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep male = Play(game, "TutorialSplitClouds", "TutorialTree", "TutorialPlantFlowers", "TutorialHeart");
			ToTheMiddle(male);
			male.gender = FlockSheep.SheepGender.Male;
			FlockSheep female = GlobalGameObjects.SheepSpawner.SpawnSheep(male.transform.position + new Vector3(2f, 0f, 0f)).GetComponent<FlockSheep>();
			female.gender = FlockSheep.SheepGender.Female;
			EngineLoop.RunFrame();
			male.love.value = -70f;
			female.love.value = -70f;

			RunUntilPlan<PlanMakeLove>(male, 900);
			RunUntil<StateFlirting>(male, 900);
			RunUntil<StateCuddling>(male, 900);
			GameObject heart = null;
			for (int i = 0; i < 300 && heart == null; i++)
			{
				EngineLoop.RunFrame();
				heart = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kSheepHeart).Find(x => x != null);
			}
			Assert.NotNull(heart);
			// The heart rises to the clouds.
			LoveHeartController love = heart.GetComponent<LoveHeartController>();
			EngineLoop.RunFrame();
			for (int i = 0; i < 300 && heart.transform.position.y < love.destinationHeight; i++)
			{
				EngineLoop.RunFrame();
			}
			// A cloud drifts by, and the finger holds the heart until it comes.
			GlobalGameObjects.CloudMaster.CreateCloud(heart.transform.position + new Vector3(2f, 0f, 0f), Cloud.CloudSizeController.MIN_SIZE);
			Input.BeginTouch(0, OnScreen(heart.transform.position));
			EngineLoop.RunFrames(300);
			Input.EndTouch(0);
			EngineLoop.RunFrames(300);

			Assert.Equal(3, GlobalGameObjects.FlockManager.mSheeps.Count);
			Assert.True(GlobalGameObjects.FlockManager.mSheeps[2].IsBaby());
		}
	}

	[Fact]
	public void LambGrowsUpIntoASheepOfTheSameName()
	{
		using (GameSession game = new GameSession())
		{
			Play(game, kNeedsFree);
			FlockSheep lamb = GlobalGameObjects.SheepSpawner.SpawnBaby(new Vector3(0f, 0f, 3f)).GetComponent<FlockSheep>();
			EngineLoop.RunFrame();
			string name = lamb.Name;
			// Three times as fast, the game's own key for it.
			Input.TapKey(KeyCode.Keypad3);
			EngineLoop.RunFrame();

			RunUntil<StateGrowUpBaby>(lamb, 3300);
			EngineLoop.RunFrames(60);

			Assert.Equal(2, GlobalGameObjects.FlockManager.mSheeps.Count);
			FlockSheep grown = GlobalGameObjects.FlockManager.mSheeps.Find(x => x.Name == name);
			Assert.False(grown.IsBaby());
		}
	}

	[Fact]
	public void SheepEatingAMushroomIsPoisonedAndShowsIt()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, kNeedsFree);
			ToTheMiddle(sheep);
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableMushroom, 0, false, true, sheep.transform.position + new Vector3(1.5f, 0f, 0f));
			sheep.poison.value = -40f;
			sheep.food.value = -70f;
			DecideNow(sheep);

			StateEating eating = RunUntil<StateEating>(sheep, 900);
			RunUntil<StateIdle>(sheep, 300);

			Assert.True(sheep.poison.isPoisoned);
			Assert.True(sheep.GetComponentInChildren<SheepPartPoisonFX>(true).gameObject.activeSelf);
		}
	}

	[Fact]
	public void SickSheepTumbles()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, "TutorialSplitClouds", "TutorialTree", "TutorialHeart");
			sheep.health.value = -60f;

			RunUntil<StateTumble>(sheep, 900);
		}
	}

	[Fact]
	public void TwoSheepSideBySideTalk()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game);
			ToTheMiddle(sheep);
			FlockSheep other = GlobalGameObjects.SheepSpawner.SpawnSheep(sheep.transform.position + new Vector3(1.5f, 0f, 0f)).GetComponent<FlockSheep>();
			EngineLoop.RunFrame();

			// What the sheep's random plan picks in three of twenty cases: a talk with a sheep close by.
			Assert.True(sheep.GetComponent<PlanController>().StartNewInteractionPlan<PlanTalkToSheep, TalkToSheepConnector>());

			Assert.IsType<PlanTalkToSheep>(other.GetComponent<PlanController>().GetCurrentPlan());
			for (int i = 0; i < 900 && !(State(sheep) is StateTalk) && !(State(other) is StateTalk); i++)
			{
				EngineLoop.RunFrame();
			}
			Assert.True(State(sheep) is StateTalk || State(other) is StateTalk);
		}
	}

	[Fact]
	public void BoredWoollySheepJumpsOnTheTrampolineAsItsStandInAndLands()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = Play(game, kNeedsFree);
			// Grown wool makes the sheep's next plan growing it.
			sheep.wool = 20f;
			DecideNow(sheep);
			RunUntil<StateGrowWool>(sheep, 300);
			RunUntil<StateIdle>(sheep, 300);
			ToTheMiddle(sheep);
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTrampoline, 0, false, true, sheep.transform.position + new Vector3(2f, 0f, 0f));
			float play = -90f;
			sheep.playValue.value = play;
			DecideNow(sheep);

			RunUntilPlan<PlanPlayWithToy>(sheep, 900);
			RunUntil<StateUseTrampoline>(sheep, 900);
			EngineLoop.RunFrames(2);
			// The stand-in jumps in the sheep's place with its wool; the sheep's own body is hidden.
			SheepTrampolineAnimationController salto = sheep.GetComponentInChildren<SheepTrampolineAnimationController>();
			Assert.True((salto.transform.position - sheep.transform.position).magnitude < 0.01f);
			Assert.Equal(WoolSizeController.WoolSize.kSizeSmall, salto.GetComponent<WoolSizeController>().GetWoolSize());
			Assert.False(sheep.transform.Find("body").gameObject.activeSelf);
			RunUntil<StateIdle>(sheep, 900);

			Assert.True(sheep.transform.Find("body").gameObject.activeSelf);
			Assert.True(sheep.playValue.value > play);
		}
	}
}
