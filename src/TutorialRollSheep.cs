/*
 * Teaches rolling a sheep with an arrow, a speech bubble and a board. Solving queues
 * TutorialDisrupt and sets the target sheep's mood to 100.
 */
using UnityEngine;

public class TutorialRollSheep : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_ROLL";
            hintType = HintType.kHintSpecific;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_ROLL_01", true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_ROLL_02", "tut_roll_sheep", 3));
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialDisrupt>(3f);
        // If the target or its FlockSheep is missing, only the next tutorial is queued.
        if (mTarget != null) {
            FlockSheep sheep = mTarget.GetComponent<FlockSheep>();
            if (sheep != null) {
                sheep.mood = 100f;
            }
        }
    }
}
