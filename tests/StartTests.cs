using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoadingSequenceFinishesWithTheSheepOnThePastureAndTheGameSavesInTheBackground()
	{
		string folder = Path.Combine(Path.GetTempPath(), "StartTests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", folder);
		Scenes.Start();
		EngineLoop.RunFrames(600);

		Assert.True(GlobalGameObjects.SaveGameManager.FinishedLoading());
		Assert.Equal(StateHandler.State.Menu, GlobalGameObjects.StateHandler.GetState());
		Assert.NotEmpty(GlobalGameObjects.FlockManager.mSheeps);

		// The device sends the game to the background: it saves.
		EngineLoop.SendApplicationPause(true);
		Assert.True(File.Exists(SaveGameManager.GetFilePath(SaveGameManager.FILENAME_MANAGER)));
		Assert.True(File.Exists(SaveGameManager.GetFilePath(SaveGameManager.FILENAME_GLOBAL_OBJECTS)));
		Assert.True(File.Exists(SaveGameManager.GetFilePath(SaveGameManager.GetFileNameForSpecificObject(Environments.kFarm))));

		// The other tests start from an empty scene and pool.
		EngineLoop.SendApplicationPause(false);
		EngineLoop.RegisterLevel("StartTestsEmpty", () => { });
		Application.LoadLevel("StartTestsEmpty");
		EngineLoop.RunFrame();
		ObjectPool.GetInstance().Reset();
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", null);
		Directory.Delete(folder, true);
	}
}
