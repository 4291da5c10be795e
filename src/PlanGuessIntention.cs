using UnityEngine;

/// <summary>
/// A plan to let the sheep go to the item the player drew its attention to, by tapping or tossing
/// it, and do with it what the item is for: eat, drink or sniff. A plan without an item, as loaded
/// from a save game, fails, so the controller decides anew.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanGuessIntention")]
public class PlanGuessIntention : Plan
{
    public override void ExecutePlan()
    {
        if (targetedItem != null && targetedItem.targetObject != null)
        {
            target = targetedItem.targetObject;

            StateMove state = gameObject.AddComponent<StateMove>();
            state.target = targetedItem.targetPosition;
            state.lookTarget = target.transform.position;
            state.targetObject = target.gameObject;
            state.OnStateSucceded += OnMovedToItem;
            state.OnStateFailed += OnStateFailed;

            mSheepStateMachine.ForceState(state);
            return;
        }

        if (OnPlanFailed != null)
            OnPlanFailed();
    }

    public override void DestroyPlan()
    {
        // Unsubscribes so a leftover move state cannot call back into a destroyed plan.
        StateMove state = gameObject.GetComponent<StateMove>();
        if (state != null)
        {
            state.OnStateSucceded -= OnMovedToItem;
            state.OnStateFailed -= OnStateFailed;
        }
    }

    /// <summary>
    /// Runs the item's default action, with the item as the target of a targeting state.
    /// </summary>
    private void OnMovedToItem()
    {
        if (target != null && target.enabled)
        {
            ISheepState state = (ISheepState)gameObject.AddComponent(target.GetDefaultAction(GetComponent<FlockSheep>().IsBaby()));
            TargetState targetState = state as TargetState;
            if (targetState != null)
            {
                targetState.target = target;
            }
            state.OnStateSucceded += OnActionSuccess;
            state.OnStateFailed += OnStateFailed;

            mSheepStateMachine.ForceState(state);
        }
        else if (OnPlanFailed != null)
        {
            OnPlanFailed();
        }
    }

    private void OnActionSuccess()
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
