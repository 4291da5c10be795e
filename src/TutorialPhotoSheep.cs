/*
 * Shows an arrow and one speech bubble and completes at the end of its queue. It then shows
 * TutorialPhotoButton immediately through ShowTutorial, with a null argument, instead of queuing
 * it after a delay.
 */
using UnityEngine;
using galrerel;

public class TutorialPhotoSheep : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            mSolveOnQueueEnd = true;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            // This bubble receives text already passed through Language.Get rather than the bare
            // key.
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, galrerel.Language.Get("T_TUTORIAL_PHOTO_01"), true));

            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();  
        TutorialSystem.GetInstance().ShowTutorial<TutorialPhotoButton>(null);
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }
}
