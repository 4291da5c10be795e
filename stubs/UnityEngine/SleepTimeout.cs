// Stand-in for the Unity engine's SleepTimeout: values for Screen.sleepTimeout.
namespace UnityEngine
{
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
