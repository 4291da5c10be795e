/*
 * Keeps a fixed set of items locked as tutorial items. GetRequirement fills the static list on its
 * first call and returns a fresh instance for a listed item, or null otherwise. IsFulfilled always
 * returns false, so a listed item never passes this check.
 */
using System.Collections.Generic;

public class TutorialRequirement : Requirement
{
    private static List<ItemEnum> mTutorialItems = null;
    public static TutorialRequirement GetRequirement(ItemEnum itemIdentifier)
    {
        if (mTutorialItems == null)
        {
            // initialize list
            mTutorialItems = new List<ItemEnum>();
            mTutorialItems.Add(ItemEnum.ItemBuySheep);
            mTutorialItems.Add(ItemEnum.ItemScissors);
            mTutorialItems.Add(ItemEnum.ItemFlowerSeedling);
            mTutorialItems.Add(ItemEnum.ItemHerbSeedling);
            mTutorialItems.Add(ItemEnum.ItemCampFire);
            mTutorialItems.Add(ItemEnum.ItemHatBasecap);
            mTutorialItems.Add(ItemEnum.ItemHatFemale05);
            mTutorialItems.Add(ItemEnum.ItemHotWaterBottle);
        }

        for (int i = 0; i < mTutorialItems.Count; i++)
        {
            if (mTutorialItems[i] == itemIdentifier)
            {
                // Returned without mItemIdentifier set; Requirement.AddRequirement stamps the
                // identifier afterwards.
                return new TutorialRequirement();
            }
        }
        return null;
    }

    public override bool IsFulfilled() { return false; }

    public override string GetUnlockMessage()
    {
        return galrerel.Language.Get("T_ITEM_UNLOCK_BY_TUTORIAL");
    }
}
