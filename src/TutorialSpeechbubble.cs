/*
 * Points an arrow at a popup speech bubble found on the target or its parents. The arrow is angled
 * up-left when the bubble faces left and up-right otherwise, and uses the bubble's own arrow
 * offset.
 */
using UnityEngine;

public class TutorialSpeechbubble : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            saveTutorialStateActive = false;
            // Start fails when there is no target, or no PopupSpeechbubble on it or its parents,
            // even after base.OnStart succeeded.
            if (mTarget == null)
            {
                return false;
            }

            PopupSpeechbubble bubble = mTarget.GetComponentInParent<PopupSpeechbubble>();
            if (bubble == null)
            {
                return false;
            }

            TutorialElementArrow.Direction dir = TutorialElementArrow.Direction.kUpRight;
            if (bubble.faceLeft)
            {
                dir = TutorialElementArrow.Direction.kUpLeft;
            }
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, dir, mTarget, true, 0.70f, false, false, bubble.GetTutorialArrowOffset()));

            canBeSolvedDuringHighlight = true;

            return true;
        }
        return false;
    }
}
