/*
 * Locked at Init and unlocked when TutorialPlay is solved. It targets a HappyStarInputHandler
 * found in the scene and disables auto-collect on it. It finishes once its one arrow element ends,
 * because mSolveOnQueueEnd is set. No checkmark is shown, and solving queues TutorialShop.
 */
using UnityEngine;

public class TutorialHappyStars : Tutorial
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
            // A target without a CollectableInputHandler is left unchanged.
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

    public override bool GetShowCheckmark()
    {
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialShop>(3f);
    }

    /// <summary>
    /// Logs an error and returns null when no HappyStarInputHandler exists.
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
