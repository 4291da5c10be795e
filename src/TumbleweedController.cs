/*
 * Keeps eight pooled tumbleweeds and, on a random timer that gets shorter with stronger wind,
 * activates one at the upwind edge of the world. Each frame, Update turns the cloud wind force
 * into the push and speed cap that every Tumbleweed reads from this controller. Initialze must run
 * first; at game start it waits for the save game to load before filling the slots.
 */
using Cloud;
using System;
using System.Collections.Generic;
using UnityEngine;


public class TumbleweedController : EnvironmentSpecificObject {
	const int MAX_AMOUNT_TUMBLEWEEDS = 8;
	private WorldConstraints mConstraints;

	public float minSpeed {get;private set;}
	public float maxSpeed {get;private set;}
	public float movementFactor {get;private set;}
	private CloudMaster mMaster;
	private GameObject[] tumbleweeds;

	public float spawnTimer;

	private float minSpeedFactor = 1.25f;
	private float maxSpeedFactor = 1.75f;

	public override void OnChanged() {
		// A countdown starting at MaxValue never reaches zero, so no further spawns happen.
		spawnTimer = float.MaxValue;
		for (int i = 0; tumbleweeds != null && i < tumbleweeds.Length; i++) {
			if (tumbleweeds[i] != null) {
				var savegameObject = tumbleweeds[i].GetComponent<SaveGameObjectPool>();
				if (savegameObject != null && savegameObject.type != ObjectPool.ObjectType.kNone) {
					bool isActive = gameObject.activeSelf;
					ObjectPool.GetInstance().PoolObject(tumbleweeds[i], savegameObject.type, 0, isActive);
				}
			}
		}
	}


	public override void Initialze(bool isGameStart) {
		mConstraints = GlobalGameObjects.WorldConstraints;
		mMaster = GlobalGameObjects.CloudMaster;
		minSpeed = minSpeedFactor / 30f;
		spawnTimer = 5;

		if (GlobalGameObjects.SaveGameManager != null && isGameStart) {
			// Deferred so that tumbleweeds restored from the save are already in the pasture when
			// OnLoaded collects them.
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += OnLoaded;
		} else {
			OnLoaded();
		}
	}

	private void OnLoaded() {
		List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTumbleweed);

		tumbleweeds = new GameObject[MAX_AMOUNT_TUMBLEWEEDS];
		for (int i = 0; i < tumbleweeds.Length; i++) {
            // Saved tumbleweeds fill the first slots, and new pool objects, parked far away and
            // inactive, fill the rest; with three saved, slots 3 to 7 are new.
            if (i < objects.Count)
            {
				tumbleweeds[i] = objects[i];
				tumbleweeds[i].GetComponent<Tumbleweed>().mController = this;
			} else {
				var tumble = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTumbleweed, 0, position: Vector3.one*1000);
				tumble.GetComponent<Tumbleweed>().mController = this;
				tumble.SetActive(false);
				tumbleweeds[i] = tumble;
			}
		}
	}

	void Update () {
		spawnTimer -= Time.deltaTime;
		float mul = mMaster.windForce < 0 ? -1 : 1;
		// The sign follows the wind and the size is capped at 1.75, so a windForce of -2 gives 3 ×
		// -1 × 1.75 = -5.25.
		movementFactor = 3 * mul * Mathf.Min(Mathf.Abs(mMaster.windForce), maxSpeedFactor);
		// Lerp clamps t, so wind below 1.25 gives 1.25 and wind above 1.75 gives 1.75; a windForce
		// of 1.5 gives t = 0.5 and a maxSpeed of 1.5.
		maxSpeed = Mathf.Lerp( minSpeedFactor, maxSpeedFactor, (Mathf.Abs(Mathf.Min(mMaster.windForce, maxSpeedFactor)) - minSpeedFactor) / (maxSpeedFactor- minSpeedFactor));
		minSpeed *= mul;

		if (spawnTimer <= 0) {
			SetTimer();
			SpawnTumbleweed();
		}
	}

	public void SetTimer() {
		float windFactor = Mathf.Clamp(Mathf.Abs(GlobalGameObjects.CloudMaster.windForce), 1f, 5f);
		// A windForce of 2.3 rounds up to 3, giving 5 to 25 seconds; calm wind gives 15 to 75
		// seconds.
		spawnTimer = UnityEngine.Random.Range(15f, 75f) / Mathf.Ceil(windFactor);
	}

	public void SpawnTumbleweed() {
		
		if (tumbleweeds == null || tumbleweeds.Length == 0) {
			Debug.LogWarning("Tumbleweed array not initialized.");
			return;
		}

		// Only the first inactive slot is used; if all eight are active, nothing spawns.
		for (int i = 0; i < tumbleweeds.Length; i++) {
			if (tumbleweeds[i] != null) {
				if (!tumbleweeds[i].activeSelf) {
					GameObject tumble = tumbleweeds[i];
					float offset = 7;
					if (mMaster.windForce > 0) { 
						tumble.transform.position = new Vector3(mConstraints.worldMin.x - offset, 0, UnityEngine.Random.Range(mConstraints.worldMin.y, mConstraints.worldMax.y));
					} else {
						tumble.transform.position = new Vector3(mConstraints.worldMax.x + offset, 0, UnityEngine.Random.Range(mConstraints.worldMin.y, mConstraints.worldMax.y));
					}
					tumble.SetActive(true);
					return;
				}
			} else {
				Debug.LogWarning("Tumbleweed " + i + " is null.");
			}
		}
	}
}
