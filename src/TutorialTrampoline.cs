/*
 * Points an arrow at the trampoline target, then shows a board. mStepCount is 3, and the tutorial
 * is not re-queued when the target is removed.
 */
using UnityEngine;

public class TutorialTrampoline : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            enqueueOnTargetRemoved = false;
            mStepCount = 3;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, mTarget, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_TRAMPOLINE", "tut_trampolin", 3));
            return true;
        }
        return false;
    }
}
