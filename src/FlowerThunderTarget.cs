/*
 * Destroys a flower by lightning once its tutorial is done or available. The strike makes the
 * flower's ResourceSpawner drop every charge it has left, then marks the flower to die. It also
 * reports the destroy-flower challenge and exposes the flower highlight mask.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class FlowerThunderTarget : ThunderTarget, Highlightable
{
    protected override void HitByThunder(int identifier)
    {
        Tutorial.TutorialState state = TutorialSystem.GetInstance().GetTutorialState<TutorialFlower>();
        if (state == Tutorial.TutorialState.kStateDone ||
            state == Tutorial.TutorialState.kStateAvailable)
        {
            ResourceSpawner spawner = GetComponent<ResourceSpawner>();
            if (spawner != null)
            {
                // This is the count of charges still unused. For example, initialAmount 5 with
                // usedCharges 2 emits 3 items; zero or less emits none.
                int amountForBlimpseBouquet = (spawner.initialAmount - spawner.usedCharges);
                for (int i = amountForBlimpseBouquet; i > 0; i--)
                {
                    spawner.EmitItem(gameObject.transform.localPosition, 5f);
                }

                // Marking every charge as used leaves the spawner with nothing more to give.
                spawner.usedCharges = spawner.initialAmount;

                gameObject.AddComponent<Die>(); //don't need to call Die.Kill, because we remove all petals which should not count as a "harvest"

                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDestroyFlower>(1, true, position: transform.position + Checkmark.OFFSET_PLANT);
            }
        }
    }

    /// <summary>
    /// Returns the flower bit from HighlightProperties for the highlighting system.
    /// </summary>
    public int GetHighlightMask() {return HighlightProperties.HIGHLIGHT_FLOWER;}
}
