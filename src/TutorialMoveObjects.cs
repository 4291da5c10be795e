/*
 * Explains moving objects with an arrow, a speech bubble and a board. On solve, it queues the
 * thunder-cloud tutorial with the argument 3f.
 */
using UnityEngine;

public class TutorialMoveObjects : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_LONGPRESS_01", true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_LONGPRESS_02", "move_object", 3));
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialThunderCloud>(3f);
    }
}
