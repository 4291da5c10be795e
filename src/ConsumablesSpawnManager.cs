using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// this class spawns consumables near the sheep flock.
/// there are (will be) multiple types of available consumables.
///
/// when we add a new type of consumable it can be added in 2 ways.
/// 1: we add a new ConsumableSpawnData field, and then a spot in the array
///		in the update method, and in the start method we fill it out. here we will add the file to build world, assign spawn action etc.
/// 2: expensive. we have to access it from here, either by creating a list, or by hard coding each ones address.
///
/// these spawning "events" has a first-come first-serve approach, pretty much at this point.
/// </summary>
public class ConsumablesSpawnManager : MonoBehaviour
{

	public delegate GameObject SpawnAction( Vector3 obj , bool forcePlacement = false );

	/// <summary>
	/// sometimes we don't have the space to give all in update, this value will solve that by spawning all immediately, then set the value to 0.
	/// </summary>
	public int spawnAtStart;

	/// <summary>
	/// Serializable so the five fields can be edited in the inspector.
	/// </summary>
	[System.Serializable]
	public class ConsumableSpawnData
	{

		/// <summary>
		/// consumable methods
		/// </summary>
		public ConsumablesSpawnManager.SpawnAction spawnAction;
		/// <summary>
		/// type of consumable (must be specified).
		/// </summary>
		public ObjectPool.ObjectType objectType;
		/// <summary>
		/// IF it's -1 there is no limit, else there is limits. 
		/// </summary>
		public int maxObjects;

		/// <summary>
		/// distance to the border of world
		/// </summary>
		public float minDistnaceToBorder = .5f;
		/// <summary>
		/// min distance to the parent that spawns the consumable
		/// </summary>
		public float minDistanceToObject = .5f;

		/// <summary>
		/// how much time is needed between consumable spawns.
		/// </summary>
		public float minTimeBetweenSpawns = 30;

		/// <summary>
		/// 60 = 1 minute
		/// </summary>
		public float maxTimeBetweenSpawns = 60;

		/// <summary>
		/// if the while loop executes more than defined amount, there might be a problem thus it aborts after these tries.
		/// </summary>
		public int triesBeforeAbort = 5;

		public float timer;

		/// <summary>
		/// the timer is set to somewhere between the min and max, eg the actual time until next spawn is multiplied by min or max, 
		/// thus if min it will spawn sooner and faster and vice versa.
		/// </summary>
		public int minSheepForSpawnRate = 1;
		/// <summary>
		/// the timer is in this case divided by the maxSheepForSpawnRate and multiplied with sheepCount, the result determines if it has to spawn.
		/// </summary>
		public int maxSheepForSpawnRate = 10;
		
		
		public void copyValuesFrom( ConsumableSpawnData source )
		{
			minTimeBetweenSpawns = source.minTimeBetweenSpawns;
			maxTimeBetweenSpawns = source.maxTimeBetweenSpawns;
			triesBeforeAbort = source.triesBeforeAbort;
			minDistanceToObject = source.minDistanceToObject;
			minDistnaceToBorder = source.minDistnaceToBorder;
			timer = source.timer;
			minSheepForSpawnRate = source.minSheepForSpawnRate;
			maxSheepForSpawnRate = source.maxSheepForSpawnRate;
			spawnAction = source.spawnAction;
			objectType = source.objectType;
			maxObjects = source.maxObjects;
		}

	}
	public ConsumableSpawnData grass;
	public ConsumableSpawnData flowers;
	public ConsumableSpawnData mushrooms;
	public ConsumableSpawnData herbs;
	public ConsumableSpawnData clovers;

	private WorldGenerator mWorldGen;
	private WorldConstraints mWorldConstraints;

	/// <summary>
	/// for checking for collision.
	/// </summary>
	private int mLayerMask;
	/// <summary>
	/// have default setting so can restore him later and modify values during gameplay.
	/// </summary>
	private Dictionary<ObjectPool.ObjectType, ConsumableSpawnData> mDefaultConsumableSpawnData = new Dictionary<ObjectPool.ObjectType, ConsumableSpawnData>();



	/// <summary>
	/// when game then: false
	/// </summary>
	private bool mConsumableSpawnDisabled = true;

	void Start()
	{
		mWorldGen = GlobalGameObjects.WorldGenerator;
		mWorldConstraints = GlobalGameObjects.WorldConstraints;

		// The actions are set here in code, so values set in the inspector are replaced.
		grass.spawnAction = mWorldGen.SpawnGrass;
		clovers.spawnAction = mWorldGen.SpawnClover;
		flowers.spawnAction = mWorldGen.SpawnFlower;
		herbs.spawnAction = mWorldGen.SpawnHerb;
		mushrooms.spawnAction = mWorldGen.SpawnMushroom;
		
		// Only these layers block a spot, so other colliders are ignored.
		mLayerMask = LayerMask.GetMask("CollideWithSheep", "Items", "CollisionObject3D");

		// we spawn first entire forest
		while(spawnAtStart > 0)
		{
			// This uses up spawnAtStart, which is 0 once the loop ends. Each pass places one of
			// each kind, and a pass can place nothing when no free spot is found.
			spawnAtStart --;
			SpawnAtRandomPosition(ref grass);
			SpawnAtRandomPosition(ref mushrooms);
			SpawnAtRandomPosition(ref herbs);
			SpawnAtRandomPosition(ref flowers);
			SpawnAtRandomPosition(ref clovers);
		}

		// The defaults are copied after the spawn actions are assigned and after the start spawns,
		// so they include the delegates and the timers as they stand at that point.
		ConsumableSpawnData [] tmpData = 
		{
			grass, flowers, mushrooms, herbs, clovers
		};
		for (int i = 0; i < tmpData.Length; i++)
		{
			ConsumableSpawnData tmp = new ConsumableSpawnData();
			tmp.copyValuesFrom(tmpData[i]);
			// Dictionary.Add throws if two entries share an objectType, so each kind must have its
			// own type.
			mDefaultConsumableSpawnData.Add(tmp.objectType, tmp);
		}
	}


	/// <summary>
	///consumables spawn when the constraints are true [ not too much of one consumable etc ]
	/// </summary>
	void Update()
	{
		if (UpdateConsumable(ref grass))
			SpawnAtRandomPosition(ref grass);

		if (UpdateConsumable (ref flowers))
			SpawnAtRandomPosition (ref flowers);

		if (UpdateConsumable (ref mushrooms))
			SpawnAtRandomPosition (ref mushrooms);

		if (UpdateConsumable (ref herbs))
			SpawnAtRandomPosition (ref herbs);

		if (UpdateConsumable (ref clovers))
			SpawnAtRandomPosition (ref clovers);

	}


	/// <summary>
	/// used in update, if timer is up, it decides if too many of these object exists thus dont spawn.
	/// </summary>
	/// <returns>
	/// true if it's time to spawn new consumable.
	/// </returns>
	/// <param name="data">Data.</param>
	bool UpdateConsumable( ref ConsumableSpawnData data )
	{
		data.timer -= Time.deltaTime;

		if( data.timer <= 0 )
		{
			// more sheeps means it might spawn over time, and less sheep means the opposite. but not doubling with double amount of sheeps if max is doubled,
			//this is why we divide and then add randoreness ( half sheep influece on data atm ).
			
			int sheepCount = GlobalGameObjects.FlockManager.mSheeps.Count;
			// The division is done in float, so the sheep term is a fraction. With min 1 and
			// max 10, 5 sheep give 4 / 9, about 0.44, which is then averaged with Random.value.
			float _val = ((float)(sheepCount - data.minSheepForSpawnRate) / (data.maxSheepForSpawnRate - data.minSheepForSpawnRate)
				+ 
				Random.value) / 2.0f;
			
			// A higher _val picks a shorter wait. With min 30, max 60 and _val 0.5 the wait is 45
			// s. Adding keeps any overshoot of the frame, so the schedule does not drift.
			data.timer += Mathf.Lerp( data.maxTimeBetweenSpawns , data.minTimeBetweenSpawns , _val );
			
			// The timer is rearmed even when nothing spawns, so a kind with no sheep or at its
			// limit is checked again only after a full interval.
			if ( sheepCount > 0 )
			{
				// A negative maxObjects means no limit. Otherwise the live pool count must stay
				// below the limit.
				if ( data.maxObjects < 0 || ObjectPool.GetInstance().GetObjectCount( data.objectType ) < data.maxObjects )
					return true;
			}
		}
		return false;
	}


	/// <summary>
	/// spawns a consumable close to the given location, falls back to a random position.
	/// </summary>
	/// <returns>
	/// The gfx object. ( new consumable )
	/// </returns>
	/// <param name="data">Data.</param>
	/// <param name="location">Location.</param>
	/// <param name="forcePlacement">If set to <c>true</c> force placement.</param>
	public GameObject SpawnAtClosePosition( ref ConsumableSpawnData data, Vector3 location, bool forcePlacement = false )
	{
		int _tries = 0;
		float _minDist = 1.0f;
		float _maxDist = 2.0f;
		
		while( _tries < data.triesBeforeAbort )
		{
			_tries ++;
			
			// Each axis gets an offset of 1 to 2 units with a random sign, so the spot never lies
			// within 1 unit of location on either axis.
			Vector3 _pos = new Vector3( (Random.value > 0.5f ? -1 : 1) * Random.Range( _minDist , _maxDist ) , 0.0f , (Random.value > 0.5f ? -1 : 1) * Random.Range( _minDist , _maxDist ) );
			_pos += location;
			_pos.y = mWorldGen.GetGroundHeight( _pos );
			
			if( CheckPosition( _pos , data.minDistanceToObject ) )
			{
				return data.spawnAction( _pos , forcePlacement );
			}
			
		}
		bool _forcePlacement = forcePlacement;
		// After the nearby tries fail, the whole world is searched as a single Z sector.
		return SpawnAtRandomPosition( ref data, 1, null, _forcePlacement );
	}

	/// <summary>
	/// spawns a consumable at a random free position in the world.
	/// </summary>
	/// <returns>
	/// The gfx oebjct. ( new consumable )
	/// </returns>
	/// <param name="data">Data.</param>
	/// <param name="awayFrom">Away from.</param>
	/// <param name="forcePlacement">If set to <c>true</c> force placement.</param>
	public GameObject SpawnAtRandomPosition( ref ConsumableSpawnData data , int sectorCountZ = 1 , Transform awayFrom = null, bool forcePlacement = false )
	{
		int _tries = 0;
		int _calculationCount = 0;
		Vector3 _pos = Vector3.zero;
		
		// initial setup. this is on X-Z axis space
		float _minX = mWorldConstraints.worldMin.x + data.minDistnaceToBorder;
		float _minZ = mWorldConstraints.worldMin.y + data.minDistnaceToBorder;
		float _maxX = mWorldConstraints.worldMax.x - data.minDistnaceToBorder;
		float _maxZ = mWorldConstraints.worldMax.y - data.minDistnaceToBorder;
		
		// we select an aread where the other flower is not => max distance from that point.
		if (awayFrom != null)
		{
			float delta = (_maxX - _minX) / 3.0f;
			float x = awayFrom.position.x;
			float z = awayFrom.position.z;
			
			// Only the part of the world below the point's z is used, and above 0 that limit is
			// halved.
			_maxZ = z;
			
			if (_maxZ > 0.0f)
				_maxZ /= 2.0f;
			
			// If the point lies in the left or right third, the middle third is used. If it lies
			// in the middle, the following branch takes the right third.
			if (x > _minX + 2.0f * delta || x < _minX + delta)
			{
				_minX += delta;
				_maxX = _minX + delta;
			}
			else if (x < _minX + 2.0f * delta)
			{
				_minX += 2.0f * delta;
			}
			else if (x > _minX + delta)
			{
				_maxX -= 2.0f * delta;
			}
		}
		
		// sectorize is for reducing the distance between a lot of objects, if minDistance is 2 world size = 100x100, then each flower has space = 2, instead we sectorcountZ =4 which gives z = 25, and world is then 25x25 for each flower.
		float sectorSizeZ = 0.0f;
		
		while (sectorSizeZ < 0.5f && sectorCountZ > 0)
		{
			// This is integer division, floored size over count, and the count drops after each
			// pass. It stops once a sector is at least 0.5 deep or the count runs out, which
			// leaves sectorSizeZ at 0.
			sectorSizeZ = Mathf.FloorToInt(_maxZ - _minZ) / sectorCountZ--;   // if sectors are to big, reduce them again....
		}
		
		// the idea here is to calculate sectors that the world will be divided into. avoiding positions close to parent.
		// with the previous example, each flower has a 25x25 world portion, we then want to have the flower to be free in their "23x23" quad.
		float sectorSizeX = (_maxX - _minX) / (_maxZ - _minZ);
		
		// This scales the X size so that a whole number of sectors fits across the width, keeping
		// them in step with the Z sectors.
		sectorSizeX /= Mathf.Floor(sectorSizeX);
		sectorSizeX *= sectorSizeZ;
		
		int sectorsX = Mathf.FloorToInt((_maxX - _minX) / sectorSizeX);
		int sectorsZ = Mathf.FloorToInt((_maxZ - _minZ) / sectorSizeZ);
		
		int sectorCount = sectorsX * sectorsZ;									//|-------------------------------------|
		List<int> sectorUsed = new List<int>();									//| 0,0 | 1,0 | 2,0 | 3,0 | 4,0 | 5,0 |
		
		// pick locations now																	 | 0,1 | 1,1 | 2,1 | 3,1 | 4,1 | 5,1 | 
		while (_tries < data.triesBeforeAbort)																//|-------------------------------------|
		{																						//| 0,2 | 1,2 | 2,2 | 3,2 | 4,2 | 5,2 |
			_tries++;
			
			// The list is rebuilt on every try, so each sector is tried once per try in a random
			// order. At most triesBeforeAbort * sectorCount positions are checked.
			sectorUsed.Clear();
			sectorUsed.Capacity = sectorCount;
			
			for (int i = 0; i < sectorCount; i++)
			{
				sectorUsed.Add(i);
			}
			
			while (sectorUsed.Count > 0)
			{
				int index = Random.Range(0, sectorUsed.Count);
				int random = sectorUsed[index];
				sectorUsed.RemoveAt(index);
				
				// Row-major index. With 6 sectors across, 13 gives x 1, z 2.
				int x = random % sectorsX;
				int z = random / sectorsX;
				
				// Random.value places the point anywhere inside its sector, not on the grid
				// corner.
				float posX = _minX + ((float)x + Random.value) * sectorSizeX;
				float posZ = _minZ + ((float)z + Random.value) * sectorSizeZ;
				
				_pos.x = posX;
				_pos.y = mWorldGen.GetGroundHeight(posX, posZ);
				_pos.z = posZ;
				
				_calculationCount += 1;
				
				if (CheckPosition(_pos, data.minDistanceToObject))
				{
					return data.spawnAction(_pos, forcePlacement);
				}
			}
		}
		
		// When every try fails, a forced placement goes to the world origin at ground height.
		if (forcePlacement)
		{
			_pos.x = 0.0f;
			_pos.y = mWorldGen.GetGroundHeight(0.0f, 0.0f);
			_pos.z = 0.0f;
			
			return data.spawnAction(_pos, forcePlacement);
		}

		// Callers get null when no free spot was found and placement was not forced.
		return null;
	}

	/// <summary>
	/// poisiton for placement, plus min distance that is okay for spawning things there.
	/// </summary>
	bool CheckPosition( Vector3 position , float minDistToObject )
	{
		// CheckSphere returns true on any overlap with the masked layers, so a free spot means
		// nothing of those layers lies within minDistToObject.
		return ! Physics.CheckSphere(position, minDistToObject , mLayerMask);
	}

	/// <summary>
	/// enables spawning of consumables and restores the default spawn data.
	/// </summary>
	public void EnableSpawnOfConsumables() {
		// The guard makes repeated enables do nothing, so running timers are not reset again.
		if (mConsumableSpawnDisabled) {
			mConsumableSpawnDisabled = false;
			ResetConsumableSpawnData();
		}
	}


	public void PreventSpawnOfConsumables() {
		mConsumableSpawnDisabled = true;
		// With MaxValue the timer does not reach zero during play, so Update never spawns. Update
		// does not read mConsumableSpawnDisabled.
		grass.timer = float.MaxValue;
		flowers.timer = float.MaxValue;
		mushrooms.timer = float.MaxValue;
		herbs.timer = float.MaxValue;
		clovers.timer = float.MaxValue;
	}
	
	public void ResetConsumableSpawnData() {
		float tmpTime;
		
		tmpTime = grass.timer;
		// These lookups need Start to have filled the defaults first, or they throw
		// KeyNotFoundException.
		grass.copyValuesFrom (mDefaultConsumableSpawnData [ ObjectPool.ObjectType.kConsumableGrass ] );
		// Min brings a paused timer back to minTimeBetweenSpawns but leaves a shorter running one
		// as it is.
		grass.timer = Mathf.Min (tmpTime, grass.minTimeBetweenSpawns);
		
		tmpTime = flowers.timer;
		flowers.copyValuesFrom (mDefaultConsumableSpawnData [ ObjectPool.ObjectType.kConsumableFlower ]);
		flowers.timer = Mathf.Min (tmpTime, flowers.minTimeBetweenSpawns);
		
		tmpTime = mushrooms.timer;
		mushrooms.copyValuesFrom (mDefaultConsumableSpawnData [ ObjectPool.ObjectType.kConsumableMushroom ]);
		mushrooms.timer = Mathf.Min (tmpTime, mushrooms.minTimeBetweenSpawns);
		
		tmpTime = herbs.timer;
		herbs.copyValuesFrom (mDefaultConsumableSpawnData [ ObjectPool.ObjectType.kConsumableHerb ]);
		herbs.timer = Mathf.Min (tmpTime, herbs.minTimeBetweenSpawns);
		
		tmpTime = clovers.timer;
		clovers.copyValuesFrom (mDefaultConsumableSpawnData [ ObjectPool.ObjectType.kConsumableClover ]);
		clovers.timer = Mathf.Min (tmpTime, clovers.minTimeBetweenSpawns);
	}


	/// <summary>
	/// ONLY FOR SPAWNS LIKE FLOWERS, NOT item or other things that are not spawned from these spawns. so after these sets, their set functions are called.
	/// </summary>
	/// <returns>The default spawn data.</returns>
	/// <param name="type">Type.</param>
	public ConsumableSpawnData GetDefaultSpawnData( ObjectPool.ObjectType type )
	{
		ConsumablesSpawnManager.ConsumableSpawnData returnItem = null;
		// Gives null for a type that has no default stored.
		mDefaultConsumableSpawnData.TryGetValue (type, out returnItem);
		return returnItem;
	}


}
