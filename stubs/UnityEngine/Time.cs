// Stand-in for the Unity engine's Time: the clock of the frame loop (EngineLoop). Every frame lasts
// the same time, so runs are repeatable; realtimeSinceStartup follows that clock too.
namespace UnityEngine
{
	public static class Time
	{
		static float sTime;
		static float sDeltaTime;
		static float sRealtime;
		static int sFrameCount;
		static float sTimeScale = 1f;
		static float sMaximumDeltaTime = 1f / 3f;
		internal static float sLevelStartTime;
		internal static bool sInFixedStep;

		internal static void BeginFrame(float frameTime)
		{
			sFrameCount++;
			sRealtime += frameTime;
			sDeltaTime = System.Math.Min(frameTime, sMaximumDeltaTime) * sTimeScale;
			sTime += sDeltaTime;
		}

		public static float time
		{
			get { return sTime; }
		}

		// Inside FixedUpdate, the fixed step.
		public static float deltaTime
		{
			get { return sInFixedStep ? EngineLoop.kFixedTime : sDeltaTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return sRealtime; }
		}

		public static int frameCount
		{
			get { return sFrameCount; }
		}

		public static float timeScale
		{
			get { return sTimeScale; }
			set { sTimeScale = value; }
		}

		public static float maximumDeltaTime
		{
			get { return sMaximumDeltaTime; }
			set { sMaximumDeltaTime = value; }
		}

		public static float timeSinceLevelLoad
		{
			get { return sTime - sLevelStartTime; }
		}
	}
}
