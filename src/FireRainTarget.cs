/*
 * Rain target under a campfire: rain collected here drains every frame, and a drench puts out the
 * parent FireController's fire. The tutorial and the extinguish challenge count only when the fire
 * was lit at the time.
 */
using UnityEngine;

public class FireRainTarget : RainTarget
{
    private FireController mFireController;

    public override void OnMaxRainAmountReached()
    {

    }

    void Start()
    {
        // Set in Start, so these values replace any set in the inspector.
        maxRainAmount = 100.0f;
        rainLostPerSecond = 4.0f;
        mFireController = transform.GetComponentInParent<FireController>();
    }

    void Update()
    {
        if(rainAmount > 0.0f)
        {
            ReduceRainAmount(Time.deltaTime);
        }
    }

    public override void OnDrench()
    {
        if(mFireController.fireIsActive)
        {
            TutorialSystem instance = TutorialSystem.GetInstance();
            instance.ShowTutorial<TutorialReignite>(mFireController.gameObject);
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeExtinguishCampfire>(1, true, ItemEnum.PlaceHolder, gameObject.transform.position + Checkmark.OFFSET_PLANT);
        }

        // Called whether or not the fire was lit; DeactivateFire does nothing on an unlit fire.
        mFireController.DeactivateFire();
    }
}
