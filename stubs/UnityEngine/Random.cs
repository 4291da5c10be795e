// Stand-in for the Unity engine's Random: the engine's shared random numbers, drawn here from one
// System.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random mRandom = new System.Random();

		// Draws the numbers that follow from the seed, so a run can be repeated.
		public static void InitState(int seed)
		{
			mRandom = new System.Random(seed);
		}

		// 0..1, both ends included.
		public static float value
		{
			get { return (float)(mRandom.Next() / (double)int.MaxValue); }
		}

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min up to max, max excluded; min when they are equal. With max below min the result lies in
		// max + 1..min.
		public static int Range(int min, int max)
		{
			if (min < max)
				return mRandom.Next(min, max);
			if (min > max)
				return min - mRandom.Next(min - max);
			return min;
		}
	}
}
