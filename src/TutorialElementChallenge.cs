/*
 * Starts a challenge of the given type on the tutorial target as one tutorial step; the challenge
 * is tagged with the tutorial's type, and OnConfirm marks the step done and advances the queue.
 */
using System;

public class TutorialElementChallenge : TutorialElement
{
	private Tutorial mTutorial;
	private Type mChallengeType;

	private Challenge mChallenge;

	public TutorialElementChallenge( Tutorial tutorial, Type challengeType )
	{
		mTutorial = tutorial;
		mChallengeType = challengeType;
	}

	public override void Show()
	{
		mChallenge = GlobalGameObjects.ChallengeController.StartChallenge(
			mChallengeType, mTutorial.GetTarget(), this
		);

		mChallenge.tutorialType = mTutorial.GetType();
	}

	public override void Hide()
	{
		UseCallback();
	}

	public void OnConfirm()
	{
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		mTutorial.ShowNextElement();
	}
}
