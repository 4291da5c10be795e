/*
 * Points the player at the display of a full resource after a board about raising storage.
 * FindTarget supplies the target, and the tutorial can be solved while the highlight is showing.
 */
using UnityEngine;

public class TutorialIncreaseStorage : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            enqueueOnTargetRemoved = false;
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_INCREASE_STORAGE_01", "increase storage", 3));
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kRight, mTarget, true, 0.25f, false, true));
            canBeSolvedDuringHighlight = true;
            return true;
        }
        return false;
    }

    public override GameObject FindTarget()
    {
        // Walks the Resource values in enum order. It returns the display of the first one that is
        // at its limit, or null when none is full.
        Resource[] resources = (Resource[])System.Enum.GetValues(typeof(Resource));
        for (int i = 0; i < resources.Length; i++)
        {
            if (GlobalGameObjects.ResourceManager.IsAtResourceLimit(resources[i]))
            {
                return GlobalGameObjects.ResourceDisplay.GetResourceDisplay(resources[i]);
            }
        }
        return null;
    }
}
