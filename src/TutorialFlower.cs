/*
 * Shows one arrow at the target for the flower-feeding lesson.
 */
using UnityEngine;

public class TutorialFlower : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_FEED_FLOWERS";
            hintType = HintType.kHintFeedFlowers;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_FLOWERS_01", TutorialElementArrow.Direction.kDown, mTarget, false, 1f));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Below two remaining sheep (the count is a float), the tutorial resets, re-queues its own
    /// type with delay 3f and stops itself. With one sheep left, it therefore starts over later.
    /// </summary>
    public override void OnSheepDied(float numberOfSheepLeft)
    {
        if (numberOfSheepLeft < 2) {
            Reset();
            TutorialSystem.GetInstance().EnqueueTutorial(GetType(), 3f);
            TutorialSystem.GetInstance().StopTutorial(this, false);
        }
    }
}
