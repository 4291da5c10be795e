/*
 * Enables screenshots and points a down-right arrow at the screenshot display's button. Solving
 * queues TutorialPlantFlowers.
 */
using UnityEngine;

public class TutorialPhotoButton : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())	{
            canBeSolvedDuringHighlight = true;

            GlobalGameObjects.ScreenshotManager.EnableScreenshots();
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_PHOTO_02", TutorialElementArrow.Direction.kDownRight, null, true, 0.2f, false, true));
            return true;
        }
        return false;
    }

    public override GameObject FindTarget()
    {
        return GlobalGameObjects.ScreenshotDisplay.GetButton();
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPlantFlowers>(3f);
    }


    /// <summary>
    /// Screenshots are also enabled on skip, so the feature ends up on whether the tutorial runs or
    /// is skipped.
    /// </summary>
    public override void OnSkip()
    {
        base.OnSkip();
		GlobalGameObjects.ScreenshotManager.EnableScreenshots();
    }
}
