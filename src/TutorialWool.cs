/*
 * Locked at Init and unlocked when TutorialSplitClouds is solved. It adds scissors to its items,
 * targets the sheep with the largest wool size, and runs an arrow, a speech bubble and a board. It
 * can be solved during the highlight, and solving queues TutorialHat.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialWool : Tutorial
{
    protected override void Init()
    {
        base.Init();
        mState = TutorialState.kStateLocked;

        mTutorialItems.Add(ItemEnum.ItemScissors);
    }

    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_CHALLENGE_DESC_COLLECT_WOOL";
            hintType = HintType.kHintScissors;
            canBeSolvedDuringHighlight = true;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_WOOL_01", true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_WOOL_02", "tut_use_scissor", 3));

            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares WoolSize as an int, starting from the first sheep, or 0 if that sheep has no
    /// WoolSizeController. A later sheep replaces the current choice only with a strictly larger
    /// size, so ties keep the earlier sheep. For example, sizes 1, 3, 3 select index 1. An empty
    /// flock returns null.
    /// </summary>
    public override GameObject FindTarget()
    {
        List<FlockSheep> sheep = GlobalGameObjects.FlockManager.mSheeps;
        if (sheep.Count > 0) {
            FlockSheep retval = sheep[0];
            int maxSize = 0;
            WoolSizeController wool = retval.GetComponent<WoolSizeController>();

            if (wool != null) {
                maxSize = (int) wool.GetWoolSize();
            }
            for (int i = 1; i < sheep.Count; ++i) {
                wool = sheep[i].GetComponent<WoolSizeController>();
                if (wool != null) {
                    int size = (int) wool.GetWoolSize();
                    if (size > maxSize) {
                        retval = sheep[i];
                        maxSize = size;
                    }
                }
            }
            return retval.gameObject;
        }
        else {
            return null;
        }
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialHat>(3f);
    }
}
