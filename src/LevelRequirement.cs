/*
 * Assigns unlock levels to items and to environments, and wraps either one in a requirement that
 * is compared against the player's level. Both static maps are built together on first use. Item
 * levels come from the order of the AddLevel calls, while environment levels are written directly.
 * An instance carries either an item or an environment, resolves its level lazily in GetLevel, and
 * uses that level for IsFulfilled and for both localized messages.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelRequirement : Requirement
{
    private static Dictionary<Environments, int> sUnlockLevelsForEnvironment;
    private static Dictionary<ItemEnum, int> sUnlockLevelsForItem;

    public static LevelRequirement GetRequirement(ItemEnum itemIdentifier)
    {
        if (sUnlockLevelsForItem == null)
        {
            InitializeItemMap();
        }

        if (sUnlockLevelsForItem.ContainsKey(itemIdentifier))
        {
            return new LevelRequirement() { mItemIdentifier = itemIdentifier };
        }
        else
        {
            return null;
        }
    }

    public static LevelRequirement GetLevelRequirement(Environments environment)
    {
        // Both maps are built in the same call, so checking the item map is enough to know the
        // environment map exists.
        if (sUnlockLevelsForItem == null)
        {
            InitializeItemMap();
        }

        if (sUnlockLevelsForEnvironment.ContainsKey(environment))
        {
            return new LevelRequirement() { mEnvironment = environment };
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Next level to hand out. AddLevel gives its current value to a whole group, so the first
    /// group unlocks at level 2.
    /// </summary>
    private static int sLevelCount = 2;

    private int mLevel = 0;
    private Environments mEnvironment = Environments.kUndefined;

    private int GetLevel()
    {
        if (sUnlockLevelsForItem == null)
        {
            InitializeItemMap();
        }

        // 0 means not resolved yet. A miss leaves it at 0, which any player level of 1 or more
        // fulfils.
        if (mLevel == 0)
        {
            // An item identifier takes precedence over an environment; PlaceHolder marks an
            // instance built for an environment.
            if (mItemIdentifier != ItemEnum.PlaceHolder)
            {
                if (!sUnlockLevelsForItem.TryGetValue(mItemIdentifier, out mLevel))
                {
                    Debug.LogWarning(mItemIdentifier + " has level requirement but is missing in mUnlockLevelsForItem Dictionary!");
                }
            }
            else if (mEnvironment != Environments.kUndefined)
            {
                if (!sUnlockLevelsForEnvironment.TryGetValue(mEnvironment, out mLevel))
                {
                    Debug.LogWarning(mEnvironment + " has level requirement but is missing in mUnlockLevelsForEnvironment Dictionary!");
                }
            }
        }
        return mLevel;
    }

    private static void InitializeItemMap()
    {
        sUnlockLevelsForEnvironment = new Dictionary<Environments, int>();
        // Environments get fixed levels, independent of the item counter.
        sUnlockLevelsForEnvironment.Add(Environments.kPirate, 7);
        sUnlockLevelsForEnvironment.Add(Environments.kWildWest, 11);

        sUnlockLevelsForItem = new Dictionary<ItemEnum, int>();

        // Call order sets the level: ItemInjection gets 2, ItemWater 3, ItemScareCrow and
        // ItemBarrow 4, and so on up to ItemColorBlue at 28.
        AddLevel(ItemEnum.ItemInjection);
        AddLevel(ItemEnum.ItemWater);
        AddLevel(ItemEnum.ItemScareCrow, ItemEnum.ItemBarrow);
        AddLevel(ItemEnum.ItemGrassSeedling, ItemEnum.ItemBottle);
        AddLevel(ItemEnum.ItemWateringCan, ItemEnum.ItemColorDarkBrown, ItemEnum.ItemColorBeige);
        AddLevel(ItemEnum.ItemHatShepherd);
        AddLevel(ItemEnum.ItemBlackberry);
        AddLevel(ItemEnum.ItemColorBrightBrown, ItemEnum.ItemColorBrightGrey);
        AddLevel(ItemEnum.ItemMilkBottle, ItemEnum.ItemSteeringWheel);
        AddLevel(ItemEnum.ItemHatFemale02, ItemEnum.ItemHatFloppy);
        AddLevel(ItemEnum.ItemColorPink);
        AddLevel(ItemEnum.ItemBrokenBarrel);
        AddLevel(ItemEnum.ItemCoffee, ItemEnum.ItemTreasure);
        AddLevel(ItemEnum.ItemHatFemale01, ItemEnum.ItemHatViking);
        AddLevel(ItemEnum.ItemColorBrightOrange, ItemEnum.ItemAxe);
        AddLevel(ItemEnum.ItemBanana, ItemEnum.ItemHatSombrero, ItemEnum.ItemHatZylinder);
        AddLevel(ItemEnum.ItemBrokenWheel, ItemEnum.ItemHeylevers);
        AddLevel(ItemEnum.ItemApple, ItemEnum.ItemFigurehead, ItemEnum.ItemHatChinese);
        AddLevel(ItemEnum.ItemColorPurple, ItemEnum.ItemLamp);
        AddLevel(ItemEnum.ItemHatBeret, ItemEnum.ItemHatFemale03);
        AddLevel(ItemEnum.ItemPerfume, ItemEnum.ItemGold);
        AddLevel(ItemEnum.ItemHatFemale04, ItemEnum.ItemStake);
        AddLevel(ItemEnum.ItemColorBrightBlue, ItemEnum.ItemSaddle);
        AddLevel(ItemEnum.ItemHatFootball, ItemEnum.ItemParrot);
        AddLevel(ItemEnum.ItemColorBrightGreen);
        AddLevel(ItemEnum.ItemHatFemale06);
        AddLevel(ItemEnum.ItemColorBlue);
    }
    private static void AddLevel(params ItemEnum[] items)
    {
        for (int i = 0; i < items.Length; ++i)
        {
            if (sUnlockLevelsForItem.ContainsKey(items[i]))
            {
                Debug.LogWarning(items[i] + " is already registered in mUnlockLevelsForItem Dictionary!");
            }
            // Every item passed in one call shares the same level.
            sUnlockLevelsForItem.Add(items[i], sLevelCount);
        }
        // Increments once per call, not per item, so a group of three still advances the counter
        // by one.
        sLevelCount++;
    }

    public override bool IsFulfilled()
    {
        // Unlocked once the player reaches or passes the resolved level.
        return GlobalGameObjects.PlayerStats.Level >= GetLevel();
    }

    public override string GetUnlockMessage()
    {
        Dictionary<string, string> replaceStrings = new Dictionary<string, string>();
        replaceStrings.Add("number", GetLevel().ToString());
        return galrerel.Language.GetStringWithParams("T_ITEM_UNLOCK_BY_LEVEL", replaceStrings);
    }
        
    /// <summary>
    /// Uses the same level number as GetUnlockMessage, but fills it into the locked-scenario text.
    /// </summary>
    public string GetEnvironmentUnlockMessage()
    {
        Dictionary<string, string> replaceStrings = new Dictionary<string, string>();
        replaceStrings.Add("number", GetLevel().ToString());
        return galrerel.Language.GetStringWithParams("T_SCENARIO_LOCKED", replaceStrings);
    }
}
