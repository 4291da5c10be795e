/*
 * Drops the target sheep's mood to 25 at start, then runs an arrow, two speech bubbles and a
 * ChallengeCollectHappystarSingle challenge. When solved, it unlocks TutorialHappyStars and raises
 * the sheep's mood to 75. No checkmark is shown.
 */
using UnityEngine;

public class TutorialPlay : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_PLAY";
            hintType = HintType.kHintPlay;

            //set mood to lose happystar 3
            if (mTarget != null) {
                FlockSheep sheep = mTarget.GetComponent<FlockSheep>();
                if (sheep != null) {
                    sheep.mood = 25f;
                }
            }
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PLAY_01", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PLAY_02", true));
            mTutorialElements.Enqueue(new TutorialElementChallenge(this, typeof(ChallengeCollectHappystarSingle)));
            return true;
        }
        return false;
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().UnlockTutorial<TutorialHappyStars>();
        // The mood lowered to 25 at start is lifted to 75 only if the target has a FlockSheep.
        FlockSheep sheep = mTarget.GetComponent<FlockSheep>();
        if (sheep != null) {
            sheep.mood = 75;
        }
    }
}
