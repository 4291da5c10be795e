using UnityEngine;

public class TutorialElementSpeechBubble : TutorialElement
{
	private Tutorial mTutorial;

	private string mDescription = string.Empty;
	private bool mUseSmileAnimation = true;

	/**
	 * Is basically a popup which will stay as long as the tutorial state is active.
	 * The speech bubble will be placed left or right to specified target, depending on which side is free
	 * 
	 * Description is a language dictionary string identifier.
	 */
	public TutorialElementSpeechBubble( Tutorial tutorial, string description, bool useSmileAnimation )
	{
		mTutorial = tutorial;
		mDescription = description;
		mUseSmileAnimation = useSmileAnimation;
	}

	public override void Show()
	{
		// Where to create the speech bubble?
		GameObject target = mTutorial.GetTarget();

		// Is sheep for the speech bubble's target?
		bool faceLeft = true;
		if( target.CompareTag("Sheep") )
		{
			// Turn the faceLeft-flag on/off depending on the sheep's sprite direction
			faceLeft = target.transform.localScale.x > 0;

			// Let the sheep talk
			SheepStateMachine sheepStateMachine = target.GetComponent<SheepStateMachine>();
			if( sheepStateMachine != null ) {
				// A new talk state component is added on every show and forced onto the sheep.
				StateTutorialTalk tutorialTalk = target.AddComponent<StateTutorialTalk>();
				tutorialTalk.useSmileAnimation = mUseSmileAnimation;
				sheepStateMachine.ForceState(tutorialTalk);
			}

			SheepPartHead[] parts = target.GetComponentsInChildren<SheepPartHead>(true);
			if (parts != null && parts.Length == 1) {
				target = parts[0].gameObject;
			}
		}


		// Create the popup.
		GlobalGameObjects.TutorialDisplay.ShowSpeechBubble( target, mDescription, faceLeft, OnConfirm, OnConfirm );
	}


	public override void Hide()
	{
		UseCallback();
	}


	private void OnConfirm()
	{
		// Put sheep back to idle if no further speech bubble follows
		GameObject sheep = mTutorial.GetTarget();
		if (sheep != null && sheep.CompareTag("Sheep")) {
			TutorialElement nextElement = mTutorial.GetNextElement();
			// The sheep is set idle only when no further speech bubble follows, so a chain of
			// bubbles keeps it talking.
			if (nextElement == null || nextElement.GetType() != typeof(TutorialElementSpeechBubble)) {
				SheepStateMachine sheepStateMachine = sheep.GetComponent<SheepStateMachine>();
				if (sheepStateMachine != null) {
					sheepStateMachine.ForceState( sheep.AddComponent<StateIdle>() );
				}
			}
		}
		
		// Since the user tapped on the description, we unblock all inputs.
		if (sheep != null) {
			// Assumes every target has a ModularInputHandler, because the lookup result is used
			// without a null check.
			sheep.GetComponent<ModularInputHandler>().BlockInput(false);
		}
		
		// Finish tutorial element and display the next one (if there is any).
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		// Setting the state to active before moving on lets the next element set its own state.
		mTutorial.ShowNextElement();
	}


	public void SetDescription( string description )
	{
		mDescription = description;
	}
}
