using UnityEngine;

/// <summary>
/// A plan to let the sheep search for food to eat and eat it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanEatFood")]
public class PlanEatFood : Plan
{
    private FlockSheep mFlockSheep;

    public override void ExecutePlan()
    {
        mFlockSheep = GetComponent<FlockSheep>();

        // Get food in range! The nearest food this sheep would eat is taken.
        TargetedItem<Consumable>[] food = Consumable.FindFood(mPlanController.searchRadius, transform.position, mPlanController);
        for (int i = 0; i < food.Length; ++i)
        {
            if (food[i].targetObject.GetDefaultAction(mFlockSheep.IsBaby()) == typeof(StateEating))
            {
                targetedItem = TargetedItem<Consumable>.Convert(food[i]);
                target = food[i].targetObject;
                break;
            }
        }

        if (target != null)
        {
            // Move near to this object
            StateMove state = gameObject.AddComponent<StateMove>();
            state.SetWalkSpeed(SheepMover.MOVEMENT_SPEED_QUICK);
            state.target = targetedItem.targetPosition;
            state.lookTarget = target.transform.position;
            state.targetObject = target.gameObject;
            state.OnStateSucceded += OnMovedToFood;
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
            state.OnStateSucceded -= OnMovedToFood;
            state.OnStateFailed -= OnStateFailed;
        }
    }

    private void OnMovedToFood()
    {
        // The food may have been eaten, taken away or changed meanwhile; then the plan fails.
        if (target != null && target.enabled && target.GetDefaultAction(mFlockSheep.IsBaby()) == typeof(StateEating))
        {
            StateEating state = gameObject.AddComponent<StateEating>();
            state.target = target;
            state.OnStateSucceded += OnEatingSuccess;
            state.OnStateFailed += OnStateFailed;

            mSheepStateMachine.ForceState(state);
        }
        else if (OnPlanFailed != null)
        {
            OnPlanFailed();
        }
    }

    private void OnEatingSuccess()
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
