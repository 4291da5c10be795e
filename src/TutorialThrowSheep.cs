/*
 * Teaches throwing a sheep with an arrow, a speech bubble and a board, and queues
 * TutorialRollSheep with delay 3f when solved.
 */
using UnityEngine;

public class TutorialThrowSheep : Tutorial {
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_THROW";
            hintType = HintType.kHintSpecific;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_THROW_01", true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_THROW_02", "tut_throw_sheep", 3));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Forms the chain TurnSheep, ThrowSheep, RollSheep, Disrupt, in which each tutorial queues the
    /// next one on solve.
    /// </summary>
    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialRollSheep>(3f);
    }
}
