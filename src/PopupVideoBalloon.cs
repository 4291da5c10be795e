/*
 * Builds a video offer popup with a headline, fitted text, cancel and accept buttons, and a hidden
 * spinner on the accept button. Create lays the items out downward from y 0 by growing
 * currentHeight, sizes the background to the total, and then shifts every item up by half that
 * total so the stack is centred on the root. The instance is kept in a static field and given to
 * GlobalGameObjects.InterstitialManager.videoPopup. Accept runs its callback only while
 * CanProcessInputs() holds, and it does not call ClosePopup. EnableSpinner switches the accept
 * button's input off and shows the spinner, which Update turns.
 */
using System;
using UnityEngine;
using galrerel;

public class PopupVideoBalloon : PopupYesNoText {
	private GameObject mSpinner;

	private static PopupVideoBalloon mBalloonPopup;

	public PopupVideoBalloon() {}

	public static Popup Create(PopupQueue.PopupVideoBalloonParameters param)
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
		mBalloonPopup = popupRoot.AddComponent<PopupVideoBalloon>();
		mBalloonPopup.mPauseGame = param.ShouldPause;

		/* Headline */
		float height = 0;
		Vector2 size = new Vector2(Popup.DEFAULT_SIZE.x, Popup.FONT_SIZE_TEXT);
		GameObject popupHead = Popup.CreateHeadline(size, param.Title, out height);
		popupHead.transform.parent = popupRoot.transform;
		popupHead.transform.localPosition = new Vector3(0, -currentHeight - height * 0.5f, -1);

		currentHeight += height + border;

		/* Text */
		height = 0.25f; // Max height!
		GameObject textCarrier = new GameObject("textCarrier");
		textCarrier.transform.parent = popupRoot.transform;
		GameObject textObj = new GameObject("text");
		textObj.transform.parent = textCarrier.transform;
		textObj.transform.localPosition = Vector3.zero;

		CCText text = Helper.CreateText(textObj, GlobalGameObjects.PopupProvider.materialChallengeDescription, param.Text);
		FitTextBoxInSpace(text, popupSize.x * 0.8f, height, FONT_SIZE_TEXT);
		// The root is still unscaled at the origin, so these world bounds are in layout units.
		float realTextHeight = text.gameObject.GetComponent<Renderer>().bounds.size.y;
		textCarrier.transform.localPosition = new Vector3(0, -currentHeight - realTextHeight*0.5f, -1);

		currentHeight += realTextHeight + border;

		GameObject buttons = mBalloonPopup.GetButtons(popupSize, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, bgBorder, param.Spinner);
		buttons.transform.parent = popupRoot.transform;
		height = 0.25f;
		buttons.transform.localPosition = new Vector3(0, -currentHeight - height*0.5f, -1.1f);

		currentHeight += height + border;

		// The second border pads the bottom below the buttons.
		currentHeight += border;

		GameObject background = mBalloonPopup.CreateBackground(new Vector2(popupSize.x, currentHeight), bgBorder);
		background.transform.parent = popupRoot.transform;
		background.transform.localPosition = new Vector3(-popupSize.x*0.5f , -currentHeight, 0);


		popupSize.y = currentHeight;

		popupRoot.transform.localScale = Vector3.one * ScreenData.densityScale;
		popupRoot.transform.localScale *= Config.GetAvailableScreenHeight(true);

		Popup.PlaceInMidOfScreen(popupRoot);

		// Example: a headline of 0.1 and text of 0.2 take currentHeight 0.06 → 0.22 → 0.48 → 0.79
		// → 0.85. Each item moves up 0.425, so the headline's centre goes from -0.11 to 0.315.
		popupHead.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);
		textCarrier.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);
		buttons.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);
		background.transform.localPosition += new Vector3(0, currentHeight*0.5f, 0);

		Transform[] transforms = popupRoot.GetComponentsInChildren<Transform>();
		foreach(Transform transform in transforms) {
			transform.gameObject.layer = uiLayer;
		}

		mBalloonPopup.backbuttonCallback += param.CallbackCancel;

		// Each Create overwrites the static instance and this global reference.
		GlobalGameObjects.InterstitialManager.videoPopup = mBalloonPopup;
		return mBalloonPopup;
	}


	/// <summary>
	/// The collider and ModularInputHandler on defaultInputHandler (the accept button) are turned
	/// off. The spinner's visibility then follows the flag.
	/// </summary>
	public void EnableSpinner(bool enable) {
		// Disable buttons
		defaultInputHandler.GetComponent<BoxCollider>().enabled = false;
		defaultInputHandler.GetComponent<ModularInputHandler>().enabled = false;

		// Show spinner
		mSpinner.SetActive(enable);
	}

	/// <summary>
	/// Each button is scaled so its rendered height equals height. Example: 0.5 tall at scale 1
	/// becomes scale 0.5, giving 0.25. The buttons are measured before parenting into the scaled
	/// root. No sits inset from the left edge by half its width plus 0.125. Example: width 2 and
	/// half-width 0.15 put No at -0.725 and Yes at +0.725.
	/// </summary>
	protected GameObject GetButtons(Vector2 popupSize, float height, Action negativeCallback, Action positiveCallback, bool shouldPauseGame, float borderDistance, Sprite sprite) {
		GameObject buttonRoot = new GameObject("ButtonRoot");

		float buttonBorder = 0.125f;

		GameObject buttonNo = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(), ClosePopupWithCallback(negativeCallback), buttonRoot.transform);
		buttonNo.transform.parent = buttonRoot.transform;

		buttonNo.transform.localScale = Vector3.one * height / buttonNo.GetComponent<Renderer>().bounds.size.y;
		buttonNo.transform.localPosition = new Vector3(-popupSize.x * 0.5f + buttonNo.GetComponent<Renderer>().bounds.extents.x + buttonBorder, 0, -1);

		GameObject buttonYes = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), ConfirmCallback(positiveCallback), buttonRoot.transform);
		buttonYes.transform.parent = buttonRoot.transform;
		buttonYes.transform.localScale = Vector3.one * height / buttonYes.GetComponent<Renderer>().bounds.size.y;
		buttonYes.transform.localPosition = new Vector3(popupSize.x * 0.5f - buttonNo.GetComponent<Renderer>().bounds.extents.x - buttonBorder, 0, -1);

		defaultInputHandler = buttonYes.GetComponent<InputHandler>();


		// The spinner is a child of the accept button, scaled 2.125 relative to it, and starts
		// inactive. Its sprite comes from the caller.
		mSpinner = new GameObject("Spinner");
		mSpinner.transform.parent = buttonYes.transform;
		mSpinner.transform.localPosition = new Vector3(0f, 0f, -0.5f);
		mSpinner.transform.localScale = Vector3.one * 2.125f;


		GameObject objSpin = new GameObject("Rotation");
		objSpin.transform.parent = mSpinner.transform;
		objSpin.transform.localPosition = new Vector3(0.0094f, 0.004f, 0f);
		objSpin.transform.localScale = Vector3.one;
		objSpin.layer = LayerMask.NameToLayer("UI");

		SpriteRenderer r = objSpin.AddComponent<SpriteRenderer>();
		r.sprite = sprite;


		mSpinner.SetActive(false);

		return buttonRoot;
	}

	public void Update(){
		// While shown, the spinner turns -150 degrees about z per second of
		// RealTimesystem.RealDeltaTime.
		if(mSpinner.activeSelf == true){
			mSpinner.transform.Rotate(new Vector3 (0,0,-150f) * RealTimesystem.RealDeltaTime);
		}
	}

	/// <summary>
	/// The returned delegate runs callback only when CanProcessInputs() is true. Unlike
	/// ClosePopupWithCallback, which the No button uses, it leaves the popup open.
	/// </summary>
	protected ButtonInputHandler.InputEndDelegate ConfirmCallback(Action callback) {

		return delegate() {

		  if(CanProcessInputs()) {
				if(callback != null) callback();
			}
		};
	}





}
