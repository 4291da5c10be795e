/*
 * Teaches turning a sheep through an arrow, a speech bubble and a ChallengeTurnSheepSingle
 * challenge. It hides the checkmark and queues TutorialThrowSheep when solved.
 */
using UnityEngine;

public class TutorialTurnSheep : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_TURN";
            hintType = HintType.kHintSpecific;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_02", TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_TURN_01", true));

            // The challenge comes last in the queue, after both text elements.
            mTutorialElements.Enqueue(new TutorialElementChallenge(this, typeof(ChallengeTurnSheepSingle)));
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialThrowSheep>(3f);
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }
}
