using UnityEngine;

public class MakeLoveConnector : InteractionConnector {

	private int loveCounter = 0;

	public override void Init(PlanInteraction a, PlanInteraction b) {
		base.Init(a, b);

		NextTask += OnArrived;
	}

	/// <summary>
	/// The first sheep to arrive waits. When the second arrives, both start flirting.
	/// </summary>
	private void OnArrived(PlanInteraction sender) {
		if (mCounter == 0) {
			sender.StartWaiting();
		}
		else {
			mPlanA.interacting = true;
			mPlanB.interacting = true;

			NextTask -= OnArrived;
			NextTask += Love;

			mPlanA.StartTask();
			mPlanB.StartTask();
		}
	}

	/// <summary>
	/// The sheep that finishes flirting first waits for the other; then both cuddle, and the first
	/// finished cuddle ends both plans.
	/// </summary>
	private void Love(PlanInteraction sender) {
		PlanMakeLove a = mPlanA as PlanMakeLove;
		PlanMakeLove b = mPlanB as PlanMakeLove;
		if (loveCounter < 1) {
			sender.StartWaiting();
		}
		else if (loveCounter < 2) {
			a.StartCuddling();
			b.StartCuddling();
		}
		else if (loveCounter < 3) {
			a.OnSuccess();
			b.OnSuccess();
		}
		loveCounter++;
	}

	public override void OnFail() {
		base.OnFail();

		// No love step runs after a failure.
		NextTask = null;
	}

	public override void DestroyConnector() {
		if (NextTask != null) {
			NextTask -= OnArrived;
			NextTask -= Love;
		}
	}
}
