/*
 * Points a down arrow with the well text at the target and does not re-queue when the target is
 * removed.
 */
using UnityEngine;

public class TutorialWell : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            enqueueOnTargetRemoved = false;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_WELL", TutorialElementArrow.Direction.kDown, mTarget, false, 2.0f));
            return true;
        }
        return false;
    }
}
