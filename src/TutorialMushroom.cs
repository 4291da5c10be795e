/*
 * Introduces thunderclouds and mushrooms with an arrow, a bubble and a board. The board's callback
 * spawns a mushroom and highlights it. Skipping and solving both allow gem quests in the challenge
 * controller.
 */
using UnityEngine;

public class TutorialMushroom : Tutorial
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_LIGHTNING_01", true));
            TutorialElement board = new TutorialElementBoard(this, "T_TUTORIAL_LIGHTNING_02", "thundercloud hits mushroom", 5);
            board.SetCallback(this.SpawnMushroom);
            mTutorialElements.Enqueue(board);

            // Prepares the highlight text, direction and offset now; SpawnMushroom supplies the
            // object to highlight later through SetHightlight.
            InitHighlight("T_TUTORIAL_MUSHROOM_01", TutorialElementArrow.Direction.kDown, 0.5f);

            return true;
        }
        return false;
    }

    void SpawnMushroom()
    {
        ConsumablesSpawnManager instance = GlobalGameObjects.ConsumablesSpawnManager;
        // Spawns from the manager's mushrooms list, passed by ref with the argument 6, and
        // highlights whatever object the spawn returns.
        GameObject spawnedMushroom = instance.SpawnAtRandomPosition(ref instance.mushrooms, 6);
        SetHightlight(spawnedMushroom);
    }

    void StartGemQuest()
    {
        GlobalGameObjects.ChallengeController.AllowGemQuests();
    }

    public override void OnSkip()
    {
        base.OnSkip();
        StartGemQuest();
    }

    public override void OnSolved()
    {
        base.OnSolved();
        StartGemQuest();
    }
}
