using System.Collections;
using UnityEngine;

/// <summary>
/// Warns that a pasture is too small and offers a paid upgrade; it follows a world object and
/// closes when that object is gone or on a tap outside.
/// </summary>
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
		float num = 0.06f;
		float num2 = 0f + num;
		float accuracyBorderDistance = 0.4f;
		GameObject gameObject = new GameObject("PopupRoot");
		PopupPastureTooSmall popupPastureTooSmall = gameObject.AddComponent<PopupPastureTooSmall>();
		popupPastureTooSmall.mPauseGame = param.ShouldPause;
		popupPastureTooSmall.mBlockInputs = true;
		float num3 = 0f;
		GameObject gameObject2 = Popup.CreateHeadline(size, param.Title, out num3);
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localPosition = new Vector3(0f, -num2 - num3 * 0.5f, -1f);
		num2 += num3 + num;
		Vector2 size2 = new Vector2(size.x * 0.6f, 0.3f);
		GameObject gameObject3 = popupPastureTooSmall.CreateContent(size2, param.FlockSizeIncrease);
		gameObject3.transform.parent = gameObject.transform;
		num3 = size2.y;
		gameObject3.transform.localPosition = new Vector3(0f, -num2 - num3 * 0.5f, -1f);
		num2 += num3 + num;
		float num4 = 0f;
		GameObject gameObject4 = popupPastureTooSmall.CreatePriceTag(param.Prices, out num4);
		gameObject4.transform.parent = gameObject.transform;
		GameObject gameObject5 = popupPastureTooSmall.GetButtons(size, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, accuracyBorderDistance);
		gameObject5.transform.parent = gameObject.transform;
		num3 = 0.25f;
		// The row is as tall as the larger of the buttons and the price tag.
		gameObject5.transform.localPosition = new Vector3(0f, -num2 - Mathf.Max(num3, num4) * 0.5f, -1.1f);
		num2 += Mathf.Max(num3, num4) + num;
		ButtonInputHandler[] componentsInChildren = gameObject5.GetComponentsInChildren<ButtonInputHandler>();
		// The price tag sits midway between the first two buttons; GetButtons must make at least
		// two button handlers or this indexing fails.
		Vector3 position = (componentsInChildren[0].transform.position + componentsInChildren[1].transform.position) * 0.5f;
		gameObject4.transform.position = position;
		num2 += num;
		GameObject gameObject6 = popupPastureTooSmall.CreateBackground(new Vector2(size.x, num2), accuracyBorderDistance);
		gameObject6.transform.parent = gameObject.transform;
		gameObject6.transform.localPosition = new Vector3(-size.x * 0.5f, -num2, 0f);
		size.y = num2;
		gameObject.transform.localScale = Vector3.one * ScreenData.densityScale;
		gameObject.transform.localScale *= Config.GetAvailableScreenHeight(true);
		Popup.PlaceInMidOfScreen(gameObject, true);
		gameObject2.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		gameObject3.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		gameObject5.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		gameObject4.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		gameObject6.transform.localPosition += new Vector3(0f, num2 * 0.5f, 0f);
		Transform[] componentsInChildren2 = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren2)
		{
			transform.gameObject.layer = layer;
		}
		// Started after layout; the popup then tracks the followed transform each frame.
		popupPastureTooSmall.StartCoroutine(popupPastureTooSmall.FollowTransform(param.FollowedTransform));
		return popupPastureTooSmall;
	}

	protected override void Start()
	{
		base.Start();
		// The tap-outside handler is hooked in Start because the input preventer is made in
		// base.Start.
		InputPreventer componentInChildren = this.mRoot.GetComponentInChildren<InputPreventer>();
		if (componentInChildren != null)
		{
			componentInChildren.fallbackAction += new InputPreventer.FallbackAction(this.OnInputBesidesPopup);
		}
	}

	private IEnumerator FollowTransform(Transform trans)
	{
		Camera worldCam = Camera.main;
		Camera uiCam = GlobalGameObjects.UICamera;
		Vector3 lastPositionResource = Vector3.zero;
		Vector3 lastPositionCamera = Vector3.zero;
		// Horizontal offset of half a popup width plus a text size, so the popup sits beside the
		// object and not on it.
		Vector2 offset = new Vector2(Popup.DEFAULT_SIZE.x / 2f + Popup.FONT_SIZE_TEXT, 0f);
		float lowerScreenEdgeWorldHeight = ScreenHelper.GetScreenLowerLeftCorner(false).y;
		while (trans != null)
		{
			// Positions are recomputed only when the object or the main camera moved.
			if (lastPositionResource != trans.position || lastPositionCamera != worldCam.transform.position)
			{
				Vector3 screenPosition = worldCam.WorldToScreenPoint(trans.position);
				Vector3 worldPointFromScreen = uiCam.ScreenToWorldPoint(screenPosition);
				// Objects on the left half get the popup to their right, others to their left,
				// keeping it on screen.
				if (screenPosition.x < (float)(Screen.width / 2))
				{
					worldPointFromScreen.x += offset.x;
				}
				else
				{
					worldPointFromScreen.x -= offset.x;
				}
				worldPointFromScreen.y += offset.y;
				// Clamped so the whole popup height stays between the lower and upper screen edges
				// in world units.
				worldPointFromScreen.y = Mathf.Clamp(worldPointFromScreen.y, Popup.DEFAULT_SIZE.y / 2f + lowerScreenEdgeWorldHeight, ScreenHelper.GetScreenWorldHeight(true) - Popup.DEFAULT_SIZE.y / 2f + lowerScreenEdgeWorldHeight);
				worldPointFromScreen.z = -3.5f;
				base.transform.position = worldPointFromScreen;
				lastPositionResource = trans.position;
				lastPositionCamera = worldCam.transform.position;
			}
			yield return null;
		}
		// A destroyed target ends the loop and closes the popup.
		this.ClosePopup();
		yield return null;
	}

	private void OnInputBesidesPopup()
	{
		this.ClosePopup();
	}
}
