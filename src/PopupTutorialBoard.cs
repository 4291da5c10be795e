/*
 * Builds a tutorial popup with a description strip across the top and, below it, a framed board
 * that plays an animation, plus one confirm button. Create sets the order of work.
 * CreateBackgroundWithText builds every object and stores the board carrier in the static
 * bCarrier, then the component is added, GetButtons wires the button, and Init finds the
 * animation's material. Each frame, Update copies bCarrier's world-to-local matrix into that
 * material's "_Matrix" property. Because bCarrier is static, each new board replaces the carrier
 * that every live instance's Update reads.
 */
using UnityEngine;
using System;

public class PopupTutorialBoard : Popup {
	private const float DEFAULT_CLIPPING_WIDTH = 0.8f;
	private const float DEFAULT_CLIPPING_HEIGHT = 0.5f;

	private Material mAnimationMaterial;

	private static GameObject bCarrier = null;
	public PopupTutorialBoard() { }

	public static Popup Create(PopupQueue.PopupTutorialBoardParameters parameters) {
		if(parameters.ShouldPause) StopTimeScale();

		int uiLayer = LayerMask.NameToLayer("UI");
		GameObject popupRoot = CreateBackgroundWithText(parameters.Description, parameters.AnimationName);
		popupRoot.layer = uiLayer;


		PopupTutorialBoard popup = popupRoot.AddComponent<PopupTutorialBoard>();
		popup.mPauseGame = parameters.ShouldPause;

		popup.GetButtons(popupRoot, parameters.ShouldPause, parameters.CallbackConfirm);

		// Init has to come after CreateBackgroundWithText, because it searches the finished
		// children for the animation's Animator and takes the material of the Renderer below it.
		popup.Init();

		// The back button runs the same callback as the confirm button.
		popup.backbuttonCallback += parameters.CallbackConfirm;

		// The popup is centred horizontally. Vertically it sits at 55% of the screen height left
		// after subtracting Config.GetAdHeight(true), one unit in front of the UI camera. Example:
		// a 1000 px screen minus 100 gives y = 495 px.
		Vector3 popupRootPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(
			Screen.width * 0.5f,
			(Screen.height-Config.GetAdHeight(true))*0.55f, 1f
		));
		popupRoot.transform.position = popupRootPos;

		popupRoot.transform.localScale = Vector3.one * Config.GetAvailableScreenHeight(true);

		// This runs after the prefab and the primitive quad exist, so their descendants also end
		// up on the UI layer, not only the objects the builder tagged.
		Transform[] transforms = popupRoot.GetComponentsInChildren<Transform>();
		foreach(Transform transform in transforms) {
			transform.gameObject.layer = uiLayer;
		}

		GoogleAnalyticsHandler.LogView("TUTORIAL_POPUP");

		return popup;
	}

	public void Init(){
		Animator animator = GetComponentInChildren<Animator>();
		// sharedMaterial is the asset material, not a per-renderer copy, so the matrix that Update
		// writes reaches every renderer that uses it.
		mAnimationMaterial = animator.GetComponentInChildren<Renderer>().sharedMaterial;
	}

	void Update (){
		// The write is skipped until a board carrier exists. After that, the material always holds
		// the carrier's current transform.
		if(bCarrier != null){
			mAnimationMaterial.SetMatrix("_Matrix" , bCarrier.transform.worldToLocalMatrix);
		}
	}


	/// <summary>
	/// Builds the tree under a new root at the origin, so the text is measured in unscaled units.
	/// camHeight is the UI camera's orthographic size. The strip is camHeight*2 wide, and the text
	/// line sits at camHeight*0.645. Example: size 5 gives a strip 10 wide, the text at y 3.225 and
	/// the box at y 3.125.
	/// </summary>
	protected static GameObject CreateBackgroundWithText(string text, string animationName ) {
		GameObject popupRoot = new GameObject("Popup_TutorialBoard");

		int uiLayer = LayerMask.NameToLayer("UI");
		float camHeight = GlobalGameObjects.UICamera.orthographicSize;

		GameObject descriptionCarrier = new GameObject("DescriptionCarrier");
		descriptionCarrier.transform.parent = popupRoot.transform;

		float boxHeight = 0.2f;
		StretchBox box = new StretchBox(camHeight * 2, boxHeight, 0.05f, PopupConfiguration.BoardDescriptionBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		box.gameObject.transform.parent = descriptionCarrier.transform;
		// The box is offset left by half its width, and down from the text line by half its
		// height.
		box.gameObject.transform.localPosition = new Vector3(-camHeight, camHeight * 0.645f - boxHeight * 0.5f, 0f);
		box.gameObject.name = "Background";

		GameObject textHolder = new GameObject("Description");

		CCText ccText = textHolder.AddComponent<CCText>();
		ccText.transform.parent = descriptionCarrier.transform;
		ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		ccText.transform.localScale = Vector3.one * 0.11f;
		//offset the text to the board
		ccText.transform.localPosition = new Vector3(0,camHeight*.645f,-.15f);

		ccText.Width = 20f;

		SetUpTextBox(ccText, text, GlobalGameObjects.PopupProvider.materialTutorialBoard);
		ccText.LineHeight = 1f;
		FitTextBoxInSpace(ccText, box.width * 0.85f, box.height * DEFAULT_CLIPPING_WIDTH, FONT_SIZE_TEXT);

		// When the fitted text wraps, the box grows from 0.2 to 0.3 and is re-offset for the new
		// height. The text is then fitted again and put back on its line.
		if (ccText.LineCount > 1) {
			boxHeight *= 1.5f;
			box.SetSize(box.width, boxHeight);
			box.gameObject.transform.localPosition = new Vector3( - camHeight,  camHeight * 0.645f-boxHeight*.5f, 0f);
			FitTextBoxInSpace(ccText, box.width * 0.85f, box.height * DEFAULT_CLIPPING_WIDTH, FONT_SIZE_TEXT);
			ccText.transform.localPosition = new Vector3( 0, camHeight*.645f, -0.15f);
		}

		bCarrier = new GameObject("BoardCarrier");
		bCarrier.layer = uiLayer;
		bCarrier.transform.parent = popupRoot.transform;
		bCarrier.transform.localPosition = new Vector3(0, -0.2f, 0);

		GameObject frame = new GameObject("Frame");
		frame.layer = uiLayer;
		frame.transform.localScale = Vector3.one * 0.3f;
		frame.transform.parent = bCarrier.transform;
		frame.transform.localPosition = new Vector3(0, 0, 0f);

		SpriteRenderer renderer = frame.AddComponent<SpriteRenderer>();
		renderer.sprite = PopupConfiguration.TutorialBoard();


		// The frame sprite, this quad and the animation all hang off bCarrier at local depths 0,
		// 2.5 and 2, so moving the carrier moves them together.
		GameObject tutorialBoard = GameObject.CreatePrimitive(PrimitiveType.Quad);
		tutorialBoard.name = "Board";
		tutorialBoard.layer = uiLayer;
		tutorialBoard.transform.localScale = new Vector3(1.5f,1,1);
		tutorialBoard.transform.parent = bCarrier.transform;
		tutorialBoard.transform.localPosition = new Vector3(0,0,2.5f);

		tutorialBoard.GetComponent<Renderer>().material = PopupConfiguration.UnlitColorMaterial();
		tutorialBoard.GetComponent<Renderer>().material.color = new Color(54/255f, 77/255f, 51/255f, 1);

		GameObject prefab = PopupConfiguration.TutorialAnimationPrefab();
		GameObject animationContainer = GameObject.Instantiate(prefab) as GameObject;
		animationContainer.name = "Animation";
		animationContainer.layer = uiLayer;
		animationContainer.transform.localScale = Vector3.one * 0.3f;
		animationContainer.transform.parent = bCarrier.transform;
		animationContainer.transform.localPosition = new Vector3(0, 0, 2f);


		// When any gamepad is active, TutorialSystem swaps in the gamepad variant of the animation
		// before Play.
		if( GamePadController.GetActiveGamePads().Count >0 )
			animationName = TutorialSystem.GetInstance().GetAnimationNameForGamepad( animationName ) ;

		animationContainer.GetComponent<Animator>().Play(animationName);


		return popupRoot;
	}

	protected void GetButtons(GameObject root, bool shouldPauseGame, Action buttonCallback) {
		// The confirm button first closes the popup and then runs the caller's callback, if there
		// is one.
		ButtonInputHandler.InputEndDelegate confirmCallback = delegate() {
			ClosePopup();
			if(buttonCallback != null) buttonCallback();
		};

		GameObject buttonConfirm = BasicButton.CreateButton("ButtonConfirm", PopupConfiguration.ButtonBoardConfirm(), confirmCallback, root.transform);
		buttonConfirm.transform.parent = root.transform;
		buttonConfirm.transform.localPosition = new Vector3(0.46f, -0.725f, -0.2f);

		buttonConfirm.transform.localScale = Vector3.one * 0.3f;
		// The confirm button becomes the popup's default input target.
		defaultInputHandler = buttonConfirm.GetComponent<InputHandler>();

		GameObject buttonShadow = new GameObject("ButtonShadow");
		// The shadow is a child of the button, so it inherits the button's 0.3 scale and its
		// position.
		buttonShadow.transform.parent = buttonConfirm.transform;
		buttonShadow.transform.localPosition = new Vector3(-1.5f,DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON,0.25f);
		buttonShadow.transform.localScale = Vector3.one;
		SpriteRenderer renderer = buttonShadow.AddComponent<SpriteRenderer>();
		renderer.sprite = PopupConfiguration.ButtonShadowRight();
	}


	/// <summary>
	/// mRoot's scale follows percentage linearly, from 0 to full size. Fade out runs the reverse
	/// and asks ExperienceDisplay to move off screen on every step.
	/// </summary>
	protected override void UpdateFadeIn(float percentage) {
		mRoot.transform.localScale = Vector3.one * percentage;
	}

	protected override void UpdateFadeOut(float percentage) {
		mRoot.transform.localScale = Vector3.one * (1 - percentage);
		GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(false);
	}

	/// <summary>
	/// Removes this popup's object, then runs mCancelCallback if one is set.
	/// </summary>
	public override void ClosePopup() {
		RemovePopup(gameObject);
		if(mCancelCallback != null) mCancelCallback();
	}
}
