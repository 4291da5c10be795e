// Stand-in for the Unity engine's Keyframe: one key of an AnimationCurve, with the slopes the curve
// has coming into it and going out of it.
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}
}
