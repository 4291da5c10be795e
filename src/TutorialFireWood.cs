/*
 * Shows the campfire hint and points a down arrow with the campfire-04 text at the target;
 * enqueueOnTargetRemoved is turned off before the arrow is queued.
 */
using UnityEngine;

public class TutorialFireWood : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_CAMPFIRE_02";
            hintType = HintType.kHintCampfire;
            enqueueOnTargetRemoved = false;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_CAMPFIRE_04", TutorialElementArrow.Direction.kDown, mTarget, false, 0.35f));
            return true;
        }
        return false;
    }
}
