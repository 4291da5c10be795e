/*
 * Scrolls the popup's child scrollbar every frame from vertical D-pad plus left-stick input
 * clamped to [-1, 1], with no dead zone, and forwards A to the highlighted input handler.
 */
using UnityEngine;

public class StatisticsInputhandler : PopupInputhandler {
    private const float SCROLL_SPEED = 2f;

    private Scrollbar mScrollbar;

    protected override void GamePadUpdate(GamePad gamePad, Vector3 movement) {
        if (mScrollbar == null) {
            mScrollbar = transform.GetComponentInChildren<Scrollbar>();
        }
        float y = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadY) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY), -1f, 1f);
        // The step is y times frame time times thumb size times 2, so even a slight stick tilt
        // scrolls slowly.
        mScrollbar.SetValue(mScrollbar.GetValue() + y * RealTimesystem.RealDeltaTime * mScrollbar.GetThumbSize() * SCROLL_SPEED, false);

        if (gamePad.GetButtonDown(GamePadButton.kButtonA) && mHighlightedInputHandler != null) {
            mHighlightedInputHandler.HitControllerInput(gamePad.GetIndex());
        }
    }
}
