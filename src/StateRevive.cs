/*
 * Holds a sheep ten units above groundPosition with gravity off and an idle animation, and while
 * it does, refuses aborts, flashes, crashes, trampoline bounces and thought bubbles. EndState
 * restores gravity and reports success.
 */
using UnityEngine;
#pragma warning disable

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateRevive")]
	///Handle the revive state of a sheep. The sheep is placed above its ground position without gravity.
	 public class StateRevive : ISheepState
	{		
		private SheepMover mSheepMover;
		
		public Vector3 groundPosition = Vector3.zero;
		
		protected override void BeginState (ISheepState previousState)
		{
			this.mSheepMover = this.GetComponent<SheepMover>();
			this.mSheepMover.SetDirection(new Vector3(0f, 0.01f, 0f));
			// Gravity stays off until EndState, so the sheep keeps its raised height.
			this.mSheepMover.useGravity = false;
			this.transform.position = this.groundPosition + Vector3.up * 10f;
			this.mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
		}

		protected override void EndState (ISheepState nextState)
		{
			this.mSheepMover.useGravity = true;
			if (this.OnStateSucceded != null) {
				this.OnStateSucceded();
			}
		}

		/// <summary>
		/// Lowers the sheep to five units above groundPosition and forces a newly added
		/// StateFalling component as the next state.
		/// </summary>
		public void StopState ()
		{
			this.transform.position = this.groundPosition + Vector3.up * 5f;
			StateFalling falling = this.gameObject.AddComponent<StateFalling>();
			this.mSheepStateMachine.ForceState(falling);
		}

		public override bool AllowThoughtBubble ()
		{
			return false;
		}

		public override bool CanBeAborted (ISheepState.AbortType abortType)
		{
			return false;
		}

		public override bool CanBeFlashed ()
		{
			return false;
		}

		public override bool CanBeCrashed ()
		{
			return false;
		}

		 public override bool BounceOffTrampoline ()
		 {
		 	return false;
		 }
	}
