/*
 * Asks the dialog manager whether "RateMeDialog" may be shown and, if so, points an arrow at the
 * target, then shows a speech bubble whose finish opens a yes/no rating popup. Confirm finishes
 * this tutorial and cancel fails it, each reporting its button index, 0 or 1, to the dialog
 * manager. Solving sets the target sheep's mood to 100.
 */
using UnityEngine;
using System;

public class TutorialRateMe : Tutorial 
{
	public TutorialRateMe ()
	{
	}
	
	protected override bool OnStart()
	{
		// Because of the && short-circuit, the dialog check runs only after base.OnStart succeeds.
		if( base.OnStart() && miberen.AbstractManager<galrerel.DialogManager, miberen.DialogConnector, galrerel.DialogManager.Delegate>.Instance.CheckShowDialog( galrerel.DialogManager.RequestType.DIALOG_REQUEST_TYPE_DEFAULT, "RateMeDialog" ) )
		{
			canBeSolvedDuringHighlight = true;

			// A null target makes the arrow fall back to the tutorial's target when shown.
			mTutorialElements.Enqueue(new TutorialElementArrow(this, target:null, height:0.35f ));

			TutorialElement element = new TutorialElementSpeechBubble(this, "T_TUTORIAL_RATEME_01", true);
			element.SetCallback(ShowRateMeDialog);

			mTutorialElements.Enqueue(element);

			return true;
		}
		return false;
	}


	private void ShowRateMeDialog()
	{
		PopupQueue.CreatePopup<PopupYesNoText>(new PopupQueue.PopupYesNoTextParameters() {
			CallbackConfirm = delegate {
				TutorialSystem.GetInstance().FinishTutorial<TutorialRateMe>(0, false);
				miberen.AbstractManager<galrerel.DialogManager, miberen.DialogConnector, galrerel.DialogManager.Delegate>.Instance.SendDialogButtonPressed( 0, "RateMeDialog" );
			},
			CallbackCancel = delegate 	{
				TutorialSystem.GetInstance().FailTutorial<TutorialRateMe>(true);
				miberen.AbstractManager<galrerel.DialogManager, miberen.DialogConnector, galrerel.DialogManager.Delegate>.Instance.SendDialogButtonPressed( 1, "RateMeDialog" );
			},
			Title = galrerel.Language.Get("T_RATING_HEADER"),
			Text = galrerel.Language.Get( "T_RATING_TEXT" ),
			XpBarVisibility = PopupQueue.Visibility.kHide,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			AddBackgroundPlane = true
		});
		// Logged when the popup is queued, before the player answers.
		GoogleAnalyticsHandler.LogView( "QUIT_GAME_POPUP" );
	}


	public override bool GetShowCheckmark()
	{
		return false;
	}


	public override void OnSolved()
	{
		base.OnSolved();
		// A target without a FlockSheep component leaves the mood unchanged.
		if (mTarget != null) {
			FlockSheep sheep = mTarget.GetComponent<FlockSheep>();
			if (sheep != null) {
				sheep.mood = 100.0f;
			}
		}
	}
}
