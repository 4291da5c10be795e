using UnityEngine;
using System;

/// <summary>
/// Defines a yes no popup with a text instead of a confirm/cancel button
/// </summary>
public class PopupYesNoText : PopupYesNo
{
	/// <summary>
	/// createss the object.
	/// </summary>
	/// <returns>The popup.</returns>
	public static Popup Create(PopupQueue.PopupYesNoTextParameters param) {
		// Pausing happens before anything is built, so the time scale is already stopped when the
		// popup appears; the same flag is stored on the popup below.
		if (param.ShouldPause) {
			Popup.StopTimeScale();
		}

		// A copy of the default size; its y is overwritten later with the measured total height.
		Vector2 size = Popup.DEFAULT_SIZE;

		int layer = LayerMask.NameToLayer("UI");
		// Vertical gap between elements; heightTmp starts at one gap so the first element sits
		// below a top margin.
		float height = 0.06f;
		float heightTmp = height;

		float darknessFactor = 0.4f;

		//this is the root object. It is a container that holds all other elements aligned to this position. Every element that is not a direct child of this one needs to be manually aligned
		GameObject root = new GameObject("PopupRoot");
		PopupYesNoText popup = root.AddComponent<PopupYesNoText>();
		popup.mPauseGame = param.ShouldPause;

		//title
		float usedHeight = 0;

		Vector2 headlineBox = new Vector2(Popup.DEFAULT_SIZE.x, PopupYesNo.FONT_SIZE_TEXT);
		// usedHeight is an out value, so the 0 assigned above is only a placeholder.
		GameObject headline = Popup.CreateHeadline(headlineBox, param.Title, out usedHeight);
		headline.transform.parent = root.transform;
		// Elements are stacked downward from the root: each is centred half its height below the
		// running total, which then grows by that height plus one gap.
		headline.transform.localPosition = new Vector3(0, -heightTmp - usedHeight * 0.5f, -1f);
		heightTmp += usedHeight + height;

		//text
		usedHeight = 0.25f;

		GameObject textCarrier = new GameObject("textCarrier");

		textCarrier.transform.parent = root.transform;
		GameObject textObj = new GameObject("text");
		textObj.transform.parent = textCarrier.transform;
		textObj.transform.localPosition = Vector3.zero;
		CCText text = Helper.CreateText(textObj, GlobalGameObjects.PopupProvider.materialChallengeDescription, param.Text);
		// The text is fitted into 80% of the popup width and a 0.25 slot, then its rendered height
		// is measured so taller text pushes the buttons down.
		Popup.FitTextBoxInSpace(text, size.x * 0.8f, usedHeight, FONT_SIZE_TEXT);
		float h = textObj.GetComponent<Renderer>().bounds.size.y;
		// The carrier, not the text object, is placed, so any offset the text sets on itself is
		// left alone.
		textCarrier.transform.localPosition = new Vector3(0, -heightTmp - h * 0.5f, -1f);
		heightTmp += h + height;

		//buttons
		GameObject buttons = popup.GetButtons(size, usedHeight, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, darknessFactor);
		buttons.transform.parent = root.transform;
		usedHeight = 0.25f;
		// Slightly more negative z than the other elements, so the buttons sit in front of them.
		buttons.transform.localPosition = new Vector3(0, -heightTmp - usedHeight * 0.5f, -1.1f);
		heightTmp += usedHeight + height;

		//bottom margin
		heightTmp += height;
		
		//create background (after everything else)
		GameObject background = popup.CreateBackground(new Vector2(size.x, heightTmp), darknessFactor);
		background.transform.parent = root.transform;
		// The background is placed from its lower left corner, so it is shifted left by half the
		// width and down by the full height.
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -heightTmp, 0);
		
		size.y = heightTmp;

		//----------- alignments -----------
		root.transform.localScale = Vector3.one * ScreenData.densityScale;
		// The density scale is multiplied by the available screen height, so the popup grows with
		// both.
		root.transform.localScale *= Config.GetAvailableScreenHeight(true);
		Popup.PlaceInMidOfScreen(root, true);
		
		//the other elements
		headline.transform.localPosition += new Vector3(0, heightTmp * 0.5f, 0);
		textCarrier.transform.localPosition += new Vector3(0, heightTmp * 0.5f, 0);
		buttons.transform.localPosition += new Vector3(0, heightTmp * 0.5f, 0);
		background.transform.localPosition += new Vector3(0, heightTmp * 0.5f, 0);
				
		//and all layers
		Transform[] transformList = root.GetComponentsInChildren<Transform>();
		foreach(Transform currentTransform in transformList) {
			currentTransform.gameObject.layer = layer;
		}

		// The back button behaves like cancel.
		popup.backbuttonCallback += param.CallbackCancel;

		return popup;
	}
	
	//references
	protected GameObject buttonYes;			//contains all yes button stuff
	protected GameObject buttonNo;			//contains all no button stuff

	/// <summary>
	/// Gets the buttons.
	/// </summary>
	/// <returns>The buttons.</returns>
	/// <param name="popupSize">Popup size.</param>
	/// <param name="height">Height.</param>
	/// <param name="negativeCallback">Negative callback.</param>
	/// <param name="positiveCallback">Positive callback.</param>
	/// <param name="shouldPauseGame">If set to <c>true</c> should pause game.</param>
	/// <param name="borderDistance">Border distance.</param>
	protected override GameObject GetButtons(Vector2 popupSize, float height, Action negativeCallback, Action positiveCallback, bool shouldPauseGame, float borderDistance) {
		// Container for both buttons; they sit on one row at its origin, one at each side of the
		// popup.
		GameObject buttons = new GameObject("ButtonRoot");
		float buttonOffset = 0.125f;

		//-------- negative button -------	
		buttonNo = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(), ClosePopupWithCallback(negativeCallback), buttons.transform, 12000, true);
		buttonNo.transform.parent = buttons.transform;
		// Scaled so the rendered button height equals the given height.
		buttonNo.transform.localScale = Vector3.one * height / buttonNo.GetComponent<Renderer>().bounds.size.y;
		// Aligned to the left edge: half the popup width inward, plus the button's half width and
		// a fixed inset.
		buttonNo.transform.localPosition = new Vector3(-popupSize.x * 0.5f + buttonNo.GetComponent<Renderer>().bounds.extents.x + buttonOffset, 0, -1f);
		
		//-------- positive button -------
		buttonYes = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), ClosePopupWithCallback(positiveCallback), buttons.transform, 12000, true);
		buttonYes.transform.parent = buttons.transform;
		buttonYes.transform.localScale = Vector3.one * height / buttonYes.GetComponent<Renderer>().bounds.size.y;
		// Placed using the no button's extents; the buttons mirror each other on either side.
		buttonYes.transform.localPosition = new Vector3(popupSize.x * 0.5f - buttonNo.GetComponent<Renderer>().bounds.extents.x - buttonOffset, 0, -1f);
		
		// The confirm button is the default input handler for the popup.
		defaultInputHandler = buttonYes.GetComponent<InputHandler>();

		return buttons;
	}

	public override void ClosePopup()
	{
		// Runs any stored cancel callback on every close, including after the confirm button.
		if (mCancelCallback != null)
			mCancelCallback();
		// While the main menu is open, input goes back to its default handler before the popup is
		// removed.
		if (!GlobalGameObjects.MainMenuController.IsClosed())
			transform.GetComponent<PopupInputhandler>().GiveInputsToHandler(GlobalGameObjects.MainMenuController.GetDefaultHandler());
		Popup.RemovePopup(gameObject);
	}
	
	//handle closing of popup with additional callback
	protected override ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(Action callback) {
		return delegate
		{
			// Taps are ignored while the popup is not yet accepting input, so the callback and
			// close never run then.
			if (CanProcessInputs()) {
				if (callback != null)
					callback();
				ClosePopup();
			}
		};
	}
}
