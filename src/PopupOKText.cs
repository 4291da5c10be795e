using System;
using UnityEngine;

/// <summary>
/// Like PopupOK but with a sized body text between headline and button, and a centred button.
/// </summary>
public class PopupOKText : PopupOK
{
	public static Popup Create(PopupQueue.PopupOKTextParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		Vector2 size = param.size;
		int layer = LayerMask.NameToLayer("UI");
		float num = 0.06f;
		float num2 = 0f + num;
		float accuracyBorderDistance = 0.4f;
		GameObject gameObject = new GameObject("PopupRoot");
		PopupOKText popupOKText = gameObject.AddComponent<PopupOKText>();
		popupOKText.mPauseGame = param.ShouldPause;
		// The back button runs the confirm callback directly without closing the popup.
		popupOKText.backbuttonCallback = param.CallbackConfirm;
		float num3 = 0f;
		GameObject gameObject2 = Popup.CreateHeadline(size, param.Title, out num3);
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localPosition = new Vector3(0f, -num2 - num3 * 0.5f, -1f);
		num2 += num3 + num;
		num3 = param.TextBoxHeight;
		GameObject gameObject3 = new GameObject("TextBox");
		CCText ccText = gameObject3.AddComponent<CCText>();
		gameObject3.AddComponent<LocalizedCCText>();
		ccText.HorizontalAnchor = param.anchorHorizontal;
		ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		// Width is set first and then shrunk by FitTextBoxInSpace to 80% of the popup width and
		// the requested height.
		ccText.Width = 10f;
		ccText.Alignment = param.align;
		ccText.Text = param.Text;
		ccText.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.PopupProvider.materialChallengeDescription;
		ccText.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialChallengeDescription);
		ccText.Color = Color.white;
		ccText.LineHeight = 1f;
		Popup.FitTextBoxInSpace(ccText, size.x * 0.8f, num3, 1f);
		float x = gameObject3.GetComponent<Renderer>().bounds.size.x;
		gameObject3.transform.parent = gameObject.transform;
		float num4 = 0f;
		// A left-anchored text starts at its own x, so it is moved left by half its width to
		// centre the block.
		if (param.anchorHorizontal == CCText.HorizontalAnchorMode.Left)
		{
			num4 = -x / 2f;
		}
		gameObject3.transform.localPosition = new Vector3(num4, -num2 - num3 * 0.5f, -1f);
		num2 += num3 + num;
		num3 = 0.25f;
		GameObject gameObject4 = popupOKText.GetButtons(size, num3, param.CallbackConfirm, param.ShouldPause, accuracyBorderDistance);
		gameObject4.transform.parent = gameObject.transform;
		gameObject4.transform.localPosition = new Vector3(0f, -num2 - num3 * 0.5f, -1.1f);
		num2 += num3 + num;
		num2 += num;
		GameObject gameObject5 = popupOKText.CreateBackground(new Vector2(size.x, num2), accuracyBorderDistance);
		gameObject5.transform.parent = gameObject.transform;
		gameObject5.transform.localPosition = new Vector3(-size.x * 0.5f, -num2, 0f);
		size.y = num2;
		gameObject.transform.localScale = Vector3.one * ScreenData.densityScale;
		gameObject.transform.localScale *= Config.GetAvailableScreenHeight(true);
		Popup.PlaceInMidOfScreen(gameObject, true);
		gameObject2.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		gameObject3.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		gameObject4.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		gameObject5.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		Transform[] componentsInChildren = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			transform.gameObject.layer = layer;
		}
		return popupOKText;
	}

	protected override GameObject GetButtons(Vector2 popupSize, float height, System.Action positveCallback, bool shouldPauseGame, float borderDistance)
	{
		GameObject gameObject = new GameObject("ButtonRoot");
		GameObject gameObject2 = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), this.ClosePopupWithCallback(positveCallback), gameObject.transform, 12000f, true);
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localScale = Vector3.one * height / gameObject2.GetComponent<Renderer>().bounds.size.y;
		// Button centred, unlike the right-aligned button in PopupOK.
		gameObject2.transform.localPosition = new Vector3(0f, 0f, -1f);
		base.defaultInputHandler = gameObject2.GetComponent<InputHandler>();
		return gameObject;
	}

	public override void ClosePopup()
	{
		Popup.RemovePopup(base.gameObject);
	}

	protected override ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(System.Action callback)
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
