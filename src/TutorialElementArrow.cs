/*
 * Shows an arrow highlight over a game object as one tutorial step and, when tap-to-proceed is
 * set, advances the tutorial once that object is tapped. Show picks the target, falling back to
 * the tutorial's own target, and registers this element with the target's ActivateOnTap. It then
 * asks the shared TutorialDisplay for a highlight slot and keeps the returned index so Hide can
 * free that same slot. Hide undoes the tap registration and input priority, runs the finish
 * callbacks, then releases the highlight.
 */
using UnityEngine;

public class TutorialElementArrow : TutorialElement, IActivatableOnTap
{
	private string mDescription = string.Empty;

	private Tutorial mTutorial;
	private GameObject mTarget;

	/* Should we wait until user taps on the arrow to proceed */
	private bool mTapToProceed = true;

	private TutorialElementArrow.Direction mDirection;
	/// <summary>
	/// -1 means no highlight has been created, so Hide skips releasing a slot if Show never ran.
	/// </summary>
	private int mDisplayHighlightIndex = -1;

	/// <summary>
	/// Returned from OnTapSuccess to tell ActivateOnTap whether this element claims the tap.
	/// </summary>
	private bool mClaimTap = true;
	private bool mHideIfOutOfScreen;

	private float mHeight;

	public TutorialElementArrow( Tutorial tutorial, string description="", TutorialElementArrow.Direction direction = TutorialElementArrow.Direction.kDown,
			GameObject target=null, bool tapToProceed=true, float height=0.35f, bool claimTap=true, bool hideIfOutOfScreen=false, Vector3 offset=default(Vector3) )
	{
		mTutorial = tutorial;
		mDescription = description;
		mTarget = target;
		mTapToProceed = tapToProceed;
		mDirection = direction;
		mHeight = height;
		mClaimTap = claimTap;
		this.mHideIfOutOfScreen = hideIfOutOfScreen;
		this.mOffset = offset;
	}


	public override void Show ()
	{
		if (mTarget == null) {
			// Resolved only when no target was passed in; the result is stored, so a later Show
			// reuses the same object.
			mTarget = mTutorial.GetTarget();
		}

		// Listen to target (self) tap
		ActivateOnTap activateOnTap = mTarget.GetComponent<ActivateOnTap>();
		if (mTapToProceed && activateOnTap != null) {
			activateOnTap.RegisterActivatable(this);
		}

		// If the sheep is target, we want to manipulate things a little more
		GameObject highlightTarget = mTarget;
		if (mTarget.CompareTag("Sheep")) {
			var handler = mTarget.GetComponent<SheepChallengeHandler>();
			handler.hasTutorial = true;

			var parts = mTarget.GetComponentsInChildren<SheepPartHead>(true);
			// Only a single head child is used as the highlight target; with none or several, the
			// arrow points at the sheep itself.
			if (parts != null && parts.Length == 1) {
				highlightTarget = parts[0].gameObject;
			}

			var sleeping = mTarget.GetComponent<StateSleeping>();
			if (sleeping != null) {
				sleeping.WakeUpWhenReady(null);
			}
		}

		// Create Highlight by finding suitable Target
		mDisplayHighlightIndex = GlobalGameObjects.TutorialDisplay.ShowHighlight( highlightTarget, mDescription, mDirection, mHeight, mHideIfOutOfScreen, mOffset );

		// Set priority high for current target for receiving touch event
		InputHandler handler2 = mTarget.GetComponent<InputHandler>();
		// Raised so this target receives touch events ahead of others; Hide sets it again
		// afterwards.
		handler2.SetPriority( 1000 );

		if (mTapToProceed) {
			// kStateHighlight while waiting for the tap; without tap-to-proceed the step counts as
			// active at once.
			mTutorial.SetState(Tutorial.TutorialState.kStateHighlight);
		}
		else {
			mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		}
	}


	public override void Hide ()
	{
		// Remove touch priority
		if (mTarget != null) {
			if (mTarget.CompareTag("Sheep")) {
				var handler = mTarget.GetComponent<SheepChallengeHandler>();
				handler.hasTutorial = false;

				mTarget.GetComponent<InputHandler>().SetPriority(1000);
			}
			else {
				// Non-sheep targets drop back to priority 100 once the step is hidden.
				mTarget.GetComponent<InputHandler>().SetPriority(100);
			}

			ActivateOnTap activateOnTap = mTarget.GetComponent<ActivateOnTap>();
			if (mTapToProceed && activateOnTap != null) {
				activateOnTap.UnregisterActivatable( this );
			}
		}

		// Invoke callback
		UseCallback();

		// Hide highlight.
		if (mDisplayHighlightIndex >= 0) {
			// Frees the slot so a later ShowHighlight call can reuse it by index.
			GlobalGameObjects.TutorialDisplay.HideHighlight( mDisplayHighlightIndex );
		}
	}


	private void OnTapped( Vector3 screenPosition )
	{
		// Taps on tutorial arrows will show the next tutorial element.
		mTutorial.ShowNextElement();
	}


	#region IActivatableOnTap
	public bool OnTapBegan( Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod )
	{
		return false;
	}

	public bool OnTapSuccess( Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod )
	{
		if( !justCleanUp ) {
			OnTapped( screenPosition );
		}
		// Returning false lets the tap pass on to other activatables; with justCleanUp the
		// tutorial is not advanced.
		return mClaimTap;
	}

	public int GetPriority()
	{
		return 500;
	}

	public bool ReceiveHitEvents()
	{
		return true;
	}
	#endregion

	public enum Direction
	{
		/// <summary>
		/// Default direction for both this element and TutorialDisplay.ShowHighlight.
		/// </summary>
		kDown = 0,
		kUp,
		kDownLeft,
		kDownRight,
		kRight,
		kUpRight,
		kUpLeft,
	}
}
