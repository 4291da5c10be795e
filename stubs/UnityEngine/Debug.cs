// Stand-in for the Unity engine's Debug class: the log goes to standard output; the editor's
// drawing and pausing do nothing in a player.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// A player built for release.
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine(exception);
		}

		public static void Break()
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}
	}
}
