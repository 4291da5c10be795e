/*
 * Explains dark clouds with an arrow, a bubble and a board. The board's callback runs OnSkip,
 * which resets the cloud target amount to its default. Solving queues the mushroom tutorial with
 * 3f.
 */
using UnityEngine;

public class TutorialThunderCloud : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_THUNDER_01", true));
            TutorialElementBoard board = new TutorialElementBoard(this, "T_TUTORIAL_THUNDER_02", "dark_cloud", 3);
            // OnSkip is reused as the callback, so base.OnSkip also runs at that point, not only
            // on a real skip.
            board.SetCallback(this.OnSkip);
            mTutorialElements.Enqueue(board);
            return true;
        }
        return false;
    }

    public override void OnSkip()
    {
        base.OnSkip();
        Cloud.CloudDensityController ctr = GlobalGameObjects.CloudDensityController;
        if (ctr != null)
        {
            ctr.cloudTargetAmount = Cloud.CloudDensityController.DEFAULT_CLOUD_AMOUNT;
        }
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialMushroom>(3f);
    }
}
