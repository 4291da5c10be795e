using UnityEngine;

/// <summary>
/// Plan: moves the sheep next to its partner, where both flirt and then cuddle.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanMakeLove")]
public class PlanMakeLove : PlanInteraction
{
    /// <summary>
    /// Distance to the meeting point; babies stand half as far.
    /// </summary>
    private const float PLANMAKELOVE_DISTANCE = 1f;

    /// <summary>
    /// Like the talk plan, the plan removes itself at once without a connector, as it then has no
    /// partner.
    /// </summary>
    public override void ExecutePlan()
    {
        if (connector == null)
        {
            DestroyImmediate(this);
            return;
        }

        StateMove moveState = gameObject.AddComponent<StateMove>();
        moveState.target = GetMoveTarget();
        moveState.lookTarget = connector.target;
        moveState.OnStateSucceded += OnMovedToTarget;
        moveState.OnStateFailed += OnFail;

        mSheepStateMachine.ForceState(moveState);
        mLastState = moveState;
    }

    /// <summary>
    /// Stops beside the meeting point on the sheep's own side.
    /// </summary>
    private Vector3 GetMoveTarget()
    {
        Vector3 targetPosition = connector.target;
        BaseAnimationController animController = GetComponent<BaseAnimationController>();
        float distance = animController != null && animController.isBaby ? PLANMAKELOVE_DISTANCE * 0.5f : PLANMAKELOVE_DISTANCE;
        if (connector.target.x < transform.position.x)
        {
            targetPosition.x += distance;
        }
        else
        {
            targetPosition.x -= distance;
        }
        return targetPosition;
    }

    /// <summary>
    /// The sheep faces its partner before it reports its arrival.
    /// </summary>
    private void OnMovedToTarget()
    {
        if (this == null || connector == null) return;

        float direction = connector.target.x - transform.position.x;
        GetComponent<SheepMover>().StopMovement();
        if (Mathf.Sign(direction) == Mathf.Sign(transform.localScale.x))
        {
            StateTurnAround turnAroundState = gameObject.AddComponent<StateTurnAround>();
            turnAroundState.OnStateSucceded += OnTurnedAround;
            turnAroundState.OnStateFailed += OnFail;

            mSheepStateMachine.ForceState(turnAroundState);
            mLastState = turnAroundState;
        }
        else
        {
            connector.AdvancePlan(this);
        }
    }

    private void OnTurnedAround()
    {
        connector.AdvancePlan(this);
    }

    /// <summary>
    /// Both sheep start flirting as soon as they have met.
    /// </summary>
    public override void StartTask()
    {
        StartFlirting();
    }

    public void StartFlirting()
    {
        StateFlirting flirtingState = gameObject.AddComponent<StateFlirting>();
        // An early end of flirting reports a failure, a full one a success.
        flirtingState.OnStateFailed += OnFail;
        flirtingState.OnStateSucceded += OnFinishedStep;

        mSheepStateMachine.ForceState(flirtingState);
        mLastState = flirtingState;
    }

    /// <summary>
    /// The heart of the cuddle appears above the middle between both sheep.
    /// </summary>
    public void StartCuddling()
    {
        StateCuddling cuddlingState = gameObject.AddComponent<StateCuddling>();
        GameObject partner = GetOtherPartner();
        Vector3 middle = partner != null ? (transform.position + partner.transform.position) * 0.5f : transform.position;
        cuddlingState.heartSpawnPosition = middle + Checkmark.OFFSET_SHEEP;
        cuddlingState.OnStateSucceded += OnFinishedStep;
        cuddlingState.OnStateFailed += OnFail;

        mSheepStateMachine.ForceState(cuddlingState);
        mLastState = cuddlingState;
    }

    private void OnFinishedStep()
    {
        if (connector != null)
        {
            connector.AdvancePlan(this);
        }
    }

    /// <summary>
    /// Unhooks the move callbacks so a StateMove left on the object cannot call back into this
    /// destroyed plan.
    /// </summary>
    public override void DestroyPlan()
    {
        StateMove moveState = gameObject.GetComponent<StateMove>();
        if (moveState != null)
        {
            moveState.OnStateSucceded -= OnMovedToTarget;
            moveState.OnStateFailed -= OnFail;
        }
        if (connector != null)
        {
            connector.DestroyConnector();
        }
    }
}
