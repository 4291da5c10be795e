/*
 * Holds the game's pause state and, in debug builds only, a developer menu of buttons and a
 * day/night slider that is shown while paused. Pause sets the local flag, asks TimeScaleHandler to
 * stop time, shows the menu and fires OnGamePaused; UnPause reverses these and re-claims claimed
 * gamepads. IsPaused also reports TimeScaleHandler's own pause, so it can be true while the local
 * flag is false. While the menu is visible the handler is registered as a back-button receiver,
 * and the back button, like the Close button, unpauses.
 */
using UnityEngine;

public class PauseHandler : MonoBehaviour, IBackButtonReceiver {
	public delegate void GamePaused();
    /// <summary>
    /// Invoked after each Pause; listeners such as the pause button switch their icon.
    /// </summary>
    public GamePaused OnGamePaused;

    public Sprite btnBackground;
    public Material btnTextMaterial;
    
    public Sprite sliderBackground;
    public Sprite sliderThumb;
    public Sprite sliderIcon;
    public Material spriteMaterial;

    private struct ButtonData {
        public string text;
        public ButtonInputHandler.InputEndDelegate callback;

        public ButtonData(string _text, ButtonInputHandler.InputEndDelegate _callback) {
            text = _text;
            callback = _callback;
        }
    }


    private bool mIsPaused = false;

    // GUI

    private GameObject mUiRoot;
    private Slider mTimeSlider;

    private void Start() {
        // The menu exists only in debug builds; elsewhere mUiRoot stays null, which is why
        // ActivateGUI and DeactivateGUI repeat the same build check. A new GameObject starts
        // active, so DeactivateGUI hides it right after creation.
        if (Debug.isDebugBuild) {
            CreateGUI();
            DeactivateGUI();
        }

        mIsPaused = false;
    }

    public bool IsPaused() {
        return mIsPaused || TimeScaleHandler.IsPaused();
    }

    public void Pause() {
        mIsPaused = true;
        TimeScaleHandler.RequestStop();
        
        ActivateGUI();

        if (OnGamePaused != null) {
            OnGamePaused();
        }
    }
    
    public void UnPause() {
        mIsPaused = false;
        
        TimeScaleHandler.RequestStart();

        DeactivateGUI();
        
        // Hack to play nice with old input style single mode.
        foreach (GamePad gamePad in GamePadController.GetActiveGamePads()) {
            if (gamePad.IsClaimed()) {
                GlobalGameObjects.InputMaster.ClaimInputHandler(gamePad.GetClaimee());
            }
        }
    }
    
    private void ActivateGUI() {
        if (Debug.isDebugBuild) {
            // Only acts on a hidden menu, so repeated Pause calls do not start a second sync
            // coroutine or register the receiver twice.
            if (!mUiRoot.activeSelf) {
                mUiRoot.SetActive(true);
                
                StartCoroutine(UpdateGUI());
                
                GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
            }
        }
    }

    private void DeactivateGUI() {
        if (Debug.isDebugBuild) {
            if (mUiRoot.activeSelf) {
                mUiRoot.SetActive(false);

                GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
            }
        }
    }

    private System.Collections.IEnumerator UpdateGUI() {
        // Ends on its own once the menu is hidden; each frame it copies the day controller's time
        // into the slider when they differ.
        while (mUiRoot.activeSelf) {
            if (mTimeSlider.GetValue() != GlobalGameObjects.DayController.timeValue) {
                mTimeSlider.SetValue(GlobalGameObjects.DayController.timeValue);
            }

            yield return null;
        }
    }

    private void CreateGUI() {
        mUiRoot = new GameObject("UI_Root");
        mUiRoot.transform.parent = transform;
        mUiRoot.transform.localPosition = Vector3.zero;

        // Buttons.

        System.Collections.Generic.List<ButtonData> buttons = new System.Collections.Generic.List<ButtonData>();
        buttons.Add(new ButtonData("Toggle TV Layout", OnToggleTVLayoutClicked));
        buttons.Add(new ButtonData("Toggle FPS Display", OnToggleFPSClicked));
        buttons.Add(new ButtonData("Remove Ads", OnRemoveAdsClicked));
        buttons.Add(new ButtonData("Toggle Cheats", OnToggleCheatsClicked));
        buttons.Add(new ButtonData("Skip Tutorial", OnSkipTutorialClicked));
        buttons.Add(new ButtonData("Give Gems", OnGiveGemsClicked));
        buttons.Add(new ButtonData("Close", OnCloseClicked));
        
        // With seven buttons each row is 0.1 of the viewport high; doubling the orthographic size
        // turns that fraction into world height. Rows step by 0.8/7, about 0.114, so centres run
        // from 0.925 down to about 0.239 with small gaps between.
        float height = 0.7f / buttons.Count;
        Vector2 buttonSize = new Vector2(1.0f, height * GlobalGameObjects.UICamera.orthographicSize * 2f);
        
        for (int i = 0; i < buttons.Count; i++) {
            CreateButton(buttons[i].text, buttonSize, new Vector2(0.5f, 0.975f - (height * 0.5f) - (i * (0.8f / buttons.Count))), buttons[i].callback);
        }

        // Day/Night Slider.

        GameObject sliderGO = new GameObject("Slider");
        sliderGO.transform.parent = mUiRoot.transform;
        Vector2 sliderSize = new Vector2(2.0f, 0.075f);
        Vector3 sliderPos = GlobalGameObjects.UICamera.ViewportToWorldPoint(new Vector3(0.5f, 0.075f, GlobalGameObjects.UICamera.nearClipPlane + 0.25f));
        // Shifts left by half the slider's width so the slider is centred horizontally on the
        // viewport.
        sliderPos.x -= sliderSize.x * 0.5f;

        mTimeSlider = sliderGO.AddComponent<Slider>();
        mTimeSlider.Init(sliderPos, sliderSize, 5000f,
                                    0.035f, sliderBackground, Color.white,
                                    sliderBackground, new Color(0.675f, 0.85f, 1.0f, 1.0f),
                                    sliderThumb, Color.white, sliderIcon,
                                    0.18f, 0.0f, 0.99f, 0.0f,
                                    spriteMaterial, OnSliderValueChanged, string.Empty);
        // Starts the slider at the current day time; OnSliderValueChanged writes later drags back
        // to the day controller.
        mTimeSlider.SetValue(GlobalGameObjects.DayController.timeValue);

        // Children.
        sliderGO.layer = LayerMask.NameToLayer("UI");

        // Child renderers created by the slider are moved to the UI layer along with the root
        // object, including inactive ones.
        foreach (Renderer renderer in sliderGO.GetComponentsInChildren<Renderer>(true))
            renderer.gameObject.layer = LayerMask.NameToLayer("UI");
    }

    private void CreateButton(string text, Vector2 size, Vector2 pos, ButtonInputHandler.InputEndDelegate callback) {
        GameObject go = BasicButton.CreateTextButton(text, btnTextMaterial, btnBackground, spriteMaterial, size, callback, mUiRoot.transform);
        go.transform.position = GlobalGameObjects.UICamera.ViewportToWorldPoint(new Vector3(pos.x, pos.y, GlobalGameObjects.UICamera.nearClipPlane + 0.25f));
    }

    #region GUI_Interactions
        // Sliders.

        private void OnSliderValueChanged(float value) {
            GlobalGameObjects.DayController.timeValue = value;
        }

        // Buttons.

        private void OnRemoveAdsClicked() {
            Config.OnRemoveAdsSucceeded();
        }

        private void OnToggleFPSClicked() {
            DebugOutput debugOutput = GameObject.FindObjectOfType<DebugOutput>();
            if (debugOutput != null) {
                debugOutput.ToggleDisplay();
            }
        }

        private void OnToggleCheatsClicked() {
            // Reads the current state once and applies its inverse to both Config and the cheats
            // object so they stay in step.
            bool enabled = !Config.CheatsEnabled();
            Config.EnableCheats(enabled);
            GlobalGameObjects.Cheats.EnableCheats(enabled);
        }

        private void OnToggleTVLayoutClicked() {
            Config.UseTvLayout(!Config.IsTvLayout());
        }

        private void OnSkipTutorialClicked() {
            TutorialSystem.GetInstance().SkipTutorial();
        }

        private void OnGiveGemsClicked() {
            GlobalGameObjects.ResourceManager.AddResource(Resource.Gem, 100000);
        }

        private void OnCloseClicked() {
            // Unpauses only when the main menu is closed; otherwise the menu stays up.
            if (GlobalGameObjects.MainMenuController.IsClosed()) {
                UnPause();
            }
        }
    #endregion

    #region IBackButtonReceiver
    public void OnBackButtonPressed() {
        UnPause();
    }

    public int GetBackButtonPriority() {
        return 5;
    }
    #endregion
}
