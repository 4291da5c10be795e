using UnityEngine;

/// <summary>
/// A plan to let the sheep walk to a random free spot in the pasture; StateMove picks the spot
/// itself when it is given no target.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanMoveRandomly")]
public class PlanMoveRandomly : Plan
{
    public override void ExecutePlan()
    {
        StateMove state = gameObject.AddComponent<StateMove>();
        state.OnStateSucceded += OnMoveSuccess;
        state.OnStateFailed += OnMoveFailed;

        mSheepStateMachine.ForceState(state);
    }

    public override void DestroyPlan()
    {
        // Unsubscribes so a leftover move state cannot call back into a destroyed plan.
        StateMove state = gameObject.GetComponent<StateMove>();
        if (state != null)
        {
            state.OnStateSucceded -= OnMoveSuccess;
            state.OnStateFailed -= OnMoveFailed;
        }
    }

    private void OnMoveSuccess()
    {
        if (OnPlanSucceded != null)
            OnPlanSucceded();
    }

    private void OnMoveFailed()
    {
        if (OnPlanFailed != null)
            OnPlanFailed();
    }
}
