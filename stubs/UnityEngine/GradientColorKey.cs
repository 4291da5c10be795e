// Stand-in for the Unity engine's GradientColorKey: a colour of a Gradient at a time, 0..1.
namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}
}
