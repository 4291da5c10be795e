/*
 * Coordinates two PlanTalkToSheep plans through NextTask events. While mCounter is 0 the sender
 * waits; otherwise both plans start their task and are marked interacting. One of three
 * conversation scripts then replaces the arrival handler and begins with a random speaker. Each
 * later NextTask call plays one step of that script by dialogCounter, until both plans succeed.
 */
using UnityEngine;

public class TalkToSheepConnector : InteractionConnector {
	
	private int dialogCounter = 0;
	
	public override void Init(PlanInteraction a, PlanInteraction b) {
		base.Init(a, b);
		
		NextTask += OnArrived;
	}
	
	private void OnArrived(PlanInteraction sender) {
		if (mCounter == 0) {
			sender.StartWaiting();
		}
		else{
			mPlanA.StartTask();
			mPlanB.StartTask();
			
			mPlanA.interacting = true;
			mPlanB.interacting = true;
			
			NextTask -= OnArrived;
			// The integer Random.Range excludes 3, so one of the three cases is chosen.
			switch (Random.Range(0, 3)) {
			case 0:
				NextTask += ConversationTypeA;
				break;
			case 1:
				NextTask += ConversationTypeB;
				break;
			case 2:
				NextTask += ConversationTypeC;
				break;
			}
			NextTask(Random.value > 0.5f ? mPlanA : mPlanB);
		}
	}
	
	/// <summary>
	/// Three turns in which the sender waits and the other talks, then both succeed on the fourth
	/// call.
	/// </summary>
	private void ConversationTypeA(PlanInteraction sender){
		PlanTalkToSheep a = mPlanA as PlanTalkToSheep;
		PlanTalkToSheep b = mPlanB as PlanTalkToSheep;
		if (dialogCounter < 3){
			if (sender == mPlanA){
				a.StartWaiting();
				b.StartTalking();
			}
			else{
				a.StartTalking();
				b.StartWaiting();
			}
		}
		else{
			a.OnSuccess();
			b.OnSuccess();
		}
		dialogCounter++;
	}
	
	/// <summary>
	/// Two talking turns, one turn where both laugh, then success.
	/// </summary>
	private void ConversationTypeB(PlanInteraction sender) {
		PlanTalkToSheep a = mPlanA as PlanTalkToSheep;
		PlanTalkToSheep b = mPlanB as PlanTalkToSheep;
		if (dialogCounter < 2){
			if (sender == mPlanA){
				a.StartWaiting();
				b.StartTalking();
			}
			else{
				a.StartTalking();
				b.StartWaiting();
			}
		}
		else if (dialogCounter < 3){
			a.StartLaughing();
			b.StartLaughing();
		}
		else{
			a.OnSuccess();
			b.OnSuccess();
		}
		dialogCounter++;
	}
	
	/// <summary>
	/// Talk, then watch, then only the sender talks while the other gets no new state, then
	/// success.
	/// </summary>
	private void ConversationTypeC(PlanInteraction sender) {
		PlanTalkToSheep a = mPlanA as PlanTalkToSheep;
		PlanTalkToSheep b = mPlanB as PlanTalkToSheep;
		if (dialogCounter < 1){
			if (sender == mPlanA){
				a.StartWaiting();
				b.StartTalking();
			}
			else{
				a.StartTalking();
				b.StartWaiting();
			}
		}
		else if (dialogCounter < 2){
			if (sender == mPlanA){
				a.StartWaiting();
				b.StartWatching();
			}
			else{
				a.StartWatching();
				b.StartWaiting();
			}
		}
		else if (dialogCounter < 3){
			if (sender == mPlanA){
				a.StartTalking();
			}
			else{
				b.StartTalking();
			}
		}
		else{
			a.OnSuccess();
			b.OnSuccess();
		}
		dialogCounter++;
	}
	
	public override void OnFail() {
		base.OnFail();
		
		// Clears every handler so no conversation step runs after a failure.
		NextTask = null;
	}
	
	/// <summary>
	/// Removes each possible handler; removing one that is not subscribed has no effect.
	/// </summary>
	public override void DestroyConnector() {
		if (NextTask != null){	
			NextTask -= OnArrived;
			
			NextTask -= ConversationTypeA;
			NextTask -= ConversationTypeB;
			NextTask -= ConversationTypeC;
		}
	}
}
