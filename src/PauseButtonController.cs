/*
 * Shows a pause icon in the top-left of the UI camera's view, below any ad strip, and swaps it to
 * a play icon when the pause handler fires OnGamePaused. Start must set the camera, renderer and
 * default scale before SetToDefaultPosition reads them. Paired DisablePauseButton and
 * EnablePauseButton calls count claims and start a coroutine that shrinks or grows the button and
 * blocks or unblocks its input.
 */
using UnityEngine;

public class PauseButtonController : ButtonInputHandler {
    public Sprite pauseButtonSprite; 
    public Sprite playButtonSprite; 

    private Camera mUiCamera;
    protected SpriteRenderer mSpriteRenderer;
    private bool mIsPaused = false;
    /// <summary>
    /// Counts outstanding disable requests; the button shows only at zero or below. Two disables
    /// then one enable leave 1, so the button stays hidden.
    /// </summary>
    private int removeClaims = 0;
    private ModularInputHandler mInputHandler;
    /// <summary>
    /// Holds HasAds as it was in Start; once the current value differs, Update repositions the
    /// button every frame.
    /// </summary>
    private bool mAdsDisablesAtStart;

    #region ButtonInputHandler
    public override bool WantsToClaim() {
        return true;
    }
    #endregion

    protected override void Start() {
        base.Start();

        mAdsDisablesAtStart = Config.HasAds;

        mInputHandler = GetComponent<ModularInputHandler>();
        mHandler.SetPriority(10000);
        mUiCamera = GlobalGameObjects.UICamera;

        mSpriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        mSpriteRenderer.sprite = pauseButtonSprite;

        mDefaultScale = Vector3.one * 0.2f * ScreenData.densityScale;
        transform.localScale = mDefaultScale;

        SetToDefaultPosition();

        GlobalGameObjects.PauseHandler.OnGamePaused += OnGamePaused;

        Config.OnAdsDisabled += SetToDefaultPosition;
        Config.OnAdsEnabled += SetToDefaultPosition;

        OnInputEnd += OnTapped;
        
        GamePadButtonHint hint = gameObject.AddComponent<GamePadButtonHint>();
        hint.button = GamePadButton.kButtonB;
        // Puts the gamepad hint 45% of the sprite's size from its centre toward the upper right,
        // nudged along negative z.
        hint.spriteOffset = new Vector3(mSpriteRenderer.sprite.bounds.size.x * 0.45f, mSpriteRenderer.sprite.bounds.size.y * 0.45f, -0.01f);
        hint.scale = Vector3.one;
    }

    private void SetToDefaultPosition() {
        // This point sits at the left edge just below the ad strip, at depth 3. The next line
        // moves the sprite's centre inside that corner by half its scaled size plus a depth-based
        // padding.
        Vector3 screenPos = mUiCamera.ScreenToWorldPoint(new Vector3(0, Screen.height - Config.GetAdHeight(), 3));
        screenPos += new Vector3(mDefaultScale.x * 0.5f * mSpriteRenderer.sprite.bounds.size.x + Config.GetPaddingForZPosition(screenPos.z), -mSpriteRenderer.sprite.bounds.size.y * 0.5f * mDefaultScale.y - Config.GetPaddingForZPosition(screenPos.z), 0);
        transform.position = screenPos;
    }

    protected void OnDestroy() {
        if (GlobalGameObjects.PauseHandler != null) {
            GlobalGameObjects.PauseHandler.OnGamePaused -= OnGamePaused;
        }

        Config.OnAdsDisabled -= SetToDefaultPosition;
        Config.OnAdsEnabled -= SetToDefaultPosition;

        OnInputEnd -= OnTapped;
    }

    private void OnTapped() {
        if (GlobalGameObjects.PauseHandler.IsPaused()) {
        } else {
            GlobalGameObjects.MainMenuController.OpenSettingsMenu(false, false);
        }
    }

    protected void UnPause() {
        GlobalGameObjects.PauseHandler.UnPause();
        mIsPaused = false;
        mSpriteRenderer.sprite = mIsPaused ? playButtonSprite : pauseButtonSprite;
    }

    private void Update() {
        if (mAdsDisablesAtStart != Config.HasAds) {
            SetToDefaultPosition();
        }
    }

    public void OnGamePaused() {
        mIsPaused = true;
        mSpriteRenderer.sprite = mIsPaused ? playButtonSprite : pauseButtonSprite;
    }

    public void DisablePauseButton() {
        removeClaims++;
        UpdatePauseButtonVisibility();
    }

    public void EnablePauseButton() {
        removeClaims--;
        UpdatePauseButtonVisibility();
    }

    private void UpdatePauseButtonVisibility() {
	    if (mAction != null) {
	        // Stops any running animation so a shrink and a grow never drive localScale together.
	        StopCoroutine(mAction);
	    }

	    if (removeClaims <= 0) {
            mAction = Scale(true);
            StartCoroutine(mAction);
        } else if (gameObject.activeSelf && gameObject.activeInHierarchy) {
            mAction = Scale(false);
            StartCoroutine(mAction);
        }
    }

    private System.Collections.IEnumerator Scale(bool up) {
        if (mInputHandler == null) {
            mInputHandler = GetComponent<ModularInputHandler>();
        }

        // Input is blocked before shrinking starts but unblocked only after a full grow.
        if (!up) {
            mInputHandler.BlockInput(true);
        }

        Vector3 startScale = transform.localScale;
        float timer = 0.0f;
        float duration = 0.25f;
        Vector3 targetScale = (up) ? mDefaultScale : Vector3.zero;

        while (timer < duration) {
            timer += RealTimesystem.RealDeltaTime;
            yield return new WaitForEndOfFrame();

            // Lerp clamps t at 1: with 0.1 deltas t goes 0.4, 0.8, then 1.2 clamped, and the line
            // after the loop snaps to the exact target.
            transform.localScale = Vector3.Lerp(startScale, targetScale, timer / duration);
        }
        transform.localScale = targetScale;

        if (up) {
            mInputHandler.BlockInput(false);
        }
    }
}
