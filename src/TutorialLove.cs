/*
 * Sets up a love demonstration. It sets the love value of the target sheep, and of one adult sheep
 * of the other gender, to -100, then shows an arrow and a board. It returns false when the target
 * has no FlockSheep.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialLove : Tutorial
{
    protected override bool OnStart()
    {
        // Set before base.OnStart runs, unlike the tutorials here that set it afterwards.
        canBeSolvedDuringHighlight = true;

        if (base.OnStart())
        {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f, false));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_FLOWERS_05", "tut_love", 3));

            List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
            FlockSheep flockSheep = null;
            FlockSheep flockSheepTarget = mTarget.GetComponent<FlockSheep>();
            if (flockSheepTarget != null)
            {
                // Only the first adult of a different gender in flock order is changed. Babies and
                // the target are skipped, and if no sheep matches, only the target's love is set.
                for (int i = 0; i < sheeps.Count; i++)
                {
                    flockSheep = sheeps[i];
                    if (flockSheep != flockSheepTarget && flockSheep.gender != flockSheepTarget.gender && !flockSheep.IsBaby() && flockSheepTarget.gender != flockSheep.gender)
                    {
                        flockSheep.love.value = -100;
                        break;
                    }
                }

                flockSheepTarget.love.value = -100;
                return true;
            }
        }
        return false;
    }
}
