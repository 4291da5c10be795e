/*
 * Base for objects that soak up rain. HitByRain adds up to maxRainAmount and returns the amount
 * actually absorbed, and ReduceRainAmount dries the object at rainLostPerSecond. The drenched flag
 * has a gap between its thresholds: it is set, calling OnDrench, above half of the maximum, and
 * cleared only at or below a quarter.
 */
using UnityEngine;

[AddComponentMenu("")]
public abstract class RainTarget : MonoBehaviour
{
	[HideInInspector]
	public float rainAmount = 0;
	[HideInInspector]
	public float maxRainAmount = 100.0f;
	[HideInInspector]
	public float rainLostPerSecond = 20.0f;

    [HideInInspector]
    public bool isDrenched = false;

	/// <summary>
	/// Hits the by rain. Return value is the actually added rain amount
	/// </summary>
	/// <returns>The by rain.</returns>
	/// <param name="amount">Amount.</param>
	public virtual float HitByRain(float amount)
	{
		float oldValue = rainAmount;
		if (rainAmount < maxRainAmount)
		{
			rainAmount += amount;

            if (!isDrenched && rainAmount > maxRainAmount * 0.5f)
            {
                isDrenched = true;
                OnDrench();
            }

			if (rainAmount > maxRainAmount)
			{
				OnMaxRainAmountReached();
				rainAmount = maxRainAmount;
			}
		}

		// At 90 of 100, a hit of 20 reaches 110, fires OnMaxRainAmountReached, clamps to 100 and
		// returns 10; an object already full returns 0.
		return rainAmount - oldValue;
	}

	public abstract void OnMaxRainAmountReached();
    public abstract void OnDrench();

	protected virtual void ReduceRainAmount(float dt)
	{
		if (rainAmount > 0)
		{
			rainAmount -= dt * rainLostPerSecond;
            
            if (isDrenched && rainAmount <= maxRainAmount * 0.25f)
            {
                isDrenched = false;
            }

			if (rainAmount < 0)
			{
				rainAmount = 0;
			}
		}
	}
}
