/*
 * Shared start logic for the partner tutorials. Subclasses set mGender and mText, then OnStart
 * queues an arrow. If a suitable partner exists, it also queues a bubble naming that partner and a
 * board whose callback picks or spawns a flower to highlight. Solving shows the love tutorial on
 * the same target. Dropping below two sheep restarts the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialPartner : Tutorial
{
    /// <summary>
    /// Set by the subclass before OnStart. When the target has this gender, no partner bubble or
    /// board is queued.
    /// </summary>
    protected FlockSheep.SheepGender mGender;
    /// <summary>
    /// Language key of the partner bubble; the partner's localized name fills its "name" parameter.
    /// </summary>
    protected string mText;

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_FEED_FLOWERS";
            hintType = HintType.kHintFeedFlowers;
            canBeSolvedDuringHighlight = true;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, galrerel.Language.Get("T_TUTORIAL_POKE_SHEEP_03"), TutorialElementArrow.Direction.kDown, null, true, 0.35f));

            FlockSheep flockSheepTarget = mTarget.GetComponent<FlockSheep>();
            // Only sets up the highlight text; SpawnFlower chooses the object later.
            InitHighlight("T_TUTORIAL_FLOWERS_01", TutorialElementArrow.Direction.kDown, 1.0f);

            if (flockSheepTarget != null)
            {
                List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
                FlockSheep flockSheep = null;
                for (int i = 0; i < sheeps.Count; i++)
                {
                    flockSheep = sheeps[i];
                    // The first sheep in flock order that is not the target, has the other gender
                    // and is not a baby becomes the partner. The check also requires the target's
                    // gender to differ from mGender.
                    if (flockSheep != flockSheepTarget && flockSheep.gender != flockSheepTarget.gender && !flockSheep.IsBaby() && flockSheepTarget.gender != mGender)
                    {
                        mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, galrerel.Language.GetStringWithParams(mText, "name", galrerel.Language.Get(flockSheep.Name)), true));
                        TutorialElementBoard tutorialElementBoard = new TutorialElementBoard(this, "T_TUTORIAL_FLOWERS_04", "tut_partner", 3);
                        tutorialElementBoard.SetCallback(SpawnFlower);
                        mTutorialElements.Enqueue(tutorialElementBoard);
                        break;
                    }
                }

                return true;
            }
        }
        return false;
    }

    private void SpawnFlower()
    {
        // A tutorial already in kStateDone spawns and highlights nothing.
        if (mState == TutorialState.kStateDone)
        {
            return;
        }

        GameObject spawnedFlower = null;
        float biggestConsumeValue = 0;
        List<GameObject> inPasture = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower);
        for (int i = 0; i < inPasture.Count; i++)
        {
            Consumable consumable = inPasture[i].GetComponent<Consumable>();
            // A flower counts only when its consumeValue is above half its maximum, and the
            // largest value wins. For example, with a max of 10 and values 4, 7 and 9, the 4 is
            // dropped and 9 is chosen.
            if (consumable != null && consumable.consumeValue > consumable.maxConsumeValue * 0.5f)
            {
                if (spawnedFlower == null || consumable.consumeValue > biggestConsumeValue)
                {
                    spawnedFlower = inPasture[i];
                    biggestConsumeValue = consumable.consumeValue;
                }
            }
        }

        // When no flower qualifies, including when the pasture has none, a new one is spawned from
        // the flowers list with the argument 6.
        if (spawnedFlower == null)
        {
            ConsumablesSpawnManager instance = GlobalGameObjects.ConsumablesSpawnManager;
            spawnedFlower = instance.SpawnAtRandomPosition(ref instance.flowers, 6);
        }

        SetHightlight(spawnedFlower);
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().ShowTutorial<TutorialLove>(mTarget);
    }

    public override void OnSheepDied(float numberOfSheepLeft)
    {
        // With, for example, one sheep left there can be no partner. The tutorial resets, queues a
        // new run of its own type with 3f, and stops this run.
        if (numberOfSheepLeft < 2)
        {
            Reset();
            TutorialSystem.GetInstance().EnqueueTutorial(this.GetType(), 3f);
            TutorialSystem.GetInstance().StopTutorial(this, false);
        }
    }
}
