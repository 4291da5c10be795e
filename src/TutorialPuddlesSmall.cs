/*
 * Stops the clouds through the opening arrow's callback, explains small puddles with a bubble and
 * a board, and restores cloud speed to 0.1–0.3 through the board's callback or on skip. The cloud
 * density target is set to 30 at start, and solving queues TutorialPuddlesLarge.
 */
using UnityEngine;

public class TutorialPuddlesSmall : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            hintText = "T_HINT_PUDDLES_SMALL";
            hintType = HintType.kHintPuddle;

			// Despite its name, this variable holds the first element, an arrow, and its callback
			// is StopWind.
			TutorialElement lastElementSpeechBubble = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f);
			lastElementSpeechBubble.SetCallback(StopWind);
            mTutorialElements.Enqueue(lastElementSpeechBubble);
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PUDDLE_SMALL_01", true));
            TutorialElement lastElement = new TutorialElementBoard(this, "T_TUTORIAL_PUDDLE_SMALL_02", "tut_small_waterpuddle", 3);
			lastElement.SetCallback(StartWind);
            mTutorialElements.Enqueue(lastElement);

			Cloud.CloudDensityController densityController = GlobalGameObjects.CloudDensityController;
			if (densityController != null) {
				densityController.cloudTargetAmount = 30;
			}
			return true;
        }
        return false;
    }
	
	private void StopWind()
	{
		GlobalGameObjects.CloudMaster.cloudMaxSpeed = 0f;
		GlobalGameObjects.CloudMaster.cloudMinSpeed = 0f;
	}
	
	private void StartWind()
	{
		GlobalGameObjects.CloudMaster.cloudMaxSpeed = 0.3f;
		GlobalGameObjects.CloudMaster.cloudMinSpeed = 0.1f;
	}

    /// <summary>
    /// StartWind runs on skip so the clouds are not left at speed zero after StopWind.
    /// </summary>
    public override void OnSkip()
    {
        base.OnSkip();
        StartWind();
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPuddlesLarge>(3f);
    }
}
