/*
 * Models a puddle's water as the RainTarget rainAmount and mirrors it into
 * Consumable.consumeValue, scaled from 0..maxRainAmount to 0..maxConsumeValue. Water drains over
 * time in small ticks and, when rain hits, rises smoothly over the rain interval. Pool callbacks
 * set maxRainAmount to 200 and disable rain loss, then start the drain with a random starting
 * amount. Saved properties hold the loss rate and the rain amount.
 */
using UnityEngine;
using System.Collections;

public class PuddleWaterController : RainTarget, IPoolable, ISavegameSerializeable
{
	private Consumable mConsumable;
	
	private static float SECONDS_PER_MINUTE = 60;
	
	public float scaleInterval;
	
	private float _consumeValueLossPerMinute = 1f;
	
	[SaveGameValue]
	public float consumeValueLossPerMinute
	{
		get
		{
			return _consumeValueLossPerMinute;
		}
		set
		{
			_consumeValueLossPerMinute = value;
		}
	}
	
	[SaveGameValue]
	public float saveRainAmount
	{
		get
		{
			return rainAmount;
		}
		set
		{
			rainAmount = value;
		}
	}

	/// <summary>
	/// The getter returns a new random value in [minStartWater, maxStartWater] on every read; the
	/// setter writes rainAmount directly.
	/// </summary>
	[DefaultSaveGameValue]
	public float startRainAmount
	{
		get
		{
			return Random.Range(minStartWater, maxStartWater);
		}
		set
		{
			rainAmount = value;
		}
	}

	private bool mCanRemovePuddle;

	/// <summary>
	/// 600 updates per minute means HandleWaterLoss ticks every 0.1 seconds.
	/// </summary>
	private float mUpdatesPerMinute = 600f;
	public float minStartWater;
	
	public float maxStartWater;

	private float mStartRainAmount = -1;
	
	private IEnumerator SetWaterValue()
	{
		yield return new WaitForEndOfFrame ();
		mConsumable.consumeValue = rainAmount /  maxRainAmount * mConsumable.maxConsumeValue;
	}
	
	/// <summary>
	/// Each tick removes one six-hundredth of the per-minute loss; with a loss of 1 per minute,
	/// that is 1/600 per tick. While removal is disabled, draining stops once waterValue is at or
	/// below loss/60*2, which is about 0.033 for a loss of 1.
	/// </summary>
	private IEnumerator HandleWaterLoss()
	{
		while (true)
		{
			yield return new WaitForSeconds (SECONDS_PER_MINUTE / mUpdatesPerMinute);
			if (mCanRemovePuddle || mConsumable.waterValue > consumeValueLossPerMinute / SECONDS_PER_MINUTE * 2)
			{
				mConsumable.consumeValue -= consumeValueLossPerMinute / mUpdatesPerMinute;
			}
		}
	}

	private Vector3 Vec3Lerp(Vector3 start, Vector3 target, float t)
	{
		Vector3 result = Vector3.zero;
		
		result.x = Mathf.Lerp(start.x, target.x, t);
		result.y = Mathf.Lerp(start.y, target.y, t);
		result.z = Mathf.Lerp(start.z, target.z, t);
		
		return result;
	}

	public void EnablePuddleRemoval()
	{
		mCanRemovePuddle = true;
	}

	public void DisablePuddleRemoval()
	{
		mCanRemovePuddle = false;
	}
	
	private void OnDisable()
	{
		StopAllCoroutines();
	}
	
	public override void OnMaxRainAmountReached()
	{

	}

	public PuddleWaterController ()
	{
	}

	/// <summary>
	/// Adds difference in per-frame shares of deltaTime/duration, so the total reaches about
	/// difference over duration seconds; the last frame may overshoot slightly. A duration of 0 or
	/// less adds everything at once.
	/// </summary>
	private IEnumerator InterpolateConsumeValue(float difference, float duration)
	{
		float timer = 0;
		while (timer < duration) 
		{
			timer += Time.deltaTime;
			mConsumable.consumeValue += difference * (Time.deltaTime/duration);
			yield return new WaitForEndOfFrame();
		}
		
		if (duration <= 0) 
		{
			mConsumable.consumeValue += difference;
		}
		
		yield return null;
	}
	
	public override float HitByRain(float amount)
	{
		float returnValue = base.HitByRain(amount);
		// Converts rain to the consumable scale. For example, amount 50 with maxRainAmount 200 and
		// maxConsumeValue 100 adds 25, spread over the rain interval.
		StartCoroutine(InterpolateConsumeValue(amount /  maxRainAmount * mConsumable.maxConsumeValue, Cloud.RainController.TIME_BETWEEN_RAIN_ON_TARGETS));
		return returnValue;
	}

	public void OnLoad()
	{
		if (mStartRainAmount > 0)
		{
			rainAmount = mStartRainAmount;
		}

		// The Consumable is fetched again here, then its value is synced with the loaded
		// rainAmount.
		mConsumable = GetComponent<Consumable>();
		mConsumable.consumeValue = rainAmount /  maxRainAmount * mConsumable.maxConsumeValue;;
	}

	#region poolable implementation

	public void OnCreated()
	{
		// Fixes the scale used by every rainAmount-to-consumeValue conversion and stops RainTarget
		// from losing rain over time.
		maxRainAmount = 200;
		rainLostPerSecond = 0;
		mConsumable = GetComponent<Consumable>();
	}

	public void OnActivated()
	{
		// A freshly activated puddle may drain completely.
		mCanRemovePuddle = true;
		StartCoroutine(HandleWaterLoss());

		StartCoroutine(SetWaterValue());

		// Picks a random starting amount; SetWaterValue repeats this sync after the end of the
		// frame.
		rainAmount = Random.Range(minStartWater, maxStartWater);
		mConsumable.consumeValue = rainAmount /  maxRainAmount * mConsumable.maxConsumeValue;;
	}
	
	public void OnDeactivated()
	{
	}
	
	public int GetPoolPriority()
	{
		return 1;
	}
	#endregion

	public override void OnDrench()
	{
		
	}
}
