/*
 * Walks the sheep quickly to nearby water and then drinks from it. ExecutePlan picks a source
 * within the controller's search radius, moves the sheep there and stops the puddle from being
 * removed. Reaching it starts the water's drinking state. The callbacks that follow re-enable
 * puddle removal before reporting to the plan's delegates.
 */
using UnityEngine;

/// <summary>
/// A plan to let the sheep search for water to drink and drink it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanDrinkWater")]
public class PlanDrinkWater : Plan
{
    private FlockSheep mFlockSheep;

    public override void ExecutePlan()
    {
        // Get water in range!
        TargetedItem<Consumable>[] water = Consumable.FindWater(mPlanController.searchRadius, transform.position, mPlanController);
        if (water.Length > 0)
        {
            mFlockSheep = GetComponent<FlockSheep>();
            // With an attention slot on food and no guessed intention, the first source in the
            // returned order that is not a small puddle is used. If every source is a small
            // puddle, target stays null and the plan fails below.
            if (mFlockSheep != null && mFlockSheep.food.hasAttentionSlot && !fromGuessIntention)
            {
                for (int i = 0; i < water.Length; ++i)
                {
                    PuddleMeshGenerator ga = water[i].targetObject.GetComponent<PuddleMeshGenerator>();
                    if (ga != null && !ga.isBigPuddle) { continue; }

                    // Move near to this object
                    targetedItem = TargetedItem<Consumable>.Convert(water[i]);
                    target = water[i].targetObject;
                    break;
                }
            }
            else
            {
                targetedItem = TargetedItem<Consumable>.Convert(water[0]);
                target = water[0].targetObject;
            }

            Vector3 targetPos = Vector3.zero;
            // Only a true result from GetTargetPosition starts the walk, and otherwise control
            // falls through to OnPlanFailed.
            if (target != null && target.GetTargetPosition(mPlanController, ref targetPos))
            {
                StateMove state = gameObject.AddComponent<StateMove>();
                state.SetWalkSpeed(SheepMover.MOVEMENT_SPEED_QUICK);
                state.target = targetPos;
                state.lookTarget = target.transform.position;
                state.OnStateSucceded += OnMovedToWater;
                state.OnStateFailed += OnStateFailed;

                mSheepStateMachine.ForceState(state);

                PuddleWaterController puddleWC = target.gameObject.GetComponent<PuddleWaterController>();
                if (puddleWC != null)
                {
                    // Keeps the puddle from being removed while the sheep walks to it and drinks,
                    // and OnDrinkingSuccess and OnStateFailed undo this.
                    puddleWC.DisablePuddleRemoval();
                }
                else
                {
                    this.Log(true, "PuddleWaterController not found!");
                }

                return;
            }
        }

        // Reached when no water is in range, no source was chosen, or no standing spot was found.
        if (OnPlanFailed != null)
            OnPlanFailed();
    }

    public override void DestroyPlan()
    {
        // Unhooks the callbacks from a StateMove still on the object, so that state can no longer
        // call into this plan once PlanController destroys it.
        StateMove state = gameObject.GetComponent<StateMove>();
        if (state != null)
        {
            state.OnStateSucceded -= OnMovedToWater;
            state.OnStateFailed -= OnStateFailed;
        }
    }

    private void OnMovedToWater()
    {
        // Drinks the target's way (a bucket's with StateDrinkFromWaterbucket) if the target still
        // has a drinking state as its default action and is enabled; otherwise the plan fails.
        if (mFlockSheep != null && typeof(StateDrinking).IsAssignableFrom(target.GetDefaultAction(mFlockSheep.IsBaby())) && target.enabled)
        {
            // The cast holds because the check above required a StateDrinking type.
            StateDrinking state = (StateDrinking)gameObject.AddComponent(target.GetDefaultAction(mFlockSheep.IsBaby()));
            state.target = target;
            state.OnStateSucceded += OnDrinkingSuccess;
            state.OnStateFailed += OnStateFailed;

            mSheepStateMachine.ForceState(state);
        }
        else
        {
            // Fails through the same path as a failed state, so the puddle is released here too.
            OnStateFailed();
        }
    }

    private void OnDrinkingSuccess()
    {
        if (target != null)
        {
            PuddleWaterController puddleWC = target.transform.gameObject.GetComponent<PuddleWaterController>();
            if (puddleWC != null)
            {
                puddleWC.EnablePuddleRemoval();
            }
        }

        if (OnPlanSucceded != null)
        {
            OnPlanSucceded();
        }
    }

    private void OnStateFailed()
    {
        // Looks for the puddle controller on the target itself, like the other paths.
        if (target != null)
        {
            PuddleWaterController puddleWC = target.gameObject.GetComponent<PuddleWaterController>();
            if (puddleWC != null)
            {
                puddleWC.EnablePuddleRemoval();
            }
        }

        if (OnPlanFailed != null)
        {
            OnPlanFailed();
        }
    }
}
