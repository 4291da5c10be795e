/*
 * Points an up arrow with the balloons text at the target. It solves when the queue ends, can be
 * solved while highlighted, and shows no checkmark.
 */
using UnityEngine;

public class TutorialReadBalloon : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_BALLOONS", TutorialElementArrow.Direction.kUp, mTarget, true, -0.9f, false));
            mSolveOnQueueEnd = true;
            canBeSolvedDuringHighlight = true;
            return true;
        }
        return false;
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }
}
