/*
 * Shows the wood hint and points a down arrow with the tree-01 text at the target. Solving queues
 * the flower-picking tutorial with the argument 3f, and that tutorial in turn queues the tree
 * tutorial.
 */
using UnityEngine;

public class TutorialWood : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_WOOD";
            hintType = HintType.kHintWood;
            enqueueOnTargetRemoved = false;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_TREE_01", TutorialElementArrow.Direction.kDown, mTarget, false, 2.0f));
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPickFlowers>(3f);
    }
}
