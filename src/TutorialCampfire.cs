/*
 * Teaches buying a campfire. Init adds the campfire item to the tutorial's items. OnStart queues
 * an arrow, a story bubble and a buy-campfire challenge. Solving, like skipping, skips the
 * challenge wait and unlocks the hot water bottle, and solving then queues the move-objects
 * tutorial.
 */
using UnityEngine;

public class TutorialCampfire : Tutorial
{
    protected override void Init()
    {
        base.Init();
        mTutorialItems.Add(ItemEnum.ItemCampFire);
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_CAMPFIRE_02";
            hintType = HintType.kHintCampfire;

            TutorialElement arrowElement = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f);
            // The arrow's callback rewrites the bubble's text, so the day-or-night choice made
            // below is made again at the time the callback runs.
            arrowElement.SetCallback(this.UpdateSpeechbubbleText);
            mTutorialElements.Enqueue(arrowElement);

            // A day time value under 0.5 picks the night key. For example, 0.3 gives the night
            // text, and 0.5 or more gives the day text.
            string storyText = DayController.dayTimeValue < 0.5f ? "T_TUTORIAL_CAMPFIRE_01_NIGHT" : "T_TUTORIAL_CAMPFIRE_01";
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, storyText, true));
            mTutorialElements.Enqueue(new TutorialElementChallenge(this, typeof(ChallengeBuyCampfire)));
            return true;
        }
        return false;
    }

    private void UpdateSpeechbubbleText()
    {
        // Acts only when a speech bubble is at the front of the queue at callback time; any other
        // element leaves the text unchanged.
        TutorialElementSpeechBubble bubble = mTutorialElements.Peek() as TutorialElementSpeechBubble;
        if (bubble != null)
        {
            string storyText = DayController.dayTimeValue < 0.5f ? "T_TUTORIAL_CAMPFIRE_01_NIGHT" : "T_TUTORIAL_CAMPFIRE_01";
            bubble.SetDescription(storyText);
        }
    }

    public override void OnSkip()
    {
        base.OnSkip();
        GlobalGameObjects.ChallengeController.SkipWaitTime();
        ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemHotWaterBottle).Unlock(true);
    }

    public override void OnSolved()
    {
        base.OnSolved();
        // Reuses OnSkip, so a solved tutorial also skips the challenge wait time and unlocks the
        // hot water bottle.
        OnSkip();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialMoveObjects>(3f);
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }
}
