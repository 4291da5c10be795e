/*
 * Explains long-pressing a sheep with an arrow, two speech bubbles and a board, queued in that
 * order. On solve, it shows the sheep-wish tutorial on the same target at once through
 * ShowTutorial instead of queuing it.
 */
using UnityEngine;

public class TutorialLongpressSheep : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_LONGPRESS_SHEEP_01", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_LONGPRESS_SHEEP_02", true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_LONGPRESS_SHEEP_03", "tut_longpress", 3));
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().ShowTutorial<TutorialSheepWish>(mTarget);
    }
}
