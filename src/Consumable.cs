/*
 * Holds the remaining amount of an item sheep eat or drink from, with per-unit factors for food,
 * water, love, poison, health and mood. Consume lowers the amount and passes the eaten difference,
 * times each factor, on to the sheep's stats. The property setter clamps the amount, and when it
 * falls to zero while the component is enabled, CheckDie calls Remove. FindFood and FindWater list
 * nearby items with positive food or water, nearest first, and Reset refills an item for reuse.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Text.RegularExpressions;

public abstract class Consumable : Item, IResetable, ISavegameSerializeable
{
	/// <summary>
	/// Fraction of maxConsumeValue below which DeleteIfBelowMinimumValue empties the item; with a
	/// maximum of 10 the cutoff is 4.
	/// </summary>
	private const float MIN_PERCENTAGE_WHEN_CONSUMED = 0.4f;
	public bool forceInvestigate = false;
	public float maxConsumeValue;
	[SerializeField]
	private float _consumeValue;
	public float foodFactor = 0f;
	public float waterFactor = 0f;
	public float loveFactor;
	public float poisonFactor;
	public float healthFactor;
	public float moodFactor;

	[SaveGameValue]
	public bool ForceInvestigate { get { return forceInvestigate; } set { forceInvestigate = value; } }
	[SaveGameValue]
	public float consumeValue
	{
		get
		{
			return _consumeValue;
		}
		set
		{
			// Comparing with the old amount means CheckDie runs only when the stored amount falls,
			// so refilling an item cannot remove it.
			var oldConsumeValue = _consumeValue;
			_consumeValue = value;
			if (_consumeValue < 0f) _consumeValue = 0f;
			// Values above the maximum are written back through the setter, so the amount stays
			// between 0 and maxConsumeValue.
			if (consumeValue > maxConsumeValue) consumeValue = maxConsumeValue;
			if (this.enabled)
			{
				if (oldConsumeValue > _consumeValue)
				{
					CheckDie();
				}
				UpdateVisual();
			}
		}
	}
    [SaveGameValue]
    public float FoodFactor { get { return foodFactor; } set { foodFactor = value; } }
    [SaveGameValue]
    public float PoisonFactor { get { return poisonFactor; } set { poisonFactor = value; } }
    [SaveGameValue]
    public float HealthFactor { get { return healthFactor; } set { healthFactor = value; } }
    [SaveGameValue]
    public float MoodFactor { get { return moodFactor; } set { moodFactor = value; } }
    [SaveGameValue]
	public float WaterFactor { get { return waterFactor; } set { waterFactor = value; } }
    [SaveGameValue]
    public float LoveFactor { get { return loveFactor; } set { loveFactor = value; } }
    [SaveGameValue]
    public Vector3 Position { get { return transform.position; } set { transform.position = value; } }


    /// <summary>
    /// Each derived value scales its factor by the remaining amount; for example, consumeValue 5
    /// and foodFactor 2 give foodValue 10.
    /// </summary>
    public float foodValue
	{
		get
		{
            return consumeValue * foodFactor;
			
		}
	}

	public float waterValue
	{
		get
		{
			return consumeValue * waterFactor;
		}
	}

	public float loveValue
	{
		get
		{
			return consumeValue * loveFactor;
		}
	}

	public float poisonValue
	{
		get
		{
			return consumeValue * poisonFactor;
		}
	}

	public float healthValue 
	{
		get
		{
			return consumeValue * healthFactor;
		}
	}

	public float moodValue 
	{
		get
		{
			return consumeValue * moodFactor;
		}
	}

	public abstract void UpdateVisual ();

	/// <summary>
	/// A negative value eats from the item. The difference is measured after clamping, so the sheep
	/// never gets more than was left. Example: consumeValue 10, value -4 and animationConsumeFactor
	/// 0.5 give a new amount of 8 and a difference of 2. Food then rises by 2 × foodFactor and wool
	/// by 2 × (waterFactor + foodFactor) × 0.25, while love and poison fall by 2 times their
	/// factors.
	/// </summary>
	public void Consume(FlockSheep sheep, float value)
    {
        if (sheep == null)
        {
            consumeValue += value;
        }
        else
        {
            var oldValue = consumeValue;
            consumeValue += value * sheep.animationConsumeFactor;
            float difference = oldValue - consumeValue;
            sheep.water.value += difference * waterFactor;
            sheep.food.value += difference * foodFactor;
	        sheep.wool += difference * (waterFactor + foodFactor) * 0.25f;
            sheep.health.value += difference * healthFactor;
            sheep.mood += difference * moodFactor;
            sheep.love.value -= difference * loveFactor;
            sheep.poison.value -= difference * poisonFactor;
        }
	}

	public void DeleteIfBelowMinimumValue()
	{
		// Setting zero goes through the setter, so an enabled item with, say, 3 of a maximum 10
		// drops to 0 and is removed via CheckDie.
		consumeValue = (consumeValue < maxConsumeValue * MIN_PERCENTAGE_WHEN_CONSUMED) ? 0f : consumeValue;
	}

	private void CheckDie()
	{
		if (consumeValue <= 0f) 
		{
		    // An eaten herb reports one unit of herb-eating challenge progress at a point one unit
		    // above the item.
		    if (poolType == ObjectPool.ObjectType.kConsumableHerb)
            {
                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeEatHerbs>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0, 1.0f, 0));
            }
            Remove();
		}
	}

	public void Remove() //method to remove something without replacing it
	{

		var shrinkingObject = gameObject.GetComponent<PuddleMeshGenerator>();
		// A puddle shrinks itself and returns early, so the herb respawn below runs only for items
		// without a PuddleMeshGenerator.
		if (shrinkingObject != null)
		{
			shrinkingObject.Shrink();
			return;
		}
		else 
		{ // default behaviour
			SaveableConsumable consumable = GetComponent<SaveableConsumable>();
			ObjectPool.ObjectType oT = ObjectPool.ObjectType.kNone;
			int variant = 0;
			if (consumable != null) GetObjectTypeAndVariationFromConsumableType(consumable.consumableTypeName, ref oT, ref variant);
			gameObject.AddComponent<Die> ();
		}

        // While the poison tutorial is active, each removed herb spawns one replacement herb at a
        // random position.
        if (poolType == ObjectPool.ObjectType.kConsumableHerb)
        {
            var tutState = TutorialSystem.GetInstance().GetTutorialState<TutorialPoison>();
            if (tutState == global::Tutorial.TutorialState.kStateActive)
            {
                var sp = GlobalGameObjects.ConsumablesSpawnManager;
                sp.SpawnAtRandomPosition(ref sp.herbs, 1);
            }
        }
	}

    public override Vector2 GetOffset(bool isBaby)
    {
        return new Vector2(isBaby ? 0.325f : 0.65f, 0.1f);
    }

	public static TargetedItem<Consumable>[] FindFood(float radius, Vector3 startingPoint, IItemUser itemUser) 
	{
		var foundItems = Find<Consumable>(radius, startingPoint, itemUser, LayerMask.GetMask("Items"));
        // Squared distance gives the same nearest-first order as distance without taking a square
        // root.
        return foundItems.Where(x => x.targetObject.foodValue > 0f).OrderBy(x => (x.targetObject.transform.position - startingPoint).sqrMagnitude).ToArray();
	}

    public static TargetedItem<Consumable>[] FindWater(float radius, Vector3 startingPoint, IItemUser itemUser)
    {
        var foundItems = Find<Consumable>(radius, startingPoint, itemUser, LayerMask.GetMask("Items"));
        return foundItems.Where(x => x.targetObject.waterValue > 0f).OrderBy(x => (x.targetObject.transform.position - startingPoint).sqrMagnitude).ToArray();
    }

    public virtual void OnLoad()
    {
       
    }

    /// <summary>
    /// Substrings are tested in order and the first match wins, so a name containing both grass and
    /// herb maps to grass. With no match, t and variant are left untouched; consumableType must not
    /// be null.
    /// </summary>
    public static void GetObjectTypeAndVariationFromConsumableType(string consumableType, ref ObjectPool.ObjectType t, ref int variant)
    {
        if (consumableType.ToLower ().Contains ("flower"))
        {
            t = ObjectPool.ObjectType.kConsumableFlower;
        }
        else if (consumableType.ToLower().Contains("mushroom"))
        {
            t = ObjectPool.ObjectType.kConsumableMushroom;
        }
        else if (consumableType.ToLower().Contains("clover"))
        {
            t = ObjectPool.ObjectType.kConsumableClover;
        }
        else if (consumableType.ToLower().Contains("puddle"))
        {
            t = ObjectPool.ObjectType.kPuddlePuddle;
        }
        else if (consumableType.ToLower().Contains("grass"))
        {
            t = ObjectPool.ObjectType.kConsumableGrass;
        }
		else if (consumableType.ToLower().Contains("herb"))
		{
			t = ObjectPool.ObjectType.kConsumableHerb;
		}
        else
        {
            return;
        }

        int newVariant = -1;
        // The first run of digits is read as a one-based number, so Flower3 yields
        // kConsumableFlower and variant 2; without digits the parse fails and variant keeps its
        // passed-in value.
        if (int.TryParse(Regex.Match(consumableType, @"\d+").Value, out newVariant))
            variant = newVariant - 1;

    }

    public virtual void Reset()
    {
        // Refilling through the setter also refreshes the visual when the component is enabled.
        consumeValue = maxConsumeValue;
        forceInvestigate = false;
    }
}
