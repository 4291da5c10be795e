/*
 * Points an up arrow with the thunder-03 text at the target and solves when its queue ends. It
 * does not save an active state, is not re-queued when the target is removed, and shows no
 * checkmark.
 */
using UnityEngine;

public class TutorialLightning : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_THUNDER_03", TutorialElementArrow.Direction.kUp, mTarget, true, -0.9f, false));
            mSolveOnQueueEnd = true;
            canBeSolvedDuringHighlight = true;
            enqueueOnTargetRemoved = false;
            saveTutorialStateActive = false;
            return true;
        }
        return false;
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }
}
