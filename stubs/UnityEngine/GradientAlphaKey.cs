// Stand-in for the Unity engine's GradientAlphaKey: an alpha of a Gradient at a time, 0..1.
namespace UnityEngine
{
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}
}
