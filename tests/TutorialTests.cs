using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorials of the first start, played as a player plays them: the arrow's sheep tapped, its
/// speech bubbles tapped on, its board confirmed and its task done.
/// </summary>
public class TutorialTests
{
	internal static Tutorial.TutorialState State<T>() where T : Tutorial
	{
		return TutorialSystem.GetInstance().GetTutorialState<T>();
	}

	// Runs frames until the tutorial is in the state.
	internal static void RunUntil<T>(Tutorial.TutorialState state, int frames) where T : Tutorial
	{
		for (int i = 0; i < frames && State<T>() != state; i++)
		{
			EngineLoop.RunFrame();
		}
		Assert.Equal(state, State<T>());
	}

	// What a tutorial's predecessor does when it ends: T is queued, points at the sheep, and its
	// talk is tapped through.
	internal static void ShowAndTapThrough<T>(GameSession game, FlockSheep sheep) where T : Tutorial
	{
		TutorialSystem.GetInstance().EnqueueTutorial<T>(0f);
		RunUntil<T>(Tutorial.TutorialState.kStateHighlight, 150);
		TapSheepAndBubbles(game, sheep);
	}

	// The finger taps the sheep the arrow points at, then each speech bubble the sheep says.
	internal static void TapSheepAndBubbles(GameSession game, FlockSheep sheep)
	{
		game.Tap(SheepTests.OnScreen(sheep.transform.position + Vector3.up * 0.6f));
		EngineLoop.RunFrames(30);
		for (PopupSpeechbubble bubble = Object.FindObjectOfType<PopupSpeechbubble>(); bubble != null; bubble = Object.FindObjectOfType<PopupSpeechbubble>())
		{
			game.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(bubble.GetComponentInChildren<BoxCollider>().bounds.center));
			EngineLoop.RunFrames(30);
		}
	}

	[Fact]
	public void FirstTutorialPointsAtTheSheepTalksExplainsOnItsBoardAndGrowsGrassBesideIt()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps[0];
			RunUntil<TutorialFeedSheep>(Tutorial.TutorialState.kStateHighlight, 150);
			SheepTests.ToTheMiddle(sheep);
			List<GameObject> grass = new List<GameObject>(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass));

			TapSheepAndBubbles(game, sheep);
			Assert.IsType<PopupQueue.PopupTutorialBoardParameters>(PopupQueue.currentlyOpenPopupParameters);
			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(60);
			GameObject grown = Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass), x => !grass.Contains(x));

			// The tutorial now waits for the sheep to eat it once it is hungry.
			Assert.True((grown.transform.position - sheep.transform.position).magnitude < 7f);
			Assert.Equal(Tutorial.TutorialState.kStateActive, State<TutorialFeedSheep>());
		}
	}

	[Fact]
	public void TutorialLeftUndoneForTwoMinutesGetsAHint()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game);
			SheepTests.ToTheMiddle(sheep);
			// What the feeding tutorial does once the sheep has eaten.
			ShowAndTapThrough<TutorialTurnSheep>(game, sheep);
			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(30);
			Assert.NotEqual(Tutorial.TutorialState.kStateHighlight, State<TutorialHint>());

			// Fifteen times as fast, the game's own key for it.
			Input.TapKey(KeyCode.KeypadDivide);
			RunUntil<TutorialHint>(Tutorial.TutorialState.kStateHighlight, 300);
			Input.TapKey(KeyCode.Keypad1);
			SheepTests.ToTheMiddle(sheep);
			EngineLoop.RunFrame();
			// The hint's arrow points at the sheep, whose tap says what to do.
			game.Tap(SheepTests.OnScreen(sheep.transform.position + Vector3.up * 0.6f));
			EngineLoop.RunFrames(30);

			Assert.Equal(galrerel.Language.Get("T_HINT_TURN"), Object.FindObjectOfType<PopupSpeechbubble>().GetComponentInChildren<CCText>().Text);
		}
	}

	[Fact]
	public void TutorialsQueuedWhenTheGameIsSavedComeBackInTheirOrderAfterARestart()
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game);
			TutorialSystem.GetInstance().EnqueueTutorial<TutorialThrowSheep>(600f);
			TutorialSystem.GetInstance().EnqueueTutorial<TutorialTurnSheep>(600f);
			EngineLoop.SendApplicationPause(true);

			game.Restart();
			EngineLoop.RunFrames(100);
			game.Tap("PlayButton");
			TutorialSystem.GetInstance().tutorialTimer = 0f;
			RunUntil<TutorialThrowSheep>(Tutorial.TutorialState.kStateHighlight, 300);
			Assert.Equal(Tutorial.TutorialState.kStateAvailable, State<TutorialTurnSheep>());
		}
	}

	[Fact]
	public void FlowerGrownAfterThePlantingTutorialIsPointedAtAndTheSheepEatingItStartsThePartnerTutorial()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game, "TutorialSplitClouds", "TutorialLongpressSheep", "TutorialPlantFlowers");
			// A seedling of those the planting tutorial has the player plant.
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableFlowerSeedling, 0, false, true, new Vector3(Camera.main.transform.position.x + 2f, 0f, 3f));
			RunUntil<TutorialFlower>(Tutorial.TutorialState.kStateActive, 1900);
			GameObject flower = Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower));

			// The sheep beside it grows hungry and eats it.
			sheep.transform.position = flower.transform.position + new Vector3(-1.5f, 0f, 0f);
			sheep.food.value = -70f;
			SheepTests.DecideNow(sheep);
			RunUntil<TutorialPartnerFemale>(Tutorial.TutorialState.kStateHighlight, 900);

			Assert.Equal(Tutorial.TutorialState.kStateDone, State<TutorialFlower>());
		}
	}
}
