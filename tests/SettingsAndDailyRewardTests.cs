/*
 * Component tests that run without a GameSession. One saves and reloads the music volume through
 * the save-game serializer, and the other moves the daily-reward streak forward.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SettingsAndDailyRewardTests
{
	[Fact]
	public void MusicVolumeComesBackFromTheSaveGame()
	{
		GameObject managers = new GameObject("SettingsTestManagers");
		managers.AddComponent<GlobalManager>();
		GameObject configObject = new GameObject("Config");
		configObject.transform.parent = managers.transform;
		configObject.AddComponent<SaveGameObjectManager>();
		configObject.AddComponent<Config>();
		// A fresh Guid in the name keeps each run's file apart.
		string path = Path.Combine(Path.GetTempPath(), "settings_" + Guid.NewGuid().ToString("N") + ".xml");

		Config.musicVolume = 0.25f;
		SaveGameManager.CreateSaveFile(new SaveGameSerializer(), path, new Type[] { typeof(SaveGameObjectManager) }, false, typeof(SaveGameValue));
		// The volume changes after saving, so only the load can bring 0.25 back.
		Config.musicVolume = 1f;
		new SaveGameDeserializer().LoadGame(path);

		Assert.Equal(0.25f, Config.musicVolume);
		// Destroying the parent object takes the Config child with it.
		UnityEngine.Object.DestroyImmediate(managers);
	}

	[Fact]
	public void ClaimOnTheDayAfterTheLastOneExtendsTheStreak()
	{
		DailyRewardManager manager = new GameObject("DailyRewardManager").AddComponent<DailyRewardManager>();
		manager.ConsecutiveDays = 2;
		// The last reward was yesterday with a streak of 2, so the update gives 3 and makes today
		// the last reward day.
		manager.LastRewardDay = DateTime.Today.AddDays(-1);

		manager.UpdateConsecutiveDays();

		Assert.Equal(3, manager.ConsecutiveDays);
		Assert.Equal(DateTime.Today, manager.LastRewardDay);
	}
}
