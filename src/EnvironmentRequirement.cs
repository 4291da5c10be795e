/*
 * Maps items to the environment that unlocks them, and wraps one item in a requirement object that
 * other code can test and describe. The static map is built lazily on first use by either
 * GetRequirement or GetEnvironment, so those calls work in any order. GetRequirement hands out an
 * instance only for mapped items, and each instance then resolves and caches its own environment.
 * IsFulfilled checks that environment's state through the environments manager, and
 * GetUnlockMessage fills the localized text with the environment's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnvironmentRequirement : Requirement
{
    /// <summary>
    /// Null until InitializeItemMap runs. Items are dictionary keys, so each item can belong to
    /// just one environment.
    /// </summary>
    private static Dictionary<ItemEnum, Environments> mUnlockEnvironmentsForItem = null;

    public static EnvironmentRequirement GetRequirement(ItemEnum itemIdentifier)
    {
        if (mUnlockEnvironmentsForItem == null)
        {
            InitializeItemMap();
        }
        if (mUnlockEnvironmentsForItem.ContainsKey(itemIdentifier))
        {
            return new EnvironmentRequirement()
            {
                mItemIdentifier = itemIdentifier
            };
        }
        else
        {
            // Null means the item has no environment requirement, so callers must check for it.
            return null;
        }
    }

    /// <summary>
    /// kUndefined marks a value not yet looked up. The first GetEnvironment call fills it, and
    /// later calls reuse it.
    /// </summary>
    private Environments mEnvironment = Environments.kUndefined;
    public Environments GetEnvironment()
    {
        if(mUnlockEnvironmentsForItem == null)
        {
            InitializeItemMap();
        }
        if (mEnvironment == Environments.kUndefined)
        {
            // On a miss, TryGetValue still writes the enum's default value into mEnvironment, and
            // the warning is logged.
            if (!mUnlockEnvironmentsForItem.TryGetValue(mItemIdentifier, out mEnvironment))
            {
                Debug.LogWarning(mItemIdentifier + " has environment requirement but is missing in mUnlockEnvironmentsForItem Dictionary!");
            }
        }
        return mEnvironment;
    }

    private static void InitializeItemMap()
    {
        mUnlockEnvironmentsForItem = new Dictionary<ItemEnum, Environments>();

        AddEnvironments(Environments.kFarm,
            ItemEnum.ItemBarrow,
            ItemEnum.ItemPinwheel,
            ItemEnum.ItemBirdhouse,
            ItemEnum.ItemBrokenWheel,
            ItemEnum.ItemBrokenBarrel,
            ItemEnum.ItemHeylevers,
            ItemEnum.ItemScareCrow
            );

        AddEnvironments(Environments.kPirate,
            ItemEnum.ItemHatPirate,
            ItemEnum.ItemHatScarf,
            ItemEnum.ItemBanana,
            ItemEnum.ItemBananaTreeSeedling,
            ItemEnum.ItemBottle,
            ItemEnum.ItemSteeringWheel,
            ItemEnum.ItemFigurehead,
            ItemEnum.ItemSaber,
            ItemEnum.ItemBarrel,
            ItemEnum.ItemAnchor,
            ItemEnum.ItemParrot,
            ItemEnum.ItemReeling,
            ItemEnum.ItemTreasure,
            ItemEnum.ItemBottleShip,
            ItemEnum.ItemFishTrap
            );

        AddEnvironments(Environments.kWildWest,
            ItemEnum.ItemHatSoldier,
            ItemEnum.ItemHatFeather,
            ItemEnum.ItemHatCowboy,
            ItemEnum.ItemAxe,
            ItemEnum.ItemGold,
            ItemEnum.ItemLamp,
            ItemEnum.ItemSkeleton,
            ItemEnum.ItemStake,
            ItemEnum.ItemSaddle,
            ItemEnum.ItemSkull,
            ItemEnum.ItemLeather,
            ItemEnum.ItemCactus,
            ItemEnum.ItemBottles
            );
    }

    private static void AddEnvironments(Environments environment, params ItemEnum[] items)
    {
        for (int i = 0; i < items.Length; ++i)
        {
            // The warning is written before Add, which throws on a duplicate key, so the item is
            // named in the log first.
            if (mUnlockEnvironmentsForItem.ContainsKey(items[i]))
            {
                Debug.LogWarning(items[i] + " is already registered in mUnlockEnvironmentsForItem Dictionary!");
            }
            mUnlockEnvironmentsForItem.Add(items[i], environment);
        }
    }

    public override bool IsFulfilled()
    {
        EnvironmentData.State envState = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(GetEnvironment()).GetState();
        // Both available and active count as unlocked; any other state keeps the item locked.
        return envState == EnvironmentData.State.kStateAvailable || envState == EnvironmentData.State.kStateActive; 
    }

    public override string GetUnlockMessage()
    {
        Dictionary<string, string> replaceStrings = new Dictionary<string, string>();
        replaceStrings.Add("scenario", EnvironmentData.GetName(GetEnvironment()));
        return galrerel.Language.GetStringWithParams("T_ITEM_UNLOCK_BY_SCENARIO", replaceStrings);
    }
}
