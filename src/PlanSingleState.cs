using UnityEngine;

/// <summary>
/// A plan that runs one given state where the sheep stands, e.g. growing up, growing wool or using
/// a toy the sheep was dropped on. A target item is handed to a state that acts on a target.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanSingleState")]
public class PlanSingleState : Plan
{
    public System.Type stateType;

    private ISheepState mState;

    public override void ExecutePlan()
    {
        mState = (ISheepState)gameObject.AddComponent(stateType);

        TargetState targetState = mState as TargetState;
        if (targetState != null && targetedItem != null)
        {
            target = targetedItem.targetObject;
            targetState.target = target;
        }

        mState.OnStateSucceded += OnStateSucceded;
        mState.OnStateFailed += OnStateFailed;

        mSheepStateMachine.ForceState(mState);
    }

    public override void DestroyPlan()
    {
        // Unsubscribes so the state cannot call back into a destroyed plan.
        if (mState != null)
        {
            mState.OnStateSucceded -= OnStateSucceded;
            mState.OnStateFailed -= OnStateFailed;
        }
    }

    private void OnStateSucceded()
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
