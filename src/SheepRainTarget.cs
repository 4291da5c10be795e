/*
 * Shows a rain particle effect on a sheep once it is drenched, keeps it above the sheep, ties its
 * emission to the stored rain amount and lowers the sheep's heat while it exists. Update drains
 * rain each frame and removes the effect after drenching ends and its last particles die.
 */
using UnityEngine;

public class SheepRainTarget : RainTarget, IPoolable
{
	public GameObject rainPrefab;

	private FlockSheep mFlockSheep;

	private GameObject mRainObject;

	private ParticleSystem mParticleSystem;

	public Vector3 particleScale = Vector3.one;

	public float amountFactor = 1f;

	public override void OnMaxRainAmountReached()
	{
	}

	private void Start()
	{
		mFlockSheep = GetComponent<FlockSheep>();
		// These base-class values set the cap and drain rate that Update and the emission formula
		// work against.
		maxRainAmount = 100f;
		rainLostPerSecond = 5f;
	}

	private void OnDestroy()
	{
		if (mRainObject != null)
		{
			Object.Destroy(mRainObject);
		}
	}

	public override void OnDrench()
	{
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDrenchSheep>(1, true, ItemEnum.PlaceHolder, base.transform.position + Checkmark.OFFSET_SHEEP);
		if (rainPrefab != null)
		{
			// Only one rain object exists per sheep; repeat drenches just report challenge
			// progress again.
			if (mRainObject == null)
			{
				mRainObject = (GameObject)Object.Instantiate(rainPrefab, base.transform.position + Vector3.up / 3f, Quaternion.Euler(90f, 0f, 0f));
				mRainObject.transform.parent = GameObject.Find("sheep").transform;
				mRainObject.transform.localScale = particleScale;
				if (mRainObject != null)
				{
					mParticleSystem = mRainObject.GetComponent<ParticleSystem>();
				}
			}
		}
		else
		{
			this.Log(true, "Rain prefab is missing!");
		}
	}

	private void Update()
	{
		if (rainAmount > 0f)
		{
			ReduceRainAmount(Time.deltaTime);
		}
		if (mRainObject != null)
		{
			mRainObject.transform.position = base.transform.position + Vector3.up / 3f;
			FlockSheep flockSheep = mFlockSheep;
			// Heat falls 3 per second while rain shows, e.g. 0.3 over a 0.1 s frame.
			flockSheep.heat.value -= 3f * Time.deltaTime;
		}
		if (!(mParticleSystem != null))
		{
			return;
		}
		// The effect outlives drenching until all particles expire, then every reference is
		// cleared so the next OnDrench builds a new one.
		if (!isDrenched && mParticleSystem.particleCount == 0)
		{
			Object.Destroy(mRainObject);
			mRainObject = null;
			mParticleSystem = null;
		}
		else
		{
			// At rain 75 and amountFactor 1 the rate is 50; at 25 or less it is 0.
			mParticleSystem.emissionRate = Mathf.Max(0f, (rainAmount - 25f) * amountFactor);
			// Speed times lifetime equals 1.2 times the sheep's y, e.g. y 2 and lifetime 1 give
			// speed 2.4.
			mParticleSystem.startSpeed = base.transform.position.y * 1.2f / mParticleSystem.startLifetime;
		}
	}

	public void OnActivated()
	{
	}

	public void OnDeactivated()
	{
		if (mRainObject != null)
		{
			Object.Destroy(mRainObject);
		}
	}

	public void OnCreated()
	{
	}

	public int GetPoolPriority()
	{
		return 1;
	}
}
