/*
 * Points an arrow at the big puddle nearest the horizontal centre of the screen and sets that
 * puddle's consumeValueLossPerMinute to zero. Once solved, it queues TutorialSplitClouds with a
 * delay argument of 3f.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialDrinkWater : Tutorial
{
    protected override bool OnStart()
    {
        hintText = "T_HINT_DRINK";
        hintType = HintType.kHintSpecific;

        if (base.OnStart()) {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_DRINK_WATER", TutorialElementArrow.Direction.kDown, mTarget, false, 1f));
            // Only a target that carries a PuddleWaterController has its loss rate changed.
            PuddleWaterController puddle = mTarget.GetComponent<PuddleWaterController>();
            if (puddle != null) {
                puddle.consumeValueLossPerMinute = 0f;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans the pooled pasture puddles and keeps only big ones, measured by their offset in pixels
    /// from the screen's vertical centre line. Example: with a camera 800 pixels wide, puddles at
    /// screen x 300 and 520 give offsets -100 and 120, so the first one wins. Returns null when no
    /// big puddle exists.
    /// </summary>
    public override GameObject FindTarget()
    {
        List<GameObject> puddles = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle);
        GameObject puddle = null;
        float screenX = float.MaxValue;
        for (int i = 0; i < puddles.Count; ++i) {
            GameObject puddle2 = puddles[i];
            if (puddle2 != null) {
                PuddleMeshGenerator meshGenerator = puddle2.GetComponent<PuddleMeshGenerator>();
                if (meshGenerator != null && meshGenerator.isBigPuddle) {
                    float mScreenX = Camera.main.WorldToScreenPoint(puddle2.transform.position).x - Camera.main.pixelWidth / 2;
                    if (puddle == null || Mathf.Abs(mScreenX) < Mathf.Abs(screenX)) {
                        puddle = puddle2;
                        screenX = mScreenX;
                    }
                }
            }
        }
        return puddle;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialSplitClouds>(3f);
    }
}
