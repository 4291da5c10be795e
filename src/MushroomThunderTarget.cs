/*
 * When lightning strikes, runs the base consumable handling, then marks the mushroom tutorial
 * finished and adds one to the destroy-mushrooms challenge, both shown at the plant checkmark
 * offset.
 */
using UnityEngine;

/// <summary>
/// Mushroom thunder target.
/// </summary>
public class MushroomThunderTarget : ConsumableThunderTarget, Highlightable 
{
	protected override void HitByThunder(int identifier)
    {
        base.HitByThunder(identifier);

        // Tutorial mushroom finished.
        TutorialSystem.GetInstance().FinishTutorial<TutorialMushroom>(0, false, transform.position + Checkmark.OFFSET_PLANT);

        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDestroyMushrooms>(1, true,
            position: transform.position + Checkmark.OFFSET_PLANT);
    }

    public int GetHighlightMask()
    {
        return HighlightProperties.HIGHLIGHT_MUSHROOM;
    }
}
