using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoadingSequenceFinishesWithTheSheepOnThePastureAndTheGameSavesInTheBackground()
	{
		using (new GameSession())
		{
			EngineLoop.RunFrames(400);

			Assert.True(GlobalGameObjects.SaveGameManager.FinishedLoading());
			Assert.Equal(StateHandler.State.Menu, GlobalGameObjects.StateHandler.GetState());
			Assert.NotEmpty(GlobalGameObjects.FlockManager.mSheeps);

			// The device sends the game to the background: it saves.
			EngineLoop.SendApplicationPause(true);
			Assert.True(File.Exists(SaveGameManager.GetFilePath(SaveGameManager.FILENAME_MANAGER)));
			Assert.True(File.Exists(SaveGameManager.GetFilePath(SaveGameManager.FILENAME_GLOBAL_OBJECTS)));
			Assert.True(File.Exists(SaveGameManager.GetFilePath(SaveGameManager.GetFileNameForSpecificObject(Environments.kFarm))));
		}
	}

	[Fact]
	public void SplashShowsItsTwoLogosAndATapSkipsToTheLoadingSceneAndThePasture()
	{
		using (GameSession game = new GameSession(false))
		{
			// The first logo, then the second, while the loading scene waits.
			EngineLoop.RunFrames(60);
			Assert.Equal(0f, GameObject.Find("LogoUnity").GetComponent<SpriteRenderer>().color.a);
			EngineLoop.RunFrames(60);
			Assert.Equal(1f, GameObject.Find("LogoUnity").GetComponent<SpriteRenderer>().color.a);
			Assert.Null(GlobalGameObjects.SaveGameManager);

			// A tap anywhere loads the loading scene at once, which loads the pasture.
			game.Tap(new Vector2(640f, 360f));
			Assert.Null(GameObject.Find("LogoUnity"));
			EngineLoop.RunFrames(300);

			Assert.True(GlobalGameObjects.SaveGameManager.FinishedLoading());
			Assert.NotEmpty(GlobalGameObjects.FlockManager.mSheeps);
		}
	}
}
