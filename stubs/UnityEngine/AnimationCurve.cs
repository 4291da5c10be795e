// Stand-in for the Unity engine's AnimationCurve: keys joined by cubic Hermite segments, held at the
// first and last key's value outside their times.
using System;

namespace UnityEngine
{
	public class AnimationCurve
	{
		Keyframe[] mKeys = new Keyframe[0];

		// Kept sorted by time.
		public Keyframe[] keys
		{
			get { return (Keyframe[])mKeys.Clone(); }
			set
			{
				mKeys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(mKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			if (mKeys.Length == 0)
				return 0f;
			if (time <= mKeys[0].time)
				return mKeys[0].value;
			Keyframe last = mKeys[mKeys.Length - 1];
			if (time >= last.time)
				return last.value;

			int i = 1;
			while (mKeys[i].time < time)
				i++;
			Keyframe k0 = mKeys[i - 1];
			Keyframe k1 = mKeys[i];
			// An infinite tangent makes a step: the value holds until the next key.
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;

			float dt = k1.time - k0.time;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value
				+ (s3 - 2f * s2 + s) * k0.outTangent * dt
				+ (-2f * s3 + 3f * s2) * k1.value
				+ (s3 - s2) * k1.inTangent * dt;
		}
	}
}
