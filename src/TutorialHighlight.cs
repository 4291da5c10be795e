/*
 * Shows a tutorial pointer: a bobbing arrow and a text box that ride over a target object and
 * scale in and out. ShowHighlight lays out the arrow and box for a direction, starts a fade-in
 * coroutine and a follow coroutine, and HideHighlight fades out and deactivates. Both coroutines
 * run on the TutorialDisplay and share mFadeProgress, so a new fade carries on from the scale the
 * last one reached. While the highlight stays active the follow coroutine can also fade it out and
 * back in as the target leaves and re-enters the screen.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class TutorialHighlight
{
	private const float HIGHLIGHT_SCALE = 0.25f;

	private TutorialDisplay mTutorialDisplay;
	private GameObject mHighlight, mArrow, mArrowRoot;
	private StretchBox mBackground;
	private CCText mText;
	/// <summary>
	/// Each holds the running coroutine or null; IsAvailable reports true only when both are null.
	/// </summary>
	private IEnumerator mFadeAction, mFollowAction;
	/// <summary>
	/// Fade position from 0 (hidden) to 1 (full size), kept between fades so that a reversed fade
	/// starts from the current scale.
	/// </summary>
	private float mFadeProgress;

	/// <summary>
	/// Set by ShowHighlight; when true the follow coroutine fades the highlight out off screen and
	/// back in on screen.
	/// </summary>
	private bool mHideIfOutOfScreen;
	/// <summary>
	/// Set by a removing fade-out; it blocks EnableHighlight and DisableHighlight so the on-screen
	/// check cannot undo a hide.
	/// </summary>
	private bool mWillBeRemoved;

	/// <summary>
	/// Builds the hierarchy highlight, arrow root, arrow, background, text on the UI layer. The
	/// layout set here is provisional, because ShowHighlight recomputes the sizes and positions.
	/// </summary>
	public TutorialHighlight(TutorialDisplay tutorialDisplay)
	{
		mTutorialDisplay = tutorialDisplay;

		int uiLayer = LayerMask.NameToLayer("UI");

		mHighlight = new GameObject("TutorialHighlight");
		mHighlight.layer = uiLayer;
		mHighlight.transform.parent = mTutorialDisplay.transform;

		mArrowRoot = new GameObject("ArrowRoot");
		mArrowRoot.layer = uiLayer;
		mArrowRoot.transform.parent = mHighlight.transform;
		mArrowRoot.transform.localPosition = new Vector3(0.04f, 0.0f, 0.0f);

		mArrow = new GameObject("Arrow");
		mArrow.layer = uiLayer;
		SpriteRenderer arrowRenderer = mArrow.AddComponent<SpriteRenderer>();
		arrowRenderer.sprite = mTutorialDisplay.arrowDown;
		mArrow.transform.parent = mArrowRoot.transform;
		mArrow.transform.localPosition = new Vector3(0.0f, arrowRenderer.bounds.extents.y, 0.0f);

		Vector2 backgroundSize = new Vector2(1.5f, 0.35f);
		mBackground = new StretchBox(backgroundSize.x, backgroundSize.y, 0.1f, mTutorialDisplay.highlightBackground, mTutorialDisplay.defaultMaterial, false);
		mBackground.gameObject.layer = uiLayer;
		mBackground.gameObject.transform.parent = mHighlight.transform;
		mBackground.gameObject.transform.localPosition = new Vector3(-backgroundSize.x * 0.5f, arrowRenderer.bounds.size.y + 0.5f - backgroundSize.y * 0.5f, 0.0f);

		string indicatorTextName = "TutorialDisplay_Text";
		GameObject textObject = new GameObject(indicatorTextName);
		textObject.layer = uiLayer;
		textObject.transform.parent = mBackground.gameObject.transform;
		textObject.transform.localScale = Vector3.one * 0.415f;
		textObject.transform.localPosition = new Vector3(backgroundSize.x * 0.5f, backgroundSize.y * 0.5f, -0.005f);

		mText = Helper.CreateText(textObject, mTutorialDisplay.highlightTextMaterial, string.Empty);

		mHighlight.transform.localScale = Vector3.one * HIGHLIGHT_SCALE;
	}

	public void ShowHighlight(GameObject target, string description, TutorialElementArrow.Direction direction = TutorialElementArrow.Direction.kDown, Vector3 objectOffset = new Vector3(), float height = 0.35f, bool hideIfOutOfScreen = false)
	{
		// The description is a key passed to galrerel.Language.Get, and the mesh bounds are
		// refreshed so the size below fits the new text.
		mText.Text = galrerel.Language.Get(description);
		mText.mesh.RecalculateBounds();

		mBackground.gameObject.SetActive(!string.IsNullOrEmpty(description));

		SpriteRenderer arrowRenderer = mArrow.GetComponent<SpriteRenderer>();
		// Background is 1.4 times the text width and 1.6 times its height, in the text's 0.415
		// local scale; for a 2 by 0.5 mesh that gives 1.162 by 0.332.
		Vector2 backgroundSize = new Vector2((mText.mesh.bounds.max.x - mText.mesh.bounds.min.x) * 1.4f * mText.transform.localScale.x, 
		                                     (mText.mesh.bounds.max.y - mText.mesh.bounds.min.y) * 1.6f * mText.transform.localScale.y);

		mBackground.SetSize(backgroundSize.x, backgroundSize.y);

		float angle = 0.0f;
		Vector3 offset = Vector3.zero;

		// Unscaled while laying out, so the world-space renderer bounds read below are not shrunk
		// by HIGHLIGHT_SCALE.
		mHighlight.transform.localScale = Vector3.one;

		// Angles are radians, turned to degrees on the arrow root. The offsets shift the box,
		// whose origin is its corner, relative to the arrow tip; up arrows move it below the arrow
		// and shorten the follow distance by the arrow height.
		switch (direction)
		{
			case TutorialElementArrow.Direction.kDown:
				angle = 0.0f;
				offset = new Vector3(-backgroundSize.x * 0.5f, 0.0f, 0.0f);
				arrowRenderer.sprite = mTutorialDisplay.arrowDown;
				break;
			case TutorialElementArrow.Direction.kUp:
				angle = 0.0f;
				arrowRenderer.sprite = mTutorialDisplay.arrowUp;
				offset = new Vector3(-backgroundSize.x * 0.5f, -arrowRenderer.bounds.size.y - backgroundSize.y - 0.4f, 0.0f);
				height -= arrowRenderer.bounds.size.y;
				break;
			case TutorialElementArrow.Direction.kDownLeft:
				angle = 5.67232f;
				arrowRenderer.sprite = mTutorialDisplay.arrowDown;
				break;
			case TutorialElementArrow.Direction.kDownRight:
				angle = 0.61086524f;
				arrowRenderer.sprite = mTutorialDisplay.arrowDown;
				offset = new Vector3(-backgroundSize.x, 0.0f, 0.0f);
				break;
			case TutorialElementArrow.Direction.kUpRight:
				angle = 5.67232f;
				arrowRenderer.sprite = mTutorialDisplay.arrowUp;
				offset = new Vector3(-backgroundSize.x * 0.5f, -arrowRenderer.bounds.size.y - backgroundSize.y - 0.4f, 0.0f);
				height -= arrowRenderer.bounds.size.y;
				break;
			case TutorialElementArrow.Direction.kUpLeft:
				angle = 0.7853982f;
				arrowRenderer.sprite = mTutorialDisplay.arrowUp;
				offset = new Vector3(backgroundSize.x * 0.5f, -arrowRenderer.bounds.size.y - backgroundSize.y - 0.4f, 0.0f);
				height -= arrowRenderer.bounds.size.y;
				break;
			case TutorialElementArrow.Direction.kRight:
				angle = 1.5707964f;
				arrowRenderer.sprite = mTutorialDisplay.arrowDown;
				break;
		}

		mArrowRoot.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle * Mathf.Rad2Deg);

		// Unit vector perpendicular to the arrow's angle: angle 0 gives (0, 1), so the box sits
		// straight above the arrow.
		Vector3 position = new Vector3(Mathf.Cos(angle + Mathf.PI * 0.5f), Mathf.Sin(angle + Mathf.PI * 0.5f), 0.0f);
		mBackground.gameObject.transform.localPosition = position.normalized * (arrowRenderer.sprite.bounds.size.y + 0.2f) + offset + objectOffset;

		mHighlight.transform.localScale = Vector3.one * HIGHLIGHT_SCALE;

		mText.transform.localPosition = new Vector3(backgroundSize.x * 0.5f, backgroundSize.y * 0.5f, -0.005f);

		mHideIfOutOfScreen = hideIfOutOfScreen;
		mWillBeRemoved = false;

		Camera usedCamera = target.layer == LayerMask.NameToLayer("UI") ? GlobalGameObjects.UICamera : Camera.main;
		// Off-screen targets with hideIfOutOfScreen get an active highlight at scale zero, and the
		// follow coroutine fades it in once the target is visible.
		if (!mHideIfOutOfScreen || Helper.IsPointOnScreen(usedCamera.WorldToScreenPoint(target.transform.position)))
		{
			if (mFadeAction != null)
			{
				mTutorialDisplay.StopCoroutine(mFadeAction);
			}

			mFadeAction = FadeHighlight(true);
			mTutorialDisplay.StartCoroutine(mFadeAction);
		}
		else
		{
			mHighlight.SetActive(true);
			mHighlight.transform.localScale = Vector3.zero;
		}

		MasterAudio.PlaySound3DAtVector3AndForget("ArrowAppear", target.transform.position);

		// The highlight is held at height units along the arrow direction from the target, plus
		// objectOffset.
		mFollowAction = HighlightFollowTarget(target.transform, position.normalized * height + objectOffset);
		mTutorialDisplay.StartCoroutine(mFollowAction);
	}

	public void HideHighlight()
	{
		if (mFadeAction != null)
		{
			mTutorialDisplay.StopCoroutine(mFadeAction);
		}
		mFadeAction = FadeHighlight(false);
		mTutorialDisplay.StartCoroutine(mFadeAction);
	}

	/// <summary>
	/// Fades out without deactivating, so the follow coroutine, which loops while the highlight is
	/// active, keeps tracking the target.
	/// </summary>
	private void DisableHighlight()
	{
		if (!mWillBeRemoved)
		{
			if (mFadeAction != null)
			{
				mTutorialDisplay.StopCoroutine(mFadeAction);
			}
			mFadeAction = FadeHighlight(false, false);
			mTutorialDisplay.StartCoroutine(mFadeAction);
		}
	}

	private void EnableHighlight()
	{
		if (!mWillBeRemoved)
		{
			if (mFadeAction != null)
			{
				mTutorialDisplay.StopCoroutine(mFadeAction);
			}
			mFadeAction = FadeHighlight(true);
			mTutorialDisplay.StartCoroutine(mFadeAction);
		}
	}

	/// <summary>
	/// Scale eases along a half sine: progress 0, 0.5 and 1 give scale factors 0, 0.5 and 1 times
	/// HIGHLIGHT_SCALE, over 0.35 seconds of real time.
	/// </summary>
	private IEnumerator FadeHighlight(bool fadeIn, bool removeOnFadeOut = true)
	{
		if (fadeIn)
		{
			mHighlight.SetActive(true);
		}
		else if (removeOnFadeOut)
		{
			mWillBeRemoved = true;
		}

		const float duration = 0.35f;
		// While paused the inner loop runs one frame at a time at the clamped end value, so the
		// coroutine keeps mFadeAction set until the pause ends.
		do
		{
			do
			{
				mFadeProgress = Mathf.Clamp01(fadeIn ? (mFadeProgress + RealTimesystem.RealDeltaTime / duration) : (mFadeProgress - RealTimesystem.RealDeltaTime / duration));
				mHighlight.transform.localScale = Vector3.one * HIGHLIGHT_SCALE * (Mathf.Sin(Mathf.PI * 1.5f + Mathf.PI * mFadeProgress) * 0.5f + 0.5f);
				yield return null;
			}
			while (mFadeProgress > 0.0f && mFadeProgress < 1.0f) ;
		}
		while (TimeScaleHandler.IsPaused());

		if (!fadeIn && removeOnFadeOut)
		{
			mHighlight.SetActive(false);
		}

		// Clearing the handle is what lets IsAvailable report true again.
		mFadeAction = null;
	}

	/// <summary>
	/// Runs until the highlight is deactivated or the target is destroyed, then restores the
	/// arrow's resting height.
	/// </summary>
	private IEnumerator HighlightFollowTarget(Transform target, Vector3 offset)
	{
		const float highlightAnimDuration = 0.33f;

		Camera uiCamera = GlobalGameObjects.UICamera;
		Camera usedCamera = target.gameObject.layer == LayerMask.NameToLayer("UI") ? uiCamera : Camera.main;

		float timer = 0.0f;
		float posY = mArrow.transform.localPosition.y;

		Camera camera = target.gameObject.layer == LayerMask.NameToLayer("UI") ? GlobalGameObjects.UICamera : Camera.main;

		while (mHighlight.activeSelf && (target != null))
		{
			if (mHideIfOutOfScreen)
			{
				Vector3 targetScreenPosition = camera.WorldToScreenPoint(target.position);
				bool isOnScreen = Helper.IsPointOnScreen(targetScreenPosition);
				if (!isOnScreen && mFadeProgress >= 1.0f)
				{
					DisableHighlight();
				}
				else if (isOnScreen && mFadeProgress <= 0.0f)
				{
					EnableHighlight();
				}
			}

			Vector3 screenPosition = usedCamera.WorldToScreenPoint(target.position + offset);
			// The target's screen point is projected through the UI camera at depth 5, so the
			// highlight is drawn over world-space targets as well as UI ones.
			mHighlight.transform.position = uiCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 5.0f));

			// Uses scaled frame time, unlike the fade; the arrow bobs 0.05 units with a 0.66
			// second period.
			timer += Time.deltaTime / highlightAnimDuration;
			
			Vector3 position = mArrow.transform.localPosition;
			position.y = posY + Mathf.Sin(timer * Mathf.PI) * 0.05f;
			mArrow.transform.localPosition = position;
			yield return null;
		}

		mArrow.transform.localPosition = new Vector3(mArrow.transform.localPosition.x, posY, mArrow.transform.localPosition.z);

		mFollowAction = null;
	}

	public bool IsAvailable()
	{
		return mFadeAction == null && mFollowAction == null;
	}
}
