/*
 * Builds a yes/no popup with a headline above two buttons. Create stacks the items downward from y
 * 0 by growing currentHeight and sizes the background to that total. It then scales the root,
 * centres it on screen, and moves each child up by half the total so the stack is centred on the
 * root. Both buttons go through ClosePopupWithCallback with their own callback, and the back
 * button runs the cancel callback. PopupYesNoPrice inherits and calls GetButtons.
 */
using UnityEngine;
using System;
using galrerel;

public class PopupYesNo : PopupOK {

	public PopupYesNo() { }

	public static Popup Create(PopupQueue.PopupYesNoParameters param)
	{
		if(param.ShouldPause) StopTimeScale();


		/* Sizes */
		Vector2 popupSize = DEFAULT_SIZE;

		/* Basic overview */
		int uiLayer = LayerMask.NameToLayer("UI");
		float border = 0.06f;
		float currentHeight = border;
		float bgBorder = 0.4f;

		GameObject popupRoot = new GameObject("PopupRoot");
		PopupYesNo popup = popupRoot.AddComponent<PopupYesNo>();
		popup.mPauseGame = param.ShouldPause;

		/* Headline */
		float height = 0;
		GameObject popupHead = Popup.CreateHeadline(popupSize, param.Title, out height);
		popupHead.transform.parent = popupRoot.transform;
		// An item of height h is centred at -(currentHeight + h/2), measured from the top.
		popupHead.transform.localPosition = new Vector3(0, -currentHeight - height * 0.5f, -1);

		currentHeight += height + border;

		GameObject buttons = popup.GetButtons(popupSize, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, bgBorder);
		buttons.transform.parent = popupRoot.transform;
		height = 0.25f;
		buttons.transform.localPosition = new Vector3(0, -currentHeight - height*0.5f, -1.1f);

		// Example: a headline of 0.1 takes currentHeight 0.06 → 0.22 → 0.53, then 0.59 after the
		// bottom border. Every item then shifts up by 0.295.
		currentHeight += height + border;

		currentHeight += border;

		GameObject background = popup.CreateBackground(new Vector2(popupSize.x, currentHeight), bgBorder);
		background.transform.parent = popupRoot.transform;
		// The background is offset left by half the popup width and down by the full stacked
		// height.
		background.transform.localPosition = new Vector3(-popupSize.x*0.5f , -currentHeight, 0);


		popupSize.y = currentHeight;

		popupRoot.transform.localScale = Vector3.one * ScreenData.densityScale;
		// Density and available screen height scale the root. All the layout values above are in
		// the unscaled units.
		popupRoot.transform.localScale *= Config.GetAvailableScreenHeight(true);

		Popup.PlaceInMidOfScreen(popupRoot);

		popupHead.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);
		buttons.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);
		background.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);

		Transform[] transforms = popupRoot.GetComponentsInChildren<Transform>();
		foreach(Transform transform in transforms) {
			transform.gameObject.layer = uiLayer;
		}

		popup.backbuttonCallback += param.CallbackCancel;

		return popup;
	}

	/// <summary>
	/// Both buttons are scaled to height using renderer bounds taken before they join the scaled
	/// root. No is inset on the left and Yes on the right, each by half the button width plus
	/// 0.125. Yes becomes defaultInputHandler.
	/// </summary>
	protected virtual GameObject GetButtons(Vector2 popupSize, float height, Action negativeCallback, Action positveCallback, bool shouldPauseGame, float borderDistance) {
		GameObject buttonRoot = new GameObject("ButtonRoot");

		float buttonBorder = 0.125f;

		GameObject buttonNo = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(), ClosePopupWithCallback(negativeCallback), buttonRoot.transform);
		buttonNo.transform.parent = buttonRoot.transform;

		buttonNo.transform.localScale = Vector3.one * height / buttonNo.GetComponent<Renderer>().bounds.size.y;
		buttonNo.transform.localPosition = new Vector3(-popupSize.x * 0.5f + buttonNo.GetComponent<Renderer>().bounds.extents.x + buttonBorder, 0, -1);

		GameObject buttonYes = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), ClosePopupWithCallback(positveCallback), buttonRoot.transform);
		buttonYes.transform.parent = buttonRoot.transform;
		buttonYes.transform.localScale = Vector3.one * height / buttonYes.GetComponent<Renderer>().bounds.size.y;
		buttonYes.transform.localPosition = new Vector3(popupSize.x * 0.5f - buttonNo.GetComponent<Renderer>().bounds.extents.x - buttonBorder, 0, -1);

		defaultInputHandler = buttonYes.GetComponent<InputHandler>();

		return buttonRoot;
	}

	/// <summary>
	/// Removes this popup's object, then runs mCancelCallback if one is set.
	/// </summary>
	public override void ClosePopup() {
		RemovePopup(gameObject);
		if(mCancelCallback != null) mCancelCallback();
	}
}
