/*
 * Shrinks this object's camera viewport from the top by the ad height, fills the freed strip with
 * a shared black camera and enlarges the orthographic size on the TV layout. Awake hooks the
 * ads-disabled and layout-changed events and does a first resize; OnDestroy unhooks them.
 */
using UnityEngine;

public class ScreenSizeController : MonoBehaviour
{
    /// <summary>
    /// Static, so every controller moves or destroys the same banner camera.
    /// </summary>
    private static Camera mBannerCamera = null;

	/// <summary>
	/// Added to the base orthographic size of 1 on the TV layout only.
	/// </summary>
	public float tvLayoutBorder = 0.0f;

	// Whether the last resize gave the ad strip to this camera's view; a layout change keeps that.
	private bool mHideAdSpace = false;

	protected virtual void Awake()
	{
		Config.OnAdsDisabled += OnScreenChanged;
		Config.OnLayoutChanged += OnScreenChanged;

		// The first resize passes true, so the ad height is ignored and the viewport keeps the
		// full screen height.
		CheckForResize(true);
	}

	public void CheckForResize(bool hide = false)
	{
		mHideAdSpace = hide;
		float topVerticalScreenSpaceBorder = Config.GetAdHeight (true);
		if (hide)
			topVerticalScreenSpaceBorder = 0.0f;
        Rect rect = GetComponent<Camera>().rect;
        // Viewport height as a fraction of the screen: with a screen height of 1000 and an ad
        // height of 100 this is 900 / 1000 = 0.9.
        float adaptedScreenHeight = (Screen.height - topVerticalScreenSpaceBorder) / (float)Screen.height;
        // The viewport and the banner camera are only touched when the height fraction actually
        // changes.
        if (GetComponent<Camera>().rect.height != adaptedScreenHeight)
		{
            rect.width = 1.0f;
            rect.height = adaptedScreenHeight;
            rect.x = 0.0f;
            rect.y = 0.0f;
            GetComponent<Camera>().rect = rect;

			UpdateBannerCamera(adaptedScreenHeight);
		}

		float newOrthoSize = Config.IsTvLayout () ? (1.0f + tvLayoutBorder) : 1.0f;
		if (GetComponent<Camera>().orthographicSize != newOrthoSize)
			GetComponent<Camera>().orthographicSize = newOrthoSize;
	}

	public void UpdateBannerCamera(float bannerPositionY)
	{
		// A fraction of exactly 1 means no ad strip, so the banner camera is removed rather than
		// given a zero-height rect.
		if (bannerPositionY == 1) 
		{
			if (mBannerCamera != null)
				Destroy(mBannerCamera.gameObject);
		} 
		else
		{
			// The strip runs from the top of the game viewport to the top of the screen: a
			// fraction of 0.9 gives y 0.9 and height 0.1.
			Rect rect = new Rect();
			rect.x = 0.0f;
			rect.y = bannerPositionY;
			rect.width = 1.0f;
			rect.height = 1.0f - bannerPositionY;

			if(mBannerCamera == null)
			{
				GameObject go = new GameObject("BannerCamera");
				mBannerCamera = go.AddComponent<Camera>();
				mBannerCamera.clearFlags = CameraClearFlags.SolidColor;
				mBannerCamera.backgroundColor = Color.black;
				// With an empty culling mask and a solid black clear, the camera draws only black
				// over the strip; depth 2 orders it among the other cameras.
				mBannerCamera.cullingMask = 0;
				mBannerCamera.depth = 2;
			}

			mBannerCamera.rect = rect;
		}
	}

	private void OnScreenChanged()
	{
		CheckForResize (mHideAdSpace);
	}

	private void OnDestroy()
	{
		Config.OnAdsDisabled -= OnScreenChanged;
		Config.OnLayoutChanged -= OnScreenChanged;
	}

	public Vector2 GetBorderSize()
	{
		// The fraction of the screen outside the base view: an orthographic size of 1.25 gives 1 -
		// 0.8 = 0.2, so on a 1920-pixel-wide screen each side gets 0.2 * 1920 * 0.5 = 192 pixels.
		float borderWidth = (1-(1/this.GetComponent<Camera>().orthographicSize)) * Screen.width * 0.5f;
		float borderHeight = (1-(1/this.GetComponent<Camera>().orthographicSize)) * Screen.height * 0.5f;

		Vector2 border = new Vector2 (borderWidth, borderHeight);
		return border;
	}
}
