using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop, the items bought in it, the scenarios, gems and purchases and the cheats, played on a
/// first start that has reached the pasture.
/// </summary>
public class ShopTests
{
	[Fact]
	public void ChestOpensTheShopWhereAColourBoughtWithWoolPaintsTheSheep()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			Press("chest");
			Assert.True(GlobalGameObjects.ShopHud.shopVisible);
			Press("kBuilding");
			Assert.Equal(ShopItem.ShopItemCategory.kBuilding, GlobalGameObjects.ShopHud.GetCurrentlyShownCategory());

			DragToSheep(ItemEnum.ItemColorBlack);
			// The sheep takes a moment to be painted.
			EngineLoop.RunFrames(60);

			Assert.Equal(SheepColor.kBlack, Sheep().GetComponent<BaseAnimationController>().GetWoolColorType());
			Assert.Equal(4, Amount(Resource.Wool));
		}
	}

	[Fact]
	public void MissingWoolIsPaidWithGemsAfterThePopupAsks()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			GlobalGameObjects.ResourceManager.UseResource(Resource.Wool, Amount(Resource.Wool));
			int gems = Amount(Resource.Gem);

			DragToSheep(ItemEnum.ItemColorBlack);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupMissingResources>());
			Press("ButtonYes");

			Assert.Equal(gems - 1, Amount(Resource.Gem));
			Assert.Equal(SheepColor.kBlack, Sheep().GetComponent<BaseAnimationController>().GetWoolColorType());
		}
	}

	[Fact]
	public void LockedItemIsNotSoldUntilTheLevelUnlocksIt()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			int stars = Amount(Resource.HappyStars);
			DragToSheep(ItemEnum.ItemWater);
			Assert.Equal(stars, Amount(Resource.HappyStars));

			// Water unlocks at level 3.
			LevelUp(47);
			Assert.False(ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemWater).IsLocked());
			float water = Sheep().water.value;
			DragToSheep(ItemEnum.ItemWater);

			Assert.Equal(stars - 1, Amount(Resource.HappyStars));
			Assert.True(Sheep().water.value > water + 15f);
		}
	}

	[Fact]
	public void ItemStillCoolingDownAsksForGemsToSkipTheWait()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			// The injection unlocks at level 2.
			LevelUp(20);
			int gems = Amount(Resource.Gem);
			int stars = Amount(Resource.HappyStars);
			// The shop's items cool down for 10 seconds after each use; the sheep is done with the
			// first injection after 2.
			DragToSheep(ItemEnum.ItemInjection);
			EngineLoop.RunFrames(60);
			DragToSheep(ItemEnum.ItemInjection);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupYesNoPriceText>());
			Press("ButtonYes");

			Assert.Equal(gems - 1, Amount(Resource.Gem));
			Assert.Equal(stars - 2, Amount(Resource.HappyStars));
		}
	}

	[Fact]
	public void SheepBoughtAgainInTheCooldownPaysGemsForTheStarsItLacks()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			// As the shop's tutorial unlocks it.
			ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemBuySheep).Unlock(false);
			int gems = Amount(Resource.Gem);
			// The first sheep costs 1 star of the 5; the second costs 5 of the 4 left, bought while
			// the first purchase still cools down: 1 gem for the wait and 1 for the missing star.
			for (int i = 0; i < 2; i++)
			{
				GlobalGameObjects.ShopHud.OpenShop(new List<ItemEnum> { ItemEnum.ItemBuySheep });
				EngineLoop.RunFrames(10);
				ShopHudItem hudItem = GlobalGameObjects.ShopHud.GetComponentsInChildren<ShopHudItem>().First(x => x.GetShopItem().itemIdentifier == ItemEnum.ItemBuySheep);
				Touch(GlobalGameObjects.UICamera.WorldToScreenPoint(hudItem.transform.position), () => new Vector3(640f, 200f), 10);
				Press("Button_Accept");
			}
			Press("ButtonYes");

			Assert.Equal(3, GlobalGameObjects.FlockManager.mSheeps.Count);
			Assert.Equal(gems - 2, Amount(Resource.Gem));
		}
	}

	[Fact]
	public void ScenarioLockedUntilLevelSevenIsThenBoughtWithGemsForTheMissingStarsAndTheFarmChangesToIt()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			Press("chest");
			Press("kBackground");
			// The tiles show the scenarios other than the current one. Locked, the pirate's tile
			// changes nothing.
			Press("kPirate_Root");
			Assert.Equal(Environments.kFarm, GlobalGameObjects.EnvironmentsManager.CurrentEnvironment);
			Assert.IsType<PopupQueue.PopupEnvironmentSelectionParameters>(PopupQueue.currentlyOpenPopupParameters);
			Press("ButtonBackground");

			// Level 7 unlocks it for 100 stars.
			LevelUp(265);
			int gems = Amount(Resource.Gem);
			Press("kBackground");
			Press("kPirate_Root");
			Press("ButtonYes");
			EngineLoop.RunFrames(300);

			Assert.Equal(Environments.kPirate, GlobalGameObjects.EnvironmentsManager.CurrentEnvironment);
			Assert.Equal(EnvironmentData.State.kStateActive, GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(Environments.kPirate).GetState());
			Assert.Equal(0, Amount(Resource.HappyStars));
			Assert.True(Amount(Resource.Gem) < gems);
		}
	}

	[Fact]
	public void GemPackLeftUnpaidGivesNoGemsAndOnePaidGivesItsAmount()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			int gems = Amount(Resource.Gem);
			Press("ResourceAmountDisplay_Gem");
			// The store answers on the next frame: the purchase failed.
			Press("Root");
			Assert.Equal(gems, Amount(Resource.Gem));
			Assert.False(GlobalGameObjects.InAppPurchaseManager.HasPendingPurchaseRequest());

			galrerel.BillingManager.Instance.Pay(galrerel.BillingManager.Instance.GetModule("IAP_Android").BackendData["billingmanager.consumable.item.0"]);
			Press("Root");
			Assert.Equal(gems + 25, Amount(Resource.Gem));
		}
	}

	[Fact]
	public void CheatsStayOffUntilTheirToggleAddsTheCheatTabToTheShop()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			Press("chest");
			Assert.Null(LookAt("kCheat"));

			// What the pause handler's "Toggle Cheats" does, a button only a debug build shows.
			Config.EnableCheats(true);
			GlobalGameObjects.Cheats.EnableCheats(true);
			EngineLoop.RunFrames(30);
			Assert.NotNull(LookAt("kCheat"));
			Config.EnableCheats(false);
		}
	}

	[Fact]
	public void CheatTabTappedAgainWhileShownLeavesTheShopTakingTaps()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			Config.EnableCheats(true);
			GlobalGameObjects.Cheats.EnableCheats(true);
			Press("chest");
			Press("kCheat");
			Assert.Equal(ShopItem.ShopItemCategory.kCheat, GlobalGameObjects.ShopHud.GetCurrentlyShownCategory());
			Press("kCheat");
			Press("kBuilding");
			Config.EnableCheats(false);

			Assert.Equal(ShopItem.ShopItemCategory.kBuilding, GlobalGameObjects.ShopHud.GetCurrentlyShownCategory());
		}
	}

	[Fact]
	public void ShopGivenBackByOneOfTwoCallersWhileSlidingOutEndsItsSlideAndComesBackWithTheOther()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			Press("chest");
			ShopHud shop = GlobalGameObjects.ShopHud;
			Vector3 home = shop.transform.localPosition;

			// Two callers move the shop out (an item dragged out of it, a popup opening); the first
			// gives it back before the slide has ended.
			shop.MoveShopIntoScreen(false);
			shop.MoveShopIntoScreen(false);
			EngineLoop.RunFrames(2);
			shop.MoveShopIntoScreen(true);
			EngineLoop.RunFrames(15);
			Assert.False(shop.IsShopMoving());
			shop.MoveShopIntoScreen(true);
			EngineLoop.RunFrames(15);

			Assert.False(shop.IsShopMoving());
			Assert.Equal(home, shop.transform.localPosition);
		}
	}

	// Experience as experience bubbles bring it, and the time the level-up messages take.
	internal static void LevelUp(int experience)
	{
		GlobalGameObjects.PlayerStats.Experience += experience;
		EngineLoop.RunFrames(60);
		for (int frame = 0; frame < 900 && LookAt("MessageRoot") != null; frame++)
		{
			EngineLoop.RunFrame();
		}
	}

	// A finger taps the named thing where look lists it, once it has been on the screen for a
	// second (a popup takes taps once it has opened).
	internal static void Press(string name)
	{
		for (int frame = 0; frame < 900 && LookAt(name) == null; frame++)
		{
			EngineLoop.RunFrame();
		}
		EngineLoop.RunFrames(30);
		string[] words = LookAt(name).Split(' ');
		Touch(Point(words[words.Length - 2], words[words.Length - 1]), null, 0);
		EngineLoop.RunFrames(30);
	}

	internal static string LookAt(string name)
	{
		return Scenes.Look().Split('\n').FirstOrDefault(l => l.StartsWith(name + " at "));
	}

	// The shop opened at the item (as a tutorial opens it), and, once the sheep is in view and
	// free to take an item, a finger drags the item out onto it (or onto the target given),
	// following it.
	internal static void DragToSheep(ItemEnum item, FlockSheep target = null)
	{
		GlobalGameObjects.ShopHud.OpenShop(new List<ItemEnum> { item });
		EngineLoop.RunFrames(5);
		BringSheepIntoView(() => Sheep().GetComponent<InputHandler>().WantsToClaim());
		target = target ?? Sheep();
		ShopHudItem hudItem = GlobalGameObjects.ShopHud.GetComponentsInChildren<ShopHudItem>().First(i => i.GetShopItem().itemIdentifier == item);
		Touch(GlobalGameObjects.UICamera.WorldToScreenPoint(hudItem.transform.position), () => Camera.main.WorldToScreenPoint(target.transform.position + target.GetComponent<InputHandler>().averageColliderCenter), 5);
		// The shop slides back in a quarter second.
		EngineLoop.RunFrames(10);
	}

	// Waits until the sheep is in view and ready.
	internal static void BringSheepIntoView(Func<bool> ready)
	{
		for (int frame = 0; frame < 900 && !(ready() && SheepInView()); frame++)
		{
			// A finger swipes the pasture towards a sheep out of view.
			float x = Camera.main.WorldToScreenPoint(Sheep().transform.position).x;
			if (x < 300f || x > 1100f)
			{
				Touch(new Vector2(700f, 150f), () => new Vector3(700f + Mathf.Clamp(640f - x, -400f, 400f), 150f), 10);
			}
			EngineLoop.RunFrame();
		}
	}

	private static bool SheepInView()
	{
		Vector3 point = Camera.main.WorldToScreenPoint(Sheep().transform.position);
		return point.x > 300f && point.x < 1100f;
	}

	// A finger touches from, moves to where to says over the frames and lifts.
	internal static void Touch(Vector2 from, Func<Vector3> to, int frames)
	{
		Input.BeginTouch(0, from);
		EngineLoop.RunFrame();
		for (int i = 1; i <= frames; i++)
		{
			Input.MoveTouch(0, Vector2.Lerp(from, to(), (float)i / frames));
			EngineLoop.RunFrame();
		}
		Input.EndTouch(0);
		EngineLoop.RunFrame();
	}

	internal static Vector2 Point(string x, string y)
	{
		return new Vector2(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture));
	}

	internal static FlockSheep Sheep()
	{
		return GlobalGameObjects.FlockManager.mSheeps[0];
	}

	internal static int Amount(Resource resource)
	{
		return GlobalGameObjects.ResourceManager.ResourceAmounts[resource];
	}
}
