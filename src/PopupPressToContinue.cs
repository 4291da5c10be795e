/*
 * Shows a localized continue text near the bottom of the screen, optionally pausing time and sound
 * and music. ClosePopup resumes sound and music only if this instance paused them.
 */
using UnityEngine;

public class PopupPressToContinue : Popup
{
	public static Popup Create(PopupQueue.PoupupPressToContinueParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		if (param.pauseSoundAndMusic)
		{
			Config.PauseSoundAndMusic(true);
		}
		GameObject root = new GameObject("PopupRoot");
		PopupPressToContinue popupPressToContinue = root.AddComponent<PopupPressToContinue>();
		popupPressToContinue.mPauseGame = param.ShouldPause;
		// Stored so ClosePopup undoes only the sound pause this popup started.
		popupPressToContinue.mPauseSoundAndMusic = param.pauseSoundAndMusic;
		popupPressToContinue.mBlockInputs = true;
		GameObject textObject = new GameObject("Text");
		textObject.layer = LayerMask.NameToLayer("UI");
		string textID = "T_BUTTON_CONTINUE";
		CCText text = Helper.CreateText(textObject, PopupConfiguration.PressToContinueTextMaterial(), galrerel.Language.Get(textID));
		Popup.FitTextBoxInSpace(text, 1.4f, 0.3f, 0.12f);
		textObject.transform.parent = root.transform;
		// orthographicSize is half the view height, so -0.75 times it puts the text three quarters
		// of the way from centre to bottom, e.g. -3.75 for a size of 5.
		textObject.transform.localPosition = new Vector3(0f, -GlobalGameObjects.UICamera.orthographicSize * 0.75f, 0f);
		Popup.PlaceInMidOfScreen(root, true);
		return popupPressToContinue;
	}

	public override void ClosePopup()
	{
		if (this.mPauseSoundAndMusic)
		{
			Config.PauseSoundAndMusic(false);
		}
		Popup.RemovePopup(base.gameObject);
	}

	private bool mPauseSoundAndMusic;
}
