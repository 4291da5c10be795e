using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// A popup to present the current challenge to the user.
/// </summary>
/// @ingroup Popup
public class PopupChallenge : PopupChallengeBase
{
	/// <summary>
	/// Create the popup_challenge gameobject and add it to the scene.
	/// </summary>
	public static Popup Create(PopupQueue.PopupChallengeParameters param)
	{
		GameObject go = new GameObject("Popup_Challenge");
		PopupChallenge pcs = go.AddComponent<PopupChallenge>();
		// QUEST_POPUP is the headline text key; param.CallbackRemove is passed on as the removal
		// callback.
		pcs.Create(go, param,"QUEST_POPUP",param.CallbackRemove);
		
		return pcs;
	}
	
	public override void ClosePopup()
	{
		// Starts the fade-out before the cancel callback runs; RemovePopup does nothing more when
		// the popup is already closing.
		RemovePopup(gameObject);
		
		if(mCancelCallback != null)
			mCancelCallback();
	}
}
