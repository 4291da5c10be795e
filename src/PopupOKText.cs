/*
 * Same stacked layout as PopupOK, with a localized text row between the headline and a centred
 * accept button. The rows grow a running height downward from 0; the background is sized to that
 * height, and after screen placement everything is moved up by half of it. The confirm callback is
 * both the accept action and the back-button callback.
 */
using System;
using UnityEngine;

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
		float rowGap = 0.06f;
		float height = 0f + rowGap;
		float accuracyBorderDistance = 0.4f;
		GameObject root = new GameObject("PopupRoot");
		PopupOKText popupOKText = root.AddComponent<PopupOKText>();
		popupOKText.mPauseGame = param.ShouldPause;
		// Assigning, not combining, means the back button gets only the confirm callback, and any
		// earlier back-button callback is dropped.
		popupOKText.backbuttonCallback = param.CallbackConfirm;
		float rowHeight = 0f;
		GameObject headline = Popup.CreateHeadline(size, param.Title, out rowHeight);
		headline.transform.parent = root.transform;
		headline.transform.localPosition = new Vector3(0f, -height - rowHeight * 0.5f, -1f);
		height += rowHeight + rowGap;
		// The text row's height comes from the parameters rather than from the text, and the text
		// is fitted into it.
		rowHeight = param.TextBoxHeight;
		GameObject textBox = new GameObject("TextBox");
		CCText ccText = textBox.AddComponent<CCText>();
		textBox.AddComponent<LocalizedCCText>();
		ccText.HorizontalAnchor = param.anchorHorizontal;
		ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		ccText.Width = 10f;
		ccText.Alignment = param.align;
		ccText.Text = param.Text;
		ccText.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.PopupProvider.materialChallengeDescription;
		ccText.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialChallengeDescription);
		ccText.Color = Color.white;
		ccText.LineHeight = 1f;
		// Fitting uses 80% of the popup width and the full row height.
		Popup.FitTextBoxInSpace(ccText, size.x * 0.8f, rowHeight, 1f);
		// The width is measured after fitting and before parenting, while the text object has no
		// parent scale, so it is the fitted local width.
		float textWidth = textBox.GetComponent<Renderer>().bounds.size.x;
		textBox.transform.parent = root.transform;
		float textOffsetX = 0f;
		// A left-anchored text starts at its pivot, so shifting by half its width centres the
		// block; width 1.2 gives -0.6, spanning -0.6 to 0.6. Other anchors get no shift.
		if (param.anchorHorizontal == CCText.HorizontalAnchorMode.Left)
		{
			textOffsetX = -textWidth / 2f;
		}
		textBox.transform.localPosition = new Vector3(textOffsetX, -height - rowHeight * 0.5f, -1f);
		height += rowHeight + rowGap;
		rowHeight = 0.25f;
		GameObject buttons = popupOKText.GetButtons(size, rowHeight, param.CallbackConfirm, param.ShouldPause, accuracyBorderDistance);
		buttons.transform.parent = root.transform;
		buttons.transform.localPosition = new Vector3(0f, -height - rowHeight * 0.5f, -1.1f);
		height += rowHeight + rowGap;
		// The extra gap is the bottom margin, matching PopupOK's stacking.
		height += rowGap;
		GameObject background = popupOKText.CreateBackground(new Vector2(size.x, height), accuracyBorderDistance);
		background.transform.parent = root.transform;
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -height, 0f);
		size.y = height;
		root.transform.localScale = Vector3.one * ScreenData.densityScale;
		root.transform.localScale *= Config.GetAvailableScreenHeight(true);
		Popup.PlaceInMidOfScreen(root, true);
		headline.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		// The text row needs the same half-height shift as the other rows to stay in its slot.
		textBox.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		buttons.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		background.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			transform.gameObject.layer = layer;
		}
		return popupOKText;
	}

	protected override GameObject GetButtons(Vector2 popupSize, float height, System.Action positveCallback, bool shouldPauseGame, float borderDistance)
	{
		GameObject root = new GameObject("ButtonRoot");
		GameObject acceptButton = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), this.ClosePopupWithCallback(positveCallback), root.transform, 12000f, true);
		acceptButton.transform.parent = root.transform;
		acceptButton.transform.localScale = Vector3.one * height / acceptButton.GetComponent<Renderer>().bounds.size.y;
		// Unlike PopupOK's right-aligned button, this one sits at the row's horizontal centre.
		acceptButton.transform.localPosition = new Vector3(0f, 0f, -1f);
		base.defaultInputHandler = acceptButton.GetComponent<InputHandler>();
		return root;
	}

	public override void ClosePopup()
	{
		Popup.RemovePopup(base.gameObject);
	}

	protected override ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(System.Action callback)
	{
		// Same press logic as PopupOK: the input check happens at press time, then the callback
		// runs, then the popup closes.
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
