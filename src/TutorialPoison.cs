/*
 * Guides curing a poisoned target sheep. After the opening arrow, the queue holds either a
 * not-poisoned bubble that solves the tutorial, or a poisoned bubble followed by an eat-herbs
 * challenge that spawns and highlights a herb. Skipping or solving unlocks the herb seedling in
 * the shop.
 */
using UnityEngine;

public class TutorialPoison : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_POISONED";
            hintType = HintType.kHintPoisoned;
            enqueueOnTargetRemoved = false;
            mOpenShopOnQueueEnd = false;

            TutorialElement element = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f);
            // The arrow's callback rebuilds the rest of the queue, so it follows the poison state
            // at that moment rather than at start.
            element.SetCallback(this.CheckPoisoned);
            mTutorialElements.Enqueue(element);

            AddElementsByTargetState();
            return true;
        }
        return false;
    }

    void CheckPoisoned()
    {
        // Clears every queued element before re-adding, so the elements added in OnStart are not
        // kept alongside the new ones.
        mTutorialElements.Clear();
        AddElementsByTargetState();
    }

    void AddElementsByTargetState()
    {
        FlockSheep flockSheep = mTarget.GetComponent<FlockSheep>();
        if (!flockSheep.poison.isPoisoned)
        {
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_MUSHROOM_05", false));
            // mSolveOnQueueEnd is set in both branches, so a rebuild always replaces the earlier
            // choice.
            mSolveOnQueueEnd = true;
        }
        else
        {
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_MUSHROOM_02", false));
            TutorialElementChallenge teCh = new TutorialElementChallenge(this, typeof(ChallengeEatHerbs));
            teCh.SetCallback(this.SpawnHerbs);
            mTutorialElements.Enqueue(teCh);
            mSolveOnQueueEnd = false;
        }
    }

    void SpawnHerbs()
    {
        ConsumablesSpawnManager instance = GlobalGameObjects.ConsumablesSpawnManager;
        GameObject spawnedHerb = instance.SpawnAtRandomPosition(ref instance.herbs, 6);
        // Stores the index returned by ShowHighlight in mDisplayHighlightIndex.
        mDisplayHighlightIndex = TutorialSystem.GetInstance().GetTutorialDisplay().ShowHighlight(spawnedHerb, "T_TUTORIAL_MUSHROOM_04", TutorialElementArrow.Direction.kDown, 1.0f);
    }

    void UnlockHerbs()
    {
        ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemHerbSeedling).Unlock(true);
    }

    public override void OnSkip()
    {
        base.OnSkip();
        UnlockHerbs();
    }

    public override void OnSolved()
    {
        base.OnSolved();
        UnlockHerbs();
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }
}
