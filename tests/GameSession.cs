using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// The game started as the host starts it, with its own save folder, and run through its splash
// scene until loaded (unless told to stop at the splash); disposing it leaves an empty scene and
// pool for the next test.
public sealed class GameSession : IDisposable
{
	public readonly string folder = Path.Combine(Path.GetTempPath(), "GameSession-" + Guid.NewGuid().ToString("N"));

	public GameSession(bool untilLoaded = true)
	{
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", folder);
		// Every test plays the same game: the sheep's random choices repeat from run to run.
		UnityEngine.Random.InitState(1);
		Scenes.Start();
		for (int i = 0; untilLoaded && i < 1200 && (GlobalGameObjects.SaveGameManager == null || !GlobalGameObjects.SaveGameManager.FinishedLoading()); i++)
		{
			EngineLoop.RunFrame();
		}
	}

	// Into the game from the first start: the consent popup answered (ButtonYes or ButtonNo), the
	// play button pressed and the day's reward put away.
	public void Play(string answer)
	{
		EngineLoop.RunFrames(100);
		Tap(answer);
		EngineLoop.RunFrames(100);
		Tap("PlayButton");
		EngineLoop.RunFrames(150);
		PopupQueue.CloseCurrentPopup();
		EngineLoop.RunFrames(30);
	}

	// The game starts again from its loading scene, as SaveGameManager.LoadCustomSaveGame does,
	// and loads what it saved.
	public void Restart()
	{
		Application.LoadLevel("LoadingScene");
		EngineLoop.RunFrame();
		for (int i = 0; i < 1200 && !GlobalGameObjects.SaveGameManager.FinishedLoading(); i++)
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

	// A finger taps the middle of the named object's collider, where the player sees it.
	public void Tap(string name)
	{
		Collider collider = GameObject.Find(name).GetComponent<Collider>();
		Camera camera = collider.gameObject.layer == LayerMask.NameToLayer("UI") ? GlobalGameObjects.UICamera : Camera.main;
		Tap(camera.WorldToScreenPoint(collider.bounds.center));
	}

	public void Dispose()
	{
		EngineLoop.SendApplicationPause(false);
		EngineLoop.RegisterLevel("GameSessionEmpty", () => { });
		Application.LoadLevel("GameSessionEmpty");
		EngineLoop.RunFrame();
		ObjectPool.GetInstance().Reset();
		// The pads and their cursors are made anew, as in a new process: their cursors went with
		// the scene.
		typeof(GamePadController).GetField("sIsInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		GamePadController.GetActiveGamePads().Clear();
		// Time runs again, as in a new process: the menu or a popup left open had stopped it.
		while (TimeScaleHandler.IsPaused())
		{
			TimeScaleHandler.RequestStart();
		}
		// The banner is hidden again, as in a new process, which starts in the main menu.
		Config.HideAds(true);
		// The splash's services forget its MoreGames, as in a new process: each splash left would
		// answer the next splash's checks and run its logos and loading once more.
		foreach (object service in new object[] { galrerel.MoreGamesManager.Instance, galrerel.ExpansionFileManager.Instance })
		{
			((System.Collections.IList)service.GetType().BaseType.GetField("mDelegates", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service)).Clear();
		}
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", null);
		Directory.Delete(folder, true);
	}
}
