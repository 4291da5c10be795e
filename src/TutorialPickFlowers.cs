/*
 * Teaches picking flower petals. An arrow and two bubbles are queued, and the last bubble's
 * callback picks or spawns a flower, highlights it, allows it to be harvested and forces it to be
 * investigated. Solving queues the tree and rate-me tutorials and clears forceInvestigate on every
 * flower in the pasture.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialPickFlowers : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_PICK_FLOWERS";
            hintType = HintType.kHintPickFlowers;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            // Sets up the highlight text now; SpawnFlower chooses the flower later.
            InitHighlight("T_TUTORIAL_FLOWER_PETALS_01", TutorialElementArrow.Direction.kDown, 1.0f);
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_FLOWER_PETALS_02", true));
            // Although named board, this is a speech bubble; its callback brings the flower into
            // play.
            TutorialElement board = new TutorialElementSpeechBubble(this, "T_TUTORIAL_FLOWER_PETALS_03", true);
            board.SetCallback(this.SpawnFlower);
            mTutorialElements.Enqueue(board);

            return true;
        }
        return false;
    }

    void SpawnFlower()
    {
        GameObject spawnedFlower = null;
        Consumable consumable = null;
        float biggestConsumeValue = 0;
        List<GameObject> inPasture = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower);
        for (int i = 0; i < inPasture.Count; i++)
        {
            consumable = inPasture[i].GetComponent<Consumable>();
            // A flower qualifies only above half its maximum, and the largest consumeValue wins.
            // For example, with a max of 8 and values 3, 5 and 6, the 5 and 6 qualify and 6 is
            // picked.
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

        ResourceSpawner rs = spawnedFlower.GetComponent<ResourceSpawner>();
        if (rs != null)
        {
            rs.AllowResourceHarvest();
        }

        consumable = spawnedFlower.GetComponent<Consumable>();
        if (consumable != null)
        {
            // OnSolved clears this flag again on all flowers in the pasture.
            consumable.forceInvestigate = true;
        }
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialTree>(3f);
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialRateMe>(3f);
        List<GameObject> inPasture = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower);
        for (int i = 0; i < inPasture.Count; i++)
        {
            Consumable comp = inPasture[i].GetComponent<Consumable>();
            if (comp != null)
            {
                comp.forceInvestigate = false;
            }
        }
    }
}
