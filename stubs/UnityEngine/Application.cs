// Stand-in for the Unity engine's Application: level loading through the levels the host registers
// (EngineLoop.RegisterLevel), quitting, and the player's folders. persistentDataPath is the folder
// named by the environment variable GAME_PERSISTENT_DATA_PATH, else "PersistentData" beside the
// build; it is created if missing.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\').Replace('\\', '/'); }
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
				}
				Directory.CreateDirectory(path);
				return path.TrimEnd('/', '\\').Replace('\\', '/');
			}
		}

		// The level replaces the scene at the start of the next frame.
		public static void LoadLevel(string name)
		{
			EngineLoop.QueueLevelLoad(name, false);
		}

		// The level is added to the scene at the start of the next frame; the operation is done then.
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return EngineLoop.QueueLevelLoad(levelName, true);
		}

		// Quits at the end of the frame, after OnApplicationQuit.
		public static void Quit()
		{
			EngineLoop.RequestQuit();
		}
	}
}
