/*
 * Builds a tilted popup that shows a captured screenshot as a square, centre-cropped thumbnail
 * with a glow, a frame and a row of close, zoom, save and share buttons. Create assembles the
 * hierarchy: CreatePhoto precomputes a thumbnail state and a zoomed state for every animated
 * value, and CreateButtons lays out the row under the thumbnail. Taps on the photo or the zoom
 * button, and the back button while zoomed, run the ScalePhoto coroutine, which eases every value
 * between the two states and blocks input until it ends. Saving also blocks input until its
 * callback returns, ClosePopup logs whether the photo was saved or shared, and the texture is
 * destroyed once the fade-out finishes.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// This popup shows a player's screenshot with buttons to zoom, save and share it.
/// </summary>
public class PopupScreenshot : Popup
{
	private const float FRAME_EXTENT = 0.025f;

	private const float GLOW_ALPHA = 0.33f;

	private CachedMesh mPhotoMesh;

	private StretchBox mBackground;

	private StretchBox mFrame;

	private BoxCollider mPhotoCollider;

	private SpriteRenderer mGlowRenderer;

	private GameObject mPhoto;

	/// <summary>
	/// Each of these arrays holds two states, index 0 for the thumbnail and index 1 for the zoomed
	/// view, and ScalePhoto interpolates all of them with the same eased factor.
	/// </summary>
	private Vector3[] mPhotoPosition;

	private Vector3[] mPhotoSize;

	private Vector3[][] mPhotoVertices;

	private Vector2[][] mPhotoUvs;

	private Vector2[] mBackgroundSize;

	/// <summary>
	/// Zoom progress from 0 (thumbnail) to 1 (zoomed); it is kept between runs, so an animation in
	/// the other direction starts from where the last one stopped.
	/// </summary>
	private float mScaleProgress;

	/// <summary>
	/// Kept so OnZoomClicked and ClosePopup can stop a running animation; ScalePhoto clears it when
	/// it ends.
	/// </summary>
	private IEnumerator mScaleAction;

	private Texture2D mTexture;

	/// <summary>
	/// Flipped at the start of an animation rather than at its end, so it always tells which way
	/// the next zoom will go.
	/// </summary>
	private bool mIsScaledDown = true;

	/// <summary>
	/// False while a zoom animation runs or a save is pending; zoom, save, share and back-button
	/// handling all check it.
	/// </summary>
	private bool mProcessInputs = true;

	/// <summary>
	/// This and mDidSave only choose which analytics event ClosePopup logs.
	/// </summary>
	private bool mDidShare;

	private bool mDidSave;

	private PopupInputhandler mInputHandler;

	private ModularInputHandler mPhotoInputHandler;

	/// <summary>
	/// Handlers of the close, zoom, save and share buttons, in that order; ScalePhoto enables or
	/// disables every entry, and a successful save removes the save button so it stays disabled.
	/// </summary>
	private List<InputHandler> mButtons = new List<InputHandler>();

	public static Popup Create(PopupQueue.PopupScreenshotParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}

		Vector2 size = new Vector2(1.2f, 1.4f);
		float smallSize = 0.5f;
		GameObject root = new GameObject("PopupScreenshot");
		PopupScreenshot popupScreenshot = root.AddComponent<PopupScreenshot>();
		popupScreenshot.mPauseGame = param.ShouldPause;
		// CreatePhoto has to run first because the button placement below reads mPhotoPosition.
		popupScreenshot.CreatePhoto(root.transform, size, smallSize, param.screenShot);
		GameObject buttons = popupScreenshot.CreateButtons(smallSize);
		buttons.transform.parent = root.transform;
		// Puts the row halfway between the background's bottom edge and the thumbnail's bottom
		// edge, then 0.025 higher. With size 1.2 × 1.4 and smallSize 0.5, the thumbnail bottom is
		// 0.1225 − 0.5 = −0.3775, so y = −0.7 + 0.16125 + 0.025 = −0.51375.
		buttons.transform.localPosition = new Vector3(0f, -size.y * 0.5f + (popupScreenshot.mPhotoPosition[0].y - smallSize - -size.y * 0.5f) * 0.5f + 0.025f, -0.04f);
		PlaceInMidOfScreen(root, true);
		root.transform.localRotation = Quaternion.Euler(0f, 0f, 2f);
		GoogleAnalyticsHandler.LogView("SCREENSHOT_POPUP");
		return popupScreenshot;
	}

	protected override void Start()
	{
		base.Start();
		// ScalePhoto uses this handler to pass gamepad input to and from the photo, so zooming
		// needs Start to have run.
		mInputHandler = GetComponent<PopupInputhandler>();
	}

	private void CreatePhoto(Transform root, Vector2 size, float smallSize, Texture2D screenshot)
	{
		mTexture = screenshot;
		float zoomedHeight = ScreenHelper.GetScreenWorldHeight() * 0.9f;
		// The aspect factor is Screen.width / (Screen.height × available screen height), so the
		// zoomed quad has that width-to-height ratio and shows a texture of the same ratio
		// undistorted.
		float zoomedWidth = zoomedHeight * ((float)Screen.width / ((float)Screen.height * Config.GetAvailableScreenHeight()));
		mBackgroundSize = new Vector2[2];
		mBackgroundSize[0] = size;
		// The zoomed background leaves a 0.028 margin around the zoomed photo.
		mBackgroundSize[1] = new Vector2(zoomedWidth + 0.028f, zoomedHeight + 0.028f);
		mPhotoPosition = new Vector3[2];
		// With the default size the thumbnail sits (1.4 − 1.2) × 0.5 + 0.0225 = 0.1225 above the
		// centre, leaving room below for the buttons; zoomed, it moves back to 0.0225.
		mPhotoPosition[0] = new Vector3(-0.01f, (size.y - size.x) * 0.5f + 0.0225f, -0.05f);
		mPhotoPosition[1] = new Vector3(-0.01f, 0.0225f, -0.05f);
		float borderSize = PopupConfiguration.StretchBoxBorderSize();
		mBackground = new StretchBox(size.x, size.y, borderSize * size.x, PopupConfiguration.ScreenshotPopupBackground(), PopupConfiguration.PopupBackgroundMaterial());
		mBackground.gameObject.transform.parent = root;
		// StretchBox is placed from its lower-left corner, so it is shifted by half its size to
		// stay centred on the root. The loop in ScalePhoto repeats this every frame.
		mBackground.gameObject.transform.localPosition = new Vector3(0f - size.x * 0.5f, 0f - size.y * 0.5f, 0f);
		mBackground.gameObject.layer = LayerMask.NameToLayer("UI");
		mPhotoSize = new Vector3[2];
		mPhotoSize[0] = new Vector3(smallSize * 2f, smallSize * 2f, 0.028f);
		mPhotoSize[1] = new Vector3(zoomedWidth, zoomedHeight, 0.028f);
		mPhotoVertices = new Vector3[2][];
		mPhotoVertices[0] = new Vector3[4];
		// Vertices run top-left, top-right, bottom-right, bottom-left; the UV arrays and the
		// triangle indices rely on this order.
		mPhotoVertices[0][0] = new Vector3(0f - smallSize, smallSize, 0f);
		mPhotoVertices[0][1] = new Vector3(smallSize, smallSize, 0f);
		mPhotoVertices[0][2] = new Vector3(smallSize, 0f - smallSize, 0f);
		mPhotoVertices[0][3] = new Vector3(0f - smallSize, 0f - smallSize, 0f);
		mPhotoVertices[1] = new Vector3[4];
		mPhotoVertices[1][0] = new Vector3(0f - zoomedWidth * 0.5f, zoomedHeight * 0.5f, 0f);
		mPhotoVertices[1][1] = new Vector3(zoomedWidth * 0.5f, zoomedHeight * 0.5f, 0f);
		mPhotoVertices[1][2] = new Vector3(zoomedWidth * 0.5f, 0f - zoomedHeight * 0.5f, 0f);
		mPhotoVertices[1][3] = new Vector3(0f - zoomedWidth * 0.5f, 0f - zoomedHeight * 0.5f, 0f);
		// u is the vertical extent of the thumbnail crop and v the horizontal one. With an aspect
		// factor of 16/9, v ≈ 0.4219, so the crop spans x 0.289–0.711 and y 0.125–0.875, equal
		// widths in pixels for a texture of that ratio, and the square quad is not stretched.
		float u = 0.75f;
		float v = u / ((float)Screen.width / ((float)Screen.height * Config.GetAvailableScreenHeight()));
		mPhotoUvs = new Vector2[2][];
		mPhotoUvs[0] = new Vector2[4];
		mPhotoUvs[0][0] = new Vector2(0.5f - v * 0.5f, 0.5f + u * 0.5f);
		mPhotoUvs[0][1] = new Vector2(0.5f + v * 0.5f, 0.5f + u * 0.5f);
		mPhotoUvs[0][2] = new Vector2(0.5f + v * 0.5f, 0.5f - u * 0.5f);
		mPhotoUvs[0][3] = new Vector2(0.5f - v * 0.5f, 0.5f - u * 0.5f);
		mPhotoUvs[1] = new Vector2[4];
		// Zoomed, the quad maps the whole texture.
		mPhotoUvs[1][0] = new Vector2(0f, 1f);
		mPhotoUvs[1][1] = new Vector2(1f, 1f);
		mPhotoUvs[1][2] = new Vector2(1f, 0f);
		mPhotoUvs[1][3] = new Vector2(0f, 0f);
		mPhoto = new GameObject("Photo");
		mPhoto.transform.parent = root;
		mPhoto.transform.localScale = Vector3.one;
		mPhoto.transform.localPosition = mPhotoPosition[0];
		mPhoto.layer = LayerMask.NameToLayer("UI");
		Material material = new Material(PopupConfiguration.ScreenshotMaterial());
		material.mainTexture = screenshot;
		mPhotoMesh = new CachedMesh("PhotoMesh");
		mPhotoMesh.UpdateVertexAmount(4);
		mPhotoMesh.vertices = mPhotoVertices[0];
		mPhotoMesh.uv = mPhotoUvs[0];
		mPhotoMesh.colors = new Color[4]
		{
			Color.white,
			Color.white,
			Color.white,
			Color.white
		};
		mPhotoMesh.UpdateTriangleAmount(6);
		// Triangles (0,1,2) and (0,2,3) split the quad along its top-left to bottom-right
		// diagonal, both clockwise with x to the right and y up.
		int[] triangles = mPhotoMesh.triangles;
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 0;
		triangles[4] = 2;
		triangles[5] = 3;
		mPhotoMesh.triangles = triangles;
		mPhoto.AddComponent<MeshFilter>().mesh = mPhotoMesh.mesh;
		mPhoto.AddComponent<MeshRenderer>().sharedMaterial = material;
		mPhotoCollider = mPhoto.AddComponent<BoxCollider>();
		mPhotoCollider.size = mPhotoSize[0];
		mPhotoInputHandler = mPhoto.AddComponent<ModularInputHandler>();
		mPhotoInputHandler.SetPriority(12010f);
		ButtonInputHandler buttonInputHandler = mPhoto.AddComponent<ButtonInputHandler>();
		buttonInputHandler.releaseGamepadOnAButtonRelease = false;
		// Tapping the photo itself toggles zoom exactly as the zoom button does.
		buttonInputHandler.OnInputEnd += OnZoomClicked;
		buttonInputHandler.ShouldBounce(false);
		GameObject glow = new GameObject("Glow");
		glow.layer = LayerMask.NameToLayer("UI");
		glow.transform.parent = root;
		mGlowRenderer = glow.AddComponent<SpriteRenderer>();
		mGlowRenderer.sprite = PopupConfiguration.ScreenshotPopupGlow();
		mGlowRenderer.color = new Color(1f, 1f, 1f, GLOW_ALPHA);
		glow.transform.localPosition = mPhoto.transform.localPosition - new Vector3(0f, 0f, FRAME_EXTENT);
		// A uniform scale that makes the glow sprite as tall as the thumbnail (2 × smallSize);
		// ScalePhoto later rescales it per axis.
		glow.transform.localScale = Vector3.one * (smallSize * 2f / mGlowRenderer.bounds.size.y);
		// The frame is 0.025 larger than the photo, and its localPosition below offsets it by half
		// of that (0.0125) plus half the photo to centre it.
		mFrame = new StretchBox((smallSize * 2f) + FRAME_EXTENT, (smallSize * 2f) + FRAME_EXTENT, 0.15f, PopupConfiguration.ScreenshotPopupFrame(), PopupConfiguration.PopupBackgroundMaterial());
		mFrame.gameObject.layer = LayerMask.NameToLayer("UI");
		mFrame.gameObject.transform.parent = root;
		mFrame.gameObject.transform.localPosition = mPhoto.transform.localPosition - new Vector3(smallSize + 0.0125f, smallSize + 0.0125f, 0.05f);
	}

	private GameObject CreateButtons(float photoSize)
	{
		GameObject root = new GameObject("ButtonRoot");
		float buttonScale = 0.225f;
		GameObject closeButton = BasicButton.CreateButton("CloseButton", PopupConfiguration.ButtonIconCancel(), ClosePopup, root.transform, 12000f);
		closeButton.transform.localScale = Vector3.one * buttonScale;
		mButtons.Add(closeButton.GetComponent<InputHandler>());
		// Widths come from renderer bounds after the 0.225 scale, so they are in the same units as
		// photoSize.
		float closeWidth = closeButton.GetComponent<Renderer>().bounds.size.x;
		GameObject zoomButton = BasicButton.CreateButton("ZoomButton", PopupConfiguration.ScreenshotZoomButton(), OnZoomClicked, root.transform, 12000f);
		zoomButton.transform.localScale = Vector3.one * buttonScale;
		mButtons.Add(zoomButton.GetComponent<InputHandler>());
		float zoomWidth = zoomButton.GetComponent<Renderer>().bounds.size.x;
		GameObject saveButton = BasicButton.CreateButton("SaveButton", PopupConfiguration.ScreenshotSaveLocalButton(), OnSaveClicked, root.transform, 12000f);
		saveButton.transform.localScale = Vector3.one * buttonScale;
		mButtons.Add(saveButton.GetComponent<InputHandler>());
		float saveWidth = saveButton.GetComponent<Renderer>().bounds.size.x;
		GameObject shareButton = BasicButton.CreateButton("ShareButton", PopupConfiguration.ScreenshotShareButton(), OnShareClicked, root.transform, 12000f);
		shareButton.transform.localScale = Vector3.one * buttonScale;
		mButtons.Add(shareButton.GetComponent<InputHandler>());
		float shareWidth = shareButton.GetComponent<Renderer>().bounds.size.x;
		// The photo's width left over after the four buttons is split into three gaps, and each
		// button is shifted from the previous one by its own width plus a gap. With photoSize 0.5
		// and every width 0.2, gap ≈ 0.0667 and the centres are −0.4, −0.133, 0.133 and 0.4, so
		// the row spans exactly −0.5 to 0.5.
		float gap = (photoSize * 2f - closeWidth - zoomWidth - saveWidth - shareWidth) / 3f;
		closeButton.transform.localPosition = new Vector3((0f - photoSize) + closeWidth * 0.5f, 0f, 0f);
		zoomButton.transform.localPosition = closeButton.transform.localPosition + new Vector3(zoomWidth + gap, 0f, 0f);
		saveButton.transform.localPosition = zoomButton.transform.localPosition + new Vector3(saveWidth + gap, 0f, 0f);
		shareButton.transform.localPosition = saveButton.transform.localPosition + new Vector3(shareWidth + gap, 0f, 0f);
		return root;
	}

	private void OnZoomClicked()
	{
		if (mProcessInputs)
		{
			if (mScaleAction != null)
			{
				StopCoroutine(mScaleAction);
			}
			string soundName4;
			// mIsScaledDown has not flipped yet here, so the appear sound plays when zooming in
			// and the disappear sound when zooming out.
			if (mIsScaledDown)
			{
				soundName4 = mSoundAppear;
				MasterAudio.PlaySound("Popup", 1f, null, 0f, soundName4, false, false);
			}
			else
			{
				soundName4 = mSoundDisappear;
				MasterAudio.PlaySound("Popup", 1f, null, 0f, soundName4, false, false);
			}
			mScaleAction = ScalePhoto();
			StartCoroutine(mScaleAction);
		}
	}

	private void OnSaveClicked()
	{
		if (mProcessInputs)
		{
			// Blocks every popup action until ScreenshotSaveCallback restores it, so a second save
			// cannot start while one is pending.
			mProcessInputs = false;
			GlobalGameObjects.ScreenshotManager.SaveScreenshot(mTexture, ScreenshotSaveCallback);
		}
	}

	private void ScreenshotSaveCallback(bool success, string filepath)
	{
		if (success)
		{
			Debug.Log("Saved screenshot to: " + filepath);
			// Walks backwards so RemoveAt does not skip an entry; dropping the button from
			// mButtons stops ScalePhoto from enabling it again.
			for (int i = mButtons.Count - 1; i >= 0; i--)
			{
				if (mButtons[i].name.Equals("SaveButton"))
				{
					mButtons[i].GetComponent<SpriteRenderer>().sprite = PopupConfiguration.ScreenshotSaveSuccessfulButton();
					mButtons[i].enabled = false;
					mButtons.RemoveAt(i);
				}
			}

			mDidSave = true;

			MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(
				false,
				0,
				string.Empty,
				galrerel.Language.Get("T_GAME_SCREENSHOT_SUCCESS"),
				GlobalGameObjects.MessageSystem.screenshotSaveSucceededMessageData
			);
		}
		else
		{
			MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(
				false,
				0,
				string.Empty,
				galrerel.Language.Get("T_GAME_SCREENSHOT_FAILED"),
				GlobalGameObjects.MessageSystem.screenshotSaveFailedMessageData
			);
			Debug.Log("Unable to save screenshot.");
		}
		// Input comes back after either outcome, so a failed save can be retried.
		mProcessInputs = true;
	}

	private void OnShareClicked()
	{
		if (mProcessInputs)
		{
			GlobalGameObjects.ScreenshotManager.ShareScreenshot(mTexture);
			// Set as soon as the call returns, since ShareScreenshot reports no result here.
			mDidShare = true;
		}
	}

	private IEnumerator ScalePhoto()
	{
		float duration = 0.33f;
		// The direction is captured before mIsScaledDown flips below.
		bool scaleUp = mIsScaledDown;
		if (scaleUp)
		{
			// When zooming in while the popup holds a gamepad, focus moves to the photo's handler
			// so the gamepad can zoom back out; the else branch hands it back.
			if (mInputHandler.GetClaimedGamepadIndex() >= 0)
			{
				mInputHandler.HighlightInputHandler(mPhotoInputHandler);
				mInputHandler.GiveInputsToHandler(mPhotoInputHandler);
			}
			for (int i = 0; i < mButtons.Count; i++)
			{
				mButtons[i].enabled = false;
			}
		}
		else
		{
			if (mPhotoInputHandler.GetClaimedGamepadIndex() >= 0)
			{
				mPhotoInputHandler.GiveInputsToHandler(mInputHandler);
			}
			for (int i = 0; i < mButtons.Count; i++)
			{
				mButtons[i].enabled = true;
			}
		}
		// All button actions are ignored until the animation ends and the line after the loop
		// restores them.
		mProcessInputs = false;
		mIsScaledDown = !mIsScaledDown;
		Vector3[] vertices = new Vector3[4];
		Vector2[] uvs = new Vector2[4];
		do
		{
			if (scaleUp)
			{
				// Each frame moves progress by RealTimesystem.RealDeltaTime / 0.33, clamped to
				// 0–1; at 60 frames per second that is about 0.05, roughly 20 frames per zoom.
				mScaleProgress = Mathf.Min(mScaleProgress + RealTimesystem.RealDeltaTime / duration, 1f);
			}
			else
			{
				mScaleProgress = Mathf.Max(mScaleProgress - RealTimesystem.RealDeltaTime / duration, 0f);
			}
			// Cosine easing that starts and ends slowly: progress 0 gives t = 0, 0.25 gives about
			// 0.146, 0.5 gives 0.5 and 1 gives 1.
			float t = 1f - (Mathf.Cos(mScaleProgress * Mathf.PI) * 0.5f + 0.5f);
			for (int j = 0; j < 4; j++)
			{
				vertices[j] = Vector3.Lerp(mPhotoVertices[0][j], mPhotoVertices[1][j], t);
				uvs[j] = Vector2.Lerp(mPhotoUvs[0][j], mPhotoUvs[1][j], t);
			}
			mPhotoMesh.vertices = vertices;
			mPhotoMesh.uv = uvs;
			Vector2 backgroundSize = Vector2.Lerp(mBackgroundSize[0], mBackgroundSize[1], t);
			mBackground.SetSize(backgroundSize.x, backgroundSize.y);
			mBackground.gameObject.transform.localPosition = new Vector3(0f - backgroundSize.x * 0.5f, 0f - backgroundSize.y * 0.5f, 0f);
			mPhoto.transform.localPosition = Vector3.Lerp(mPhotoPosition[0], mPhotoPosition[1], t);
			Vector3 photoSize = Vector3.Lerp(mPhotoSize[0], mPhotoSize[1], t);
			mPhotoCollider.size = photoSize;
			mFrame.SetSize(photoSize.x + FRAME_EXTENT, photoSize.y + FRAME_EXTENT);
			mFrame.gameObject.transform.localPosition = mPhoto.transform.localPosition - new Vector3((photoSize.x + FRAME_EXTENT) * 0.5f, (photoSize.y + FRAME_EXTENT) * 0.5f, 0.05f);
			// The glow's bounds already include its current scale, so multiplying the scale by
			// these ratios makes the glow 0.05 larger than the photo on each axis.
			float sx = (photoSize.x + 0.05f) / mGlowRenderer.bounds.size.x;
			float sy = (photoSize.y + 0.05f) / mGlowRenderer.bounds.size.y;
			mGlowRenderer.transform.localScale = new Vector3(mGlowRenderer.transform.localScale.x * sx, mGlowRenderer.transform.localScale.y * sy, mGlowRenderer.transform.localScale.z);
			mGlowRenderer.transform.localPosition = mPhoto.transform.localPosition - new Vector3(0f, 0f, 0.025f);
			// The glow fades from 0.33 on the thumbnail to fully transparent when zoomed.
			float alpha = Mathf.Lerp(GLOW_ALPHA, 0f, t);
			mGlowRenderer.color = new Color(mGlowRenderer.color.r, mGlowRenderer.color.g, mGlowRenderer.color.b, alpha);

			yield return null;
		}
		while (mScaleProgress > 0f && mScaleProgress < 1f);
		mScaleAction = null;
		mProcessInputs = true;
	}

	public override void ClosePopup()
	{
		if (mScaleAction != null)
		{
			StopCoroutine(mScaleAction);
		}
		if (mPauseGame)
		{
			GlobalGameObjects.PauseHandler.UnPause();
		}
		if (mCancelCallback != null)
		{
			mCancelCallback();
		}
		// At most one of the save and share events is logged, followed in every case by the close
		// event.
		if (mDidSave && mDidShare)
		{
			GoogleAnalyticsHandler.LogEvent("TAKE_PHOTO", "photo shared and saved", 0);
		}
		else if (mDidShare)
		{
			GoogleAnalyticsHandler.LogEvent("TAKE_PHOTO", "photo shared", 0);
		}
		else if (mDidSave)
		{
			GoogleAnalyticsHandler.LogEvent("TAKE_PHOTO", "photo saved", 0);
		}
		GoogleAnalyticsHandler.LogEvent("TAKE_PHOTO", "photo close", 0);
		RemovePopup(base.gameObject);
	}

	protected override void OnFadeOutFinished()
	{
		// The photo's material still shows this texture while the popup fades, so it is freed only
		// here.
		Object.Destroy(mTexture);
	}

	public override void OnBackButtonPressed()
	{
		if (mProcessInputs)
		{
			// Back closes the popup only from the thumbnail view; when zoomed it zooms out
			// instead.
			if (mIsScaledDown)
			{
				base.OnBackButtonPressed();
			}
			else
			{
				StartCoroutine(ScalePhoto());
			}
		}
	}
}
