/*
 * Points a down arrow with the campfire-03 text at the target and, when a cloud density controller
 * exists, resets its cloud target amount to the default.
 */
using UnityEngine;

public class TutorialReignite : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            enqueueOnTargetRemoved = false;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_CAMPFIRE_03", TutorialElementArrow.Direction.kDown, mTarget, false, 0.5f));

            Cloud.CloudDensityController ctr = GlobalGameObjects.CloudDensityController;
            if (ctr != null)
            {
                ctr.cloudTargetAmount = Cloud.CloudDensityController.DEFAULT_CLOUD_AMOUNT;
            }

            return true;
        }
        return false;
    }
}
