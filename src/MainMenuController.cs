/*
 * Runs the main menu: Init builds the overlay, buttons, tweens and gamepad input once, and Start
 * spawns background sheep, grass and clouds, then starts the menu at once or when the save-game
 * manager reports loading finished. Update animates the mascot's blinks and snout and spins the
 * restore spinner. Once loading is done it fades a black overlay out and then reveals the logo and
 * play button. The OpenMainmenu and CloseMainmenu coroutines step input blocking, camera moves,
 * ground, logo and button tweens, music and game state through Menu, Transition and Game.
 * mActiveTweenCount and mButtonPressed are shared gates: the button handlers ignore presses while
 * a counted tween runs or a popup owns the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuController : MonoBehaviour, IBackButtonReceiver {

	public Sprite pauseButtonSprite;
	public Sprite playButtonSprite;
	public Sprite restoreButtonSprite;
	public Sprite fbButtonSprite;
	public Sprite ytButtonSprite;
	public Sprite instaButtonSprite;
	public Sprite twitterButtonSprite;
	public Sprite gpButtonSprite;
	public Sprite spinnerSprite;

	private Material mSaturated;
	private Material mDesaturated;

	/// <summary>
	/// Alpha of the black overlay, recomputed every frame of the intro fade and pushed to the
	/// material by OverlayTransparancy.
	/// </summary>
	private float mAlpha					= 1f;
	/// <summary>
	/// The overlay stays fully black for mOpaqueTime seconds and then fades over mFadeTime, so the
	/// whole intro fade takes 0.75 s of counted time.
	/// </summary>
	private float mOpaqueTime 				= 0.01f;
	private float mFadeTime 				= 0.74f;

	/// <summary>
	/// Target height in world units, combined with mScale in Init to size the play button
	/// independently of its sprite's pixel size.
	/// </summary>
	private float buttonHeight 				= 1.0f;

	private enum PlayButtonAnimations { kAnimateIn = 0, kAnimateOut = 1, kNoAnimation = 2};

	// Quads are wrong colorized. Needs fix but it is not easy. 
	private float mQuadColorMultiplier 		= 193.0f / 255.0f;

	// Blinktimer and count
	private float mBlinkTimer				= 1.0f;
	/// <summary>
	/// Countdown to the next snout toggle; mSmiling holds the current snout state and starts open.
	/// </summary>
	private float mSmileTimer 				= 2.0f;
	private bool mSmiling					= true;
	/// <summary>
	/// Blinks left until the next short gap. When a blink fires with the counter at 0, the next
	/// blink comes after 1.25 s and the counter refills to 5–9.
	/// </summary>
	private int mBlinkCounter				= 1;

	/// <summary>
	/// Invoked at the very end of each transition: true after the menu has opened, false after it
	/// has closed into gameplay.
	/// </summary>
	public delegate void OnCamerashotEnded(bool intoMainmenu);

	/// <summary>
	/// Every ModularInputHandler below this object, gathered once after all buttons exist, so
	/// ActivateButtons can block or unblock them together.
	/// </summary>
	private ModularInputHandler[] mInputHandlers;
	/// <summary>
	/// Gamepad navigation handler added to this object; its default target is the play button's
	/// InputHandler.
	/// </summary>
	private GamepadUIBaseInputHandler mInputHandler;
	private InputHandler mClaimee;
	/// <summary>
	/// Container for the restore button, created only when restore transactions are available and
	/// null otherwise, so the code that touches it checks availability first.
	/// </summary>
	private GameObject restoreButton;

	/// <summary>
	/// The restore button itself; mSpinner is its child and is shown while a restore request is
	/// pending.
	/// </summary>
	private GameObject mBtnRT;
	private GameObject mSpinner;
	private GameObject mPlayButton;
	private GameObject mPauseButton;
	public GameObject Logo;
	public GameObject Sheep;
	public GameObject Ground;
	/// <summary>
	/// Its parent is the social container that holds the settings and social buttons and that
	/// socialTween slides in and out.
	/// </summary>
	[SerializeField] private GameObject ButtonBackground;
	/// <summary>
	/// Full-screen black quad in front of the UI camera, faded out after loading and then
	/// deactivated.
	/// </summary>
	[SerializeField] private GameObject Overlay;

	private Animator mLogoAnimator;

	/// <summary>
	/// Set once the intro fade has finished; Update skips fade work afterwards, and every gated
	/// button handler requires it.
	/// </summary>
	private bool mFaded 					= false;
	private float mFadeTimer 				= 0;
	/// <summary>
	/// Makes ColorizeGround run once more on the first fade frame, which only comes after loading
	/// has finished.
	/// </summary>
	private bool mColorized 				= false;

	//Tweening movements/animations
	private TweenComponent restoreTween;
	/// <summary>
	/// Every tween component is added in Init with destroyOnFinish off so the same component can be
	/// rerun on each open and close.
	/// </summary>
	private TweenComponent socialTween;
	private TweenComponent playTween; 
	private TweenComponent logoTween; 
	private TweenComponent groundTween; 
	/// <summary>
	/// Raised when a counted tween starts and lowered by DecreaseTweenCount after the tween's
	/// duration; any nonzero value makes the button and back handlers return early.
	/// </summary>
	private int mActiveTweenCount;

	/// <summary>
	/// True while the settings or quit popup has the buttons hidden; cleared by CloseSettingsMenu,
	/// UnhideButtons and OpenMainMenu.
	/// </summary>
	private bool mButtonPressed;

	private float percentGroundTime;
	/// <summary>
	/// Offset the ground container moves to when the menu closes and starts from when it opens, set
	/// by CalculateForegroundPosition.
	/// </summary>
	private Vector3 groundPosition;

	//Position
	private Vector3 mScale;
	/// <summary>
	/// Full play button scale computed in Init; the play tween grows the button from zero to this
	/// value and shrinks it back.
	/// </summary>
	private Vector3 mButtonScale;

	public Camera bannerCamera;
	/// <summary>
	/// Handle of the pending logo sound coroutine, null when none is pending, so CloseMainmenu can
	/// cancel it.
	/// </summary>
	private IEnumerator mLogoSoundUpdate;

	/// <summary>
	/// GroundSprites are tinted with the floor color, and GroundQuads get a darker vertex color in
	/// ColorizeGround.
	/// </summary>
	[SerializeField] private SpriteRenderer[] GroundSprites;
	[SerializeField] private GameObject[] GroundQuads;
	/// <summary>
	/// Each entry is enabled only when its name contains the current environment's keyword.
	/// </summary>
	public GameObject[] DecoObjects;
	private Color mFloorColor;

	private bool mIsPaused;
	private bool mInitialized;
	private Animator SheepAnimator;

	[Header("Background Objects")]
	public ObjectBounds bounds;
	public GameObject menuSheepPrefab;
	public GameObject menuGrassPrefab;
	public GameObject menuCloudPrefab;
	public int menuSheepAmount = 1;
	public int menuGrassAmount = 1;
	public int menuCloudAmount = 1;
	/// <summary>
	/// Every spawned background object; activated when the menu opens and deactivated when it
	/// closes into gameplay.
	/// </summary>
	private List<IMenuBackgroundObject> mBackgroundObjects = new List<IMenuBackgroundObject>();

	public OnCamerashotEnded onCamerashotEnded;
	/// <summary>
	/// Cached in Start; when false, loading counts as already finished everywhere in this class.
	/// </summary>
	private bool mSaveGameManagerAvailable;

	/// <summary>
	/// One-time setup, run from Start unless mInitialized is already set. Order matters: the play
	/// button must exist before PositionMenuElements places it, and the input handlers are gathered
	/// only after every button has been created, so all of them are found.
	/// </summary>
	private void Init() {
		// Anchors this object at the world point of the bottom-left screen corner, so the
		// children's local positions count from that corner.
		transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);

		mScale =  Vector3.one * 0.35f;

		SheepAnimator = Sheep.GetComponent<Animator>();
		
		// Colorize Overlay to black and set correct size
		Overlay.transform.position = new Vector3(GlobalGameObjects.UICamera.transform.position.x, GlobalGameObjects.UICamera.transform.position.y, -5.0f);
		Overlay.GetComponent<Renderer>().material.color = new Color(0.0f,0.0f,0.0f,1.0f);
		// Sizes the overlay to the whole orthographic view: height 2 × orthographicSize and width
		// that times the aspect, e.g. a size of 5 on a 1920×1080 screen gives 17.78 × 10.
		Overlay.transform.localScale = new Vector3(GlobalGameObjects.UICamera.orthographicSize * 2.0f * Screen.width / Screen.height, GlobalGameObjects.UICamera.orthographicSize * 2.0f, 1.0f);
		
		// Colorize
		ColorizeGround();
		ColorizeButtonBar();

		// Hide UI-Elements
		DisableHud();
		
		// Resize to correct transform
		GlobalGameObjects.CameraController.transform.GetComponent<ScreenSizeController>().CheckForResize(true);

		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Menu);

		//Activate all necessary buttons for the menu
		mPlayButton = BasicButton.CreateButton("PlayButton", playButtonSprite, new ButtonInputHandler.InputEndDelegate(OnPlayButtonPressed), this.transform, 10000f, true);
		// Dividing by the sprite's current rendered height makes the button 1.3 × 0.35 ×
		// buttonHeight = 0.455 units tall; e.g. a bounds height of 2 gives a scale of 0.2275 per
		// axis.
		mButtonScale = 1.3f * mScale * buttonHeight / mPlayButton.GetComponent<Renderer>().bounds.size.y;
		mPlayButton.transform.localScale = mButtonScale;
		mPlayButton.transform.localPosition = new Vector3(Logo.transform.position.x, Logo.transform.position.y, -1.0f);
		mPlayButton.GetComponent<ButtonInputHandler>().SetDefaultScale(mButtonScale);
		// The default scale is stored before the button is shrunk to zero, so it starts hidden and
		// the open tween grows it back to mButtonScale.
		mPlayButton.transform.localScale = Vector3.zero;

		Transform socialContainer = ButtonBackground.transform.parent;
		mPauseButton = BasicButton.CreateButton("SettingsButton", pauseButtonSprite, new ButtonInputHandler.InputEndDelegate(OnSettingsButtonPressed), socialContainer, 10000f, true);
		mPauseButton.transform.localScale = Vector3.one * 0.2f;
		// The settings and social buttons are stacked in one column at x 0.23 of the social
		// container, from y 1.78 down to 0.225.
		mPauseButton.transform.localPosition = new Vector3(0.23f, 1.78f, 0.9f);

		GameObject fbButton = BasicButton.CreateButton("FacebookButton", fbButtonSprite, new ButtonInputHandler.InputEndDelegate(OnFacebookButtonPressed), socialContainer, 10000f, true);
		fbButton.transform.localScale = Vector3.one * 0.2f;
		fbButton.transform.localPosition = new Vector3(0.23f, 1.2f, 0.9f);

		GameObject ytButton = BasicButton.CreateButton("YoutubeButton", ytButtonSprite, new ButtonInputHandler.InputEndDelegate(OnYoutubeButtonPressed), socialContainer, 10000f, true);
		ytButton.transform.localScale = Vector3.one * 0.2f;
		ytButton.transform.localPosition = new Vector3(0.23f, 0.875f, 0.9f);

		GameObject lbButton = BasicButton.CreateButton("TwitterButton", twitterButtonSprite, new ButtonInputHandler.InputEndDelegate(OnTwitterButtonPressed), socialContainer, 10000f, true);
		lbButton.transform.localScale = Vector3.one * 0.2f;
		lbButton.transform.localPosition = new Vector3(0.23f, 0.55f, 0.9f);

		GameObject insButton = BasicButton.CreateButton("InstagramButton", instaButtonSprite, new ButtonInputHandler.InputEndDelegate(OnInstagramButtonPressed), socialContainer, 10000f, true);
		insButton.transform.localScale = Vector3.one * 0.2f;
		insButton.transform.localPosition = new Vector3(0.23f, 0.225f, 0.9f);


		// The restore button and its materials, spinner and tween exist only when restore
		// transactions are available.
		if(GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable()) {
			restoreButton = new GameObject("RestoreButtonContainer");
			restoreButton.transform.parent = this.transform;
			restoreButton.transform.localPosition = Vector3.zero;

			mBtnRT = BasicButton.CreateButton("RestoreTransactionsButton", restoreButtonSprite, new ButtonInputHandler.InputEndDelegate(OnRestoreTransactionsPressed), restoreButton.transform, 10000f, true);
			mBtnRT.transform.localScale = Vector3.one * 0.2f;
			// X is the full view width minus 0.23, mirroring the social column's inset on the
			// right edge at the same bottom height.
			mBtnRT.transform.localPosition = new Vector3(GlobalGameObjects.UICamera.orthographicSize * 2.0f * Screen.width / Screen.height - 0.23f, 0.225f, 0.9f);

			// Two copies of the popup button material are made; the one with _Saturation 0 is
			// swapped in by EnableSpinner while a restore is pending.
			mSaturated = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
			mDesaturated = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
			mDesaturated.SetFloat("_Saturation", 0.0f);

			// The spinner sits just in front of the restore button (z −0.3) and starts inactive.
			mSpinner = CreateSpinner();
			mSpinner.transform.parent = mBtnRT.transform;
			mSpinner.transform.localPosition = new Vector3(0, 0, -0.3f);
			mSpinner.transform.localScale = Vector3.one;
		}

		// Calculate body element positions
		PositionMenuElements();

		// Initialize tween components
		socialTween 		= ButtonBackground.transform.parent.gameObject.AddComponent<TweenComponent>();
		socialTween.destroyOnFinish = false;
		// restoreTween stays null without the restore button, and SocialButtons checks for that.
		if(GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable()) {
			restoreTween 	= restoreButton.AddComponent<TweenComponent>();
			restoreTween.destroyOnFinish = false;
		}
		playTween 			= mPlayButton.AddComponent<TweenComponent>();
		playTween.destroyOnFinish = false;
		logoTween 			= Logo.AddComponent<TweenComponent>();
		logoTween.destroyOnFinish = false;
		groundTween			= Ground.transform.parent.gameObject.AddComponent<TweenComponent>();
		groundTween.destroyOnFinish = false;

		mInputHandler 		= gameObject.AddComponent<GamepadUIBaseInputHandler>();
		// Gamepad focus starts on the play button.
		mInputHandler.defaultInputHandler = playTween.GetComponent<InputHandler> ();
		mInputHandler.Activate ();
		mInputHandlers 		= gameObject.GetComponentsInChildren<ModularInputHandler>();

		mLogoAnimator = Logo.GetComponent<Animator>();

		// The logo stays hidden until Update finishes the fade or HideButtons shows it.
		Logo.SetActive(false);
		
		// Initialization complete
		mFaded = false;

		mInitialized = true;

		// Messages stay paused while the menu is shown; CloseMainmenu unpauses them.
		GlobalGameObjects.MessageSystem.Pause();

		// This has to be called after the input manager is done setting up
		//  or our handle has and all the input system events would be "stuck"
		GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
		// All input stays blocked until the play button's open animation ends or the analytics
		// consent popup is shown.
		GlobalGameObjects.InputMaster.BlockAllInputs(true);

		//No time scale is needed in the main menu
		TimeScaleHandler.RequestStop();
	}

	// Use this for initialization
	private void Start () {
		if(!mInitialized) {
			Init();
		}

		// Spawn background objects
		SpawnBackgroundObjects();

		// With a save manager, StartGame waits for its OnFinishedLoading event; without one it
		// runs at once.
		mSaveGameManagerAvailable = GlobalGameObjects.SaveGameManager != null;
		if(mSaveGameManagerAvailable)
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += StartGame;
		else
			StartGame();
	}

	/// <summary>
	/// On a first start with a save manager and analytics available, shows the consent popup and
	/// hides the menu buttons behind it. Otherwise it schedules the logo sound, 0.85 s ahead
	/// without a save manager and 0.6 s with one.
	/// </summary>
	private void StartGame() {
		GlobalGameObjects.AmbientMusicController.FadeMusic(AmbientMusicController.SoundState.kMenu);

		if (Config.IsFirstStart && mSaveGameManagerAvailable && GoogleAnalyticsHandler.IsAnalyticsAvailable()) {
			ShowAnalyticsPopup();
			// A nonzero delay takes the InvokedHideButtons path, which puts the logo into its
			// sunscale pose under the popup.
			HideButtons(true, false, 0.1f);
		}
		else {
			float logoSoundDelay = mSaveGameManagerAvailable ? 0.6f : 0.85f;
			PlayLogoSound(logoSoundDelay);
		}
	}
	/// <summary>
	/// Every object is parented to a new root at the origin and recorded in mBackgroundObjects.
	/// Each one is created and activated only after all of them have spawned.
	/// </summary>
	private void SpawnBackgroundObjects() {
		
		GameObject menuBackground = new GameObject("MainMenuBackground");
		menuBackground.transform.position = Vector3.zero;

		// Spawn SHEEP
		for(int i = 0; i < menuSheepAmount; ++i) {
			// Uniform random x and z inside bounds, with y snapped to the ground height at that
			// spot.
			Vector3 spawnPoint = new Vector3(bounds.minX + (bounds.maxX - bounds.minX) * Random.value, 0.0f, bounds.minZ + (bounds.maxZ - bounds.minZ) * Random.value);
			spawnPoint.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(spawnPoint);

			GameObject menuSheepObject = Instantiate(menuSheepPrefab, spawnPoint, Quaternion.identity) as GameObject;
			menuSheepObject.transform.parent = menuBackground.transform;
			mBackgroundObjects.Add(menuSheepObject.GetComponent<MainMenuSheep>());
		}
		for(int i = 0; i < menuGrassAmount; ++i) {
			// Grass x is limited to the band from 33% to 99% of the bounds width; e.g. minX 0 and
			// maxX 30 give x from 9.9 to 29.7.
			Vector3 spawnPoint = new Vector3(bounds.minX + (bounds.maxX - bounds.minX) * (0.33f + Random.value * 0.66f), 0.0f, bounds.minZ + (bounds.maxZ - bounds.minZ) * Random.value);
			spawnPoint.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(spawnPoint);
			
			GameObject backgroundGrass = Instantiate(menuGrassPrefab, spawnPoint, Quaternion.identity) as GameObject;
			backgroundGrass.transform.parent = menuBackground.transform;
			mBackgroundObjects.Add(backgroundGrass.GetComponent<MainMenuGrass>());
		}
		for(int i = 0; i < menuCloudAmount; ++i) {
			float extraSpace = 10.0f;
			// The first 60% of the clouds (index below amount × 0.6) float 0–3 units above the
			// cloud layer and the rest 3–6; with 5 clouds, indices 0–2 are low and 3–4 high.
			float minCloudHeight = i < menuCloudAmount * 0.6f ? 0.0f : 3.0f;
			float maxCloudHeight = i < menuCloudAmount * 0.6f ? 3.0f : 6.0f;
			// The width is widened by 5 units on each side and split into three slots, and i % 3
			// cycles the clouds through the slots; e.g. bounds −10..20 give slots 13.33 wide, and
			// cloud 4 lands at x −1.67..11.67.
			float spacePerCloud = (bounds.maxX - bounds.minX + extraSpace)/3.0f;
			
			int spaceCounter = i % 3;
			Vector3 spawnPoint = new Vector3(bounds.minX - extraSpace * 0.5f + spaceCounter * spacePerCloud + spacePerCloud * Random.value, 0.0f, bounds.minZ + (bounds.maxZ - bounds.minZ) * Random.value);
			spawnPoint.y = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(spawnPoint.z) + Random.Range(minCloudHeight, maxCloudHeight);
			
			GameObject menuCloud = Instantiate(menuCloudPrefab, spawnPoint, Quaternion.identity) as GameObject;
			menuCloud.transform.parent = menuBackground.transform;
			mBackgroundObjects.Add(menuCloud.GetComponent<MainMenuCloud>());
		}
		for(int i = 0; i < mBackgroundObjects.Count; ++i) {
			mBackgroundObjects[i].CreatedBackgroundObject();
			mBackgroundObjects[i].ActivateBackgroundObject();
		}
	}
	
	/// <summary>
	/// Does nothing until Init has run. After that it drives the mascot animations and the spinner
	/// every frame, and the overlay fade only until mFaded is set.
	/// </summary>
	private void Update () {
		if(!mInitialized) {
			return;

		}
		// Updating Sheepfunc
		mBlinkTimer 	-= RealTimesystem.RealDeltaTime;
		mSmileTimer		-= RealTimesystem.RealDeltaTime;

		// Blinks play on animator layer 2. Most gaps are 2–4 s, and after each run of 4–8 blinks
		// one gap is only 1.25 s, which gives a quick double blink.
		if(mBlinkTimer <= 0) {
			SheepAnimator.Play("main_blinking", 2);
			if(mBlinkCounter == 0) {
				mBlinkTimer = 1.25f;
				mBlinkCounter = Random.Range(5, 10);
			} else {
				mBlinkTimer = Random.Range(2.0f,4.0f);
			}
			--mBlinkCounter;
		}
		// The snout alternates on animator layer 1, staying closed 3–5 s and open 5–8 s.
		if(mSmileTimer <= 0) {
			if(mSmiling) {
				mSmiling = false;
				SheepAnimator.Play("main_close_snout", 1);
				mSmileTimer = Random.Range(3.0f, 5.0f);
			} else {
				mSmiling = true;
				SheepAnimator.Play("main_open_snout", 1);
				mSmileTimer = Random.Range(5.0f, 8.0f);
			}
		}

		// Rotating spinner around z axis
		if(GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() && (mSpinner != null) && (mSpinner.activeSelf)) {
			// −180 degrees per second of counted time, i.e. half a turn per second in the negative
			// direction around the view axis.
			float quaterRounds = -360.0f * 0.5f * RealTimesystem.RealDeltaTime;
			mSpinner.transform.Rotate(Vector3.forward, quaterRounds);
		}

		// The overlay stays black, and the menu unrevealed, until save loading reports finished.
		bool finishedLoading = mSaveGameManagerAvailable ? GlobalGameObjects.SaveGameManager.FinishedLoading() : true;
		if(mFaded || !finishedLoading) {
			return;
		}

		// Calculate alpha value for overlay
		if(mFadeTime + mOpaqueTime - mFadeTimer > 0.0f) {
			// Alpha = (0.75 − mFadeTimer) / 0.74, clamped: it stays 1 for the first 0.01 s, is
			// about 0.49 at 0.385 s and reaches 0 at 0.75 s.
			mAlpha = Mathf.Clamp((mFadeTime + mOpaqueTime - mFadeTimer) / mFadeTime, 0.0f, 1.0f);
			OverlayTransparancy();

			if(!mColorized) {
				ColorizeGround();
				mColorized = true;
			}

			// Frames of 0.25 s or longer don't advance the timer, so a loading hitch cannot skip
			// most of the fade.
			if(RealTimesystem.RealDeltaTime < 0.25f) {
				mFadeTimer += RealTimesystem.RealDeltaTime;
			}
		} else {
			// Set alpha of Overlay to zero and deactivate it
			mAlpha = 0.0f;
			OverlayTransparancy();
			Overlay.SetActive(false);

			//Play animation of the button and wait till it ends
			if(!Config.IsFirstStart || !mSaveGameManagerAvailable || !GoogleAnalyticsHandler.IsAnalyticsAvailable()) {
				// Waits 0.5 s, then grows the play button over 0.5 s; input is unblocked when the
				// grow ends.
				StartCoroutine(StartPlayButtonAnimation(true, 0.5f, 0.5f));
				Logo.SetActive(true);
			}

			mFaded = true;
		}
	}
	
	/// <summary>
	/// A bare sprite object on the UI layer, returned inactive; the caller parents and positions
	/// it.
	/// </summary>
	protected GameObject CreateSpinner() {
		GameObject spinner = new GameObject("Spinner");
		spinner.layer = LayerMask.NameToLayer("UI");
		
		SpriteRenderer spriteRenderer = spinner.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = spinnerSprite;
		
		spinner.SetActive(false);

		return spinner;
	}
	/// <summary>
	/// While a restore is pending, the restore button's collider is off, so it can't be pressed
	/// again, and it shows desaturated; passing false reverses both.
	/// </summary>
	public void EnableSpinner(bool enable) {
		if(GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() && mSpinner != null) {
			mSpinner.SetActive(enable);
			mBtnRT.GetComponent<BoxCollider>().enabled = !enable;
			mBtnRT.GetComponent<SpriteRenderer>().material = enable ? mDesaturated : mSaturated;
		}
	}

	/// <summary>
	/// Opening activates the button and enables its collider before growing it, then unblocks all
	/// input once the grow ends. Closing deactivates it only after the shrink has finished, so the
	/// shrink stays visible.
	/// </summary>
	private IEnumerator StartPlayButtonAnimation(bool open, float time, float delay = 0) {
		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));

		if(open) {
			mPlayButton.SetActive(open);
			mPlayButton.GetComponent<BoxCollider>().enabled = true;
			PlayButtonAnimation(open, time);
			yield return StartCoroutine(Helper.WaitForRealSeconds(time));
			GlobalGameObjects.InputMaster.BlockAllInputs(false);
		} else {
			PlayButtonAnimation(open, time);
			yield return StartCoroutine(Helper.WaitForRealSeconds(time));
			mPlayButton.SetActive(open);
		}
	}
	/// <summary>
	/// The tween is counted even when playTween isn't active and enabled and no tween runs. Opening
	/// uses an elastic grow from zero, closing a linear shrink.
	/// </summary>
	private void PlayButtonAnimation(bool open, float time) {
		++mActiveTweenCount;
		StartCoroutine("DecreaseTweenCount", time);

		if(playTween.isActiveAndEnabled) {
			if(open) {
				StartCoroutine(playTween.Run(new TweenValueScale(playTween.gameObject.transform, Vector3.zero, mButtonScale, time, Tween.TweenType.kTweenElasticOut)));
			} else {
				StartCoroutine(playTween.Run(new TweenValueScale(playTween.gameObject.transform, mButtonScale, Vector3.zero, time, Tween.TweenType.kTweenLinear)));
			}
		}
	}
	/// <summary>
	/// Lowers the active tween count after the given number of real seconds, pairing with each
	/// increment made when a tween starts.
	/// </summary>
	private IEnumerator DecreaseTweenCount(float invoke) {
		yield return StartCoroutine(Helper.WaitForRealSeconds(invoke));
		mActiveTweenCount--;
	}

	/// <summary>
	/// Clears mButtonPressed so the buttons respond again once the open sequence has unblocked
	/// them.
	/// </summary>
	public void OpenMainMenu() {

		GoogleAnalyticsHandler.LogView("MAIN_MENU_SCREEN");

		mButtonPressed = false;
		StartCoroutine(OpenMainmenu());
	}
	/// <summary>
	/// The close timeline: input blocked and state set to Transition, then at 0.15 s the play
	/// button shrinks and the social buttons slide out. At 0.35 s the logo rises, at 0.45 s the
	/// camera and ground move, and at 2.2 s gameplay state, HUD and input return. WaitForSeconds
	/// follows Unity's scaled time, so these waits depend on TimeScaleHandler.RequestStart having
	/// restarted time.
	/// </summary>
	public IEnumerator CloseMainmenu() {
		// Show main menu items
		GlobalGameObjects.InputMaster.BlockAllInputs(true);

		mInputHandler.enabled = false;
		// Removing the receiver keeps the back button from opening the quit popup during gameplay.
		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
		ActivateButtons(false);

		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Transition);

		// Computed before the ground tween below reads groundPosition as its target.
		CalculateForegroundPosition();

		TimeScaleHandler.RequestStart();

		yield return new WaitForSeconds(0.15f);

		// Move Logo and Buttons outside of field of view and activate tween components
		StartCoroutine(StartPlayButtonAnimation(false, 0.25f));
		SocialButtons(0.4f, false);
		yield return new WaitForSeconds(0.2f);
		mLogoAnimator.Play("main_logo_sunscale");
		LogoAnimation(0.5f, false);

		// A still-pending logo sound is cancelled, and its sounds stopped, so they don't play into
		// gameplay.
		if(mLogoSoundUpdate != null) {
			StopCoroutine(mLogoSoundUpdate);
			mLogoSoundUpdate = null;
			DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("LogoPopup");
			DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("SheepPullTailDefault");
			DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("Popup");
		}

		GlobalGameObjects.AmbientMusicController.FadeMusic(AmbientMusicController.SoundState.kGame);
		yield return new WaitForSeconds(0.1f);

		// Move camera into game position, lower the ground and activate elements
		GlobalGameObjects.CameraController.MoveCamera(1.75f, false);

		// Move ground
		GroundAnimation(1.5f, false);
		yield return new WaitForSeconds(1.75f);

		// Deactivate Spinner
		EnableSpinner(false);

		// Reshow AdMob Banner
		GlobalGameObjects.CameraController.HideAdBanner(false);

		// Deactivate background objects
		for(int i = 0; i < mBackgroundObjects.Count; ++i) {
			mBackgroundObjects[i].DeactivateBackgroundObject();
		}
		
		// Shows the cursor of every active gamepad for gameplay.
		List<GamePad> gamepads = GamePadController.GetActiveGamePads();
		foreach (GamePad gamepad in gamepads) {
			gamepad.GetCursorInputHandler().SetIsVisible(true, true);
		}

		// Ends in a fixed order: game state, messages, HUD, input and finally the callback with
		// false.
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game);
		GlobalGameObjects.MessageSystem.Unpause();
		EnableHud();
		GlobalGameObjects.InputMaster.BlockAllInputs(false);

		if(onCamerashotEnded != null)
			onCamerashotEnded(false);
		
	}

	/// <summary>
	/// The open timeline: at 0.15 s the camera and ground move back, at 1.65 s the social buttons
	/// slide in, and at 1.85 s the logo appears and approaches. At 2.45 s the play button grows,
	/// and at 2.95 s gamepad input, button input and Menu state return.
	/// </summary>
	private IEnumerator OpenMainmenu() {
			GlobalGameObjects.InputMaster.BlockAllInputs(true);

			GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);

			// Activate background objects
			for(int i = 0; i < mBackgroundObjects.Count; ++i) {
				mBackgroundObjects[i].ActivateBackgroundObject();
			}
			
			ColorizeGround();
			// The camera's game position is updated first, because CalculateForegroundPosition
			// reads it to set the ground tween's start point.
			GlobalGameObjects.CameraController.UpdateGamePosition();
			CalculateForegroundPosition();
			
			DisableHud();

			GlobalGameObjects.MessageSystem.Pause();
			GlobalGameObjects.StateHandler.SetState(StateHandler.State.Transition);
			yield return new WaitForSeconds(0.15f);

			// Hide AdMob banner
			GlobalGameObjects.CameraController.HideAdBanner(true);

			// Move camera into main menu position
			GlobalGameObjects.CameraController.MoveCamera(1.75f, true);
			// Moves the ground from groundPosition back to its zero offset, taking as long as the
			// camera move.
			GroundAnimation(1.75f, true);

			GlobalGameObjects.AmbientMusicController.FadeMusic(AmbientMusicController.SoundState.kMenu);

			yield return new WaitForSeconds(1.5f);
			SocialButtons(0.4f, true);
			yield return new WaitForSeconds(0.2f);

			// Show sun and play approach animation of the logo
			Logo.SetActive(true);
			mLogoAnimator.Play("main_logo_approach");

			yield return new WaitForSeconds(0.1f);
			LogoAnimation(0.0f, true);
			yield return new WaitForSeconds(0.5f);

			StartCoroutine(StartPlayButtonAnimation(true, 0.5f));
			yield return new WaitForSeconds(0.5f);

			mInputHandler.enabled = true;
			mInputHandler.Activate();
			// The play button's own input handler is unblocked separately from the gamepad
			// handler.
			mPlayButton.GetComponent<ModularInputHandler>().BlockInput(false);
			
			// Time is stopped only after the WaitForSeconds calls above, which need scaled time to
			// run.
			TimeScaleHandler.RequestStop();
			
			ActivateButtons(true);

			GlobalGameObjects.StateHandler.SetState(StateHandler.State.Menu);
			GlobalGameObjects.InputMaster.BlockAllInputs(false);

			if(onCamerashotEnded != null)
				onCamerashotEnded(true);
	}

	/// <summary>
	/// Returns early when a settings popup is already open, so only one can exist. Outside the main
	/// menu, closing the popup re-enables the pause button. In the main menu, the buttons are
	/// hidden at once, or only blocked when reopened is true.
	/// </summary>
	public void OpenSettingsMenu(bool isMainmenu = true, bool reopened = false) {
		if(PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupSettingsParameters) {
			return;
		}

		PopupQueue.PopupSettingsParameters para = new PopupQueue.PopupSettingsParameters();
		
		para.Headline 						= galrerel.Language.Get("T_SETTINGS_TITLE");
		para.Target 						= mPauseButton;
		para.ShouldPause 					= true;
		para.AddBackgroundPlane 			= true;
		para.isMainmenu						= isMainmenu;
		para.ResourceDisplayVisibility 		= PopupQueue.Visibility.kHide;
		para.XpBarVisibility 				= PopupQueue.Visibility.kHide;
		para.ShopVisibility 				= PopupQueue.Visibility.kHide;

		if(!isMainmenu) {
			para.CallbackClose += 
				delegate{
					GlobalGameObjects.PauseButtonController.EnablePauseButton();
				};
		}

		PopupQueue.CreatePopup<PopupSettings>(para);

		if(isMainmenu) {
			HideButtons(true, reopened);
			mButtonPressed = true;
		}
	}
	/// <summary>
	/// Brings the menu back after 0.1 s through the delayed InvokedHideButtons path and lets the
	/// buttons respond again.
	/// </summary>
	public void CloseSettingsMenu() {
		HideButtons(false, false, 0.1f);
		mButtonPressed = false;
	}

	/*	Toggle button interaction	*/
	public InputHandler GetDefaultHandler() {
		return mInputHandler;
	}
	/// <summary>
	/// Blocks or unblocks input on every handler gathered in Init.
	/// </summary>
	public void ActivateButtons(bool active) {
		foreach(ModularInputHandler inputHandler in mInputHandlers) {
			inputHandler.BlockInput(!active);
		}
	}
	/// <summary>
	/// With invoke 0, plays fast animations (0.1 s button, 0.2 s social) unless reopened is true,
	/// then blocks input on every menu button. Any other invoke value defers to InvokedHideButtons,
	/// which uses slower timings and leaves button input enabled only when showing.
	/// </summary>
	public void HideButtons(bool hide = false, bool reopened = false, float invoke = 0.0f) {
		if(invoke == 0.0f) {
			if(!reopened) {
				StartCoroutine(StartPlayButtonAnimation(!hide, 0.1f));
				SocialButtons(0.2f, !hide);
				if(!hide) {
					mLogoAnimator.Play("main_logo_approach");
					LogoAnimation(0f, true);
				} else {
					Logo.SetActive(true);
					mLogoAnimator.Play("main_logo_sunscale");
					LogoAnimation(0.25f, false);
				}
			}

			ActivateButtons(false);
		} else {
			StartCoroutine(InvokedHideButtons(invoke, hide));
		}
	}
	/// <summary>
	/// When hiding, the logo waits 0.15 s before rising, and on a first start it jumps up at once
	/// instead of over 0.25 s.
	/// </summary>
	private IEnumerator InvokedHideButtons(float delay, bool hide = false) {
		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));

		StartCoroutine(StartPlayButtonAnimation(!hide, 0.5f));
		SocialButtons(0.3f, !hide);
		if(hide) {
			yield return StartCoroutine(Helper.WaitForRealSeconds(0.15f));
			Logo.SetActive(true);
			mLogoAnimator.Play("main_logo_sunscale");
			LogoAnimation(Config.IsFirstStart ? 0.0f : 0.25f, false);
		} else {
			mLogoAnimator.Play("main_logo_approach");
			LogoAnimation(0.0f, true);
		}

		ActivateButtons(!hide);
	}

	/// <summary>
	/// Also true during Transition, so the menu counts as closed while it animates.
	/// </summary>
	public bool IsClosed() {
		if(GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Menu) {
			return true;
		}
		return false;
	}

	public void DisableHud() {
		GlobalGameObjects.FlockSizeDisplay.DisableFlocksizeDisplay();
		GlobalGameObjects.ShopHud.MoveShopIntoScreen(false);
		GlobalGameObjects.PauseButtonController.DisablePauseButton();
		GlobalGameObjects.ScreenshotDisplay.DisableButton();
		GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(true);
	}
	public void EnableHud() {
		GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
		GlobalGameObjects.PauseButtonController.EnablePauseButton();
		GlobalGameObjects.ScreenshotDisplay.EnableButton();
		GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(false);
		GlobalGameObjects.ResourceDisplay.ShowAllResources(false);
		GlobalGameObjects.FlockSizeDisplay.EnableFlocksizeDisplay();
	}

	/// <summary>
	/// The cancel callback of the quit popup: reveals the menu after 0.5 s and clears the popup
	/// gate.
	/// </summary>
	public void UnhideButtons() {
		HideButtons(false, false, 0.5f);
		mButtonPressed = false;
	}
	
	public int GetBackButtonPriority() {
		return 0;
	}
	/// <summary>
	/// Draws the spawn bounds as a box 5 units tall, standing on y 0.
	/// </summary>
	private void OnDrawGizmosSelected() {
		
		Vector3 center = new Vector3((bounds.minX + bounds.maxX) * 0.5f, 2.5f, (bounds.minZ + bounds.maxZ) * 0.5f);
		Vector3 size = new Vector3(bounds.maxX - bounds.minX, 5.0f, bounds.maxZ - bounds.minZ);
		
		Gizmos.DrawWireCube(center, size);
	}

	/*	Animation	*/
	private void ColorizeGround() {
		mFloorColor = GlobalGameObjects.EnvironmentsManager.GetCurrentEnvironmentData().menuGroundColor;

		//Enable Objects that match the current environment
		string env = string.Empty;
		switch(GlobalGameObjects.EnvironmentsManager.CurrentEnvironment) {
		case Environments.kFarm:
			env = "farm";
			break;
		case Environments.kWildWest:
			env = "western";
			break;
		case Environments.kPirate:
			env = "pirate";
			break;
		}

		for(int i = 0; i < DecoObjects.Length;++i) {
			DecoObjects[i].SetActive(DecoObjects[i].name.Contains(env) ? true : false);
		}

		//Let's spray the terrain in the right color of the skydome!
		foreach(SpriteRenderer sr in GroundSprites) {
			sr.color = mFloorColor;
		}
		
		// The quads get the floor color darkened per channel by 193/255 ≈ 0.757, with alpha 1;
		// e.g. a red of 1.0 becomes about 0.757. The array holds one color per vertex of a
		// four-vertex quad.
		Color mQuadColor = new Color(mFloorColor.r * mQuadColorMultiplier, mFloorColor.g * mQuadColorMultiplier, mFloorColor.b * mQuadColorMultiplier);
		Color[] c = new Color[] { mQuadColor, mQuadColor, mQuadColor, mQuadColor};
		foreach(GameObject quad in GroundQuads) {
			quad.GetComponent<MeshFilter>().mesh.colors = c;
		}
	}
	/// <summary>
	/// Makes the button bar white at 30% opacity.
	/// </summary>
	private void ColorizeButtonBar() {
		ButtonBackground.GetComponent<Renderer>().material.color = new Color(1.0f,1.0f,1.0f,0.3f);
	}
	private void OverlayTransparancy() {
		// Transparency of overlay while and fading to the beginning cameraposition
		Overlay.GetComponent<Renderer>().material.color = new Color(0.0f,0.0f,0.0f,mAlpha);
	}
	/// <summary>
	/// Opening moves the ground container from groundPosition back to zero, and closing does the
	/// reverse; both are counted as active tweens.
	/// </summary>
	private void GroundAnimation(float time, bool open) {
		++mActiveTweenCount;
		StartCoroutine("DecreaseTweenCount", time);
		
		if(open) {
			StartCoroutine(groundTween.Run(new TweenValueMove(groundTween.gameObject.transform, groundPosition, Vector3.zero, time, Tween.TweenType.kTweenSineInOut))); 
		} else {
			StartCoroutine(groundTween.Run(new TweenValueMove(groundTween.gameObject.transform, Vector3.zero, groundPosition, time, Tween.TweenType.kTweenSineInOut)));
		}
	}
	/// <summary>
	/// The social container slides from x −0.5 to its rest position, and the restore container from
	/// y −0.5. The elastic-out ease is used for entering and elastic-in for leaving.
	/// </summary>
	private void SocialButtons(float time, bool open) {
		++mActiveTweenCount;
		StartCoroutine("DecreaseTweenCount", time);
		
		if(open) {
			StartCoroutine(socialTween.Run(new TweenValueMove(socialTween.gameObject.transform, new Vector3(-0.5f,0,0), Vector3.zero, time, Tween.TweenType.kTweenElasticOut)));
			if(GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() && restoreTween != null) {
				StartCoroutine(restoreTween.Run(new TweenValueMove(restoreTween.gameObject.transform, new Vector3(0,-0.5f,0), Vector3.zero, time, Tween.TweenType.kTweenElasticOut)));
			}
		} else {
			StartCoroutine(socialTween.Run(new TweenValueMove(socialTween.gameObject.transform, Vector3.zero, new Vector3(-0.5f,0,0), time, Tween.TweenType.kTweenElasticIn)));
			if(GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() && restoreTween != null) {
				StartCoroutine(restoreTween.Run(new TweenValueMove(restoreTween.gameObject.transform, Vector3.zero, new Vector3(0,-0.5f,0), time, Tween.TweenType.kTweenElasticIn)));
			}
		}
	}
	/// <summary>
	/// Opening also starts the logo sound without delay and drops the logo from 1.25 units above
	/// its rest position. Callers pass a time of 0 to place it instantly.
	/// </summary>
	private void LogoAnimation(float time, bool open) {
		++mActiveTweenCount;
		StartCoroutine("DecreaseTweenCount", time);
		
		if(open) {
			PlayLogoSound(0f);
			StartCoroutine(logoTween.Run(new TweenValueMove(logoTween.gameObject.transform, new Vector3(0, 1.25f, 0), Vector3.zero, time, Tween.TweenType.kTweenSineIn)));
		} else {
			StartCoroutine(logoTween.Run(new TweenValueMove(logoTween.gameObject.transform, Vector3.zero, new Vector3(0,1.25f,0), time, Tween.TweenType.kTweenSineOut)));
		}
	}

	/// <summary>
	/// Keeps the enumerator so CloseMainmenu can stop it; a second call overwrites the handle of an
	/// earlier pending sound.
	/// </summary>
	private void PlayLogoSound(float delay) {
		mLogoSoundUpdate = LogoSoundUpdate(delay);
		StartCoroutine(mLogoSoundUpdate);
	}
	private IEnumerator LogoSoundUpdate(float delay) {

		// Waits one frame before the real-time delay starts.
		yield return null;

		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));
		
		DarkTonic.MasterAudio.MasterAudio.PlaySound("LogoPopup");

		// Clears the handle, so CloseMainmenu only stops sounds while one is still pending.
		mLogoSoundUpdate = null;
	}

	/*	Positioning of GameObjects	*/
	private void CalculateForegroundPosition() {
		Vector3 cameraPos = GlobalGameObjects.CameraController.GetGamePosition();

		// Vectors are defined by the camera rotation
		Vector3 worldMinCamPos = new Vector3(-3.0f, 5.23f, -12.43f);
		Vector3 worldMaxCamPos = new Vector3(18.0f, 2.9f, -7.55f);

		Vector3 offset = new Vector2(-10, -15);
		Vector2 offsetHorizontalClamp = new Vector3(-0.25f, 0.6f);

		float percHor = (cameraPos.x - worldMinCamPos.x) / (worldMaxCamPos.x - worldMinCamPos.x);
		float percVer = (cameraPos.y - worldMinCamPos.y) / (worldMaxCamPos.y - worldMinCamPos.y);

		groundPosition = new Vector3(Mathf.Lerp(offset.x, offset.y, percHor), Mathf.Lerp(offsetHorizontalClamp.x, offsetHorizontalClamp.y, percVer), 0);
	}

	/// <summary>
	/// camPos is the bottom-left corner of the UI view at depth 3, and both the ground and
	/// button-bar roots are placed there.
	/// </summary>
	private void PositionMenuElements() {
		// Calculating screen world position without any parenting
		Vector3 camPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0, 0, 3));

		// Resizing objects
		Logo.transform.localScale = mScale * 0.9f;
		Sheep.transform.localScale = mScale;
		Ground.transform.localScale = mScale;

		// Setting positions
		Ground.transform.parent.parent.transform.position = camPos;

		// Stretches the button bar to the full view height, then raises it by half its rendered
		// height so its bottom edge sits on the container's origin.
		ButtonBackground.transform.localScale = new Vector3(ButtonBackground.transform.localScale.x, GlobalGameObjects.UICamera.orthographicSize * 2.0f, 1.0f);
		ButtonBackground.transform.localPosition = new Vector3(ButtonBackground.transform.localPosition.x, ButtonBackground.GetComponent<Renderer>().bounds.size.y * 0.5f, ButtonBackground.transform.localPosition.z);
		ButtonBackground.transform.parent.parent.transform.position = camPos;
		
		// POSTIONING OF THE PLAY BUTTON
		
		float height = (GlobalGameObjects.UICamera.transform.position.y + (GlobalGameObjects.UICamera.transform.position.y - camPos.y)) - Logo.transform.FindChild("sun_1_transform/sun_1_sprite").GetComponent<SpriteRenderer>().sprite.bounds.size.y * 0.5f * mScale.y;
		
		// Centers the logo a quarter of the button bar's width right of the camera center.
		Logo.transform.parent.position = new Vector3(GlobalGameObjects.UICamera.transform.position.x + 0.25f * ButtonBackground.GetComponent<Renderer>().bounds.size.x, height, Logo.transform.position.z);

		// The play button sits 55% of the way from the bottom edge to the logo, e.g. bottom −5 and
		// logo 4.3 give −5 + 9.3 × 0.55 = 0.115. It is shifted left by 0.2 of its scaled sprite
		// width.
		float pos = camPos.y + (Logo.transform.position.y - camPos.y) *0.55f;
		mPlayButton.transform.position = new Vector3(Logo.transform.position.x - 0.2f * mScale.x * mPlayButton.transform.GetComponent<SpriteRenderer>().sprite.bounds.size.x, pos, mPlayButton.transform.position.z);
	}
	
	/*	BUTTONS	*/
	private void ShowAnalyticsPopup() {
		PopupQueue.CreatePopup<PopupGoogleAnalytics>(new PopupQueue.PopupGoogleAnalyticsParameters() {
			Title 			= galrerel.Language.Get("T_GOOGLE_ANALYTICS_TITLE"),
			Text 			= galrerel.Language.Get("T_GOOGLE_ANALYTICS_TEXT"),
			CallbackConfirm = OnGoogleAnalyticsAccepted,
			CallbackCancel 	= OnGoogleAnalyticsRejected,
			AddBackgroundPlane = true,
			ShopVisibility = PopupQueue.Visibility.kHide
		});

		GlobalGameObjects.InputMaster.BlockAllInputs(false);
	}

	/// <summary>
	/// Both answers store the preference, then block input until the play button's delayed grow
	/// (0.5 s wait plus 0.5 s grow) unblocks it.
	/// </summary>
	private void OnGoogleAnalyticsAccepted() {
		Config.AllowGoogleAnalytics = true;
		HideButtons(false, false, 0.5f);
		GlobalGameObjects.InputMaster.BlockAllInputs(true);
	}

	private void OnGoogleAnalyticsRejected() {
		Config.AllowGoogleAnalytics = false;
		HideButtons(false, false, 0.5f);
		GlobalGameObjects.InputMaster.BlockAllInputs(true);
	}

	/// <summary>
	/// The collider is disabled at once so a second press can't start CloseMainmenu twice while it
	/// runs.
	/// </summary>
	private void OnPlayButtonPressed() {
		if(mActiveTweenCount > 0 || mButtonPressed) return;

		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) {
			mPlayButton.GetComponent<BoxCollider>().enabled = false;
			StartCoroutine(CloseMainmenu());
			mInputHandler.ReleaseInputs();
			GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
		}
	}
	/// <summary>
	/// Each link button uses the same gates as the play button: no counted tween running, no popup
	/// open, Menu state and the intro fade finished.
	/// </summary>
	private void OnFacebookButtonPressed() {
		if(mActiveTweenCount > 0 || mButtonPressed) return;
		
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) {
			galrerel.Framework.OpenURL("https://social.example/facebook");
		}
	}
	private void OnYoutubeButtonPressed() {
		if(mActiveTweenCount > 0 || mButtonPressed) return;
		
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) {
			galrerel.Framework.OpenURL("https://social.example/youtube");
		}
	}
	private void OnTwitterButtonPressed() {
		if(mActiveTweenCount > 0 || mButtonPressed) return;
		
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) {
			galrerel.Framework.OpenURL("https://social.example/twitter");
		}
	}
	private void OnInstagramButtonPressed() {
		if(mActiveTweenCount > 0 || mButtonPressed) return;
		
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) {
			galrerel.Framework.OpenURL("https://social.example/instagram");
		}
	}
	private void OnGooglePlusButtonPressed() {
		if(mActiveTweenCount > 0 || mButtonPressed) return;
		
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) {
			galrerel.Framework.OpenURL("https://social.example/googleplus");
		}
	}
	/// <summary>
	/// No tween or popup gate here; repeat presses are stopped instead by EnableSpinner turning off
	/// the button's collider until the spinner is hidden.
	/// </summary>
	private void OnRestoreTransactionsPressed() {
		GlobalGameObjects.InAppPurchaseManager.RequestPurchase(InAppPurchaseData.Identifier.kRestoreTransactions);
		EnableSpinner(true);
	}
	/// <summary>
	/// Opens the settings popup only through the same gates as the other buttons.
	/// </summary>
	private void OnSettingsButtonPressed() {
		if(mActiveTweenCount > 0 || mButtonPressed) return;
		
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) {
			OpenSettingsMenu(true, false);
			mButtonPressed = true;
		}
	}

	/// <summary>
	/// Asks whether to quit: confirming quits the application, and cancelling calls UnhideButtons.
	/// The buttons hide after 0.1 s, and mButtonPressed holds off other presses until the answer.
	/// </summary>
	public void OnBackButtonPressed() {
		if(mActiveTweenCount > 0 || mButtonPressed) return;

		PopupQueue.CreatePopup<PopupYesNoText>(new PopupQueue.PopupYesNoTextParameters () {
			CallbackConfirm = delegate { Application.Quit(); },
			CallbackCancel = UnhideButtons,
			Title = galrerel.Language.Get("T_LEAVE_GAME_POPUP_TITLE"),
			Text = galrerel.Language.Get("T_LEAVE_GAME_POPUP_CONTENT"), 
			XpBarVisibility = PopupQueue.Visibility.kHide,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			AddBackgroundPlane = true
		});
		
		HideButtons(true, false, 0.1f);
		mButtonPressed = true;
		
		GoogleAnalyticsHandler.LogView("QUIT_GAME_POPUP");
	}
}
