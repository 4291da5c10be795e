using UnityEngine;

public class PopupPressToContinue : Popup
{
	public static Popup Create(PopupQueue.PoupupPressToContinueParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		// Sound is paused only on request, and the flag is kept so ClosePopup resumes it only
		// then.
		if (param.pauseSoundAndMusic)
		{
			Config.PauseSoundAndMusic(true);
		}
		GameObject gameObject = new GameObject("PopupRoot");
		PopupPressToContinue popupPressToContinue = gameObject.AddComponent<PopupPressToContinue>();
		popupPressToContinue.mPauseGame = param.ShouldPause;
		popupPressToContinue.mPauseSoundAndMusic = param.pauseSoundAndMusic;
		popupPressToContinue.mBlockInputs = true;
		GameObject gameObject2 = new GameObject("Text");
		gameObject2.layer = LayerMask.NameToLayer("UI");
		string textID = "T_BUTTON_CONTINUE";
		CCText text = Helper.CreateText(gameObject2, PopupConfiguration.PressToContinueTextMaterial(), galrerel.Language.Get(textID));
		Popup.FitTextBoxInSpace(text, 1.4f, 0.3f, 0.12f);
		gameObject2.transform.parent = gameObject.transform;
		// Text placed three quarters of the camera half-height below the centre.
		gameObject2.transform.localPosition = new Vector3(0f, -GlobalGameObjects.UICamera.orthographicSize * 0.75f, 0f);
		Popup.PlaceInMidOfScreen(gameObject, true);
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
