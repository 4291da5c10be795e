/*
 * Completes at the end of its queue: an arrow, a bubble, then a last bubble whose callback closes
 * the shop HUD. When solved, it spawns experience bubbles at the target and queues
 * TutorialLongpressItem with delay 10f.
 */
using UnityEngine;

public class TutorialLevelUp : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            mSolveOnQueueEnd = true;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_LEVELUP_01", true));

            TutorialElementSpeechBubble lastMessage = new TutorialElementSpeechBubble(this, "T_TUTORIAL_LEVELUP_02", true);
            lastMessage.SetCallback(CloseShop);
            mTutorialElements.Enqueue(lastMessage);
            return true;
        }
        return false;
    }

	private void CloseShop() 
	{
		GlobalGameObjects.ShopHud.CloseShop();
	}

    public override void OnSolved()
    {
        base.OnSolved();
        //Make sure the player has enough experience to reach level two.
        ExpBubbles.Spawn(GlobalGameObjects.PlayerStats.GetExperienceLeftForLevelUp() + 1, mTarget.transform.position);
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialLongpressItem>(10f);
    }
}
