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
}
