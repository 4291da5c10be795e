/*
 * Teaches large puddles with an arrow, two speech bubbles and a board, and raises the cloud
 * density target to 30 at start. Solving shows TutorialDrinkWater, whose FindTarget looks for a
 * big puddle.
 */
using UnityEngine;

public class TutorialPuddlesLarge : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_PUDDLES_LARGE";
            hintType = HintType.kHintPuddle;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PUDDLE_LARGE_01", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PUDDLE_LARGE_02", true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_PUDDLE_LARGE_03", "tut_big_waterpuddle", 3));
            Cloud.CloudDensityController densityController = GlobalGameObjects.CloudDensityController;
            if (densityController != null) {
                densityController.cloudTargetAmount = 30;
            }
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        // ShowTutorial is used instead of EnqueueTutorial, so no delay argument is given.
        TutorialSystem.GetInstance().ShowTutorial<TutorialDrinkWater>(null);
    }
}
