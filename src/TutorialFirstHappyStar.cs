/*
 * Starts locked, because Init overrides the base state, and is unlocked by TutorialDisrupt. It
 * targets the HappyStarInputHandler found in the scene and turns off auto-collect on its
 * CollectableInputHandler. Its single arrow is followed by mSolveOnQueueEnd, so it completes at
 * the end of its queue. Solving queues TutorialTPlay.
 */
using UnityEngine;

public class TutorialFirstHappyStar : Tutorial
{
    protected override void Init()
    {
        base.Init();
        mState = TutorialState.kStateLocked;
    }

    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_HAPPY_STARS";
            hintType = Tutorial.HintType.kHintHappystar;
            CollectableInputHandler input = mTarget.GetComponent<CollectableInputHandler>();
            if (input != null) {
                input.autoCollect = false;
            }

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_HAPPY_STARS_01", TutorialElementArrow.Direction.kDown, null, true, 0.35f, false));
            mSolveOnQueueEnd = true;
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPlay>(3f);
    }

    /// <summary>
    /// Uses whichever HappyStarInputHandler FindObjectOfType returns. If there is none, it logs an
    /// error and returns null.
    /// </summary>
    public override GameObject FindTarget()
    {
        HappyStarInputHandler happyStarInputHandler = Object.FindObjectOfType<HappyStarInputHandler>();
        if (happyStarInputHandler != null) {
            return happyStarInputHandler.gameObject;
        }
        else {
            Debug.LogError("Tutorial can't find a valid target.");
            return null;
        }
    }
}
