/*
 * Makes a puddle spawn one plant after a delay: 4 seconds while the small-puddle tutorial is
 * active, otherwise a random time between minTimeToSpawnObject and maxTimeToSpawnObject. A flower
 * is chosen with probability flowerSpawnProbability, but only after that tutorial is finished;
 * otherwise grass spawns. After spawning, the puddle blocks further spawns and shrinks its mesh.
 * Reset re-arms the timer.
 */
using UnityEngine;
using System.Collections;

public class PuddleController : MonoBehaviour, IResetable
{
	public float minTimeToSpawnObject;
	public float maxTimeToSpawnObject;
	public float flowerSpawnProbability;
	
	private WorldGenerator mWorldgen;
	
	private float tutorialTimeToSpawnObject = 4f;
	
	/// <summary>
	/// Cleared after the one spawn or by ForbidSpawn. It is checked only after the wait, so a spawn
	/// forbidden during the delay is skipped.
	/// </summary>
	private bool mCanSpawnObjects = true;
	
	private void Start()
	{
		if (TutorialSystem.GetInstance().IsTutorialActive<TutorialPuddlesSmall> ())
		{
			StartCoroutine (SpawnObjectInSeconds (tutorialTimeToSpawnObject));
		}
		else
		{
			// For example, min 10, max 20 and Random.value 0.5 give a 15-second delay.
			StartCoroutine (SpawnObjectInSeconds(minTimeToSpawnObject + (maxTimeToSpawnObject - minTimeToSpawnObject) * Random.value));
		}
		// Assigned after the coroutine starts, which is fine because the coroutine first waits
		// before SpawnObject uses it.
		mWorldgen = GlobalGameObjects.WorldGenerator;
	}
	
	private IEnumerator SpawnObjectInSeconds(float time)
	{
		yield return new WaitForSeconds(time);
		if (mCanSpawnObjects)
		{
			SpawnObject();
		}
	}
	
	private void SpawnObject()
	{
		if (Random.value < flowerSpawnProbability && TutorialSystem.GetInstance().IsTutorialFinished<TutorialPuddlesSmall>())
		{
			SpawnFlower();
		}
		else
		{
			SpawnGrass();
		}
		mCanSpawnObjects = false;
		
		GetComponent<PuddleMeshGenerator>().Shrink();
	}
	
	private void SpawnGrass()
	{
		// Spawning grass finishes the tutorial, so later puddles can choose flowers.
		TutorialSystem.GetInstance().FinishTutorial<TutorialPuddlesSmall> ();
		Vector3 position = transform.position;
		// Places the plant at the ground height under the puddle.
		position.y = mWorldgen.GetGroundHeight(transform.position);
		// Challenge progress counts only when the world generator actually returned a spawned
		// object.
		if (mWorldgen.SpawnGrass(position, false) != null)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeGrowGrass>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_PLANT);
		}
	}
	
	private void SpawnFlower()
	{
		Vector3 position = transform.position;
		position.y = mWorldgen.GetGroundHeight(transform.position);
		if (mWorldgen.SpawnFlower(position, false) != null)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeGrowFlowers> (1, true, ItemEnum.PlaceHolder, transform.position + new Vector3 (0, 1, 0));
		}
	}
	
	public void ForbidSpawn()
	{
		mCanSpawnObjects = false;
	}
	
	public void Reset()
	{
		mCanSpawnObjects = true;
		// Stops any pending timer before starting a new one, so only one spawn countdown runs.
		StopAllCoroutines();
		
		if (TutorialSystem.GetInstance().IsTutorialActive<TutorialPuddlesSmall> ())
		{
			StartCoroutine (SpawnObjectInSeconds (tutorialTimeToSpawnObject));
		}
		else
		{
			StartCoroutine (SpawnObjectInSeconds(minTimeToSpawnObject + (maxTimeToSpawnObject - minTimeToSpawnObject) * Random.value));
		}
	}
}
