/*
 * Picks an item within the controller's search radius, walks the sheep to that item's target
 * position while it faces the item, and then forces an investigate state on it. Each state's
 * success starts the next step. Finding no item, or a failed state, raises OnPlanFailed.
 */
using UnityEngine;

/// <summary>
/// A plan to let the sheep walk to some item nearby and sniff at it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanInvestigateObject")]
public class PlanInvestigateObject : Plan
{
    public override void ExecutePlan()
    {
        // Any item in range may catch the sheep's interest, not only the nearest.
        TargetedItem<Item>[] items = Item.Find<Item>(mPlanController.searchRadius, transform.position, mPlanController);
        if (items.Length > 0)
        {
            // Random.Range with ints excludes the upper bound, so three items give index 0, 1 or
            // 2.
            targetedItem = items[Random.Range(0, items.Length)];
            target = targetedItem.targetObject;

            StateMove state = gameObject.AddComponent<StateMove>();
            state.target = targetedItem.targetPosition;
            state.lookTarget = target.transform.position;
            state.targetObject = target.gameObject;
            state.OnStateSucceded += OnMovedToObject;
            state.OnStateFailed += OnStateFailed;

            mSheepStateMachine.ForceState(state);
            // Returning here keeps the failure report below for the case with no item.
            return;
        }

        if (OnPlanFailed != null)
            OnPlanFailed();
    }

    public override void DestroyPlan()
    {
        // Unsubscribes so the move state cannot call back into a destroyed plan.
        StateMove state = gameObject.GetComponent<StateMove>();
        if (state != null)
        {
            state.OnStateSucceded -= OnMovedToObject;
            state.OnStateFailed -= OnStateFailed;
        }
    }

    private void OnMovedToObject()
    {
        // An item destroyed during the walk compares equal to null in Unity, so the plan fails.
        if (target != null)
        {
            StateInvestigateObject state = gameObject.AddComponent<StateInvestigateObject>();
            state.target = target;
            state.OnStateSucceded += OnInvestigateSuccess;
            state.OnStateFailed += OnStateFailed;

            mSheepStateMachine.ForceState(state);
        }
        else if (OnPlanFailed != null)
        {
            OnPlanFailed();
        }
    }

    private void OnInvestigateSuccess()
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
