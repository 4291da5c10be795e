/*
 * Runs the lifecycle shared by every popup and supplies static helpers that build popup text,
 * headlines, backgrounds and buttons. Start registers the popup for back-button presses, makes
 * sure a PopupInputhandler exists and collects the popup's input handlers. It then moves the popup
 * under a new root object at screen centre and starts FadeIn, which grows the root from zero scale
 * and sets mOpened when done. A tap outside the popup, through the root's InputPreventer, or a
 * back-button press leads to ClosePopup in a subclass, which normally reaches FadeOutPopup.
 * FadeOutPopup sets mClosed, blocks the collected handlers and runs FadeOut, which shrinks and
 * destroys the root, restores shared HUD state and finally asks PopupQueue to show the next popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using galrerel;

/// <summary>
/// Popup base class.
/// </summary>
/// @ingroup Popup
public abstract class Popup : MonoBehaviour, IBackButtonReceiver
{
	/// Default size of the popup.
	public static Vector2 DEFAULT_SIZE = new Vector2(1.8f, 1f);
	/// Default border value for popup with a close button.
	public const float DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON = 1.75f;
	
	/// <summary>
	/// Font size of the headline.
	/// </summary>
	public const float FONT_SIZE_HEADLINE = 0.15f;
	
	/// <summary>
	/// Font size of resources.
	/// </summary>
	public const float FONT_SIZE_RESOURCES = 0.15f;
	
	/// <summary>
	/// Font size of text.
	/// </summary>
	public const float FONT_SIZE_TEXT = 0.1f;
	
	/// <summary>
	/// Is used by the popup input preventer. Stores the popup's cancelCallback.
	/// </summary>
	protected System.Action mCancelCallback;
	
	/// <summary>
	/// Indicates whether all inputs are blocked.
	/// </summary>
	protected bool mBlockInputs = true;
	
	/// <summary>
	/// If true, the game is paused when the popup is displayed.
	/// </summary>
	protected bool mPauseGame = false;
	
	/// <summary>
	/// The basic root object of the popup.
	/// </summary>
	protected GameObject mRoot = null;

	/// <summary>
	/// The background plane.
	/// </summary>
	GameObject mBackgroundPlane = null;
	
	/// <summary>
	/// Saves all used input handlers on that popup.
	/// </summary>
	private ModularInputHandler[] mInputHandlers;
	
	/// <summary>
	/// Callback called when the back button is pressed.
	/// </summary>
	protected System.Action backbuttonCallback;
	
	/// <summary>
	/// Callback called when receiving inputs.
	/// </summary>
	protected InputHandler defaultInputHandler;

	/// <summary>
	/// If true, the popup was closed.
	/// </summary>
	protected bool mClosed = false;
	
	/// <summary>
	/// If true, the popup was displayed.
	/// </summary>
	protected bool mOpened = false;
	
	/// <summary>
	/// Set only by AddBackgroundPlane. FadeIn and FadeOut animate its material alpha between 0 and
	/// mModalTargetOpacity, and skip that whenever it is null.
	/// </summary>
	protected MeshRenderer mPlaneRenderer;
	/// <summary>
	/// Set by KeepResourceDisplay. When true, OnDestroy releases the resource display again.
	/// </summary>
	protected bool mForceResourceDisplay = false;
	/// <summary>
	/// Alpha of the black modal plane when fully shown. AddBackgroundPlane uses it as the start
	/// colour, and both fades lerp to or from it.
	/// </summary>
	protected float mModalTargetOpacity = 0.15f;
	
	/// Is used by the popup input preventer. Can remove the popup.
	public abstract void ClosePopup();
	
	/// <summary>
	/// Sound that is played when the popup appears.
	/// </summary>
	protected string mSoundAppear = "sfx_popup_sign_appears";
	
	/// <summary>
	/// Sound that is played when the popup disappears.
	/// </summary>
	protected string mSoundDisappear = "sfx_popup_sign_disappears";

	/// <summary>
	/// Returns true if the popup has finished its introduction animation.
	/// </summary>
	public bool CanProcessInputs()
	{
		// mOpened is set only at the end of FadeIn and mClosed at the start of FadeOutPopup.
		// Inputs are therefore accepted only between those two moments, so a tap during either
		// animation cannot close the popup through InputPreventer or OnBackButtonPressed.
		return mOpened && !mClosed;
	}

	/// <summary>
	/// Subclasses set up their fields first and then call base.Start. The order inside matters:
	/// CreateRoot must run before FadeIn, because FadeIn scales mRoot immediately.
	/// </summary>
	protected virtual void Start()
	{
		GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
		// Only blocking popups take all current inputs away from other handlers.
		if(mBlockInputs)
			GlobalGameObjects.InputMaster.ReleaseAllInputs(true);
		PopupInputhandler handler = AddPopupInputhandler();
		// The reference is copied once here, so a subclass must assign defaultInputHandler before
		// calling base.Start for the handler to receive it.
		handler.defaultInputHandler = defaultInputHandler;

		// Only handlers present at this moment are stored, and FadeOutPopup blocks exactly these.
		mInputHandlers = GetComponentsInChildren<ModularInputHandler>();
		
		CreateRoot();
		StartCoroutine(FadeIn());

		// Outside the menu, the pause and screenshot buttons stay disabled while the popup is
		// shown. FadeOut re-enables them under the same state check.
		if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Menu)
		{
			GlobalGameObjects.PauseButtonController.DisablePauseButton();
			GlobalGameObjects.ScreenshotDisplay.DisableButton();
		}
	}

	/// <summary>
	/// Reuses an existing PopupInputhandler, so a prefab that already has one does not get a
	/// second.
	/// </summary>
	protected virtual PopupInputhandler AddPopupInputhandler()
	{
		PopupInputhandler handler = GetComponent<PopupInputhandler>();
		if(handler == null)
		{
			handler = gameObject.AddComponent<PopupInputhandler>();
		}
		return handler;
	}

	/// <summary>
	/// Creates the root.
	/// </summary>
	public void CreateRoot()
	{
		// Clamps z to at most -1.5. For example, z 0 becomes -1.5, while z -3 is left unchanged.
		if (transform.position.z > -1.5f)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, -1.5f); 
		}

		// The root sits at screen centre. Scaling it in UpdateFadeIn and UpdateFadeOut therefore
		// grows and shrinks the popup around that point.
		mRoot = new GameObject("Popup");
		mRoot.transform.localScale = Vector3.one;
		mRoot.transform.position = GetPositionForRootObject();
		
		// Assigning transform.parent keeps the popup's world position, so it stays where it was,
		// now offset from the root.
		transform.parent = mRoot.transform;
		
		if(mBlockInputs)
		{
			// Subscription order sets call order: ClosePopup runs first, then backbuttonCallback.
			// OnBackButtonPressed uses the reverse order.
			InputPreventer inputPreventer = mRoot.AddComponent<InputPreventer>(); 
			inputPreventer.fallbackAction += ClosePopup;
			// The lambda reads backbuttonCallback when it fires, so a callback assigned after
			// CreateRoot is still used.
			inputPreventer.fallbackAction += ()=>{
				if(backbuttonCallback != null)
					backbuttonCallback.Invoke();
			};
		}
	}

	protected virtual Vector3 GetPositionForRootObject()
	{
		// Screen centre at depth 0 is converted to world space, then z is taken from the popup's
		// own, already clamped, z.
		Vector3 position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
		position.z = transform.position.z;
		return position;
	}
	
	/// <summary>
	/// Shared by FadeIn and FadeOut.
	/// </summary>
	protected virtual float GetFadeDuration()
	{
		return 0.2f;
	}

	/// <summary>
	/// Plays the introductions animation.
	/// </summary>
	protected IEnumerator FadeIn()
	{
		float timer = 0;
		float percentage = 0;
		
		OnFadeInStarts();

		// If the previous popup added a background plane, the plane is not faded in here. It keeps
		// the alpha it was created with instead of dropping to zero and rising again.
		PopupQueue.PopupParameters lastPopup = PopupQueue.GetLastPopupParameters();
		bool fadePlane = lastPopup == null || !lastPopup.AddBackgroundPlane;

		Color planeColor = Color.black;
		if(!string.IsNullOrEmpty(mSoundAppear))
		{
			string sound = mSoundAppear;
			MasterAudio.PlaySound3DAtVector3("Popup", Camera.main.transform.position, 1, null, 0, sound);
		}
		// Keeps the popup invisible during the two waiting frames.
		mRoot.transform.localScale = Vector3.zero;
		if(mPlaneRenderer != null && fadePlane)
		{
			planeColor.a = 0f;
			mPlaneRenderer.material.color = planeColor;
		}

		// Wait two frames for views to refresh
		yield return null; 
		// The second yield gives views two frames to refresh before the animation measures
		// anything.
		yield return null;

		float duration = GetFadeDuration();
		
		// With duration 0.2 and steps of 0.07, the timer reads 0.07, 0.14 and 0.21. The last one
		// clamps to percentage 1, so the final frame always reaches full size. If the duration is
		// 0, the loop is skipped.
		while(timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			percentage = Mathf.Clamp01(timer / duration);
			UpdateFadeIn(percentage);
			if(mPlaneRenderer != null && fadePlane)
			{
				planeColor.a = Mathf.Lerp(0f, mModalTargetOpacity, percentage);
				mPlaneRenderer.material.color = planeColor;
			}
			yield return null;
		}
		
		// Forces the exact end state whatever the last percentage was, and only then allows
		// inputs.
		mRoot.transform.localScale = Vector3.one;
		mOpened = true; 
		
		OnFadeInFinished();
	}

	protected virtual void UpdateFadeIn(float percentage)
	{
		// Sine ease-out: percentage 0.5 gives a scale of sin(π/4) ≈ 0.707, and 1 gives 1.
		mRoot.transform.localScale = Vector3.one * (Mathf.Sin(Mathf.PI * percentage * 0.5f));
	}
	
	protected virtual void OnFadeInStarts()
	{
		
	}
	
	protected virtual void OnFadeInFinished()
	{
		
	}

	/// <summary>
	/// Closes and removes that popup.
	/// </summary>
	public void FadeOutPopup()
	{
		// Makes repeated close requests harmless; only the first one starts FadeOut.
		if(mClosed)
		{
			return;
		}

		mClosed = true;

		// mInputHandlers is still null if Start has not run yet.
		if(mInputHandlers != null)
		{
			for(int i=0; i<mInputHandlers.Length; i++)
			{
				ModularInputHandler inputHandler = mInputHandlers[i];
				if(inputHandler != null)
					inputHandler.BlockInput(true);
			}
		}

		StartCoroutine(FadeOut());
	}

	protected IEnumerator FadeOut()
	{
		float timer = 0;

		// A pause of 0.15 seconds, counted by Helper.WaitForRealSeconds, comes before the sound
		// and shrinking.
		yield return StartCoroutine(Helper.WaitForRealSeconds(0.15f));
		
		if(!string.IsNullOrEmpty(mSoundDisappear))
		{
			string sound = mSoundDisappear;
			MasterAudio.PlaySound3DAtVector3("Popup", Camera.main.transform.position, 1, null, 0, sound);
		}

		// Same rule as in FadeIn, but checked against the next queued popup. A plane the next
		// popup will also show stays opaque.
		PopupQueue.PopupParameters nextPopup = PopupQueue.GetNextPopupParameters();
		bool fadePlane = nextPopup == null || !nextPopup.AddBackgroundPlane;

		Color planeColor = Color.black;

		timer = 0f;
		float duration = GetFadeDuration();
		// Unlike in FadeIn, timer holds normalised progress from 0 to 1 here. Each frame adds
		// delta divided by duration, so duration 0.2 with frames of 0.05 adds 0.25 per frame and
		// takes four frames. The clamp ends the loop exactly at 1. A duration of 0 gives infinity,
		// which clamps to 1 in one frame.
		while (timer < 1f) 
		{
			timer = Mathf.Clamp01(timer + RealTimesystem.RealDeltaTime / duration);
			UpdateFadeOut(timer);
			if(mPlaneRenderer != null && fadePlane)
			{
				planeColor.a = Mathf.Lerp(mModalTargetOpacity, 0f, timer);
				mPlaneRenderer.material.color = planeColor;
			}
			yield return null;
		}

		// Ensures the popup ends fully hidden.
		mRoot.transform.localScale = Vector3.zero;
		
		OnFadeOutFinished();

		// Undoes StopTimeScale: time restarts and the camera returns to its default state. This is
		// only done for popups that set mPauseGame.
		if (mPauseGame)
		{
			RestartTimeScale();
		}
		
		// The popup manager is notified and the back-button registration removed before the root
		// is destroyed.
		GlobalGameObjects.PopupManager.PopupClosed();
		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
		
		RemoveBackgroundPlane();
		GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
		
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
		{
			GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(false);
		}

		// Destroy is deferred by Unity, so the rest of this coroutine still runs this frame, even
		// though this popup is a child of mRoot.
		Destroy(mRoot);

		if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Menu)
		{
			GlobalGameObjects.PauseButtonController.EnablePauseButton();
			GlobalGameObjects.ScreenshotDisplay.EnableButton();
		}
		
		// Resource display handling depends on the visibility recorded for the popup that
		// PopupQueue currently treats as open.
		if(PopupQueue.currentlyOpenPopupParameters.ResourceDisplayVisibility == PopupQueue.Visibility.kOpen)
		{
			// Allow resources to be removed.
			GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
		}
		else if(PopupQueue.currentlyOpenPopupParameters.ResourceDisplayVisibility == PopupQueue.Visibility.kHide)
		{
			// In this case here it means that the currently open popup was forcing the resources to the top but the next popup sill wants to have it so unhide. 
			GlobalGameObjects.ResourceDisplay.UnhideResources();
		}

		// Called last, after all shared HUD state is restored, so the next queued popup starts
		// from a settled state.
		PopupQueue.CheckCurrentPopupQueue();
	}

	protected virtual void UpdateFadeOut(float percentage)
	{
		// sin(π/2 + πp/2) equals cos(πp/2): progress 0 gives scale 1, 0.5 gives about 0.707, and 1
		// gives nearly 0. Clamp01 keeps float error from going negative.
		mRoot.transform.localScale = Vector3.one * Mathf.Clamp01(Mathf.Sin(Mathf.PI * 0.5f + Mathf.PI * percentage * 0.5f));
	}

	protected virtual void OnFadeOutFinished()
	{
		
	}
	
	/// <summary>
	/// Null checks on the global objects let this run even when those objects no longer exist. If
	/// the shop is on screen, every active gamepad's claimee hands its inputs to the shop's gamepad
	/// handler.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if(GlobalGameObjects.InputMaster != null)
			GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
		
		if(GlobalGameObjects.ShopHud != null && 
			GlobalGameObjects.ShopHud.IsShopOnScreen())
		{
			List<GamePad> activeGamePads = GamePadController.GetActiveGamePads();
			for (int i =0;i<activeGamePads.Count;i++)
			{
				if (activeGamePads[i].GetClaimee() != null)
				{
					activeGamePads[i].GetClaimee().GiveInputsToHandler(GlobalGameObjects.ShopHud.GetComponentInChildren<ShopGamePadInputHandler>());
				}
			}
		}

		if(GlobalGameObjects.ResourceDisplay != null && mForceResourceDisplay)
		{
			GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
		}
		
		// Stops any fade still running, so nothing touches mRoot after destruction.
		StopAllCoroutines();
	}

	protected void RemoveBackgroundPlane()
	{
		if(mBackgroundPlane != null)
		{
			Destroy(mBackgroundPlane);
		}
	}
	
	/// <summary>
	/// Builds a unit quad with its origin at the lower-left corner (0,0) and its far corner at
	/// (1,1). Its position is the world point of the screen's lower-left corner plus one unit in z,
	/// and its scale is the screen's world width and height, so it covers the whole view. A
	/// ModalPlaneInputHandler is attached to it.
	/// </summary>
	public void AddBackgroundPlane()
	{
		mBackgroundPlane = new GameObject();
		MeshFilter filter = mBackgroundPlane.AddComponent<MeshFilter>();
		mPlaneRenderer = mBackgroundPlane.AddComponent<MeshRenderer>();
		filter.mesh = new Mesh();
		filter.mesh.vertices = new Vector3[] 
		{ 
			new Vector3(0f, 0f), 
			new Vector3(1f, 0f), 
			new Vector3(0f, 1f), 
			new Vector3(1f, 1f) 
		};

		// Two triangles split along the diagonal from vertex 0 to vertex 3 fill the quad.
		filter.mesh.triangles = new int[] 
		{ 
			0, 2, 3,
		 	0, 3, 1
		};
		filter.mesh.uv = new Vector2[] 
		{ 
			Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero 
		};
		filter.mesh.normals = new Vector3[] 
		{ 
			Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward 
		};
		mPlaneRenderer.material = new Material(Shader.Find("Custom/Unlit"));
		// Starts at full modal opacity; FadeIn lowers it to 0 first only when fadePlane is true.
		mPlaneRenderer.material.color = new Color(0,0,0,mModalTargetOpacity);
		mBackgroundPlane.layer = LayerMask.NameToLayer("UI");
		
		mBackgroundPlane.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero) + new Vector3(0f, 0f, 1f);
		mBackgroundPlane.transform.localScale = new Vector3(GetScreenWorldWidth(), GetScreenWorldHeight(), 1);

		mBackgroundPlane.AddComponent<ModalPlaneInputHandler>();
	}
	
	/// <summary>
	/// Gets the visible height of the window.
	/// </summary>
	protected static float GetScreenWorldHeight()
	{
		Camera camera = GlobalGameObjects.UICamera;
		// World height of the viewport: the world y of the top screen edge minus that of the
		// bottom, both from the UI camera.
		float up = camera.ScreenToWorldPoint(new Vector3(0, Screen.height, 0)).y;
		float down = camera.ScreenToWorldPoint(new Vector3 (0,0,0)).y;
		return up - down;
	}

	/// <summary>
	/// Gets the visible width of the window.
	/// </summary>
	protected static float GetScreenWorldWidth()
	{
		Camera camera = GlobalGameObjects.UICamera;
		float right = camera.ScreenToWorldPoint(new Vector3 (Screen.width,0,0)).x;
		float left = camera.ScreenToWorldPoint(new Vector3 (0,0,0)).x;
		return right - left;
	}

	/// <summary>
	/// Creates a text input for popups.
	/// </summary>
	public static void SetUpTextBox(CCText textBox, string description, Material material)
	{
		// description is a language key, resolved through Language.Get, and the font is looked up
		// from the material.
		textBox.Alignment = CCText.AlignmentMode.Center;
		textBox.Text = galrerel.Language.Get(description);
		textBox.GetComponent<Renderer>().material = material;
		textBox.Font = BitmapManager.GetFont(material);
		textBox.Color = Color.white;
		textBox.LineHeight = 1f;
	}
	
	/// <summary>
	/// Removes the popup.
	/// </summary>
	protected static void RemovePopup(GameObject rootObjectOfPopup)
	{
		// Releases inputs held by all of the popup's ModularInputHandlers before FadeOutPopup
		// blocks them.
		Popup popup = rootObjectOfPopup.GetComponentInChildren<Popup>();
		ModularInputHandler[] handlers = popup.GetComponentsInChildren<ModularInputHandler>();
		for(int i=0; i<handlers.Length; i++)
		{
			handlers[i].ReleaseAllInputs(false);
		}
		popup.FadeOutPopup();
	}

	/// <summary>
	/// Stops the time scale.
	/// </summary>
	protected static void StopTimeScale()
	{
		TimeScaleHandler.RequestStop();
		Camera.main.GetComponent<CameraController>().SetState(CameraController.CameraState.kBlockUserInputs);
	}
	
	/// <summary>
	/// Restarts the time scale.
	/// </summary>
	protected static void RestartTimeScale()
	{
		TimeScaleHandler.RequestStart();
		Camera.main.GetComponent<CameraController>().SetState(CameraController.CameraState.kDefault);
	}
	
	/// <summary>
	/// Accessing GetComponent<Renderer>().bounds() the first time after the textbox was created results in wrong bounds.
	/// So if possible use this method to calculate scaling of a textbox.
	/// </summary>
	public static void FitTextBoxInSpace(CCText textBox, float width, float height, float maximumScale = 1f)
	{
		// Searches for the scale at which the rendered height matches height within 0.00005. Width
		// is divided by the scale so the wrap width stays constant in world units. Each miss moves
		// the scale by half the current step toward the target, clamped to [0, maximumScale]. With
		// maximumScale 0.15 and text too tall, the first try is 0.075, the next ±0.0375, and so
		// on. Text already shorter than height stays at maximumScale.
		textBox.Width = width;
		float accuracy = 0.00005f; // This is the accuracy of the height that is accepted. 
		float changeOffset = maximumScale;
		
		textBox.transform.localScale = Vector3.one * changeOffset;
		bool success = false;
		
		for(int i=0; i<50 && !success; i++)
		{	
			textBox.mesh.RecalculateBounds();
			float newScale = textBox.transform.localScale.x;
			if(Mathf.Abs(textBox.GetComponent<Renderer>().bounds.size.y - height) <= accuracy)
			{
				success = true;
			}
			else
			{
				if(textBox.GetComponent<Renderer>().bounds.size.y > height)
					newScale -= changeOffset*0.5f;
				else
					newScale += changeOffset*0.5f;
				// Workaround for textbox that changes line count when changing the scale!!!
				// (width is also affected which leads to wrong estimation of the ratio between heights.)
				newScale = Mathf.Clamp(newScale, 0f, maximumScale);
			}
			
			// A changed line count makes height jump, so the step then shrinks only to 90% instead
			// of half. The search can still move past the rewrap. The loop stops after 50 tries.
			int lineCounter = textBox.LineCount;
			textBox.transform.localScale = Vector3.one * newScale;
			textBox.Width = width / newScale;
			if(lineCounter == textBox.LineCount)
				changeOffset *= 0.5f;
			else
				changeOffset *= 0.9f;
		}

		textBox.mesh.RecalculateBounds();
		// Final pass scales down proportionally if the box still overflows. For example, a width
		// of 1.2 against 1.0 scales by 0.833, and the wrap width is recomputed for the new scale.
		if(textBox.GetComponent<Renderer>().bounds.size.x > width)
		{
			float ratio = width / textBox.GetComponent<Renderer>().bounds.size.x;
			textBox.transform.localScale *= ratio;
			textBox.Width = width / textBox.transform.localScale.x;
		}
			
		if(textBox.GetComponent<Renderer>().bounds.size.y > height)
		{
			float ratio = height / textBox.GetComponent<Renderer>().bounds.size.y;
			textBox.transform.localScale *= ratio;
			textBox.Width = width / textBox.transform.localScale.x;
		}
	}
	
	/// <summary>
	/// Creates the background of the popup.
	/// </summary>
	protected virtual GameObject CreateBackground(Vector2 size, float borderDistance)
	{
		// The overlay has the same size and border, is tinted and parented to the background, and
		// sits 0.005 lower in z so the two do not share a depth.
		StretchBox background = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.PopupBackgroundSprite(), PopupConfiguration.PopupBackgroundMaterial(), false);
		StretchBox backgroundOverlay = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.PopupBackgroundOverlaySprite(), PopupConfiguration.PopupBackgroundMaterial(), false);
		backgroundOverlay.SetColor(PopupConfiguration.PopupBackgroundOverlayColor());
		backgroundOverlay.gameObject.transform.parent = background.gameObject.transform;
		backgroundOverlay.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.005f);

		return background.gameObject;
	}
	
	protected static void PlaceInMidOfScreen(GameObject obj, bool considerAdHeight = true)
	{
		Camera camera = GlobalGameObjects.UICamera;
		// These widths are summed with Screen.width, so they are treated as screen units. The
		// right width counts only when the left one is positive. With a screen width of 1000, left
		// 200 and right 100, the centre x is 200 + 700 × 0.5 = 550.
		float leftResource = GlobalGameObjects.ShopHud.GetCurrentWidth();
		float rightResource = leftResource > 0f ? GlobalGameObjects.ResourceDisplay.GetCurrentWidth() : 0f;

		float screenCenterX = leftResource + (Screen.width - leftResource - rightResource) * 0.5f;
		// With considerAdHeight, the ad height is subtracted before halving, which moves the
		// centre down.
		float screenCenterY = considerAdHeight ? (Screen.height - Config.GetAdHeight(true)) / 2f : Screen.height / 2f;

		obj.transform.position = camera.ScreenToWorldPoint(new Vector3(screenCenterX, screenCenterY, 0.75f));
	}
	
	/// <summary>
	/// Creates a headline text.
	/// </summary>
	protected static GameObject CreateHeadline(Vector2 size, string headline, out float height)
	{
		float offset = 0.03f;
		
		GameObject storagePoint = new GameObject("Title");
		GameObject main = new GameObject("Main");
		CCText title = main.AddComponent<CCText>();
		title.transform.parent = storagePoint.transform;
		title.Text = galrerel.Language.Get(headline);
		title.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		title.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		title.Alignment = CCText.AlignmentMode.Center;
		title.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.PopupProvider.materialChallengeTitle;
		title.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialChallengeTitle);
		title.Color = Color.white;
		// The title fits 85% of the popup width and a height of 0.25, never above
		// FONT_SIZE_HEADLINE.
		FitTextBoxInSpace(title, size.x*0.85f, 0.25f, FONT_SIZE_HEADLINE);

		title.gameObject.transform.localPosition = new Vector3(0f, 0, -1f);
		
		Helper.CreateTextShadow(title.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0f, -offset*0.5f), 0, new Color(0.133f, 0.314f, 0.455f, 1f));
		GameObject textShadow = Helper.CreateTextShadow(title.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0f, -offset), 0);
		textShadow.transform.Translate(0, 0, 0.01f);

		// The reported height adds the shadow offset so that layouts below leave room for the
		// lower shadow.
		height = title.GetComponent<Renderer>().bounds.size.y + offset;
		
		return storagePoint;
	}
	
	protected static GameObject CreateHeadline(Vector2 size, string title, Sprite icon, Vector4 color, float border)
	{
		GameObject headline = new GameObject("Headline");
		
		StretchBox background = new StretchBox(size.x, size.y * 0.5f, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		background.gameObject.transform.parent = headline.transform;
		background.gameObject.transform.localPosition = new Vector3(-0.5f*size.x, -0.5f*size.y -0.015f*size.y, 0.05f);
		background.SetColor(new Color(color.x,color.y,color.z,color.w));
		

		GameObject confIcon = new GameObject("IconCarrier");
		confIcon.transform.parent = headline.transform;
		
		GameObject spriteH = new GameObject("Icon");
		spriteH.transform.parent = confIcon.transform;
		
		SpriteRenderer renderer = spriteH.AddComponent<SpriteRenderer>();
		renderer.sprite = icon;
		// Makes the icon's larger side equal to size.y + border before the later headline scaling.
		spriteH.transform.localScale = Vector3.one*((size.y + border)/Mathf.Max(renderer.bounds.size.x, renderer.bounds.size.y));
		
		GameObject storagePoint = new GameObject("TitleCarrier");
		storagePoint.transform.parent = headline.transform;
		GameObject main = new GameObject("Title");
		CCText text = main.AddComponent<CCText>();
		text.transform.parent = storagePoint.transform;
		text.Alignment = CCText.AlignmentMode.Left;
		text.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		text.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		// A width of 20 with no word wrap keeps the title on one line while it is measured. The
		// width is then set to the measured width plus 0.25.
		text.Width = 20;
		text.WordWrap = false;
		text.Text = galrerel.Language.Get(title);
		text.GetComponent<Renderer>().material = GlobalGameObjects.PopupProvider.materialChallengeTitle;
		text.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialChallengeTitle);
		
		text.Color = Color.white;
		text.LineHeight = 1;
		
		text.mesh.RecalculateBounds();
		text.Width = text.mesh.bounds.size.x + 0.25f;

		text.gameObject.transform.localScale = Vector3.one * PopupConfiguration.HeadlineScale();
		text.mesh.RecalculateBounds();
		// Ratio to a reference scale of 0.22: at HeadlineScale 0.22, icon size, spacing and shadow
		// offsets stay as written.
		float scaling = PopupConfiguration.HeadlineScale()/0.22f;
		float iconDistance = 0.04f * scaling;

		spriteH.transform.localScale *= scaling;
		spriteH.transform.localPosition = new Vector3(-0.5f*renderer.bounds.size.x, 0.5f*renderer.bounds.size.y, 0);

		Helper.CreateTextShadow(text.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0f, -0.015f*scaling), 0, new Color(0.133f, 0.314f, 0.455f, 1f));
		GameObject textShadow = Helper.CreateTextShadow(text.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0f, -0.02f*scaling), 0, new Color(0,0,0,0.15f));
		textShadow.transform.Translate(0f, -0.025f*scaling, 0.01f);

		// mesh.bounds is in unscaled mesh space, hence the multiplication by HeadlineScale. The
		// title and icon carriers are both shifted left by half the scaled text width and set 2 ×
		// iconDistance apart.
		storagePoint.transform.localPosition = new Vector3(-0.5f*text.mesh.bounds.size.x*PopupConfiguration.HeadlineScale() +  0.5f*renderer.bounds.size.x + iconDistance, -0.065f, 0f);
		confIcon.transform.localPosition = new Vector3(-0.5f*text.mesh.bounds.size.x*PopupConfiguration.HeadlineScale() + 0.5f*renderer.bounds.size.x - iconDistance, -0.065f + textShadow.transform.localPosition.y, 0f);

		return headline;
	}

	protected static GameObject CreateCloseButton(Sprite icon, ButtonInputHandler.InputEndDelegate callback, Transform parent)
	{
		GameObject closeButton = BasicButton.CreateButton("Back-Button", icon, callback, parent, 12000f, true);
		// Make input area a lot bigger because of the small size of the button
		closeButton.GetComponent<BoxCollider>().size *= 2;
		return closeButton;
	}
	
	protected static GameObject CreateScrollbarText(StretchBox box, float border, string text, bool isMainMenu, ModularInputHandler scrollInputHandler, Material color)
	{
		GameObject textCarrier = new GameObject("TextCarrier");
		textCarrier.transform.localPosition = Vector3.zero;
		
		float width = box.width - 2*border;
		GameObject textBox = CreateText(text, color);
		float fontsize = FONT_SIZE_TEXT;
		// The box is scaled by fontsize, so the CCText width is divided by it to keep the world
		// width. For example, a box width of 2 with border 0.1 gives 1.8, so Width is 18 at scale
		// 0.1.
		textBox.GetComponent<CCText>().Width = width*(1/fontsize);
		textBox.transform.localScale = Vector3.one * fontsize;
		textBox.transform.parent = textCarrier.transform;
		textBox.transform.localPosition = new Vector3(0, 0, 0);
		textBox.GetComponent<CCText>().mesh.RecalculateBounds();
		
		return textCarrier;
	}
	
	public static GameObject CreateText(string text, Material color)
	{
		GameObject textBoxGO = new GameObject("TextBox");
		CCText textBox = textBoxGO.AddComponent<CCText>();
		textBox.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		textBox.VerticalAnchor = CCText.VerticalAnchorMode.Top;
		textBox.Width = 10;
		textBox.Font = BitmapManager.GetFont(color);
		textBox.Alignment = CCText.AlignmentMode.Left;
		// The text is used as given, without Language.Get, unlike SetUpTextBox and the headline
		// helpers.
		textBox.Text = text;
		textBox.GetComponent<Renderer>().sharedMaterial = color;
		textBox.Color = Color.white;
		textBox.LineHeight = 1;
		return textBoxGO;
	}
	
	/// <summary>
	/// The delegate that removes or minimizes the popup, should be called when a back button is received.
	/// </summary>
	public virtual void OnBackButtonPressed()
	{
		// Ignored during either fade. The work waits until the end of the frame, and the back
		// callback runs before ClosePopup.
		if(mOpened && !mClosed)
		{
			// Done at the end of the frame, because of collider issues.
			Helper.CallAtEndOfFrame(() => {
				if(backbuttonCallback != null)
					backbuttonCallback.Invoke();
				ClosePopup();
			}, this);
		}
	}
	
	public void KeepResourceDisplay()
	{
		mForceResourceDisplay = true;
		// Shows all resources now, and mForceResourceDisplay makes OnDestroy release them again.
		GlobalGameObjects.ResourceDisplay.ShowAllResources(true);
	}
	
	public int GetBackButtonPriority()
	{
		return 5;
	}
	
	public InputHandler GetDefaultInputHandler()
	{
		return defaultInputHandler;
	}
	
	public System.Action GetCancelCallback()
	{
		return mCancelCallback;
	}
}
