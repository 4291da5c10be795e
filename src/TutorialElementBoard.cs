/*
 * Shows a tutorial board popup with an animation; once it is confirmed, the tutorial advances and
 * may spawn a tutorial balloon carrying the same description, animation and XP.
 */
using UnityEngine;

public class TutorialElementBoard : TutorialElement
{
	private Tutorial mTutorial;

	private string mAnimationName = string.Empty;
	private string mDescription = string.Empty;
	private int mXp;

	/** Displays a tutorial board animation.
	 * 
	 *  Description is a language dictionary identifier.
	 */
	public TutorialElementBoard( Tutorial tutorial, string description, string animationName, int xp )
	{
		mTutorial = tutorial;
		mAnimationName = animationName;
		mDescription = description;
		mXp = xp;
	}


	public override void Show()
	{
		GlobalGameObjects.TutorialDisplay.ShowBoardAnimation( mDescription, mAnimationName, OnConfirm );
	}


	public override void Hide()
	{
		UseCallback();
	}


	private void OnConfirm()
	{
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		mTutorial.ShowNextElement();

		// Display the balloon via the ChallengeController
		if (mTutorial.GetState() == Tutorial.TutorialState.kStateActive) {
			CreateBalloon();
		}
	}


	public void CreateBalloon(bool playSound = true)
	{
		ChallengeController challengeController = GlobalGameObjects.ChallengeController;
		// The balloon is keyed by the tutorial's runtime type name and placed 1.75 units above the
		// tutorial target.
		challengeController.CreateTutorialBalloon(
			mTutorial.GetType().ToString(),
			mTutorial.GetTarget().transform.position + Vector3.up * 1.75f,
			mDescription,
			mAnimationName,
			mXp,
			playSound
		);
	}
}
