/*
 * Adds two hat items in Init and runs an arrow, two speech bubbles and a ChallengeHatRandom
 * challenge. It can be solved during the highlight and shows no checkmark. On solving, it grows up
 * one baby female sheep and queues TutorialPhotoSheep.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialHat : Tutorial
{
    protected override void Init()
    {
        base.Init();

        mTutorialItems.Add(ItemEnum.ItemHatBasecap);
        mTutorialItems.Add(ItemEnum.ItemHatFemale05);
    }

    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_HAT";
            hintType = HintType.kHintHat;
            canBeSolvedDuringHighlight = true;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_HAT_01", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_HAT_02", true));
            mTutorialElements.Enqueue(new TutorialElementChallenge(this, typeof(ChallengeHatRandom)));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the base runs here, so skipping grows up no sheep and queues nothing from this class.
    /// </summary>
    public override void OnSkip()
    {
        base.OnSkip();
    }

    public override void OnSolved()
    {
        base.OnSolved();
        List<FlockSheep> sheep = GlobalGameObjects.FlockManager.mSheeps;
        FlockSheep youngestSheep = null;
        // Among baby females, keeps the one with the largest GetLifeTime(). The comparison is
        // strict, so ties keep the earlier sheep. For example, lifetimes 4 and 9 pick the 9. If no
        // candidate exists, no sheep grows, but TutorialPhotoSheep is still queued.
        for (int i = 0; i < sheep.Count; ++i) {
            if (sheep[i].IsBaby() && sheep[i].gender == FlockSheep.SheepGender.Female) {
                if (youngestSheep == null || sheep[i].GetLifeTime() > youngestSheep.GetLifeTime()) {
                    youngestSheep = sheep[i];
                }
            }
        }
        if (youngestSheep != null) {
            youngestSheep.GrowUp();
        }
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPhotoSheep>(3f);
    }
    public override bool GetShowCheckmark()
    {
        return false;
    }
}
