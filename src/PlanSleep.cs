using UnityEngine;

/// <summary>
/// A plan to let the sheep lie down and sleep where it stands until it wakes up rested.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanSleep")]
public class PlanSleep : Plan
{
    public override void ExecutePlan()
    {
        StateSleeping state = gameObject.AddComponent<StateSleeping>();
        state.OnStateSucceded += OnSleepingSuccess;
        state.OnStateFailed += OnSleepingFailed;

        mSheepStateMachine.ForceState(state);
    }

    public override void DestroyPlan()
    {
        // Unsubscribes so the sleeping state cannot call back into a destroyed plan.
        StateSleeping state = gameObject.GetComponent<StateSleeping>();
        if (state != null)
        {
            state.OnStateSucceded -= OnSleepingSuccess;
            state.OnStateFailed -= OnSleepingFailed;
        }
    }

    private void OnSleepingSuccess()
    {
        if (OnPlanSucceded != null)
            OnPlanSucceded();
    }

    private void OnSleepingFailed()
    {
        if (OnPlanFailed != null)
            OnPlanFailed();
    }
}
