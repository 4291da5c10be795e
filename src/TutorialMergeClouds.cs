/*
 * Teaches merging clouds with an arrow, a speech bubble and a board, and raises the cloud density
 * target to 25 at start. Solving queues TutorialPuddlesSmall and sets cloud speeds to the
 * 0.05–0.15 range.
 */
using UnityEngine;

public class TutorialMergeClouds : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_MERGE_CLOUDS";
            hintType = Tutorial.HintType.kHintMergeClouds;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_CLOUDS_01", true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_CLOUDS_02", "tut_merge_clouds", 3));
            Cloud.CloudDensityController densityController = GlobalGameObjects.CloudDensityController;
            // With no density controller present, the target amount stays as it was.
            if (densityController != null) {
                densityController.cloudTargetAmount = 25;
            }
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPuddlesSmall>(3f);
        // TutorialPuddlesSmall later overwrites these speeds in StopWind (0) and StartWind
        // (0.1–0.3).
        GlobalGameObjects.CloudMaster.cloudMaxSpeed = 0.15f;
        GlobalGameObjects.CloudMaster.cloudMinSpeed = 0.05f;
    }
}
