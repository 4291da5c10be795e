/*
 * Points an up arrow at the target heart. When solved, it queues the pasture-expansion tutorial
 * with 3f and marks hearts in the pasture to remove themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialHeart : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            enqueueOnTargetRemoved = false;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_FLOWERS_06", TutorialElementArrow.Direction.kUp, mTarget, false, -0.2f));
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialIncreasePasture>(3f);

        List<GameObject> hearts = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kSheepHeart);
        // Objects without a LoveHeartController are skipped, so only hearts that have the
        // controller get autoRemove set.
        for (int i = 0; i < hearts.Count; i++)
        {
            LoveHeartController ctr = hearts[i].GetComponent<LoveHeartController>();
            if (ctr != null)
            {
                ctr.autoRemove = true;
            }
        }
    }
}
