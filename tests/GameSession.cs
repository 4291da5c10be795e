using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// The game started as the host starts it, with its own save folder; disposing it leaves an empty
// scene and pool for the next test.
public sealed class GameSession : IDisposable
{
	public readonly string folder = Path.Combine(Path.GetTempPath(), "GameSession-" + Guid.NewGuid().ToString("N"));

	public GameSession()
	{
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", folder);
		Scenes.Start();
		for (int i = 0; i < 1200 && (GlobalGameObjects.SaveGameManager == null || !GlobalGameObjects.SaveGameManager.FinishedLoading()); i++)
		{
			EngineLoop.RunFrame();
		}
	}

	// A finger taps the screen point, as the host's tap command does.
	public void Tap(Vector2 point)
	{
		Input.BeginTouch(0, point);
		EngineLoop.RunFrame();
		Input.EndTouch(0);
		EngineLoop.RunFrame();
	}

	// A first start played onto the pasture: the analytics question answered, Play tapped on the
	// main menu and the daily reward taken.
	public void Play()
	{
		Press("ButtonYes");
		EngineLoop.RunFrames(60);
		Press("PlayButton");
		EngineLoop.RunFrames(60);
		Press("ButtonYes");
		EngineLoop.RunFrames(60);
	}

	// A finger taps the named object where the host's look lists it, once it has been on the
	// screen for a second (a popup slides in first), waiting up to 20 seconds for it.
	public void Press(string name)
	{
		int shown = 0;
		for (int frame = 0; frame < 600 && shown < 30; frame++)
		{
			shown = Find(name) != null ? shown + 1 : 0;
			EngineLoop.RunFrame();
		}
		Vector2? point = Find(name);
		if (point == null)
		{
			throw new InvalidOperationException(name + " is not on the screen");
		}
		Tap(point.Value);
	}

	static Vector2? Find(string name)
	{
		foreach (string line in Scenes.Look().Split('\n'))
		{
			if (line.StartsWith(name + " at "))
			{
				string[] point = line.Substring(name.Length + 4).Split(' ');
				return new Vector2(float.Parse(point[0], CultureInfo.InvariantCulture), float.Parse(point[1], CultureInfo.InvariantCulture));
			}
		}
		return null;
	}

	public void Dispose()
	{
		EngineLoop.SendApplicationPause(false);
		EngineLoop.RegisterLevel("GameSessionEmpty", () => { });
		Application.LoadLevel("GameSessionEmpty");
		EngineLoop.RunFrame();
		ObjectPool.GetInstance().Reset();
		// Time runs again for the next game, as in a new process: the menu or a popup of this one
		// may have stopped it.
		while (TimeScaleHandler.IsPaused())
		{
			TimeScaleHandler.RequestStart();
		}
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", null);
		Directory.Delete(folder, true);
	}
}
