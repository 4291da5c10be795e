// Stand-in for the Unity engine's Mathf: float maths in single precision, and a 2D gradient noise.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 1f / Deg2Rad;
		public const float Infinity = float.PositiveInfinity;
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		// The engine rounds halves to the even neighbour, as Math.Round does.
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

		// 1 for zero and positive values, -1 for negative ones.
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
				value = min;
			else if (value > max)
				value = max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
				value = min;
			else if (value > max)
				value = max;
			return value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		// t is clamped to 0..1.
		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		// Interpolates along the shorter way round the circle, in degrees.
		public static float LerpAngle(float a, float b, float t)
		{
			float delta = (b - a) - Floor((b - a) / 360f) * 360f;
			if (delta > 180f)
				delta -= 360f;
			return a + delta * Clamp01(t);
		}

		// Gradient noise on the integer lattice: each corner holds one of eight gradients picked by a
		// hash of its coordinates, blended with the quintic fade curve. The raw noise lies in -1..1
		// and is mapped to 0..1.
		public static float PerlinNoise(float x, float y)
		{
			int x0 = FloorToInt(x);
			int y0 = FloorToInt(y);
			float fx = x - x0;
			float fy = y - y0;
			float n00 = Corner(x0, y0, fx, fy);
			float n10 = Corner(x0 + 1, y0, fx - 1f, fy);
			float n01 = Corner(x0, y0 + 1, fx, fy - 1f);
			float n11 = Corner(x0 + 1, y0 + 1, fx - 1f, fy - 1f);
			float u = Fade(fx);
			float v = Fade(fy);
			float n0 = n00 + (n10 - n00) * u;
			float n1 = n01 + (n11 - n01) * u;
			return Clamp01(0.5f + 0.5f * (n0 + (n1 - n0) * v));
		}

		static float Fade(float t)
		{
			return t * t * t * (t * (t * 6f - 15f) + 10f);
		}

		static float Corner(int ix, int iy, float dx, float dy)
		{
			uint h = (uint)ix * 0x8da6b343u ^ (uint)iy * 0xd8163841u;
			h ^= h >> 13;
			h *= 0x5bd1e995u;
			h ^= h >> 15;
			switch (h & 7u)
			{
			case 0: return dx + dy;
			case 1: return -dx + dy;
			case 2: return dx - dy;
			case 3: return -dx - dy;
			case 4: return dx;
			case 5: return -dx;
			case 6: return dy;
			default: return -dy;
			}
		}
	}
}
