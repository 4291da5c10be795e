/*
 * Reignites a campfire when lightning strikes it. Start looks up the fire controller and the
 * optional decay handler on this object or its parents. A strike does nothing without a controller
 * or once the fire has decayed; otherwise it finishes the reignite tutorial, counts a challenge if
 * the fire was out, and lights the fire.
 */
using UnityEngine;

public class FireThunderTarget : ThunderTarget
{
    private FireController mFireController;
    private FireDecayHandler mDecayHandler;

    public override void Start()
    {
        base.Start();
        // GetComponentInParent also searches this object itself, so the target may sit on the fire
        // or on one of its children.
        mFireController = transform.GetComponentInParent<FireController>();
        mDecayHandler = transform.GetComponentInParent<FireDecayHandler>();
    }

    protected override void HitByThunder(int identifier)
    {
        if (mFireController != null)
        {
            // A missing decay handler is treated as never decayed.
            if (mDecayHandler == null || (!mDecayHandler.isDecayed))
            {
                TutorialSystem tSystem = TutorialSystem.GetInstance();
                tSystem.FinishTutorial<TutorialReignite>(0, false, transform.position + Checkmark.OFFSET_PLANT);
                // This is checked before ActivateFire, so the challenge counts only when the
                // strike lights a fire that was out.
                if (!mFireController.fireIsActive)
                {
                    GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeReigniteCampfire>(1, true, position: gameObject.transform.position + Checkmark.OFFSET_PLANT);
                }

                mFireController.ActivateFire();

                FireRainTarget rainTarget = GetComponent<FireRainTarget>();
                if (rainTarget != null)
                {
                    // After the fire is lit, the rain tally on an attached FireRainTarget is reset
                    // to zero.
                    rainTarget.rainAmount = 0;
                }
            }
        }
    }
}
