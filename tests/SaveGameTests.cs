/*
 * Checks the save game. The manager file appears only after a minute of play, and a restart loads
 * the flock and resources back from it. Each environment keeps its own file, so the farm's grass
 * is absent in the pirate environment and returns in place afterwards.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveGameTests
{
	[Fact]
	public void GameSavesItselfEveryMinuteOfPlayAndAStartLoadsTheSheepAndResourcesBack()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			string manager = SaveGameManager.GetFilePath(SaveGameManager.FILENAME_MANAGER);
			// Right after the first start, nothing has been saved yet.
			Assert.False(File.Exists(manager));

			GlobalGameObjects.ResourceManager.AddResource(Resource.Wood, 3);
			// 61 * 30 frames is just over a minute at 30 frames a second.
			EngineLoop.RunFrames(61 * 30);
			Assert.True(File.Exists(manager));

			string sheep = GlobalGameObjects.FlockManager.mSheeps[0].Name;
			int wood = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood];
			// This extra wood comes after the save, so the restart drops it and the loaded amount
			// equals the saved one.
			GlobalGameObjects.ResourceManager.AddResource(Resource.Wood, 1);
			game.Restart();
			Assert.True(SaveGameManager.loadedFromSavegame);
			Assert.Equal(sheep, GlobalGameObjects.FlockManager.mSheeps[0].Name);
			Assert.Equal(wood, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood]);
		}
	}

	[Fact]
	public void EachEnvironmentStartsFromItsDefaultSaveAndKeepsItsOwnObjects()
	{
		using (GameSession game = new GameSession())
		{
			// The default saves of the other environments exist before any play.
			Assert.True(File.Exists(SaveGameManager.GetFilePath(SaveGameManager.GetFileNameForSpecificObject(Environments.kPirate))));
			Assert.True(File.Exists(SaveGameManager.GetFilePath(SaveGameManager.GetFileNameForSpecificObject(Environments.kWildWest))));
			game.Play("ButtonNo");
			List<Vector3> grass = GrassPositions();
			Assert.NotEmpty(grass);

			ChangeEnvironment(Environments.kPirate);
			Assert.Empty(GrassPositions());

			ChangeEnvironment(Environments.kFarm);
			Assert.Equal(grass.Count, GrassPositions().Count);
			// Each grass must lie within 0.01 of one the farm had before the switch.
			Assert.All(GrassPositions(), position => Assert.Contains(grass, farm => (farm - position).magnitude < 0.01f));
		}
	}

	private static void ChangeEnvironment(Environments environment)
	{
		GlobalGameObjects.EnvironmentsManager.SetEnvironment(environment);
		// The 300 frames give the switch time to finish before the current environment is checked.
		EngineLoop.RunFrames(300);
		Assert.Equal(environment, GlobalGameObjects.EnvironmentsManager.CurrentEnvironment);
	}

	private static List<Vector3> GrassPositions()
	{
		List<Vector3> positions = new List<Vector3>();
		foreach (GameObject grass in ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass))
		{
			positions.Add(grass.transform.position);
		}
		return positions;
	}
}
