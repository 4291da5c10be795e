using System;
using UnityEngine;

/// <summary>
/// Popup with a headline and one confirm button, stacked top to bottom.
/// </summary>
public class PopupOK : Popup
{
	public static Popup Create(PopupQueue.PopupOKParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		Vector2 size = Popup.DEFAULT_SIZE;
		int layer = LayerMask.NameToLayer("UI");
		// Gap between rows and at the top and bottom; num2 adds up the height as rows are placed
		// below y 0.
		float num = 0.06f;
		float num2 = 0f + num;
		float accuracyBorderDistance = 0.4f;
		GameObject gameObject = new GameObject("PopupRoot");
		PopupOK popupOK = gameObject.AddComponent<PopupOK>();
		popupOK.mPauseGame = param.ShouldPause;
		float num3 = 0f;
		GameObject gameObject2 = Popup.CreateHeadline(size, param.Title, out num3);
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localPosition = new Vector3(0f, -num2 - num3 * 0.5f, -1f);
		// After the headline num2 = 0.06 + headline height + 0.06.
		num2 += num3 + num;
		GameObject gameObject3 = popupOK.GetButtons(size, 0.25f, param.CallbackConfirm, param.ShouldPause, accuracyBorderDistance);
		gameObject3.transform.parent = gameObject.transform;
		num3 = 0.25f;
		gameObject3.transform.localPosition = new Vector3(0f, -num2 - num3 * 0.5f, -1.1f);
		num2 += num3 + num;
		// The extra gap is the bottom margin, so the background is exactly num2 tall.
		num2 += num;
		GameObject gameObject4 = popupOK.CreateBackground(new Vector2(size.x, num2), accuracyBorderDistance);
		gameObject4.transform.parent = gameObject.transform;
		gameObject4.transform.localPosition = new Vector3(-size.x * 0.5f, -num2, 0f);
		size.y = num2;
		gameObject.transform.localScale = Vector3.one * ScreenData.densityScale;
		gameObject.transform.localScale *= Config.GetAvailableScreenHeight(true);
		Popup.PlaceInMidOfScreen(gameObject, true);
		// Rows were laid out downward from y 0; moving all by half the total height centres the
		// stack on the root.
		gameObject2.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		gameObject3.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		gameObject4.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		Transform[] componentsInChildren = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			transform.gameObject.layer = layer;
		}
		return popupOK;
	}

	protected virtual GameObject GetButtons(Vector2 popupSize, float height, System.Action positveCallback, bool shouldPauseGame, float borderDistance)
	{
		GameObject gameObject = new GameObject("ButtonRoot");
		float num = 0.125f;
		GameObject gameObject2 = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), this.ClosePopupWithCallback(positveCallback), gameObject.transform, 12000f, true);
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localScale = Vector3.one * height / gameObject2.GetComponent<Renderer>().bounds.size.y;
		// The button is right-aligned: its centre is half its width plus 0.125 in from the right
		// edge.
		gameObject2.transform.localPosition = new Vector3(popupSize.x * 0.5f - gameObject2.GetComponent<SpriteRenderer>().bounds.size.x / 2f - num, 0f, -1f);
		base.defaultInputHandler = gameObject2.GetComponent<InputHandler>();
		return gameObject;
	}

	public override void ClosePopup()
	{
		Popup.RemovePopup(base.gameObject);
	}

	/// <summary>
	/// The returned delegate checks input readiness when tapped, so a tap while blocked neither
	/// runs the callback nor closes.
	/// </summary>
	protected virtual ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(System.Action callback)
	{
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
