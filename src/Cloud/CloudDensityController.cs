/*
 * Keeps the total cloud amount topped up to a target by spawning pooled clouds at random depths.
 * Initial clouds spawn once the save game finishes loading, or at once without a save manager.
 * After that, Update spawns one cloud at a time in the Game state, at least MIN_SPAWN_INTERVAL
 * seconds apart after a success. mAmountOfClouds counts size units through ChangeCloudSize, and
 * each spawn's size is capped by the amount still missing.
 */
using System;
using UnityEngine;

namespace Cloud
{
	[AddComponentMenu("CloudsAndSheep/Clouds/CloudDensityController")]
	public class CloudDensityController : MonoBehaviour, ISavegameSerializeable
	{
		public static int DEFAULT_CLOUD_AMOUNT = 65;
		public static int INITIAL_CLOUD_AMOUNT = 12;
		public static float MIN_SPAWN_INTERVAL = 2.5f;

		[SerializeField]
		private int _cloudTargetAmount = INITIAL_CLOUD_AMOUNT;
		public float cloudSpawnInterval = 0.5f;

		[SaveGameValue]
		public int cloudTargetAmount
		{
			get { return _cloudTargetAmount;}
			set { _cloudTargetAmount = value;}
		}

		private float spawnTimer;
		public int mAmountOfClouds;

		private WorldConstraints mConstraints;
		private CloudMaster mCloudMaster;

		void Awake()
		{
			mConstraints = GlobalGameObjects.WorldConstraints;

			mCloudMaster = GetComponent<CloudMaster>();
			
			// A large timer keeps Update from spawning until SpawnInitialClouds sets it to 0.
			spawnTimer = 999f;

			if(GlobalGameObjects.SaveGameManager != null)
			{
				GlobalGameObjects.SaveGameManager.OnFinishedLoading += SpawnInitialClouds;
			}
			else
			{
				SpawnInitialClouds();
			}
		}

		void SpawnInitialClouds()
		{
			// Ends only when mAmountOfClouds reaches the target, which depends on ChangeCloudSize
			// being called as clouds are created.
			while(cloudTargetAmount > mAmountOfClouds)
				SpawnCloud(true);

			spawnTimer = 0;
		}

		private bool SpawnCloud(bool isLevelStart)
		{	
			int chosenSize = ChooseRandomCloudSize();
			
			int missingClouds = cloudTargetAmount - mAmountOfClouds;
			// Before the merge tutorial is done, a spawn adds at most 15 units. Example: target
			// 12, amount 0, a rolled 32 becomes 12.
			if(!TutorialSystem.GetInstance().IsTutorialFinished<TutorialMergeClouds>())
				missingClouds = Mathf.Min(missingClouds, 15);
			chosenSize = Mathf.Min(chosenSize, missingClouds);

			return CreateCloudWithSize(CalculateRandomStartLocation(isLevelStart, chosenSize), chosenSize) != null;
		}
		
		void Update () 
		{
			if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
			{
				if(spawnTimer > 0)
				{
					spawnTimer -= Time.deltaTime;
				}

				if(cloudTargetAmount > mAmountOfClouds && spawnTimer <= 0)
				{
					// On failure the timer stays at or below 0, so the spawn is retried next
					// frame.
					if(SpawnCloud(false))
						spawnTimer = MIN_SPAWN_INTERVAL;
				}
			}
		}

		private int ChooseRandomCloudSize()
		{	
			float random = UnityEngine.Random.value;
			
			// Scaling to at most 0.7 keeps the roll out of the rain, thunder and 32-unit bands
			// while the tutorial is unfinished.
			if(!TutorialSystem.GetInstance().IsTutorialFinished<TutorialMergeClouds>())
				random *= 0.7f;

			SizeCategory e1, e2;

			if(random < 0.15f)
			{
				e1 = SizeCategory.kSmall;
				e2 = SizeCategory.kMedium;
			}
			else if(random < 0.3f)
			{
				e1 = SizeCategory.kMedium;
				e2 = SizeCategory.kBig;
			}
			else if(random < 0.5f)
			{
				e1 = SizeCategory.kBig;
				e2 = SizeCategory.kLarge;
			}
			else if(random < 0.75f)
			{
				e1 = SizeCategory.kLarge;
				e2 = SizeCategory.kRain;
			}
			else if(random < 0.9f)
			{
				e1 = SizeCategory.kRain;
				e2 = SizeCategory.kThunder;
			}
			else
			{
				// spawn a bunch of clouds
				return 32;
			}

			// The integer Range excludes its upper bound, so the result runs from e1 to one below
			// e2.
			return UnityEngine.Random.Range((int)e1, (int)e2);
		}
		
		public GameObject CreateCloudWithSize(Vector3 location, int size)
		{
			// Sizes of 0 or less spawn nothing; SpawnCloud counts the null as a failed spawn.
			if(size <= 0)
				return null;

			ObjectPool objectPooling = ObjectPool.GetInstance();
			GameObject gameObject  = objectPooling.GetObject(ObjectPool.ObjectType.kCloudCloud, position:location);
			gameObject.GetComponent<CloudSizeController>().SetSize(size);
			gameObject.GetComponent<CloudData>().cloudId = mCloudMaster.CreateCloudId();
			return gameObject;
		}

		private Vector3 CalculateRandomStartLocation(bool isLevelStart, int cloudSize)
		{
			if(mConstraints == null)
				return Vector3.zero;

			// The world's y extent serves as the depth range.
			float z = UnityEngine.Random.Range(mConstraints.worldMin.y, mConstraints.worldMax.y);
			float leftBound = mCloudMaster.GetLeftBoundForDepth(z);
			float rightBound = mCloudMaster.GetRightBoundForDepth(z);

			Vector3 vector = Vector3.zero;
			
			float boundPadding = 5f;

			// Big mid-game clouds start 5 units beyond the edge the wind blows from.
			if(!isLevelStart && cloudSize >= 8)
			{
				// spawn big clouds 'from the other side'
				if(mCloudMaster.windForce > 0f)
				{
					vector.x = mConstraints.worldMin.x - boundPadding;
				}
				else
				{
					vector.x = mConstraints.worldMax.x + boundPadding;
				}

				// A position inside the left/right bounds for this depth is pushed to the nearer
				// bound; with bounds -10 and 10, x = 3 becomes 10.
				if(vector.x > leftBound && vector.x < rightBound)
					vector.x = vector.x < (rightBound+leftBound)*0.5f ? leftBound : rightBound;
			}
			else if(isLevelStart)
			{
				// spawn clouds over the entire level width
				vector.x = UnityEngine.Random.Range(mConstraints.worldMin.x, mConstraints.worldMax.x);
			}
			else
			{
				// spawn smaller clouds randomly
				vector.x = UnityEngine.Random.Range(mConstraints.worldMin.x - boundPadding, mConstraints.worldMax.x + boundPadding);
				if(vector.x > leftBound && vector.x < rightBound)
					vector.x = vector.x < (rightBound+leftBound)*0.5f ? leftBound : rightBound;
			}

			vector.z = z;
			vector.y = mConstraints.GetCloudLayerHeight(vector.z);

			return vector;
		}

		public void ChangeCloudSize(int sizeChange)
		{
			// Negative changes lower the count.
			mAmountOfClouds += sizeChange;
		}
		
		public void OnLoad (){}
	}
}
