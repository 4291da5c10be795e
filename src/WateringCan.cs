/*
 * Pooled watering-can effect that rains on objects within a radius, then drops a series of puddles
 * near a centre point. PlayAnimation stores the centre, range and puddle count as save values and
 * starts the main coroutine. That coroutine starts one rain pass, plays one puddle animation at a
 * time, and then returns the can to the pool. OnCreated and OnActivated must run first, because
 * they cache the animator, particles and save component used here. OnLoad replays the saved
 * values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WateringCan : MonoBehaviour, IPoolable, ISavegameSerializeable
{
	[SaveGameValue]
	public int mAmountOfPuddles { get; set; }
	[SaveGameValue]
	public float mRange { get; set; }
	[SaveGameValue]
	public Vector3 mPosition { get; set; }

	Animator mAnimator;
	ParticleSystem mParticleSystem;
	IEnumerator mCompleteCoroutine;
	IEnumerator mSingleCoroutine;
	SaveGameObjectPool mSaveGameObject;
	public void PlayAnimation(int amountOfPuddles, Vector3 position, float range)
	{
		mAmountOfPuddles = amountOfPuddles;
		mRange = range;
		mPosition = position;
		mCompleteCoroutine = PlayCompleteAnimation();
		StartCoroutine(mCompleteCoroutine);
	}

	IEnumerator PlayCompleteAnimation()
	{
		yield return null;
		StartCoroutine(RainOnTargets(0.25f));
		// The count drops before each animation, so the saved value holds only the puddles still
		// to come after the current one.
		while (mAmountOfPuddles > 0)
		{
			mAmountOfPuddles --;
			if (mAmountOfPuddles == 1)
			{
				mSaveGameObject.save = false;
			}
			mSingleCoroutine = PlaySingleAnimation();
			yield return StartCoroutine(mSingleCoroutine);
		}
		mCompleteCoroutine = null;
		ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kConsumableWateringCan, 0);
	}

	IEnumerator PlaySingleAnimation()
	{
		var targetPosition = Vector3.zero;
		// When no free spot is found, this puddle is skipped but still counted.
		if (FindTargetPosition(out targetPosition))
		{
			transform.position = targetPosition;
			Helper.PlaySoundWhenUnpaused(this, "ShopItemWateringCan", transform.position);
			mAnimator.SetTrigger("StartRain");
			mParticleSystem.Play();
			
			GameObject puddle = GlobalGameObjects.WorldGenerator.SpawnPuddle(transform.position);
			PuddleWaterController pwc = puddle.GetComponent < PuddleWaterController>();

			float duration = 2.75f;
			float timer = 0;
			// Over the 2.75 s loop, the puddle gets 100 per second only after the first 0.6875 s,
			// about 206 in total.
			while (timer < duration)
			{
				timer += Time.deltaTime;
				if (timer > duration * 0.25f)
				{
					pwc.HitByRain(100 * Time.deltaTime);
				}
				yield return null;
			}
			mParticleSystem.Stop();
			// Waits for the animator to leave the watering state before the short final pause.
			while (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("item_watering_can"))
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.25f);
			mSingleCoroutine = null;
		}
		else
		{
			mSingleCoroutine = null;
			yield break;
		}
	}

	bool FindTargetPosition(out Vector3 targetPosition)
	{
		int layerMask = LayerMask.GetMask("CollideWithSheep", "Items", "CollisionObject3D");
		// Makes up to 25 random tries. Each offset has a random direction and a length of up to
		// mRange, is clamped to the world, and is set to ground height. A spot is accepted when no
		// collider on the listed layers lies within 0.5 units, and the can is placed one unit
		// above it.
		for (int i = 25; i > 0; i --)
		{
			var randomPosition = new Vector3((Random.value - 0.5f), 0, (Random.value - 0.5f));
			randomPosition.Normalize();
			var position = mPosition + randomPosition * mRange * Random.value;
			position = GlobalGameObjects.WorldConstraints.ClampToBounds(position);
			position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
			if (!Physics.CheckSphere(position, 0.5f, layerMask))
			{
				targetPosition = position + Vector3.up;
				return true;
			}
		}
		targetPosition = Vector3.zero;
		return false;
	}

	IEnumerator RainOnTargets(float delay)
	{
		yield return new WaitForSeconds(delay);

		int layerMask = LayerMask.GetMask("CollideWithSheep", "Items");
		Collider[] hits = Physics.OverlapSphere(mPosition, mRange, layerMask);
		for (int i = 0; i < hits.Length; i++)
		{
			RainTarget target = hits[i].GetComponent<RainTarget>();
			if (target != null)
			{
				float dist = Mathf.Min(Vector3.Distance(mPosition, target.transform.position), mRange);
				// Rain falls off linearly with distance. With range 4, a distance of 1 gives 75;
				// the centre gets 100 and the edge 0.
				float value = 100 * (1 - dist / mRange);
				target.HitByRain(value);
			}
		}
	}

	#region IPoolable
	public void OnActivated()
	{
		mPosition = Vector3.zero;
		mAmountOfPuddles = 0;
		mRange = 0;
		if (mSaveGameObject == null)
		{
			mSaveGameObject = GetComponent<SaveGameObjectPool>();
		}
	}

	/// <summary>
	/// Stops both coroutines and resets the animator and particles, so a pooled can stops playing.
	/// </summary>
	public void OnDeactivated()
	{
		mAnimator.Play("item_watering_can_default");
		mParticleSystem.Stop();
		if (mSingleCoroutine != null)
		{
			StopCoroutine(mSingleCoroutine);
			mSingleCoroutine = null;
		}
		if (mCompleteCoroutine != null)
		{
			StopCoroutine(mCompleteCoroutine);
			mCompleteCoroutine = null;
		}
	}

	public void OnCreated()
	{
		mAnimator = GetComponentInChildren<Animator>();
		mParticleSystem = GetComponentInChildren<ParticleSystem>();
	}

	public int GetPoolPriority()
	{
		return 1;
	}
	#endregion

    #region ISavegameSerializeable implementation

    public void OnLoad()
	{
		Debug.Log("WATERING CAN" + mPosition + " | " + mAmountOfPuddles);
		PlayAnimation(mAmountOfPuddles, mPosition, mRange);
	}

	#endregion
}
