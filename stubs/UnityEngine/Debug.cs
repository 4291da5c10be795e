// Stand-in for the Unity engine's Debug class: the log goes to standard output.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}
	}
}
