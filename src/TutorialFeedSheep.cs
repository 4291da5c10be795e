/*
 * Teaches feeding on the sheep with the lowest food value. It queues an arrow, then three speech
 * bubbles (the first one names the sheep), then a board whose callback spawns grass near that
 * sheep. SpawnGrass moves the highlight onto the new grass and scrolls the camera when the grass
 * lands off centre. Solving queues TutorialTurnSheep.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialFeedSheep : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_EAT";
            hintType = HintType.kHintSpecific;

            FlockSheep mSheepTarget = mTarget.GetComponent<FlockSheep>();

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_01", TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            // The sheep's Name is itself passed through Language.Get before it fills the "name"
            // parameter of the bubble text.
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, galrerel.Language.GetStringWithParams("T_TUTORIAL_EAT_01", "name", galrerel.Language.Get(mSheepTarget.Name)), true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_EAT_02", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_EAT_03", true));

            TutorialElement board = new TutorialElementBoard(this, "T_TUTORIAL_EAT_04", "tut_feed_sheep", 3);
            board.SetCallback(SpawnGrass);
            mTutorialElements.Enqueue(board);

            InitHighlight("T_TUTORIAL_FLOWERS_01", TutorialElementArrow.Direction.kDown, 1f);

            return true;
        }
        return false;
    }

    /// <summary>
    /// A linear scan keeps the first sheep with the strictly smallest food.value, so ties keep the
    /// earlier one. For example, values 5, 2, 2 select index 1. An empty flock returns null.
    /// </summary>
    public override GameObject FindTarget()
    {
        List<FlockSheep> sheep = GlobalGameObjects.FlockManager.mSheeps;
        if (sheep.Count > 0) {
            FlockSheep retval = sheep[0];
            for (int i = 1; i < sheep.Count; ++i) {
                if (sheep[i].food.value < retval.food.value) {
                    retval = sheep[i];
                }
            }
            return retval.gameObject;
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Does not call base.OnLoaded(), so the base behaviour on load is skipped entirely.
    /// </summary>
    public override void OnLoaded()
    {
    }

    /// <summary>
    /// Spawns grass around the target sheep's transform and makes the spawned object the new
    /// highlight.
    /// </summary>
    private void SpawnGrass()
    {
        ConsumablesSpawnManager consumablesSpawner = GlobalGameObjects.ConsumablesSpawnManager;
        GameObject spawnedObject = consumablesSpawner.SpawnAtRandomPosition(ref consumablesSpawner.grass, 6, mTarget.transform, true);
        SetHightlight(spawnedObject);
        Vector3 heightOffset = Camera.main.WorldToScreenPoint(spawnedObject.transform.position);
        Vector3 targetScreenPosition = heightOffset;
        // Grass more than one world unit right of x = 0 is scrolled to 80% of the screen width,
        // and grass more than one unit left goes to 20%. The screen y is kept. For example, grass
        // at x = 3 on a 1000-pixel screen is brought to screen x 800. Within [-1, 1] the method
        // returns without scrolling.
        if (spawnedObject.transform.position.x > 1f) {
            targetScreenPosition.x = Screen.width * 0.8f;
        }
        else if (spawnedObject.transform.position.x < -1f) {
            targetScreenPosition.x = Screen.width * 0.2f;
        }
        else {
            return;
        }

        GlobalGameObjects.CameraController.ScrollToPoint(spawnedObject.transform.position, targetScreenPosition, 1f);
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialTurnSheep>(3f);
    }
}
