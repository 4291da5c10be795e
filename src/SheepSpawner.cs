/*
 * Places the starting sheep at random free spots in the pasture and takes adult or baby sheep from
 * the object pool at ground height. On a fresh game the first spawn waits for the save manager's
 * finished-loading event when a manager exists, otherwise it runs at once. A game loaded from a
 * save spawns nothing here. KeepSheepAmount tops the flock up with babies at free spots.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepSpawner")]
public class SheepSpawner : MonoBehaviour
{
	protected FlockManager mFlockManager;

	public int numSheepOnStart = 1;

	private void Start()
	{
		mFlockManager = GlobalGameObjects.FlockManager;
		if (!SaveGameManager.loadedFromSavegame)
		{
			if (GlobalGameObjects.SaveGameManager != null)
			{
				GlobalGameObjects.SaveGameManager.OnFinishedLoading += SpawnSheepOnStart;
			}
			else
			{
				SpawnSheepOnStart();
			}
		}
	}

	private void SpawnSheepOnStart()
	{
		int spawned = 0;
		float radius = 0.8f;
		// Zero or less means half the flock limit, e.g. maxSheep 10 gives 5 sheep.
		int targetCount = ((numSheepOnStart > 0) ? numSheepOnStart : (mFlockManager.maxSheep / 2));
		// Random points are retried until enough are free; a point within 0.8 of a sheep or 3D
		// collision object is discarded, so a crowded pasture keeps this loop running.
		while (spawned < targetCount)
		{
			Vector3 randomPositionInPasture = GetRandomPositionInPasture();
			if (!Physics.CheckSphere(randomPositionInPasture, radius, LayerMask.GetMask("CollideWithSheep", "CollisionObject3D")))
			{
				spawned++;
				GameObject gameObject = SpawnSheep(randomPositionInPasture);
				FlockSheep flockSheep = gameObject.GetComponent<FlockSheep>();
				// Every starting sheep gets this name key and male gender; the voice is chosen
				// after the gender is set.
				flockSheep.Name = "T_NAME_MALE_07";
				flockSheep.gender = FlockSheep.SheepGender.Male;
				SheepSoundController component = gameObject.GetComponent<SheepSoundController>();
				// The two calls apply +0.0001 and then -0.0001 to the age under this name, a net
				// change of zero.
				GlobalGameObjects.StatisticsManager.UpdateSheepAge(flockSheep.Name, 0.0001f);
				GlobalGameObjects.StatisticsManager.UpdateSheepAge(flockSheep.Name, -0.0001f);
				component.SelectVoice();
			}
		}
	}

	private IEnumerator KeepSheepAmount()
	{
		yield return new WaitForSeconds(0.5f);
		while (true)
		{
			// One check per second after a half-second start; a blocked spot is retried after 0.05
			// s.
			float delay = 1f;
			if (mFlockManager.mSheeps.Count < mFlockManager.maxSheep)
			{
				float radius = 0.8f;
				Vector3 position = GetRandomPositionInPasture();
				Collider[] collider = Physics.OverlapSphere(position, radius, LayerMask.GetMask("CollideWithSheep", "CollisionObject3D"));
				if (collider.Length == 0)
				{
					SpawnBaby(position);
				}
				else
				{
					delay = 0.05f;
				}
			}
			yield return new WaitForSeconds(delay);
		}
	}

	private Vector3 GetRandomPositionInPasture()
	{
		// Keeps points 1 unit inside the world bounds; the bounds' y values give the z range, and
		// y stays 0 until the spawn methods apply ground height.
		float margin = 1f;
		return new Vector3(UnityEngine.Random.Range(GlobalGameObjects.WorldConstraints.worldMin.x + margin, GlobalGameObjects.WorldConstraints.worldMax.x - margin), 0f, UnityEngine.Random.Range(GlobalGameObjects.WorldConstraints.worldMin.y + margin, GlobalGameObjects.WorldConstraints.worldMax.y - margin));
	}

	public GameObject SpawnSheep(Vector3 position, bool spawnOnGround = true)
	{
		if (spawnOnGround)
		{
			WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
			float groundHeight = worldGenerator.GetGroundHeight(position);
			position.y = groundHeight;
		}
		GameObject @object = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepAdult, 0, false, true, position);
		// Removes the "(Clone)" part that instantiating a prefab adds to the name.
		@object.name = @object.name.Replace("(Clone)", string.Empty);
		return @object;
	}

	public GameObject SpawnBaby(Vector3 position)
	{
		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
		float groundHeight = worldGenerator.GetGroundHeight(position);
		position.y = groundHeight;
		GameObject @object = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepBaby, 0, false, true, position);
		@object.name = @object.name.Replace("(Clone)", string.Empty);
		return @object;
	}
}
