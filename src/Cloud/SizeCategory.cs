using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// Negative entries are plain values outside the bitmask. In two's complement -99 has bit 1
	/// set, so a kSmall bit test would wrongly match it.
	/// </summary>
	public enum SizeCategory
	{
		kAdditionalSmallRainClouds = -99,
		kAdditionalBigRainClouds = -98,
		kThunderBottomPart = -97,


		// bitmask values

		kNone = 0,
		kSmall = 1,
		kMedium = 1<<1,
		kBig = 1<<2,
		kLarge = 1<<3,
		kRain = 1<<4,
		kThunder = 1<<5,
	}

} // END of namespace Cloud
