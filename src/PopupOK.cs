/*
 * Builds a confirmation popup with a headline row and one accept-button row, stacked downward from
 * y 0 while a running height grows. A background is then sized to that height. After scaling and
 * screen placement, every row is moved up by half the height so the stack centres on the root.
 * Pressing accept runs the confirm callback and closes the popup, but only when the base class
 * allows input.
 */
using System;
using UnityEngine;

public class PopupOK : Popup
{
	public static Popup Create(PopupQueue.PopupOKParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		// Only the width of DEFAULT_SIZE is used; the height is replaced by the stacked total.
		Vector2 size = Popup.DEFAULT_SIZE;
		int layer = LayerMask.NameToLayer("UI");
		// Gap between rows and at the top and bottom; height adds up the row heights as rows are
		// placed below y 0.
		float rowGap = 0.06f;
		float height = 0f + rowGap;
		float accuracyBorderDistance = 0.4f;
		GameObject root = new GameObject("PopupRoot");
		PopupOK popupOK = root.AddComponent<PopupOK>();
		popupOK.mPauseGame = param.ShouldPause;
		float rowHeight = 0f;
		GameObject headline = Popup.CreateHeadline(size, param.Title, out rowHeight);
		headline.transform.parent = root.transform;
		// Each row's centre goes at -height - rowHeight/2, so its top meets the bottom of the rows
		// placed before it.
		headline.transform.localPosition = new Vector3(0f, -height - rowHeight * 0.5f, -1f);
		// After the headline height = 0.06 + headline height + 0.06.
		height += rowHeight + rowGap;
		// GetButtons is virtual, so a subclass decides the button layout inside this same
		// stacking.
		GameObject buttons = popupOK.GetButtons(size, 0.25f, param.CallbackConfirm, param.ShouldPause, accuracyBorderDistance);
		buttons.transform.parent = root.transform;
		rowHeight = 0.25f;
		buttons.transform.localPosition = new Vector3(0f, -height - rowHeight * 0.5f, -1.1f);
		height += rowHeight + rowGap;
		// The extra gap is the bottom margin, so the background is exactly height tall.
		height += rowGap;
		GameObject background = popupOK.CreateBackground(new Vector2(size.x, height), accuracyBorderDistance);
		background.transform.parent = root.transform;
		// The background's origin is its lower-left corner: x -size.x/2 centres it, and y -height
		// puts its bottom at the stack's bottom and its top at 0.
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -height, 0f);
		size.y = height;
		root.transform.localScale = Vector3.one * ScreenData.densityScale;
		root.transform.localScale *= Config.GetAvailableScreenHeight(true);
		Popup.PlaceInMidOfScreen(root, true);
		// Rows span 0 down to -height; shifting each up by height/2 centres the stack, e.g. height
		// 0.6 moves 0..-0.6 to 0.3..-0.3.
		headline.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		buttons.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		background.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			transform.gameObject.layer = layer;
		}
		return popupOK;
	}

	protected virtual GameObject GetButtons(Vector2 popupSize, float height, System.Action positveCallback, bool shouldPauseGame, float borderDistance)
	{
		GameObject root = new GameObject("ButtonRoot");
		float rightMargin = 0.125f;
		GameObject acceptButton = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), this.ClosePopupWithCallback(positveCallback), root.transform, 12000f, true);
		acceptButton.transform.parent = root.transform;
		// ButtonRoot is still unscaled at the origin, so the rendered height equals the local
		// height. Dividing the wanted height by it sizes the button exactly: bounds 0.5 and height
		// 0.25 give scale 0.5.
		acceptButton.transform.localScale = Vector3.one * height / acceptButton.GetComponent<Renderer>().bounds.size.y;
		// Right-aligns the button: its centre sits half a button width plus 0.125 inside the
		// popup's right edge.
		acceptButton.transform.localPosition = new Vector3(popupSize.x * 0.5f - acceptButton.GetComponent<SpriteRenderer>().bounds.size.x / 2f - rightMargin, 0f, -1f);
		base.defaultInputHandler = acceptButton.GetComponent<InputHandler>();
		return root;
	}

	public override void ClosePopup()
	{
		Popup.RemovePopup(base.gameObject);
	}

	protected virtual ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(System.Action callback)
	{
		// The delegate captures the callback and checks CanProcessInputs at press time. It runs
		// the callback before the virtual ClosePopup, so subclasses' close logic also applies.
		return delegate()
		{
			if (this.CanProcessInputs())
			{
				if (callback != null)
				{
					callback();
				}
				this.ClosePopup();
			}
		};
	}
}
