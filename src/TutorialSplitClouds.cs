/*
 * Teaches splitting clouds with an arrow, a speech bubble and a board. Solving unlocks
 * TutorialWool, then looks for the adult sheep nearest the horizontal screen centre whose wool
 * size is below kSizeMaximum and sets that sheep's wool to 25.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialSplitClouds : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_CLOUDS_SPLIT_01", true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_CLOUDS_SPLIT_02", "tut_split_clouds", 3));
            return true;
        }
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().UnlockTutorial<TutorialWool>();

        List<FlockSheep> sheep = GlobalGameObjects.FlockManager.mSheeps;
        if (sheep.Count > 0) {
            FlockSheep sheep2 = null;
            float screenX = float.MaxValue;
            for (int i = 0; i < sheep.Count; ++i) {
                BaseAnimationController animationController = sheep[i].GetComponent<BaseAnimationController>();
                WoolSizeController wool = sheep[i].GetComponent<WoolSizeController>();
                if (animationController != null && animationController.isBaby == false && wool != null && wool.GetWoolSize() != WoolSizeController.WoolSize.kSizeMaximum) {
                    // This is the offset from the centre line in pixels. For example, at 1080
                    // width, screen x 700 gives 160 and 500 gives -40, so the sheep at 500 wins.
                    // The strict < keeps the first sheep on ties.
                    float mScreenX = Camera.main.WorldToScreenPoint(sheep[i].transform.position).x - Camera.main.pixelWidth / 2;
                    if (Mathf.Abs(mScreenX) < Mathf.Abs(screenX)) {
                        sheep2 = sheep[i];
                        screenX = mScreenX;
                    }
                }
            }
            
            // Wool changes only when the chosen sheep also has a PlanController. With no
            // candidate, nothing changes.
            if (sheep2 != null) {
                PlanController mood = sheep2.GetComponent<PlanController>();
                if (mood != null) {
                    sheep2.wool = 25f;
                }
            }
        }
    }
}
