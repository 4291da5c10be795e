/*
 * Builds a speech bubble popup that sits above a target object and follows it while open. Create
 * sizes the bubble to its text, adds a collider and tap handler that close it, places it, and
 * starts FollowAction. Once the popup has opened, FollowAction focuses the camera on the target
 * and re-places the bubble every frame until it closes. PlaceOnTarget maps the target's screen
 * point into UI-camera space and centres the bubble above it. It pushes the bubble down if it
 * would reach the ad strip, then clamps and mirrors the arrow. mSpeechBubble and mSize are set in
 * Create and read later by FollowAction and GetTutorialArrowOffset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupSpeechbubble : Popup
{
	/// <summary>
	/// Root object of the bubble. It is set in Create after the first placement and moved every
	/// frame by FollowAction.
	/// </summary>
	private GameObject mSpeechBubble;

	private GameObject mTarget;

	/// <summary>
	/// Screen-space offset from the target to the bubble root, measured right after the first
	/// placement in Create.
	/// </summary>
	protected Vector3 mScreenOffset = Vector3.zero;

	/// <summary>
	/// Unscaled bubble size: the text bounds plus 0.3 padding. PlaceOnTarget multiplies it by the
	/// root's local scale before using it.
	/// </summary>
	private Vector3 mSize = Vector3.zero;

	/// <summary>
	/// When true, the arrow is aimed 0.15 units left of the target, otherwise 0.15 units right,
	/// before it is clamped inside the bubble.
	/// </summary>
	public bool faceLeft = true;

	/// <summary>
	/// Assembles the popup: build the visuals, attach components, scale, place, then start
	/// following. The order matters because the scale must be set before PlaceOnTarget reads it.
	/// </summary>
	public static Popup Create(PopupQueue.PopupSpeechbubbleParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(param.Target.transform.position);
		// Starting box for fitting the text (width 1.5, height 0.4 × 1). It is replaced by the
		// measured size through the ref argument.
		Vector2 size = new Vector2(1.5f, 1f);
		int layer = LayerMask.NameToLayer("UI");
		float borderDistance = size.x * 0.025f;
		GameObject bg;
		GameObject arrow;
		GameObject popupRoot = CreateBackgroundWithText(ref size, param.Description, borderDistance, param.Target, out bg, out arrow);
		popupRoot.layer = layer;
		PopupSpeechbubble popupSpeechbubble = popupRoot.AddComponent<PopupSpeechbubble>();
		popupSpeechbubble.mPauseGame = param.ShouldPause;
		// Inputs stay blocked while the popup is assembled and are released further down, once
		// placement and following are set up.
		popupSpeechbubble.mBlockInputs = true;
		popupSpeechbubble.backbuttonCallback += param.CallbackCancel;
		popupSpeechbubble.faceLeft = param.faceLeft;
		BoxCollider boxCollider = bg.gameObject.AddComponent<BoxCollider>();
		boxCollider.size = size;
		// The box is centred at half its size, so it spans from the background's local origin to
		// size, matching a box drawn from its lower-left corner.
		boxCollider.center = size * 0.5f;
		popupSpeechbubble.mSize = size;
		ModularInputHandler modularInputHandler = bg.gameObject.AddComponent<ModularInputHandler>();
		modularInputHandler.SetPriority(12000f);
		ButtonInputHandler buttonInputHandler = bg.gameObject.AddComponent<ButtonInputHandler>();
		// A tap anywhere on the background closes the bubble; bounce feedback is turned off.
		buttonInputHandler.OnInputEnd += popupSpeechbubble.ClosePopup;
		buttonInputHandler.ShouldBounce(false);
		popupRoot.transform.localScale = Vector3.one * ScreenData.densityScale;
		// Final scale is density scale times available screen height; PlaceOnTarget multiplies the
		// size by this scale.
		popupRoot.transform.localScale *= Config.GetAvailableScreenHeight(true);
		PlaceOnTarget(popupRoot, size, screenPosition, param.faceLeft);
		// Runs after placement so every child, including the arrow, ends up on the UI layer.
		Transform[] componentsInChildren = popupRoot.GetComponentsInChildren<Transform>();
		foreach (Transform obj in componentsInChildren)
		{
			obj.gameObject.layer = layer;
		}
		popupSpeechbubble.mSpeechBubble = popupRoot;
		// Example: if the target is at screen (500, 300) and the root lands at UI screen (420,
		// 340), the offset is (-80, 40, z difference).
		popupSpeechbubble.mScreenOffset = GlobalGameObjects.UICamera.WorldToScreenPoint(popupRoot.transform.position) - screenPosition;
		popupSpeechbubble.mBlockInputs = false;
		popupSpeechbubble.mTarget = param.Target;
		popupSpeechbubble.FollowTarget();
		// Only when the target belongs to a sheep, a SheepSpeechbubbleModule pointing back at this
		// popup is attached; ClosePopup removes and destroys it.
		SheepStateMachine componentInParent = param.Target.GetComponentInParent<SheepStateMachine>();
		if (componentInParent != null)
		{
			SheepSpeechbubbleModule sheepSpeechbubbleModule = componentInParent.gameObject.AddComponent<SheepSpeechbubbleModule>();
			sheepSpeechbubbleModule.popup = popupSpeechbubble;
		}
		TutorialSystem.GetInstance().ShowTutorial<TutorialSpeechbubble>(bg);
		return popupSpeechbubble;
	}

	public void FollowTarget()
	{
		StartCoroutine(FollowAction());
	}

	protected override Vector3 GetPositionForRootObject()
	{
		Camera uICamera = GlobalGameObjects.UICamera;
		Camera worldCamera = GlobalGameObjects.CameraController.GetComponent<Camera>();
		// World position to screen through the world camera, then screen to UI-camera world space,
		// so the root lines up with the target on screen; z is fixed at -6.
		Vector3 position = uICamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(mTarget.transform.position));
		position.z = -6f;
		return position;
	}

	/// <summary>
	/// Waits for the open state before moving the camera. The focus span is 2 units either side of
	/// the target, a width of (4, 0, 0). After that, the bubble is re-placed each frame from the
	/// target's current screen point until mClosed is set.
	/// </summary>
	private IEnumerator FollowAction()
	{
		while (!mOpened)
		{
			yield return null;
		}
		Vector3 worldPositionMin = mTarget.transform.position - new Vector3(2f, 0f, 0f);
		Vector3 worldPositionMax = mTarget.transform.position + new Vector3(2f, 0f, 0f);
		GlobalGameObjects.CameraController.FocusTarget(worldPositionMin, worldPositionMax - worldPositionMin);
		while (!mClosed)
		{
			Vector3 screenPosition = Camera.main.WorldToScreenPoint(mTarget.transform.position);
			PlaceOnTarget(mSpeechBubble, mSize, screenPosition, faceLeft);
			yield return null;
		}
	}

	protected override void OnFadeInStarts()
	{
		base.OnFadeInStarts();
		// Long presses are turned off while the bubble is shown and turned back on in
		// OnFadeOutFinished.
		LongPressable.SetLongpressActive(false);
	}

	protected override void OnFadeOutFinished()
	{
		base.OnFadeOutFinished();
		LongPressable.SetLongpressActive(true);
		PopupQueue.PopupParameters nextPopupParameters = PopupQueue.GetNextPopupParameters();
		// The camera focus is kept when the next queued popup is another speech bubble, so chained
		// bubbles do not reset and refocus between each other.
		if (nextPopupParameters == null || nextPopupParameters.GetType() != typeof(PopupQueue.PopupSpeechbubbleParameters))
		{
			GlobalGameObjects.CameraController.ResetFocus();
		}
	}

	/// <summary>
	/// Positions obj above screenPosition with its scaled width centred on the target and 0.25
	/// units higher. It reads obj's "ArrowRoot" child, so obj must come from
	/// CreateBackgroundWithText.
	/// </summary>
	protected static void PlaceOnTarget(GameObject obj, Vector3 size, Vector3 screenPosition, bool faceLeft)
	{
		Camera uICamera = GlobalGameObjects.UICamera;
		Vector3 scaledSize = new Vector3(size.x * obj.transform.localScale.x, size.y * obj.transform.localScale.y, 0f);
		Vector3 bubblePosition = uICamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, -1.25f));
		bubblePosition.x -= scaledSize.x * 0.5f;
		bubblePosition.y += 0.25f;
		Vector2 shift = Vector2.zero;
		// Overflow is the screen y of the bubble's top-right corner minus the usable height
		// (screen height less ad height). Example: height 1920, ad 150, top at 1850 gives 80, so
		// the bubble is recomputed from a point 80 pixels lower.
		float overflow = uICamera.WorldToScreenPoint(bubblePosition + scaledSize).y - (float)Screen.height + (float)Config.GetAdHeight(true);
		if (overflow > 0f)
		{
			shift.y = overflow;
		}
		if (shift.x != 0f || shift.y != 0f)
		{
			bubblePosition = uICamera.ScreenToWorldPoint(new Vector3(screenPosition.x - shift.x, screenPosition.y - shift.y, -1.25f));
			bubblePosition.x -= scaledSize.x * 0.5f;
			bubblePosition.y += 0.25f;
		}
		obj.transform.position = bubblePosition;
		GameObject arrowRoot = obj.transform.Find("ArrowRoot").gameObject;
		SpriteRenderer arrowRenderer = arrowRoot.GetComponentInChildren<SpriteRenderer>();
		Vector3 position = arrowRoot.transform.position;
		Vector3 targetPosition = uICamera.ScreenToWorldPoint(screenPosition);
		position.x = targetPosition.x + ((!faceLeft) ? 0.15f : (-0.15f));
		float min = obj.transform.position.x + arrowRenderer.bounds.size.x;
		float max = obj.transform.position.x + scaledSize.x - arrowRenderer.bounds.size.x;
		// Keeps the arrow at least one arrow width inside both bubble edges, even when the target
		// is near or beyond an edge.
		position.x = Mathf.Clamp(position.x, min, max);
		arrowRoot.transform.position = position;
		Vector3 arrowScreenPosition = uICamera.WorldToScreenPoint(arrowRoot.transform.position);
		// If the target lies right of the arrow on screen, the arrow is mirrored with x scale -1;
		// otherwise it keeps scale 1.
		arrowRoot.transform.localScale = new Vector3((!(screenPosition.x - arrowScreenPosition.x > 0f)) ? 1f : (-1f), 1f, 1f);
	}

	/// <summary>
	/// Builds the root with the text, a stretch box sized to the text, and an arrow under an
	/// "ArrowRoot" child. It returns the measured size through ref size and the box through bg.
	/// </summary>
	protected static GameObject CreateBackgroundWithText(ref Vector2 size, string text, float borderDistance, GameObject target, out GameObject bg, out GameObject arrow)
	{
		GameObject root = new GameObject("Popup_Speechbubble");
		float distance = PopupConfiguration.StretchBoxBorderSize();
		GameObject textboxCarrier = new GameObject("TextboxCarrier");
		CCText cCText = textboxCarrier.AddComponent<CCText>();
		cCText.transform.parent = root.transform;
		cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		SetUpTextBox(cCText, text, GlobalGameObjects.PopupProvider.materialSpeechBubble);
		cCText.LineHeight = 1f;
		FitTextBoxInSpace(cCText, size.x, 0.4f * size.y, 0.15f);
		cCText.mesh.RecalculateBounds();
		// Vector3 bounds are narrowed to x and y, then scaled by the text's scale and padded by
		// 0.3. Example: bounds 2×0.5 at scale 0.5 gives 1×0.25, then 1.3×0.55.
		size = cCText.mesh.bounds.size;
		size *= cCText.transform.localScale.x;
		size += new Vector2(0.3f, 0.3f);
		StretchBox stretchBox = new StretchBox(size.x, size.y, distance * size.x, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), true);
		stretchBox.gameObject.transform.parent = root.transform;
		cCText.gameObject.transform.localPosition = new Vector3(size.x / 2, size.y / 2 + 0.03f, -0.15f);
		arrow = new GameObject("Arrow");
		// Arrow scale grows with the bubble width: border size × width × 0.6.
		arrow.transform.localScale = Vector3.one * distance * size.x * 0.6f;
		SpriteRenderer spriteRenderer = arrow.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = PopupConfiguration.SpeechbubbleArrow();
		GameObject arrowRoot = new GameObject("ArrowRoot");
		arrowRoot.transform.parent = root.transform;
		// The arrow root sits below the box origin by width/27 and slightly in front (z -0.05).
		Vector3 arrowOffset = new Vector3(0f, -size.x / 27f, -0.05f);
		arrowRoot.transform.position = stretchBox.gameObject.transform.position + arrowOffset;
		arrow.transform.parent = arrowRoot.transform;
		arrow.transform.localPosition = new Vector3(0f, 0f, 0f);
		bg = stretchBox.gameObject;
		return root;
	}

	/// <summary>
	/// Builds a carrier holding one accept button. Button scale is 45% of the height minus the
	/// border height, where the border height is the pixel border converted to UI world units.
	/// </summary>
	protected virtual GameObject GetButtons(Vector2 size, Action negativeCallback, Action positveCallback, bool shouldPauseGame, float borderDistance)
	{
		Vector3 screenBottom = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
		Vector3 borderTop = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0f, PopupConfiguration.StretchBoxBorderSize() * size.x, 0f));
		float borderHeight = borderTop.y - screenBottom.y;
		float buttonScale = size.y * 0.45f - borderHeight;
		float margin = FONT_SIZE_TEXT;
		// Guarded by CanProcessInputs; runs the positive callback, if any, then closes the popup.
		ButtonInputHandler.InputEndDelegate inputEndCallback = delegate
		{
			if (CanProcessInputs())
			{
				if (positveCallback != null)
				{
					positveCallback();
				}
				ClosePopup();
			}
		};
		GameObject buttonCarrier = new GameObject("buttonCarrier");
		GameObject acceptButton = BasicButton.CreateButton("button_yes", PopupConfiguration.ButtonAccept(), inputEndCallback, buttonCarrier.transform);
		acceptButton.transform.parent = buttonCarrier.transform;
		acceptButton.transform.localPosition = new Vector3(size.x - acceptButton.GetComponent<Renderer>().bounds.size.x / 2f * buttonScale - borderHeight / buttonScale - margin, acceptButton.GetComponent<Renderer>().bounds.size.y / 2f * buttonScale + borderHeight / buttonScale + margin, -0.1f);
		acceptButton.transform.localScale = Vector3.one * buttonScale * ScreenData.densityScale;
		// The accept button becomes the popup's default input handler.
		defaultInputHandler = acceptButton.GetComponent<InputHandler>();
		return buttonCarrier;
	}

	public override void ClosePopup()
	{
		// Does nothing until the popup has opened, so taps during the fade-in are ignored.
		if (!mOpened)
		{
			return;
		}
		ModularInputHandler inputHandler = mTarget.GetComponentInParent<ModularInputHandler>();
		if (inputHandler != null)
		{
			// Detaches ClosePopup from the target's input-blocked event, if an ancestor handler
			// exists.
			inputHandler.onInputBlocked -= ClosePopup;
		}
		TutorialSystem.GetInstance().FinishTutorial<TutorialSpeechbubble>();
		if (backbuttonCallback != null)
		{
			backbuttonCallback();
		}
		// Removes the sheep module attached in Create: disable it, unregister it from the handler,
		// then destroy it.
		SheepSpeechbubbleModule speechbubbleModule = mTarget.GetComponentInParent<SheepSpeechbubbleModule>();
		if (speechbubbleModule != null)
		{
			speechbubbleModule.enabled = false;
			inputHandler.RemoveInputModule(speechbubbleModule);
			UnityEngine.Object.Destroy(speechbubbleModule);
		}
		RemovePopup(base.gameObject);
	}

	/// <summary>
	/// Returns an x offset for the tutorial arrow based on where the bubble arrow sits, in unscaled
	/// units. Example with mSize.x 1.3: offset 0.2 (&lt; 0.39) gives 0.4; offset 0.5 (&lt; 0.78)
	/// gives 0.85; offset 1.0 gives 0.5.
	/// </summary>
	public Vector3 GetTutorialArrowOffset()
	{
		Vector3 position = mSpeechBubble.transform.Find("ArrowRoot").position;
		Vector3 offset = position - mSpeechBubble.transform.position;
		offset /= mSpeechBubble.transform.localScale.x;
		Vector3 result;
		if (offset.x < mSize.x * 0.3f)
		{
			result = Vector3.right * offset.x * 2f;
		}
		else if (offset.x < mSize.x * 0.6f)
		{
			result = new Vector3(0.85f, 0f, 0f);
		}
		else
		{
			result = Vector3.right * offset.x / 2f;
		}
		return result;
	}
}
