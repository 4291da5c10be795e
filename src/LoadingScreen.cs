/*
 * Builds and animates a loading overlay: a title, a progress bar and a random hint are created
 * under root at startup with zero scale, then popped in and out with bouncy scale coroutines while
 * a full-screen overlay material fades. Start hides the background graphics, waits one frame, then
 * builds the pieces and places them from screen coordinates through loadingCamera. Callers then
 * use StartFadeIn to clear the white overlay, StartAnimation to start the clouds, a random
 * background and the staggered pop-ins, SetProgress while loading, FadeOutScreen to shrink
 * everything and zoom in while fading to black, and Remove to tear it all down. All timing runs on
 * RealTimesystem.RealDeltaTime and Helper.WaitForRealSeconds, not on Time.deltaTime.
 */
using UnityEngine;
using System.Collections;
using galrerel;

public class LoadingScreen : MonoBehaviour
{
	//Scene Settings
	[Header("Scene Settings")]
	public Camera loadingCamera;
	/// <summary>
	/// Parent of every element built here, so destroying it in Remove takes them all away.
	/// </summary>
	public GameObject root;
	public GameObject clouds;
	public GameObject overlay;
	/// <summary>
	/// All of these are hidden at start; StartAnimation activates one at random and fires its
	/// Animator "Start" trigger, so each needs an Animator and the array needs at least one entry.
	/// </summary>
	public GameObject[] loadingGraphics;

	//Title Settings 
	[Header("Title Settings")]
	public Material loadingTextMaterial;
	
	//Progressbar Settings
	[Header("Progressbar Settings")]
	public Sprite progressbarFrontA;
	public Sprite progressbarFrontB;
	/// <summary>
	/// The back sprite's aspect ratio sets the bar's width in CreateProgressbar.
	/// </summary>
	public Sprite progressbarBack;
	public Material progressBarMaterial;

	//Hint Settings
	[Header("Hint Settings")]
	public Sprite hintBackground;
	public Material hintTextMaterial;
	
	private GameObject mActiveBackground;
	private GameObject mTitle;
	private GameObject mHint;
	private ProgressBar mProgressbar;

	/// <summary>
	/// The overlay renderer's own material instance, whose alpha drives both screen fades: opaque
	/// white at start, cleared by FadeInScreen, rising black in FadeOutScreen.
	/// </summary>
	private Material mOverlayMaterial;


	private IEnumerator Start()
	{
		DeactivateBackground();

		// The fields below stay null until after this one-frame wait, so StartAnimation,
		// SetProgress and the screen fades need Start to have passed this point.
		yield return null;

		mOverlayMaterial = overlay.GetComponent<Renderer>().material;
		mOverlayMaterial.color = new Color(1, 1, 1, 1);

		float titleHeight = 0.225f;
		mTitle = CreateTitle(titleHeight);
		// Passing minus the camera's z as depth puts the point on the world z = 0 plane; 0.9 of
		// the screen height places the title near the top, centred horizontally.
		mTitle.transform.position = loadingCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.9f, -loadingCamera.transform.position.z));
		// Zero scale keeps the title invisible until a FadeIn coroutine pops it in.
		mTitle.transform.localScale = Vector3.zero;

		float progressbarHeight = 0.11f;
		float offsetToTitle = 0.12f;

		mProgressbar = CreateProgressbar(progressbarHeight);
		// The bar's centre sits below the title's centre by half of each height plus the gap:
		// 0.1125 + 0.055 + 0.12 = 0.2875 world units.
		mProgressbar.transform.position = mTitle.transform.position - new Vector3(0f, titleHeight * 0.5f + progressbarHeight * 0.5f + offsetToTitle, 0f);
		mProgressbar.transform.localScale = Vector3.zero;

		float maxHintTextHeight = 0.2f;
		mHint = CreateHint(maxHintTextHeight);
		mHint.transform.position = loadingCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.12f, -loadingCamera.transform.position.z));
		mHint.transform.localScale = Vector3.zero;

		GoogleAnalyticsHandler.LogView("LOADING_SCENE");
	}

	void DeactivateBackground()
	{
		clouds.SetActive(false);

		for(int i = 0; i < loadingGraphics.Length; ++i)
		{
			loadingGraphics[i].SetActive(false);
		}
	}

	GameObject CreateTitle(float height)
	{
		GameObject titleRoot = new GameObject("LoadingTextRoot");
		// Only the inner LoadingText object is scaled to size, so the scale animations applied to
		// this root do not overwrite the text's own scale.
		titleRoot.transform.parent = root.transform;

		GameObject title = new GameObject("LoadingText");
		title.transform.parent = titleRoot.transform;

		title.transform.localPosition = Vector3.zero;

		var titleText = Helper.CreateText(title, loadingTextMaterial, galrerel.Language.Get("T_LOADING"));
		titleText.mesh.RecalculateBounds();
		// Bounds are recalculated first so the mesh height is current; a mesh 0.5 units tall with
		// height 0.225 gets scale 0.45, making the text exactly that tall.
		titleText.transform.localScale = Vector3.one * (height / titleText.mesh.bounds.size.y);

		var shadow = Helper.CreateTextShadow(title, loadingTextMaterial, new Vector2(0f, -0.01f), 0, new Color(20f / 255f, 32f / 255f, 80f / 255f));
		var shadow2 = Helper.CreateTextShadow(title, loadingTextMaterial, new Vector2(0f, -0.03f), 0, new Color(0f, 0f, 0f, 0.15f));

		shadow.transform.parent = title.transform;
		shadow2.transform.parent = title.transform;
		// Moves the fainter, lower shadow 0.01 further along z so it sits at a different depth
		// from the first shadow.
		shadow2.transform.Translate(0, 0, 0.01f);

		return titleRoot;
	}

	ProgressBar CreateProgressbar(float height)
	{
		// Width is height times the back sprite's aspect: a 4:1 sprite at height 0.11 gives a bar
		// 0.44 wide.
		float aspect = progressbarBack.bounds.size.x / progressbarBack.bounds.size.y;
		ProgressBar pBar = ProgressBar.Create(Vector3.zero, new Vector3(height * aspect, height, 0.1f), progressbarBack, progressbarFrontA, progressbarFrontB, 0, 1.0f, 0.0f, progressBarMaterial);
		pBar.transform.parent = root.transform;

		return pBar;
	}

	GameObject CreateHint(float maxTextHeight)
	{
		// An orthographic size is half the visible height, so the visible world width is 2 × size
		// × aspect; size 1 at 16:9 gives about 3.56.
		float screenWidth = loadingCamera.orthographicSize * 2 * ((float) Screen.width / (float) Screen.height);

		GameObject hintRoot = new GameObject("HintRoot");
		hintRoot.transform.parent = root.transform;

		GameObject hint = new GameObject("HintText");
		string hintTextKey = string.Empty;
		// The integer Random.Range excludes its upper bound, so this yields 0 to 9 and every case
		// picks one of the ten hint keys.
		switch(Random.Range(0, 10))
		{
		case 0: hintTextKey = "T_LOADING_HINT_01"; break;
		case 1: hintTextKey = "T_LOADING_HINT_02"; break;
		case 2: hintTextKey = "T_LOADING_HINT_03"; break;
		case 3: hintTextKey = "T_LOADING_HINT_04"; break;
		case 4: hintTextKey = "T_LOADING_HINT_05"; break;
		case 5: hintTextKey = "T_LOADING_HINT_06"; break;
		case 6: hintTextKey = "T_LOADING_HINT_07"; break;
		case 7: hintTextKey = "T_LOADING_HINT_08"; break;
		case 8: hintTextKey = "T_LOADING_HINT_09"; break;
		case 9: hintTextKey = "T_LOADING_HINT_10"; break;
		}
			
		var hintText = Helper.CreateText(hint, hintTextMaterial, galrerel.Language.Get(hintTextKey));
		Popup.FitTextBoxInSpace(hintText, screenWidth * 0.9f, maxTextHeight, 0.11f);

		// The background spans the full visible width and is 0.1 taller than the fitted text.
		StretchBox backBox = new StretchBox(screenWidth, hintText.GetComponent<Renderer>().bounds.size.y + 0.1f, 0.2f, this.hintBackground, progressBarMaterial, true);
		backBox.gameObject.transform.parent = hintRoot.transform;
		backBox.gameObject.transform.localPosition = new Vector3(-backBox.width * 0.5f, -backBox.height * 0.5f, 0f);
		hintText.transform.parent = hintRoot.transform;
		// The text is raised slightly and moved 0.1 toward negative z, in front of the background
		// box.
		hintText.transform.localPosition = new Vector3(0f, 0.015f, -0.1f);
		Helper.CreateTextShadow(hint, hintTextMaterial, new Vector2(0f, -0.01f), 0, new Color(0f, 0f, 0f, 0.15f));

		return hintRoot;
	}


	/// <summary>
	/// Pop-ins start after 1.2, 1.4 and 1.9 seconds and each lasts 0.33 seconds; the hint grows
	/// only vertically. The returned 2.75 seconds covers the last one ending at 2.23 seconds, plus
	/// a margin.
	/// </summary>
	public float StartAnimation()
	{
		clouds.SetActive(true);
		clouds.GetComponent<Animator>().SetTrigger("Start");

		mActiveBackground = loadingGraphics[Random.Range(0, loadingGraphics.Length)];
		mActiveBackground.SetActive(true);
		mActiveBackground.GetComponent<Animator>().SetTrigger("Start");

		StartCoroutine(FadeIn(mTitle, 1.2f, 0.33f, 0.15f, true, true));

		StartCoroutine(FadeIn(mHint, 1.4f, 0.33f, 0.15f, false, true));

		StartCoroutine(FadeIn(mProgressbar.gameObject, 1.9f, 0.33f, 0.15f, true, true));

		return 2.75f;
	}

	/// <summary>
	/// Returns only the fade length; the coroutine also waits two frames and 0.3 seconds before the
	/// fade and 0.25 seconds after it.
	/// </summary>
	public float StartFadeIn()
	{
		StartCoroutine(FadeInScreen(0.75f));

		return 0.75f;
	}

	/// <summary>
	/// For the first 80% of the duration a sine curve raises the scale from 0 to 1 + overshoot,
	/// then a cosine curve settles it back to 1; with overshoot 0.15 the peak is 1.15 at 80%.
	/// </summary>
	IEnumerator FadeIn(GameObject target, float delay, float duration, float overshoot, bool scaleX, bool scaleY)
	{
		target.transform.localScale = Vector3.zero;

		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));

		float t = 0f;
		float bounce = 0.8f;
		while(t < duration)
		{
			t += RealTimesystem.RealDeltaTime;

			float progress = t / duration;

			float value = 0f;
			if(progress < bounce)
			{
				value = Mathf.Sin(progress / bounce * Mathf.PI * 0.5f) * (1f + overshoot);
			}
			else
			{
				value = 1f + Mathf.Cos((progress - bounce) / (1f - bounce) * Mathf.PI * 0.5f) * overshoot;
			}

			target.transform.localScale = new Vector3(scaleX ? value : 1f, scaleY ? value : 1f, 1f);

			yield return null;
		}

		// The last step can push t past duration, where the curve falls below 1, so the scale is
		// snapped to exactly one.
		target.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Mirrors FadeIn: the first 20% swells from 1 to 1 + overshoot, then a cosine curve shrinks
	/// the scale to 0, which is forced at the end.
	/// </summary>
	IEnumerator FadeOut(GameObject target, float delay, float duration, float overshoot, bool scaleX, bool scaleY)
	{
		target.transform.localScale = Vector3.one;

		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));

		float t = 0f;
		float bounce = 0.2f;
		while(t < duration)
		{
			t += RealTimesystem.RealDeltaTime;

			float progress = t / duration;

			float value = 0f;
			if(progress < bounce)
			{
				value = 1f + Mathf.Sin(progress / bounce * Mathf.PI * 0.5f) * overshoot;
			}
			else
			{
				value = Mathf.Cos((progress - bounce) / (1f - bounce) * Mathf.PI * 0.5f) * (1f + overshoot);
			}

			target.transform.localScale = new Vector3(scaleX ? value : 1f, scaleY ? value : 1f, 1f);

			yield return null;
		}

		target.transform.localScale = Vector3.zero;
	}


	/// <summary>
	/// value = 1 + cos(π + π·p/2) rises from 0 to 1 with an ease-in; at p = 0.5 value ≈ 0.293, so
	/// the overlay alpha is ≈ 0.707.
	/// </summary>
	public IEnumerator FadeInScreen(float duration)
	{
		float t = 0.0f;

		yield return null;
		yield return null;

		yield return StartCoroutine(Helper.WaitForRealSeconds(0.3f));

		t = 0.0f;
		while(t < duration)
		{
			// Clamping t to the duration makes the final frame reach p = 1 exactly, so the overlay
			// ends fully transparent.
			t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);

			float percentage = t / duration;
			float value = 1.0f + Mathf.Cos(Mathf.PI + Mathf.PI * percentage * 0.5f);
			mOverlayMaterial.color = new Color(1, 1, 1, 1 - value);

			yield return null;
		}

		yield return StartCoroutine(Helper.WaitForRealSeconds(0.25f));
	}

	public IEnumerator FadeOutScreen(float duration)
	{
		float t = 0.0f;
		// Captured before any yield, so the zoom starts from the size at call time; a size of 5
		// ends at 1.25.
		float cameraSize = loadingCamera.orthographicSize;

		yield return null;
		yield return null;

		// The three pop-outs start 0, 0.15 and 0.5 seconds from here and run alongside the zoom;
		// nothing waits for them to finish.
		StartCoroutine(FadeOut(mTitle, 0f, 0.33f, 0.15f, true, true));

		StartCoroutine(FadeOut(mHint, 0.15f, 0.33f, 0.15f, false, true));

		StartCoroutine(FadeOut(mProgressbar.gameObject, 0.5f, 0.33f, 0.15f, true, true));


		yield return StartCoroutine(Helper.WaitForRealSeconds(0.3f));

		t = 0f;
		while(t < duration)
		{
			t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);

			float percentage = t / duration;
			float value = 1f + Mathf.Cos(Mathf.PI + Mathf.PI * percentage * 0.5f);
			loadingCamera.orthographicSize = Mathf.Lerp(cameraSize, cameraSize * 0.25f, value);
			// Black overlay alpha follows the same eased value as the zoom, reaching fully opaque
			// at the end.
			mOverlayMaterial.color = new Color(0, 0, 0, value);

			yield return null;
		}

		yield return StartCoroutine(Helper.WaitForRealSeconds(0.25f));
	}

	public void SetProgress(float progress)
	{
		mProgressbar.SetValue(progress);
	}

	/// <summary>
	/// Destroying this component also stops its running coroutines; unused assets are unloaded only
	/// after the destroy calls.
	/// </summary>
	public void Remove()
	{
		Destroy(root);
		Destroy(loadingCamera.gameObject);
		Destroy(this);
		Resources.UnloadUnusedAssets();
	}
}
