/*
 * Fruit tree that grows its Fruit slots one at a time on a timer, sways the grown ones, and spawns
 * a pooled fruit item with a randomized push when tapped. Its ItemSpawner stays paused while any
 * slot is not fully harvested and is unpaused once all are. The input priority is raised when a
 * fruit grows and restored once no grown fruit is left. Harvest counts are saved as fruitHarvests.
 * After a load, InitOnLoadDelayed waits for the save manager before it sets the spawner state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FruitTree : MonoBehaviour, IActivatableOnTap, IPoolable, ISavegameSerializeable
{
	public Fruit[] fruits;
	public ObjectPool.ObjectType poolType;
	/// <summary>
	/// Seconds of growing time, counted in Update, needed for each fruit to grow.
	/// </summary>
	public float timeToGrowFruit = 1.0f;
	
	/// <summary>
	/// The x range is split into one band per harvest of a slot; y and z are drawn from their full
	/// ranges.
	/// </summary>
	public Vector3 randomSpawnForceMin = Vector3.zero;
	public Vector3 randomSpawnForceMax = Vector3.zero;
	
	public bool animateRendererParent;
	public float maxRotationWhenGrown = 25.0f;
	
	public bool regrowFruit;
	
	private ItemSpawner mSpawner;
	/// <summary>
	/// Counts up only while some fruit is growing, and GrowFruit resets it.
	/// </summary>
	private float mTimer;
	private bool mLoadedFromSavegame;
	private InputHandler mInputHandler;
	private float mDefaultInputPriority;

	[SaveGameValue]
	public List<int> fruitHarvests
	{
		get
		{
			List<int> fh = new List<int>();			
			for (int i = 0; i < fruits.Length; i++)
			{
				fh.Add(fruits[i].GetNumHarvests());
			}	
			return fh;
		}
		set
		{
			for (int i = 0; i < fruits.Length; i++)
			{
				if(i < value.Count)
				{
					fruits[i].Init(animateRendererParent, regrowFruit, value[i]);
				}
				else
				{
					fruits[i].Init(animateRendererParent, regrowFruit);
				}
			}
		}
	}	

	/// <summary>
	/// Keeps the spawner paused until the save manager reports it has finished loading, or for one
	/// frame when there is no save manager. It is then unpaused only if every fruit is harvested;
	/// e.g. with three fruits and one grown, it stays paused.
	/// </summary>
	private IEnumerator InitOnLoadDelayed()
	{
		mSpawner = GetComponent<ItemSpawner>();
		mSpawner.paused = true;

		if (GlobalGameObjects.SaveGameManager != null)
		{
			while (!GlobalGameObjects.SaveGameManager.FinishedLoading())
			{
				yield return null;
			}
		}
		else
		{
			yield return null;
		}

		if (mSpawner != null)
		{
			mSpawner.paused = false;
			for (int i = 0; i < fruits.Length; i++)
			{
				mSpawner.paused |= fruits[i].GetState() != Fruit.FruitState.kHarvested;
			}
		}
	}

	private void Start()
	{
		mSpawner = GetComponent<ItemSpawner>();
		
		// When OnLoad has already run, the restored counts are kept instead of resetting every
		// fruit to growing.
		if(!mLoadedFromSavegame)
		{
			InitFruits();
		}
		
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}
		
		mInputHandler = GetComponent<InputHandler>();
		// Kept so SpawnFruit can restore the priority once no grown fruit is left.
		mDefaultInputPriority = mInputHandler.GetPriority();
	}
	
	/// <summary>
	/// Puts every fruit back to growing and pauses the spawner.
	/// </summary>
	public void InitFruits()
	{
		for(int i = 0; i < fruits.Length; i++)
		{
			fruits[i].Init(animateRendererParent, regrowFruit);
		}
		
		if(mSpawner != null)
		{
			mSpawner.paused = true;
		}
	}
	
	private void OnDestroy()
	{
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
		}
	}

	/// <summary>
	/// Only the first growing fruit in array order advances the timer, so one growth step happens
	/// per timeToGrowFruit seconds. The fruit that grows is picked at random by GrowFruit, and
	/// every grown fruit sways.
	/// </summary>
	private void Update()
	{
		// Find first the first growing fruit and incharge that
		bool fruitedGrown = false;
		for(int i = 0; i < fruits.Length; i++)
		{
			if(!fruitedGrown && fruits[i].GetState() == Fruit.FruitState.kGrowing)
			{
				fruitedGrown = true;
				mTimer += Time.deltaTime;
				
				if(mTimer >= timeToGrowFruit)
				{
					GrowFruit();
				}
			}
			else if(fruits[i].GetState() == Fruit.FruitState.kGrown)
			{
				fruits[i].UpdateAnimation(Time.deltaTime, animateRendererParent, maxRotationWhenGrown);
			}
		}
	}
	
	/// <summary>
	/// Picks a random grown fruit to harvest; nothing happens when there is none or when the tree's
	/// TreeDecayHandler reports decayed.
	/// </summary>
	private void OnTapped(Vector3 screenPosition)
	{
		List<int> grown = GetFruitsWithState(Fruit.FruitState.kGrown);
        TreeDecayHandler decayHandler = GetComponent<TreeDecayHandler>();
        if(grown.Count > 0 && !decayHandler.isDecayed)
		{
			SpawnFruit(grown[UnityEngine.Random.Range(0, grown.Count)]);
		}
	}
	
	private List<int> GetFruitsWithState(Fruit.FruitState state)
	{
		List<int> result = new List<int>();
		for(int i = 0; i < fruits.Length; i++)
		{
			if(fruits[i].GetState() == state)
			{
				result.Add(i);
			}
		}
		
		return result;
	}
	
	private void GrowFruit()
	{
		mTimer = 0.0f;
		List<int> growing = GetFruitsWithState(Fruit.FruitState.kGrowing);
		// Picks at random among all growing fruits, not only the first one that drove the timer.
		int index = growing[UnityEngine.Random.Range(0, growing.Count)];
		fruits[index].Grow(0.01f);
		
		// Don't allow touches while there is no fruit to tap on
		mInputHandler.SetPriority(1000.0f);
	}
	
	private void SpawnFruit(int index)
	{
		Fruit fruit = fruits[index];
		// Read before Harvest, so it is the number of picks taken before this one and chooses the
		// x force band below.
		int harvestIndex = fruit.GetNumHarvests();
		bool harvested = fruit.Harvest(animateRendererParent, regrowFruit);
		
		// The spawner is unpaused only when this pick used up its slot and every other slot is
		// also harvested.
		if(harvested && mSpawner != null)
		{
			bool willMove = true;
			for(int j = 0; j < fruits.Length; j++)
			{
				if(fruits[j].GetState() != Fruit.FruitState.kHarvested)
				{
					willMove = false;
					break;
				}
			}
		
			if(willMove)
			{
				mSpawner.paused = false;
			}
		}
		
		// If there is no grown fruit left allow touches again
		if(GetFruitsWithState(Fruit.FruitState.kGrown).Count == 0)
		{
			mInputHandler.SetPriority(mDefaultInputPriority);
		}
		
		ObjectPool pool = ObjectPool.GetInstance();
		GameObject fruitObj = pool.GetObject(poolType, position:fruit.position);
		fruitObj.transform.localScale = Vector3.one;
		PhysicObject physics = fruitObj.GetComponent<PhysicObject>();
		
		if(physics != null)
		{
			// Depth push from the tree's z above the world's minimum y: below 3 it goes linearly
			// from -1.5 to -2.0, e.g. 1.5 gives -1.75; at 3 or more it is random in -3.5 to -2.0.
			float zDistance = transform.position.z - GlobalGameObjects.WorldConstraints.worldMin.y;
			if(zDistance < 3.0f)
			{
				zDistance = -1.5f - 0.5f * zDistance / 3.0f;
			}
			else
			{
				zDistance = UnityEngine.Random.Range(-3.5f, -2.0f);
			}
			
			// Example: x range -2 to 2 with maxAmount 2 gives a band width of 2, so the first pick
			// uses -2 to 0 and the second uses 0 to 2.
			float delta = (randomSpawnForceMax.x - randomSpawnForceMin.x) / fruit.GetMaxAmount();
			float minX = randomSpawnForceMin.x + harvestIndex * delta;
			float maxX = minX + delta;
			float xPos = UnityEngine.Random.Range(minX, maxX);
			
			float yForce = UnityEngine.Random.Range(randomSpawnForceMin.y, randomSpawnForceMax.y);			
			float zForce = UnityEngine.Random.Range(randomSpawnForceMin.z, randomSpawnForceMax.z);
			
			// The x force adds the fruit's horizontal offset from the tree, since the item is
			// spawned at the fruit's position.
			physics.AddForce(new Vector3(fruitObj.transform.position.x - transform.position.x + xPos, yForce, zDistance + zForce));
		}		
		else
		{
			// Objects without a PhysicObject are given JumpOutOfEmitter instead of a force.
			fruitObj.AddComponent(typeof(JumpOutOfEmitter));
		}
		
		Consumable consumable = fruitObj.GetComponent<Consumable>();
		if(consumable != null)
		{
			// Spawned consumables start at their maximum consume value.
			consumable.consumeValue = consumable.maxConsumeValue;
		}

        TossableItem item = fruitObj.GetComponent<TossableItem>();
        if (item != null)
        {
            switch(item.itemType)
            {
                case ItemEnum.ItemApple:
                    // Only apples count toward the apple challenge, reported one unit above the
                    // tree.
                    GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePickApples>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0.0f, 1.0f, 0.0f));
                    break;
                default:
                    break;

            }

        }


    }

	/// <summary>
	/// Sets the flag that makes Start skip InitFruits, then starts the delayed spawner setup.
	/// </summary>
	public void OnLoad()
	{
		mLoadedFromSavegame = true;
		StartCoroutine(InitOnLoadDelayed());
	}

	#region IActivatableOnTap implementation
	
	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}	

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// With justCleanUp set, nothing is harvested; both tap methods return false.
		if(!justCleanUp)
		{
			OnTapped(screenPosition);
		}

		return false;
	}
	
	public int GetPriority()
	{
		return 0;
	}
	
	public bool ReceiveHitEvents()
	{
		return true;
	}
	
	#endregion

	public void OnDeactivated()
	{
		// Resets every fruit to growing and pauses the spawner when the tree is deactivated.
		InitFruits();
	}
	
	public void OnActivated()
	{
	}
	
	public void OnCreated()
	{
	}
	
	public int GetPoolPriority ()
	{
		return 1;
	}
}
