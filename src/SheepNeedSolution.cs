/*
 * Serializable record tying one solution kind to its display name, sprite, the need it answers and
 * an adults-only flag. It also checks whether the solution can be offered right now. Five kinds
 * are always available, clover only after the mushroom tutorial is finished, and the rest only
 * while their shop item is unlocked.
 */
using UnityEngine;

[System.Serializable]
public class SheepNeedSolution
{
	#region Types
	/// <summary>
	/// Unity serializes enum fields by integer value, so inserting or reordering members changes
	/// which solution stored data refers to.
	/// </summary>
	public enum Solution
	{
        kApple,
        kGrass,
        kWaterBucket,
        kPuddle,
        kCuddle,
        kFire,
        kCoffee,
        kInjection,
        kThrow,
        kRoll,
        kSeesaw,
        kSwing,
        kTrampoline,
        kClover,
        kHealingHerb,
        kFlower,
		kMilk,
		kHotWaterBottle,
		kScissors,
		kBanana,
		kBlackberry
	}
	#endregion
	
	#region Fields
	public Solution 		solution;
	public string 	name;
	public Sprite 	sprite;
	public FlockSheep.Needs need;
	/// <summary>
	/// The need manager compares this with whether the sheep is a baby when it filters candidate
	/// solutions.
	/// </summary>
	public bool AdultsOnly;
	#endregion

	#region SheepNeed actions
	public bool IsAvailable()
	{
		var tutorialSystem = TutorialSystem.GetInstance();
		switch (solution)
		{
		case Solution.kGrass:
			return true;
			
		case Solution.kPuddle:
			return true;
			
        case Solution.kThrow:
            return true;
			
        case Solution.kRoll:
            return true;

        case Solution.kCuddle:
			return true;

        case Solution.kClover:
            return tutorialSystem.IsTutorialFinished<TutorialMushroom>();
			
        case Solution.kHealingHerb:
            return IsShopItemAvailable(ItemEnum.ItemHerbSeedling);
			
        case Solution.kFlower:
            return IsShopItemAvailable(ItemEnum.ItemFlowerSeedling);

		case Solution.kApple:
			return IsShopItemAvailable(ItemEnum.ItemApple);

		case Solution.kBanana:
			return IsShopItemAvailable(ItemEnum.ItemBanana);
			
		case Solution.kBlackberry:
			return IsShopItemAvailable(ItemEnum.ItemBlackberry);

		case Solution.kWaterBucket:
			return IsShopItemAvailable(ItemEnum.ItemWater);

		case Solution.kFire:
			return IsShopItemAvailable(ItemEnum.ItemCampFire);

		case Solution.kCoffee:
			return IsShopItemAvailable(ItemEnum.ItemCoffee);

		case Solution.kInjection:
			return IsShopItemAvailable(ItemEnum.ItemInjection);

		case Solution.kSeesaw:
			return IsShopItemAvailable(ItemEnum.ItemSeeSaw);

		case Solution.kSwing:
			return IsShopItemAvailable(ItemEnum.ItemSwing);

		case Solution.kTrampoline:
			return IsShopItemAvailable(ItemEnum.ItemTrampoline);

		case Solution.kMilk:
			return IsShopItemAvailable(ItemEnum.ItemMilkBottle);
		
		case Solution.kHotWaterBottle:
			return IsShopItemAvailable(ItemEnum.ItemHotWaterBottle);

		case Solution.kScissors:
			return IsShopItemAvailable(ItemEnum.ItemScissors);
			
		// Every named member has a case, so this branch is reached only by a value outside them,
		// which is logged and treated as unavailable.
		default:
			UnityEngine.Debug.Log("can not tell if solution "+solution+" is available or not!");
			return false;
		}
	}
	
	private bool IsShopItemAvailable (ItemEnum item)
	{
		// Available means the shop does not report the item as locked.
		return !GlobalGameObjects.ShopItemHolder.IsItemLocked(item);
	}
	#endregion
}
