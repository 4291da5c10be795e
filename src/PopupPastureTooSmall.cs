/*
 * Builds a popup with a headline, a content row and a button row, with a price tag centred between
 * the first two buttons, then stacks and centres these like the other popups. A coroutine then
 * keeps the popup beside a followed world transform, on the side toward the screen centre, and
 * closes it once that transform is gone. Start also closes it when input lands outside the popup,
 * if an InputPreventer is found.
 */
using System.Collections;
using UnityEngine;

public class PopupPastureTooSmall : PopupIncreasePasture
{
	public static Popup Create(PopupQueue.PopupPastureTooSmallParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		Vector2 size = Popup.DEFAULT_SIZE;
		int layer = LayerMask.NameToLayer("UI");
		float rowGap = 0.06f;
		float height = 0f + rowGap;
		float accuracyBorderDistance = 0.4f;
		GameObject root = new GameObject("PopupRoot");
		PopupPastureTooSmall popupPastureTooSmall = root.AddComponent<PopupPastureTooSmall>();
		popupPastureTooSmall.mPauseGame = param.ShouldPause;
		popupPastureTooSmall.mBlockInputs = true;
		float rowHeight = 0f;
		GameObject headline = Popup.CreateHeadline(size, param.Title, out rowHeight);
		headline.transform.parent = root.transform;
		headline.transform.localPosition = new Vector3(0f, -height - rowHeight * 0.5f, -1f);
		height += rowHeight + rowGap;
		// The content row is 60% of the popup width and 0.3 units high.
		Vector2 contentSize = new Vector2(size.x * 0.6f, 0.3f);
		GameObject content = popupPastureTooSmall.CreateContent(contentSize, param.FlockSizeIncrease);
		content.transform.parent = root.transform;
		rowHeight = contentSize.y;
		content.transform.localPosition = new Vector3(0f, -height - rowHeight * 0.5f, -1f);
		height += rowHeight + rowGap;
		float priceTagHeight = 0f;
		// The price tag reports its height so the button row can be as tall as the taller of tag
		// and buttons.
		GameObject priceTag = popupPastureTooSmall.CreatePriceTag(param.Prices, out priceTagHeight);
		priceTag.transform.parent = root.transform;
		GameObject buttons = popupPastureTooSmall.GetButtons(size, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, accuracyBorderDistance);
		buttons.transform.parent = root.transform;
		rowHeight = 0.25f;
		// The row height is the larger of 0.25 and the tag height, e.g. a 0.35 tag makes a 0.35
		// row centred 0.175 below the running height.
		buttons.transform.localPosition = new Vector3(0f, -height - Mathf.Max(rowHeight, priceTagHeight) * 0.5f, -1.1f);
		height += Mathf.Max(rowHeight, priceTagHeight) + rowGap;
		ButtonInputHandler[] buttonHandlers = buttons.GetComponentsInChildren<ButtonInputHandler>();
		// The tag goes at the world midpoint of the first two button handlers, which needs at
		// least two ButtonInputHandlers under the row. It is set before the half-height shift, so
		// it is shifted with the rest below.
		Vector3 position = (buttonHandlers[0].transform.position + buttonHandlers[1].transform.position) * 0.5f;
		priceTag.transform.position = position;
		height += rowGap;
		GameObject background = popupPastureTooSmall.CreateBackground(new Vector2(size.x, height), accuracyBorderDistance);
		background.transform.parent = root.transform;
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -height, 0f);
		size.y = height;
		root.transform.localScale = Vector3.one * ScreenData.densityScale;
		root.transform.localScale *= Config.GetAvailableScreenHeight(true);
		Popup.PlaceInMidOfScreen(root, true);
		headline.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		content.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		buttons.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		priceTag.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		background.transform.localPosition += new Vector3(0f, height * 0.5f, 0f);
		Transform[] children = root.GetComponentsInChildren<Transform>();
		foreach (Transform transform in children)
		{
			transform.gameObject.layer = layer;
		}
		// The coroutine runs on this component and takes over the root's position every frame the
		// target or camera moves.
		popupPastureTooSmall.StartCoroutine(popupPastureTooSmall.FollowTransform(param.FollowedTransform));
		return popupPastureTooSmall;
	}

	protected override void Start()
	{
		base.Start();
		// Without an InputPreventer under mRoot, input outside the popup does not close it.
		InputPreventer inputPreventer = this.mRoot.GetComponentInChildren<InputPreventer>();
		if (inputPreventer != null)
		{
			inputPreventer.fallbackAction += new InputPreventer.FallbackAction(this.OnInputBesidesPopup);
		}
	}

	/// <summary>
	/// Projects the target through the main camera to screen space and back through the UI camera.
	/// The popup is offset by half its width plus FONT_SIZE_TEXT toward the screen centre. Both
	/// last positions start at zero, so the first frame always places it unless target and camera
	/// are both at the origin.
	/// </summary>
	private IEnumerator FollowTransform(Transform trans)
	{
		Camera worldCam = Camera.main;
		Camera uiCam = GlobalGameObjects.UICamera;
		Vector3 lastPositionResource = Vector3.zero;
		Vector3 lastPositionCamera = Vector3.zero;
		Vector2 offset = new Vector2(Popup.DEFAULT_SIZE.x / 2f + Popup.FONT_SIZE_TEXT, 0f);
		float lowerScreenEdgeWorldHeight = ScreenHelper.GetScreenLowerLeftCorner(false).y;
		// A destroyed transform compares equal to null in Unity, which ends the loop and closes
		// the popup; a null argument closes it on the first step.
		while (trans != null)
		{
			if (lastPositionResource != trans.position || lastPositionCamera != worldCam.transform.position)
			{
				Vector3 screenPosition = worldCam.WorldToScreenPoint(trans.position);
				Vector3 worldPointFromScreen = uiCam.ScreenToWorldPoint(screenPosition);
				// Screen.width / 2 is integer division, so with an odd width of 1081 the split
				// point is 540.
				if (screenPosition.x < (float)(Screen.width / 2))
				{
					worldPointFromScreen.x += offset.x;
				}
				else
				{
					worldPointFromScreen.x -= offset.x;
				}
				worldPointFromScreen.y += offset.y;
				// The clamp keeps half the popup height between the centre and the screen's lower
				// and upper edges, measured from the lower-left corner's world y.
				worldPointFromScreen.y = Mathf.Clamp(worldPointFromScreen.y, Popup.DEFAULT_SIZE.y / 2f + lowerScreenEdgeWorldHeight, ScreenHelper.GetScreenWorldHeight(true) - Popup.DEFAULT_SIZE.y / 2f + lowerScreenEdgeWorldHeight);
				worldPointFromScreen.z = -3.5f;
				base.transform.position = worldPointFromScreen;
				lastPositionResource = trans.position;
				lastPositionCamera = worldCam.transform.position;
			}
			yield return null;
		}
		this.ClosePopup();
		yield return null;
	}

	private void OnInputBesidesPopup()
	{
		this.ClosePopup();
	}
}
