/*
 * Applies the effects of a lightning strike to a sheep. Start caches the input handler that
 * HitByThunder later reads. A strike reports challenge progress based on the sheep's current
 * state, heat and whether the player is handling it. It can also force the sheep into an
 * avoid-flash state, and it always warms the sheep by Thunder.HEAT.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/ThunderTargets/BabyThunderTarget")]
public class BabyThunderTarget : ThunderTarget
{
    private ModularInputHandler mInputHandler;

    public override void Start()
    {
        base.Start();
        // Cached once after the base setup, because HitByThunder reads it on every strike.
        mInputHandler = GetComponent<ModularInputHandler>();
    }

    protected override void HitByThunder(int identifier)
    {
        ChallengeController cc = GlobalGameObjects.ChallengeController;
        SheepStateMachine sm = GetComponent<SheepStateMachine>();

        // The sleeping check and the talk/flirt check are exclusive, so one strike counts toward
        // at most one of these two challenges.
        if (sm.GetCurrentState() is StateSleeping)
        {
            cc.OnChallengeProgress<ChallengeSleepLightning>(1, true, position: transform.position + Checkmark.OFFSET_SHEEP);
        }
        else if (sm.GetCurrentState() is StateTalk || sm.GetCurrentState() is StateFlirting)
        {
            cc.OnChallengeProgress<ChallengeInterruptTalk>(1, true, position: transform.position + Checkmark.OFFSET_SHEEP);
        }
        

        // The sheep reacts to the flash only when the player is not currently handling it through
        // input.
        if (!mInputHandler.HasUserInput())
        {
            // A sheep already in the user-input look state keeps it. Otherwise a new
            // StateAvoidFlash component is added and forced, and only then does the baby-lightning
            // challenge count.
            if (sm.GetCurrentState() == null || !(sm.GetCurrentState() is StateUserInputLook))
            {
                sm.ForceState(gameObject.AddComponent<StateAvoidFlash>());
                cc.OnChallengeProgress<ChallengeBabyLightning>(1, true, position: transform.position + Checkmark.OFFSET_SHEEP);
            }
        }

        FlockSheep sheep = GetComponent<FlockSheep>();
        // The freezing check runs before the heat is raised, so it tests the heat the sheep had
        // when struck. For example, heat -60 counts, then rises by Thunder.HEAT.
        if (sheep.heat.value < -50)
        {
            cc.OnChallengeProgress<ChallengeFreezingLightning>(1, true, position: transform.position + Checkmark.OFFSET_SHEEP);
        }
        sheep.heat.value += Thunder.HEAT;
    }
}
