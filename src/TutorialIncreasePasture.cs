/*
 * Shows how to widen the pasture with an arrow and a bubble. Then either a board's callback or the
 * bubble's callback spawns the pasture signs and scrolls the camera to the right sign. Skipping
 * also spawns the signs. Solving sets the spawner on the "TutorialWood" object to become available
 * after 1.
 */
using UnityEngine;

public class TutorialIncreasePasture : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            TutorialElementSpeechBubble bubble = new TutorialElementSpeechBubble(this, "T_TUTORIAL_PASTURE_01", true);

            // When GetCurrentLimitRight returns -1, a board follows the bubble and spawns the
            // signs. Otherwise, the bubble itself spawns them and the tutorial solves when its
            // queue ends.
            if (GlobalGameObjects.PastureLimitter.GetCurrentLimitRight() == -1)
            {
                mTutorialElements.Enqueue(bubble);
                TutorialElementBoard board = new TutorialElementBoard(this, "T_TUTORIAL_PASTURE_02", "expand_meadow", 3);
                board.SetCallback(SpawnSigns);
                mTutorialElements.Enqueue(board);
            }
            else
            {
                mSolveOnQueueEnd = true;
                bubble.SetCallback(SpawnSigns);
                mTutorialElements.Enqueue(bubble);
            }

            return true;
        }
        return false;
    }

    private void SpawnSigns()
    {
        GlobalGameObjects.PastureLimitter.SpawnSigns();

        Vector3? pos = GlobalGameObjects.PastureLimitter.GetRightSignWorldPosition();
        // With no right sign position, the camera stays where it is.
        if (pos.HasValue)
        {
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(pos.Value);
            Vector3 desiredScreenPoint = screenPoint;
            // Keeps the sign's screen height but scrolls so the sign lands at 80% of the screen
            // width, for example x = 1536 on a 1920-pixel-wide screen.
            desiredScreenPoint.x = Screen.width * 0.8f;
            GlobalGameObjects.CameraController.ScrollToPoint(pos.Value, desiredScreenPoint);
        }
    }

    public override void OnSkip()
    {
        base.OnSkip();
        SpawnSigns();
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialObject tileTreeObj = TutorialSystem.GetInstance().GetTutorialObject("TutorialWood");
        if (tileTreeObj != null)
        {
            ResourceSpawner treeSpawner = tileTreeObj.GetComponent<ResourceSpawner>();
            if (treeSpawner != null)
            {
                treeSpawner.timeUntilAvailable = 1f;
            }
        }
    }
}
