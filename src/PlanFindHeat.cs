using System.Linq;
using UnityEngine;

/// <summary>
/// A plan to let the sheep search for a warm zone, such as a burning campfire, and warm up in it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanFindHeat")]
public class PlanFindHeat : Plan
{
    public override void ExecutePlan()
    {
        // Get heat in range! Only zones that give heat count, the nearest first.
        TargetedItem<ZoneItem> heat = Item.Find<ZoneItem>(mPlanController.searchRadius, transform.position, mPlanController)
            .Where(x => IsWarm(x.targetObject))
            .OrderBy(x => (x.targetObject.transform.position - transform.position).sqrMagnitude)
            .FirstOrDefault();

        if (heat != null)
        {
            targetedItem = TargetedItem<ZoneItem>.Convert(heat);
            target = heat.targetObject;

            StateMove state = gameObject.AddComponent<StateMove>();
            state.SetWalkSpeed(SheepMover.MOVEMENT_SPEED_QUICK);
            state.target = targetedItem.targetPosition;
            state.OnStateSucceded += OnMovedToHeat;
            state.OnStateFailed += OnStateFailed;

            mSheepStateMachine.ForceState(state);
            return;
        }

        if (OnPlanFailed != null)
            OnPlanFailed();
    }

    /// <summary>
    /// A zone is warm while its colour zone gives heat; a campfire's zone gives none once it is out.
    /// </summary>
    private static bool IsWarm(ZoneItem zone)
    {
        ColorZone colorZone = zone.GetComponentInChildren<ColorZone>();
        return colorZone != null && colorZone.heat > 0f;
    }

    public override void DestroyPlan()
    {
        // Unsubscribes so a leftover move state cannot call back into a destroyed plan.
        StateMove state = gameObject.GetComponent<StateMove>();
        if (state != null)
        {
            state.OnStateSucceded -= OnMovedToHeat;
            state.OnStateFailed -= OnStateFailed;
        }
    }

    private void OnMovedToHeat()
    {
        // The fire may have gone out on the way; then the plan fails.
        if (target != null && IsWarm((ZoneItem)target))
        {
            StateWarmUp state = gameObject.AddComponent<StateWarmUp>();
            state.OnStateSucceded += OnWarmUpSuccess;
            state.OnStateFailed += OnStateFailed;

            mSheepStateMachine.ForceState(state);
        }
        else if (OnPlanFailed != null)
        {
            OnPlanFailed();
        }
    }

    private void OnWarmUpSuccess()
    {
        if (OnPlanSucceded != null)
            OnPlanSucceded();
    }

    private void OnStateFailed()
    {
        if (OnPlanFailed != null)
            OnPlanFailed();
    }
}
