/*
 * Teaches buying a tree seedling. Init adds the seedling item, and OnStart queues an arrow, a
 * bubble and a buy-tree challenge. Solving also runs OnSkip before queuing the campfire tutorial,
 * and no checkmark is shown.
 */
using UnityEngine;

public class TutorialTree : Tutorial
{
    protected override void Init()
    {
        base.Init();
        mTutorialItems.Add(ItemEnum.ItemTreeSeedling);
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_TREE_03";
            hintType = HintType.kHintTree;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_TREE_02", true));
            mTutorialElements.Enqueue(new TutorialElementChallenge(this, typeof(ChallengeBuyTree)));
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        // OnSkip is not overridden here, so this runs the base skip steps after the base solve
        // steps.
        OnSkip();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialCampfire>(3f);
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }
}
