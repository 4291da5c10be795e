/*
 * Drives one sheep's side of a two-sheep chat: it walks next to the connector's target, turns to
 * face it if needed, then reports to the connector. The connector then calls StartTalking,
 * StartLaughing or StartWatching. Each step adds a state component and forces it on the state
 * machine, with success advancing the connector and failure calling OnFail. DestroyPlan unhooks
 * the move callbacks and tears down the connector.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Plan: moves the sheep next to another sheep and lets it talk, laugh or watch around.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanTalkToSheep")]
public class PlanTalkToSheep : PlanInteraction {
	/// <summary>
	/// Distance to sheep
	/// </summary>
	private const float PLANTALKTOSHEEP_DISTANCE = 2f;

	#region public main functions
	/// <summary>
	/// Without a connector the plan removes itself at once.
	/// </summary>
	public override void ExecutePlan() {
		if (connector == null) {
			DestroyImmediate (this);
			return;
		}
		if (this != null) {
			StateMove moveState = gameObject.AddComponent<StateMove>();
			moveState.target = GetMoveTarget();
			moveState.lookTarget = connector.target;
			moveState.OnStateSucceded += OnMovedToTarget;
			moveState.OnStateFailed += OnFail;
			
			mSheepStateMachine.ForceState(moveState);
			mLastState = moveState;
		}
	}
	
	/// <summary>
	/// Stops 1 unit short on x (0.5 for babies) on the sheep's own side. Example: with the target
	/// at x=5 and an adult at x=8, the move ends at x=6.
	/// </summary>
	private Vector3 GetMoveTarget(){
		Vector3 targetPosition = connector.target;
		BaseAnimationController animController = GetComponent<BaseAnimationController>();
		bool isbaby = animController != null ? animController.isBaby : false;
		if (connector.target.x < transform.position.x){
			targetPosition.x += isbaby ? 0.5f : 1f;
		}
		else {
			targetPosition.x -= isbaby ? 0.5f : 1f;
		}
		return targetPosition;
	}
	
	private void OnMovedToTarget() {
		if (this == null || connector == null) return;
		float direction = (connector.target.x - transform.position.x);
		SheepMover mover = GetComponent<SheepMover>();
		mover.StopMovement();
		// When the offset to the target has the same sign as the x scale, a turn state runs before
		// the connector is advanced; otherwise the connector advances at once.
		if (Mathf.Sign(direction) == Mathf.Sign(transform.localScale.x)) {
			StateTurnAround turnAroundState = gameObject.AddComponent<StateTurnAround>();
			turnAroundState.OnStateSucceded += OnTurnedAround;
	        turnAroundState.OnStateFailed += OnFail;
			
			mSheepStateMachine.ForceState(turnAroundState);
		}
		else {
            connector.AdvancePlan(this);
		}
	}

    private void OnTurnedAround()
    {
        connector.AdvancePlan(this);
    }

	public override void StartTask() {
	}
	#endregion
	
	public void StartTalking() {
		StateTalk innerState = gameObject.AddComponent<StateTalk>();
		innerState.OnStateSucceded += OnFinishedTalking;
		innerState.OnStateFailed += OnFail;

		mSheepStateMachine.ForceState(innerState);
		mLastState = innerState;
	}
	
	/// <summary>
	/// Waits first, then after a random 0.25 to 0.75 s ends the wait and switches to laughing; each
	/// sheep draws its own delay.
	/// </summary>
	public void StartLaughing() {
        StartWaiting();
        StartCoroutine(Laugh(Random.Range(0.25f, 0.75f)));
	}

    private IEnumerator Laugh(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Ends the wait only if it is still the current state.
        StateWaiting waitingState = mSheepStateMachine.GetCurrentState() as StateWaiting;
        if (waitingState != null)
        {
            waitingState.SetSuccessful();
        }
        StateLaughing innerState = gameObject.AddComponent<StateLaughing>();
        innerState.OnStateSucceded += OnFinishedTalking;
        innerState.OnStateFailed += OnFail;

        mSheepStateMachine.ForceState(innerState);
        mLastState = innerState;
    }

	public void StartWatching() {
		StateWatchAround innerState = gameObject.AddComponent<StateWatchAround>();
		innerState.OnStateSucceded += OnFinishedTalking;
		innerState.OnStateFailed += OnFail;

		mSheepStateMachine.ForceState(innerState);
		mLastState = innerState;
	}
	
	private void OnFinishedTalking() {
		connector.AdvancePlan(this);
	}
	
	/// <summary>
	/// Stops a pending Laugh coroutine so it cannot force a state after the abort.
	/// </summary>
	public override void AbortPlan() {
		if (this != null){
			this.StopAllCoroutines();
			base.AbortPlan();
		}
	}
	
	/// <summary>
	/// Only the move state's handlers are removed here.
	/// </summary>
	public override void DestroyPlan() {
		StateMove moveState = gameObject.GetComponent<StateMove>();
		if (moveState != null){
			moveState.OnStateSucceded -= OnMovedToTarget;
			moveState.OnStateFailed -= OnFail;
		}
		connector.DestroyConnector();
	}
	
}
