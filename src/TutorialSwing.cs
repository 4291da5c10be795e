/*
 * Points an arrow at the swing target, then shows a board. mStepCount is set to 3, and
 * enqueueOnTargetRemoved is turned off.
 */
using UnityEngine;

public class TutorialSwing : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            enqueueOnTargetRemoved = false;
            mStepCount = 3;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, mTarget, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_SWING_01", "tut_swing", 3));
            return true;
        }
        return false;
    }
}
