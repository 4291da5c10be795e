// Stand-in for the Unity engine's Screen: a fixed landscape screen of 1280 x 720
// pixels at 320 dots per inch (a 4.6 inch phone); the sleep timeout is kept.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}

		public static float dpi
		{
			get { return 320f; }
		}

		// -2: the system's own setting, the engine's start value.
		public static int sleepTimeout { get; set; } = -2;
	}
}
