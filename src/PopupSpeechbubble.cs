using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Speech bubble anchored over a target object; it follows the target every frame until closed and
/// closes on a tap anywhere on its background.
/// </summary>
public class PopupSpeechbubble : Popup
{
	private GameObject mSpeechBubble;

	private GameObject mTarget;

	protected Vector3 mScreenOffset = Vector3.zero;

	private Vector3 mSize = Vector3.zero;

	public bool faceLeft = true;

	/// <summary>
	/// Builds the bubble, sizes its collider to the text, places it over the target and starts
	/// following; pausing happens before anything is built when requested.
	/// </summary>
	public static Popup Create(PopupQueue.PopupSpeechbubbleParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		Vector3 vector = Camera.main.WorldToScreenPoint(param.Target.transform.position);
		Vector2 vector2 = new Vector2(1.5f, 1f);
		int num = LayerMask.NameToLayer("UI");
		float num2 = vector2.x * 0.025f;
		GameObject bg;
		GameObject arrow;
		// size goes in as the maximum text area and comes back as the fitted bubble size, so the
		// collider and mSize below must be set after this call.
		GameObject popupRoot = CreateBackgroundWithText(ref vector2, param.Description, num2, param.Target, out bg, out arrow);
		popupRoot.layer = num;
		PopupSpeechbubble popupSpeechbubble = popupRoot.AddComponent<PopupSpeechbubble>();
		popupSpeechbubble.mPauseGame = param.ShouldPause;
		// Inputs stay blocked while the bubble is assembled and positioned, then are released once
		// the screen offset is known.
		popupSpeechbubble.mBlockInputs = true;
		popupSpeechbubble.backbuttonCallback += param.CallbackCancel;
		popupSpeechbubble.faceLeft = param.faceLeft;
		BoxCollider boxCollider = bg.gameObject.AddComponent<BoxCollider>();
		boxCollider.size = vector2;
		// The collider is centred at half the size because the bubble geometry starts at its local
		// origin and extends up and right.
		boxCollider.center = vector2 * 0.5f;
		popupSpeechbubble.mSize = vector2;
		ModularInputHandler modularInputHandler = bg.gameObject.AddComponent<ModularInputHandler>();
		// High priority so a tap on the bubble is handled before input on the world objects
		// underneath.
		modularInputHandler.SetPriority(12000f);
		ButtonInputHandler buttonInputHandler = bg.gameObject.AddComponent<ButtonInputHandler>();
		buttonInputHandler.OnInputEnd += popupSpeechbubble.ClosePopup;
		buttonInputHandler.ShouldBounce(false);
		popupRoot.transform.localScale = Vector3.one * ScreenData.densityScale;
		popupRoot.transform.localScale *= Config.GetAvailableScreenHeight(true);
		// Scale must be applied before placement, since PlaceOnTarget reads localScale to compute
		// the on-screen width.
		PlaceOnTarget(popupRoot, vector2, vector, param.faceLeft);
		// Every child is moved to the UI layer so the whole bubble renders in the UI camera only.
		Transform[] componentsInChildren = popupRoot.GetComponentsInChildren<Transform>();
		foreach (Transform obj in componentsInChildren)
		{
			obj.gameObject.layer = num;
		}
		popupSpeechbubble.mSpeechBubble = popupRoot;
		popupSpeechbubble.mScreenOffset = GlobalGameObjects.UICamera.WorldToScreenPoint(popupRoot.transform.position) - vector;
		popupSpeechbubble.mBlockInputs = false;
		popupSpeechbubble.mTarget = param.Target;
		popupSpeechbubble.FollowTarget();
		// When the target belongs to a sheep, a module is attached to that sheep so it can reach
		// this popup; ClosePopup removes it again.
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
		Camera component = GlobalGameObjects.CameraController.GetComponent<Camera>();
		Vector3 vector = uICamera.ScreenToWorldPoint(component.WorldToScreenPoint(mTarget.transform.position));
		vector.z = -6f;
		return vector;
	}

	/// <summary>
	/// Waits for the open animation, frames the camera on a 4-unit-wide span around the target,
	/// then re-places the bubble each frame until closed.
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
		LongPressable.SetLongpressActive(false);
	}

	/// <summary>
	/// Camera focus is kept when the next queued popup is another speech bubble, avoiding a zoom
	/// out and back in between chained bubbles.
	/// </summary>
	protected override void OnFadeOutFinished()
	{
		base.OnFadeOutFinished();
		LongPressable.SetLongpressActive(true);
		PopupQueue.PopupParameters nextPopupParameters = PopupQueue.GetNextPopupParameters();
		if (nextPopupParameters == null || nextPopupParameters.GetType() != typeof(PopupQueue.PopupSpeechbubbleParameters))
		{
			GlobalGameObjects.CameraController.ResetFocus();
		}
	}

	/// <summary>
	/// Centres the bubble horizontally above screenPosition, then pushes it down by however far its
	/// top would pass under the ad banner at the top of the screen.
	/// </summary>
	protected static void PlaceOnTarget(GameObject obj, Vector3 size, Vector3 screenPosition, bool faceLeft)
	{
		Camera uICamera = GlobalGameObjects.UICamera;
		Vector3 vector = new Vector3(size.x * obj.transform.localScale.x, size.y * obj.transform.localScale.y, 0f);
		Vector3 vector2 = uICamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, -1.25f));
		vector2.x -= vector.x * 0.5f;
		vector2.y += 0.25f;
		Vector2 zero = Vector2.zero;
		// Positive when the bubble's top edge sits above the usable screen height, e.g. top at
		// 1000 with screen 1024 and ad 50 gives 26 pixels to shift down.
		float num = uICamera.WorldToScreenPoint(vector2 + vector).y - (float)Screen.height + (float)Config.GetAdHeight(true);
		if (num > 0f)
		{
			zero.y = num;
		}
		if (zero.x != 0f || zero.y != 0f)
		{
			vector2 = uICamera.ScreenToWorldPoint(new Vector3(screenPosition.x - zero.x, screenPosition.y - zero.y, -1.25f));
			vector2.x -= vector.x * 0.5f;
			vector2.y += 0.25f;
		}
		obj.transform.position = vector2;
		GameObject gameObject = obj.transform.Find("ArrowRoot").gameObject;
		SpriteRenderer componentInChildren = gameObject.GetComponentInChildren<SpriteRenderer>();
		Vector3 position = gameObject.transform.position;
		Vector3 vector3 = uICamera.ScreenToWorldPoint(screenPosition);
		// The arrow is nudged 0.15 toward the facing side, then clamped so it keeps one arrow
		// width clear of either bubble edge.
		position.x = vector3.x + ((!faceLeft) ? 0.15f : (-0.15f));
		float min = obj.transform.position.x + componentInChildren.bounds.size.x;
		float max = obj.transform.position.x + vector.x - componentInChildren.bounds.size.x;
		position.x = Mathf.Clamp(position.x, min, max);
		gameObject.transform.position = position;
		Vector3 vector4 = uICamera.WorldToScreenPoint(gameObject.transform.position);
		// Mirror the arrow horizontally when the target lies to the right of it so the tip still
		// points at the target.
		gameObject.transform.localScale = new Vector3((!(screenPosition.x - vector4.x > 0f)) ? 1f : (-1f), 1f, 1f);
	}

	/// <summary>
	/// Builds text first, then derives the box size from the text bounds plus 0.3 padding, so the
	/// background always wraps the rendered text.
	/// </summary>
	protected static GameObject CreateBackgroundWithText(ref Vector2 size, string text, float borderDistance, GameObject target, out GameObject bg, out GameObject arrow)
	{
		GameObject gameObject = new GameObject("Popup_Speechbubble");
		float distance = PopupConfiguration.StretchBoxBorderSize();
		GameObject gameObject2 = new GameObject("TextboxCarrier");
		CCText cCText = gameObject2.AddComponent<CCText>();
		cCText.transform.parent = gameObject.transform;
		cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		SetUpTextBox(cCText, text, GlobalGameObjects.PopupProvider.materialSpeechBubble);
		cCText.LineHeight = 1f;
		FitTextBoxInSpace(cCText, size.x, 0.4f * size.y, 0.15f);
		cCText.mesh.RecalculateBounds();
		size = cCText.mesh.bounds.size;
		// Mesh bounds are in the text's local space; multiplying by its uniform scale converts
		// them to the root's units.
		size *= cCText.transform.localScale.x;
		size += new Vector2(0.3f, 0.3f);
		StretchBox stretchBox = new StretchBox(size.x, size.y, distance * size.x, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), true);
		stretchBox.gameObject.transform.parent = gameObject.transform;
		cCText.gameObject.transform.localPosition = new Vector3(size.x / 2, size.y / 2 + 0.03f, -0.15f);
		arrow = new GameObject("Arrow");
		arrow.transform.localScale = Vector3.one * distance * size.x * 0.6f;
		SpriteRenderer spriteRenderer = arrow.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = PopupConfiguration.SpeechbubbleArrow();
		GameObject gameObject3 = new GameObject("ArrowRoot");
		gameObject3.transform.parent = gameObject.transform;
		Vector3 b = new Vector3(0f, -size.x / 27f, -0.05f);
		gameObject3.transform.position = stretchBox.gameObject.transform.position + b;
		arrow.transform.parent = gameObject3.transform;
		arrow.transform.localPosition = new Vector3(0f, 0f, 0f);
		bg = stretchBox.gameObject;
		return gameObject;
	}

	protected virtual GameObject GetButtons(Vector2 size, Action negativeCallback, Action positveCallback, bool shouldPauseGame, float borderDistance)
	{
		Vector3 vector = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
		Vector3 vector2 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0f, PopupConfiguration.StretchBoxBorderSize() * size.x, 0f));
		float num = vector2.y - vector.y;
		float num2 = size.y * 0.45f - num;
		float num3 = FONT_SIZE_TEXT;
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
		GameObject gameObject = new GameObject("buttonCarrier");
		GameObject gameObject2 = BasicButton.CreateButton("button_yes", PopupConfiguration.ButtonAccept(), inputEndCallback, gameObject.transform);
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localPosition = new Vector3(size.x - gameObject2.GetComponent<Renderer>().bounds.size.x / 2f * num2 - num / num2 - num3, gameObject2.GetComponent<Renderer>().bounds.size.y / 2f * num2 + num / num2 + num3, -0.1f);
		gameObject2.transform.localScale = Vector3.one * num2 * ScreenData.densityScale;
		defaultInputHandler = gameObject2.GetComponent<InputHandler>();
		return gameObject;
	}

	/// <summary>
	/// Ignored until the open animation finishes; the back-button callback runs before the sheep
	/// module is removed and the popup is destroyed.
	/// </summary>
	public override void ClosePopup()
	{
		if (!mOpened)
		{
			return;
		}
		ModularInputHandler componentInParent = mTarget.GetComponentInParent<ModularInputHandler>();
		if (componentInParent != null)
		{
			componentInParent.onInputBlocked -= ClosePopup;
		}
		TutorialSystem.GetInstance().FinishTutorial<TutorialSpeechbubble>();
		if (backbuttonCallback != null)
		{
			backbuttonCallback();
		}
		SheepSpeechbubbleModule componentInParent2 = mTarget.GetComponentInParent<SheepSpeechbubbleModule>();
		if (componentInParent2 != null)
		{
			componentInParent2.enabled = false;
			componentInParent.RemoveInputModule(componentInParent2);
			UnityEngine.Object.Destroy(componentInParent2);
		}
		RemovePopup(base.gameObject);
	}

	/// <summary>
	/// Returns a tutorial arrow offset chosen by which third of the bubble the speech arrow sits
	/// in, measured in unscaled units.
	/// </summary>
	public Vector3 GetTutorialArrowOffset()
	{
		Vector3 position = mSpeechBubble.transform.Find("ArrowRoot").position;
		Vector3 vector = position - mSpeechBubble.transform.position;
		vector /= mSpeechBubble.transform.localScale.x;
		Vector3 result;
		if (vector.x < mSize.x * 0.3f)
		{
			result = Vector3.right * vector.x * 2f;
		}
		else if (vector.x < mSize.x * 0.6f)
		{
			result = new Vector3(0.85f, 0f, 0f);
		}
		else
		{
			result = Vector3.right * vector.x / 2f;
		}
		return result;
	}
}
