// Stand-in for the Unity engine's Gradient: colour keys and alpha keys over 0..1, each blended
// linearly between neighbouring keys and held beyond the first and last. A new gradient is opaque
// white.
using System;

namespace UnityEngine
{
	public class Gradient
	{
		GradientColorKey[] mColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] mAlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		// Kept sorted by time.
		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])mColorKeys.Clone(); }
			set
			{
				mColorKeys = (GradientColorKey[])value.Clone();
				Array.Sort(mColorKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public Color Evaluate(float time)
		{
			Color color = Color.white;
			if (mColorKeys.Length > 0)
			{
				int i = 0;
				while (i < mColorKeys.Length && mColorKeys[i].time < time)
					i++;
				if (i == 0)
					color = mColorKeys[0].color;
				else if (i == mColorKeys.Length)
					color = mColorKeys[i - 1].color;
				else
				{
					GradientColorKey k0 = mColorKeys[i - 1];
					GradientColorKey k1 = mColorKeys[i];
					color = Color.Lerp(k0.color, k1.color, (time - k0.time) / (k1.time - k0.time));
				}
			}

			float alpha = 1f;
			if (mAlphaKeys.Length > 0)
			{
				int i = 0;
				while (i < mAlphaKeys.Length && mAlphaKeys[i].time < time)
					i++;
				if (i == 0)
					alpha = mAlphaKeys[0].alpha;
				else if (i == mAlphaKeys.Length)
					alpha = mAlphaKeys[i - 1].alpha;
				else
				{
					GradientAlphaKey k0 = mAlphaKeys[i - 1];
					GradientAlphaKey k1 = mAlphaKeys[i];
					alpha = Mathf.Lerp(k0.alpha, k1.alpha, (time - k0.time) / (k1.time - k0.time));
				}
			}

			color.a = alpha;
			return color;
		}
	}
}
