/*
 * Decides whether an item is unlocked by the pasture size right reached in the current
 * environment. A static table maps each item to a required size per environment, and it is built
 * lazily on the first GetRequirement call. GetRequirement returns an instance only for items found
 * in that table. IsFulfilled then looks up the current environment's required size and compares it
 * with the pasture limiter's current limit right. All instances share the one table, which is
 * filled only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class PastureSizeRightRequirement : Requirement
{
    /// <summary>
    /// Input row for AddPastureSize: one item, the size right it needs, and the environment that
    /// row applies to.
    /// </summary>
    struct SizeRequirement
    {
        public ItemEnum item;
        public int size;
        public Environments environment;

        public SizeRequirement(ItemEnum _item, int _size, Environments _environment)
        {
            this.item = _item;
            this.size = _size;
            this.environment = _environment;
        }
    }

    /// <summary>
    /// Maps an item to its inner map of environment to required size right. It stays null until
    /// InitializeItemMap runs, and IsFulfilled reads it without that check, so GetRequirement must
    /// have run first.
    /// </summary>
    private static Dictionary<ItemEnum, Dictionary<Environments, int>> mUnlockPastureSizesForItem = null;

    /// <summary>
    /// Returns a requirement bound to the item when the item has an entry for any environment, and
    /// null otherwise. Requirement.GetRequirements reaches this method through reflection and drops
    /// null results.
    /// </summary>
    public static PastureSizeRightRequirement GetRequirement(ItemEnum itemIdentifier)
    {
        if (mUnlockPastureSizesForItem == null)
        {
            InitializeItemMap();
        }

        if (mUnlockPastureSizesForItem.ContainsKey(itemIdentifier))
        {
            return new PastureSizeRightRequirement
            {
                mItemIdentifier = itemIdentifier
            };
        }

        return null;
    }

    private static void InitializeItemMap()
    {
        mUnlockPastureSizesForItem = new Dictionary<ItemEnum, Dictionary<Environments, int>>();

        // Each call groups the items unlocked at one size across environments. For example,
        // ItemWell needs size 5 in all three listed environments, while ItemTreeSeedling has only
        // a kFarm entry, so IsFulfilled returns false for it in every other environment.
        AddPastureSize(new SizeRequirement(ItemEnum.ItemTreeSeedling, 0, Environments.kFarm));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemTrampoline, 1, Environments.kFarm),
                       new SizeRequirement(ItemEnum.ItemSaber, 1, Environments.kPirate),
                       new SizeRequirement(ItemEnum.ItemSkull, 1, Environments.kWildWest));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemPinwheel, 2, Environments.kFarm),
                       new SizeRequirement(ItemEnum.ItemReeling, 2, Environments.kPirate),
                       new SizeRequirement(ItemEnum.ItemCactus, 2, Environments.kWildWest));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemBlackberryBushSeedling, 3, Environments.kFarm),
                       new SizeRequirement(ItemEnum.ItemSwing, 3, Environments.kPirate),
                       new SizeRequirement(ItemEnum.ItemLeather, 3, Environments.kWildWest));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemBirdhouse, 4, Environments.kFarm),
                       new SizeRequirement(ItemEnum.ItemFishTrap, 4, Environments.kPirate),
                       new SizeRequirement(ItemEnum.ItemSkeleton, 4, Environments.kWildWest));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kFarm),
                       new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kPirate),
                       new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kWildWest));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemAppleTreeSeedling, 6, Environments.kFarm),
                       new SizeRequirement(ItemEnum.ItemBananaTreeSeedling, 6, Environments.kPirate),
                       new SizeRequirement(ItemEnum.ItemSeeSaw, 6, Environments.kWildWest));
    }

    /// <summary>
    /// Merges rows into the table. An unseen item gets a fresh inner map. A repeated item and
    /// environment pair logs a warning and keeps the size registered first.
    /// </summary>
    private static void AddPastureSize(params SizeRequirement[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (mUnlockPastureSizesForItem.ContainsKey(items[i].item))
            {
                Dictionary<Environments, int> environmentSettings = mUnlockPastureSizesForItem[items[i].item];
                if (environmentSettings.ContainsKey(items[i].environment))
                {
                    Debug.LogWarning(items[i].item + " is already registered for " + items[i].environment + " in mUnlockPastureSizesForItem Dictionary!");
                    continue;
                }
                environmentSettings.Add(items[i].environment, items[i].size);
                continue;
            }
            Dictionary<Environments, int> environments = new Dictionary<Environments, int>();
            environments.Add(items[i].environment, items[i].size);
            mUnlockPastureSizesForItem.Add(items[i].item, environments);
        }
    }

    public override bool IsFulfilled()
    {
        var environment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;

        Dictionary<Environments, int> environmentSettings;
        // Returns false when the item has no entry for the current environment. Otherwise it
        // returns true once the current limit right is at least the required size: a right of 3
        // against ItemSwing's kPirate size 3 passes, and a right of 2 fails.
        if (mUnlockPastureSizesForItem.TryGetValue(mItemIdentifier, out environmentSettings))
        {
            int requiredSize = -1;
            if (environmentSettings.TryGetValue(environment, out requiredSize))
            {
                return GlobalGameObjects.PastureLimitter.GetCurrentLimitRight() >= requiredSize;
            }
        }

        return false;
    }

    public override string GetUnlockMessage()
    {
        return galrerel.Language.Get("T_ITEM_UNLOCK_BY_PASTURE");
    }
}
