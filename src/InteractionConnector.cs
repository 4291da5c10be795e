/*
 * Links two interaction plans so either partner can drive their shared sequence. Init wires both
 * plans to the connector and sets a meeting point between them. Each AdvancePlan releases waiting
 * states on both sheep, runs the NextTask step and flips a turn counter, until OnFail aborts the
 * connector.
 */
using UnityEngine;

public abstract class InteractionConnector
{
    protected PlanInteraction mPlanA;
    protected PlanInteraction mPlanB;

    public Vector3 target { get; private set; }

    /// <summary>
    /// Alternates 0, 1, 0 with each AdvancePlan, and NextTask sees the value from before the flip.
    /// </summary>
    protected int mCounter { get; private set; }
    protected bool mAborted { get; private set; }

    protected delegate void NextAction(PlanInteraction sender);
    /// <summary>
    /// Null by default, in which case AdvancePlan only releases waiting states and flips the
    /// counter.
    /// </summary>
    protected NextAction NextTask;

    public virtual void Init(PlanInteraction a, PlanInteraction b)
    {
        mPlanA = a;
        mPlanB = b;
        mPlanA.connector = this;
        mPlanB.connector = this;

        mCounter = 0;
        mAborted = false;

        // Calculate target
        Vector3 diff = mPlanA.transform.position - mPlanB.transform.position;
        // B + (A - B) / 2 is the midpoint, so A at (4,0,0) and B at (0,0,2) give (2,0,1).
        target = mPlanB.transform.position + diff * 0.5f;
    }

    public void AdvancePlan(PlanInteraction sender)
    {
        if (mAborted)
        {
            return;
        }

        // end idle state
        FinishIdleStates();

        if (NextTask != null)
        {
            NextTask(sender);
        }

        // change sender
        mCounter = (mCounter == 0) ? 1 : 0;
    }

    private void FinishIdleStates()
    {
        if (mPlanA != null && mPlanA.GetStateMachine().GetCurrentState() as StateWaiting != null)
        {
            ((StateWaiting)mPlanA.GetStateMachine().GetCurrentState()).SetSuccessful();
        }
        if (mPlanB != null && mPlanB.GetStateMachine().GetCurrentState() as StateWaiting != null)
        {
            ((StateWaiting)mPlanB.GetStateMachine().GetCurrentState()).SetSuccessful();
        }
    }

    public virtual void OnFail()
    {
        mAborted = true;
        mPlanA.AbortPlan();
        mPlanB.AbortPlan();
    }

    public GameObject GetOtherPartner(PlanInteraction current)
    {
        // Any plan other than A, even one not linked here, gets A's object.
        if (current == mPlanA)
        {
            if (mPlanB != null)
            {
                return mPlanB.gameObject;
            }
        }
        else if (mPlanA != null)
        {
            return mPlanA.gameObject;
        }

        return null;
    }

    public virtual void DestroyConnector()
    {
    }
}
