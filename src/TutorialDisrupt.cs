/*
 * Runs a short tutorial made of an arrow, a speech bubble and a board, queued in that order once
 * base.OnStart() succeeds. The board's callback and OnSkip both call ForceHappyStar, so finishing
 * the board and skipping the tutorial lead to the same result: TutorialFirstHappyStar is unlocked
 * and the target's PlanController is told to force a happy star.
 */
using UnityEngine;

public class TutorialDisrupt : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_DISRUPT";
            hintType = HintType.kHintSpecific;
            canBeSolvedDuringHighlight = true;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_DISRUPT_01", true));

            TutorialElement finalMessage = new TutorialElementBoard(this, "T_TUTORIAL_DISRUPT_02", "tut_happystar", 0);
            finalMessage.SetCallback(ForceHappyStar);
            mTutorialElements.Enqueue(finalMessage);
            return true;
        }
        return false;
    }

    public override void OnSkip()
    {
        base.OnSkip();
        ForceHappyStar();
    }

    private void ForceHappyStar()
    {
        TutorialSystem.GetInstance().UnlockTutorial<TutorialFirstHappyStar>();
        // If mTarget is null or has no PlanController, only the forcing is skipped; the unlock
        // above has already happened.
        if (mTarget != null) {
            PlanController sheep = mTarget.GetComponent<PlanController>();
            if (sheep != null) {
                sheep.forceHappyStar();
	        }
        }
    }
    public override bool GetShowCheckmark()
    {
        return false;
    }
}
