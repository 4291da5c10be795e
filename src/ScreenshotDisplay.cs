/*
 * Builds the screenshot button in the bottom-right corner of the UI camera view and slides it off
 * to the right or back in. Callers use EnableButton and DisableButton, which change a hide
 * counter. One coroutine at a time moves the button toward the position that counter picks.
 * Pressing the button asks the screenshot manager for a capture of the main camera.
 */
using UnityEngine;
using System.Collections;

public class ScreenshotDisplay : MonoBehaviour
{
    public Sprite buttonSprite;

    private GameObject mButton;
    /// <summary>
    /// Counts open hide requests; the button is shown only at zero. After two DisableButton calls,
    /// one EnableButton leaves it at 1, so the button stays hidden.
    /// </summary>
    private int mHideCounter = 0;
    private Vector3 mPositionVisible = Vector3.zero;
    private Vector3 mPositionHidden = Vector3.zero;
    private IEnumerator mMoveAction;

    void Start()
    {
        // Both gamepad shoulder buttons get a hint sprite, one on each side of the button.
        mButton = BasicButton.CreateButton("ScreenshotButton", this.buttonSprite, TakeScreenshot, transform, 5000.0f, true);
        mButton.transform.localScale = Vector3.one * 0.3f * ScreenData.densityScale;

        GamePadButtonHint hint = mButton.AddComponent<GamePadButtonHint>();
        hint.button = GamePadButton.kButtonLeftShoulderUpper;
        hint.spriteOffset = new Vector3(-0.35f, -0.5f, -0.2f);
        hint.scale = Vector3.one * 0.8f;

        hint = mButton.AddComponent<GamePadButtonHint>();
        hint.button = GamePadButton.kButtonRightShoulderUpper;
        hint.spriteOffset = new Vector3(0.35f, -0.5f, -0.2f);
        hint.scale = Vector3.one * 0.8f;

        SpriteRenderer buttonSprite = mButton.GetComponent<SpriteRenderer>();

        // The bottom-right screen corner at depth 3 in front of the UI camera. It is then moved
        // inward by half the sprite size plus a small margin, so the whole sprite fits on screen.
        mPositionVisible = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 3));
        mPositionVisible.x -= (buttonSprite.bounds.extents.x + 0.025f);
        mPositionVisible.y += (buttonSprite.bounds.extents.y + 0.08f);
        mButton.transform.position = mPositionVisible;

        mPositionHidden = mPositionVisible;
        // The hidden position is one sprite width plus 0.25 further right, which puts the button
        // past the right edge.
        mPositionHidden.x += buttonSprite.bounds.size.x + 0.25f;
    }

    private void TakeScreenshot()
    {
        GlobalGameObjects.ScreenshotManager.TakeScreenshot(Camera.main.pixelWidth, Camera.main.pixelHeight, Camera.main);
    }

    public void EnableButton()
    {
        // Clamping at zero lets extra enables pass without leaving a negative count behind.
        mHideCounter = Mathf.Max(0, mHideCounter - 1);
        MoveButton();
    }

    public void DisableButton()
    {
        ++mHideCounter;
        MoveButton();
    }

    private void MoveButton()
    {
        // A running move is left alone. It reads the counter every frame, so it turns around by
        // itself when the counter changes.
        if (mMoveAction == null)
        {
            mMoveAction = UpdateVisibility();
            StartCoroutine(mMoveAction);
        }
    }

    public GameObject GetButton()
    {
        return mButton;
    }

    private IEnumerator UpdateVisibility()
    {
        float speed = 1.5f;
        do
        {
            // Yielding first means the button moves at least one frame, even when it already sits
            // at an end position.
            yield return null;

            if (mHideCounter > 0)
            {
                // Moves 1.5 world units per second in real time and snaps to the end position when
                // it would overshoot.
                mButton.transform.position += Vector3.right * RealTimesystem.RealDeltaTime * speed;
                if (mButton.transform.position.x > mPositionHidden.x)
                    mButton.transform.position = mPositionHidden;
            }
            else
            {
                mButton.transform.position += Vector3.left * RealTimesystem.RealDeltaTime * speed;
                if (mButton.transform.position.x < mPositionVisible.x)
                    mButton.transform.position = mPositionVisible;
            }
        }
        // The loop ends as soon as the button reaches either end position. Clearing the handle
        // afterward lets the next MoveButton start a new move.
        while (mButton.transform.position.x > mPositionVisible.x
            && mButton.transform.position.x < mPositionHidden.x);

        mMoveAction = null;
    }
}
