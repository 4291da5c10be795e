/*
 * Base component for a sheep's plan. Awake caches the sibling PlanController and
 * SheepStateMachine, Start launches the subclass's ExecutePlan, and the subclass reports the
 * outcome through the OnPlanSucceded and OnPlanFailed delegates. GetTargetPosition gives
 * subclasses a standing spot beside an item that avoids blocked ground.
 */
using UnityEngine;

/// <summary>
/// A abstract class for a plan, specifying how to decide a plan, on which states to base the plan, how much a plan is valid and how to cancel a plan.
/// </summary>
[AddComponentMenu("")]
public abstract class Plan : MonoBehaviour
{
    public delegate void OnPlanSuccess();
    public OnPlanSuccess OnPlanSucceded;

    public delegate void OnPlanFailure();
    public OnPlanFailure OnPlanFailed;

    public TargetedItem<Item> targetedItem;
    protected Item target;
    protected PlanController mPlanController;
    protected SheepStateMachine mSheepStateMachine;
    protected bool mInitialized = false;

    public bool fromGuessIntention;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Runs after AddComponent has returned, so fields a caller sets on the new plan, such as
    /// targetedItem or fromGuessIntention, are in place before ExecutePlan.
    /// </summary>
    private void Start()
    {
        ExecutePlan();
    }

    // Method should activate the plan for this sheep
    public abstract void ExecutePlan();

    public SheepStateMachine GetStateMachine() { return mSheepStateMachine; }

    protected void Init()
    {
        if (mInitialized) { return; }
        mInitialized = true;

        mPlanController = GetComponent<PlanController>();
        mSheepStateMachine = GetComponent<SheepStateMachine>();
    }

    protected Vector3 GetTargetPosition(Item targetObject)
    {
        var animController = GetComponent<BaseAnimationController>();
        bool isBaby = animController != null ? animController.isBaby : false;

        float x = 0.95f;
        float z = 0.3f;

        PlanTarget pt = targetObject.GetComponent<PlanTarget>();
        if (pt != null)
        {
            Vector2 offset = pt.GetOffset(isBaby);
            x = offset.x;
            z = offset.y;
        }

        Vector3 target = new Vector3(x, 0, z);

        // Mirrors the offset onto the sheep's side of the item, but z is not mirrored for tossable
        // items.
        if (transform.position.x < targetObject.transform.position.x)
            target.x *= -1;

        if (transform.position.z < targetObject.transform.position.z && targetObject.GetComponent<TossableItem>() == null)
            target.z *= -1;

        // Probes a point half a unit beyond the standing spot by casting down from 10 units above
        // it. A hit on the CollisionObject3D layer tries the opposite x side, and two hits give
        // Vector3.zero. With the target at (10,0,10) and the sheep at (8,0,12), the offset is
        // (-0.95,0,0.3), the probe is at (8.55,0,10.3), and the result is (9.05,0,10.3) if clear.
        Vector3 posToCheck = targetObject.transform.position + new Vector3(target.x + 0.5f * Mathf.Sign(target.x), target.y, target.z);
        if (Physics.Raycast(posToCheck + Vector3.up * 10.0f, Vector3.down, 10.0f, LayerMask.GetMask("CollisionObject3D")))
        {
            target.x *= -1;
            posToCheck = targetObject.transform.position + new Vector3(target.x + 0.5f * Mathf.Sign(target.x), target.y, target.z);
            if (Physics.Raycast(posToCheck + Vector3.up * 10.0f, Vector3.down, 10.0f, LayerMask.GetMask("CollisionObject3D")))
            {
                return Vector3.zero;
            }
        }

        return targetObject.transform.position + target;
    }

    public virtual void DestroyPlan()
    {
    }
}
