/*
 * Adds the flower seedling item in Init and teaches planting with an arrow, a speech bubble and a
 * board, whose texts go through Language.Get first. The class overrides no solve handler, so it
 * queues no follow-up tutorial itself.
 */
using UnityEngine;
using galrerel;

public class TutorialPlantFlowers : Tutorial {

    protected override void Init()
    {
        base.Init();

        mTutorialItems.Add(ItemEnum.ItemFlowerSeedling);
    }

    protected override bool OnStart()
    {
        if (base.OnStart())	{
            hintText = "T_HINT_PLANT_FLOWERS";
            hintType = HintType.kHintPlantFlowers;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f, true, false));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, galrerel.Language.Get("T_TUTORIAL_PLANT_FLOWERS_01"), true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, galrerel.Language.Get("T_TUTORIAL_PLANT_FLOWERS_02"), "tut_plant_flowers", 3));
            return true;
        }
        return false;
    }
}
