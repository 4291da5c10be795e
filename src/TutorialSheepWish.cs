/*
 * Shows an arrow followed by a sheep-wish challenge. The tutorial can be solved while highlighted
 * and shows no checkmark; TutorialLongpressSheep shows it on solve.
 */
using UnityEngine;

public class TutorialSheepWish : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            canBeSolvedDuringHighlight = true;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementChallenge(this, typeof(ChallengeSheepWish)));
            return true;
        }
        return false;
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }
}
