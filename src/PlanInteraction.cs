using UnityEngine;

/// <summary>
/// A plan two sheep carry out together. Both plans share one connector, which tells each plan what
/// to do next; the plans report back to it when they arrived or finished a step.
/// </summary>
[AddComponentMenu("")]
public abstract class PlanInteraction : Plan
{
    public InteractionConnector connector;

    /// <summary>
    /// True from the moment both sheep have met until the plan ends.
    /// </summary>
    public bool interacting;

    /// <summary>
    /// The last state this plan started and listens to.
    /// </summary>
    protected ISheepState mLastState;

    /// <summary>
    /// Called by the connector on both plans once both sheep have arrived.
    /// </summary>
    public abstract void StartTask();

    /// <summary>
    /// Idles until the connector moves on; the connector marks the wait successful before it starts
    /// the next state, so a wait that ends any other way fails the interaction.
    /// </summary>
    public void StartWaiting()
    {
        StateWaiting waitingState = gameObject.AddComponent<StateWaiting>();
        waitingState.OnStateFailed += OnFail;

        mSheepStateMachine.ForceState(waitingState);
        mLastState = waitingState;
    }

    public GameObject GetOtherPartner()
    {
        return connector != null ? connector.GetOtherPartner(this) : null;
    }

    /// <summary>
    /// Only a plan that is still its controller's current plan reports; callbacks of states that
    /// outlived their plan are dropped.
    /// </summary>
    private bool IsCurrentPlan()
    {
        return this != null && mPlanController.GetCurrentPlan() == this;
    }

    public void OnSuccess()
    {
        if (!IsCurrentPlan()) return;

        interacting = false;
        if (OnPlanSucceded != null)
            OnPlanSucceded();
    }

    /// <summary>
    /// A failed step of either sheep ends the interaction for both.
    /// </summary>
    public void OnFail()
    {
        if (!IsCurrentPlan() || connector == null) return;

        connector.OnFail();
    }

    /// <summary>
    /// Called by the connector on both plans when the interaction failed. The running state is left
    /// to the controller, but no longer reports back here.
    /// </summary>
    public virtual void AbortPlan()
    {
        if (!IsCurrentPlan()) return;

        interacting = false;
        if (mLastState != null)
        {
            mLastState.OnStateSucceded = null;
            mLastState.OnStateFailed = null;
        }

        if (OnPlanFailed != null)
            OnPlanFailed();
    }
}
