using UnityEngine;

/// <summary>
/// A plan to let the sheep walk to the nearest free toy and play with it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanPlayWithToy")]
public class PlanPlayWithToy : Plan
{
    private Toy mToy;

    public override void ExecutePlan()
    {
        TargetedItem<Toy> toy = Toy.FindClosestToy(mPlanController.searchRadius, transform.position, mPlanController);
        if (toy != null)
        {
            targetedItem = TargetedItem<Toy>.Convert(toy);
            target = toy.targetObject;
            mToy = toy.targetObject;

            // Each toy has its own spot to start playing from.
            StateMove state = gameObject.AddComponent<StateMove>();
            state.target = mToy.GetPositionToPlay(transform.position);
            state.lookTarget = mToy.transform.position;
            state.targetObject = mToy.gameObject;
            state.OnStateSucceded += OnMovedToToy;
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
            state.OnStateSucceded -= OnMovedToToy;
            state.OnStateFailed -= OnStateFailed;
        }
    }

    private void OnMovedToToy()
    {
        // Another sheep may have taken the toy meanwhile; then the plan fails.
        if (mToy != null && mToy.CanBeUsed(transform.position))
        {
            StateUseToy state = (StateUseToy)gameObject.AddComponent(mToy.UseAction);
            state.target = mToy;
            state.OnStateSucceded += OnPlayingSuccess;
            state.OnStateFailed += OnStateFailed;

            mSheepStateMachine.ForceState(state);
        }
        else if (OnPlanFailed != null)
        {
            OnPlanFailed();
        }
    }

    private void OnPlayingSuccess()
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
