/*
 * Drinking state that plays the water-bucket animation instead.
 */
using UnityEngine;

public class StateDrinkFromWaterbucket : StateDrinking {

	protected override AnimationData GetAnimation ()
	{
		return Animations.FullWaterBucket;
	}
}
