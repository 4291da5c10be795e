/*
 * Drives a popup that has a child scrollbar: vertical D-pad or left-stick input scrolls it
 * smoothly, and vertical navigation between input handlers happens only once the scrollbar sits at
 * an end. Horizontal navigation is passed through when the stick is pushed far enough, and A
 * activates the highlighted handler.
 */
using UnityEngine;

public class InfoInputHandler : PopupInputhandler {
    private const float SCROLL_SPEED = 2f;
    private const float THRESHOLD = 0.5f;

    private Scrollbar mScrollbar;

    protected override void GamePadUpdate(GamePad gamePad, Vector3 movement) {
        if (mScrollbar == null) {
            mScrollbar =transform.GetComponentInChildren<Scrollbar>();
        }
        float sbValue = mScrollbar.GetValue();
        float x = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadX) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX), -1f, 1f);
        float y = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadY) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY), -1f, 1f);

        mTimeSinceLastMove += RealTimesystem.RealDeltaTime;
        // mAlreadyMoved is cleared on neutral input from the pad that moved last or after 0.3
        // seconds, which makes a held stick repeat.
        if ((x == 0 && y == 0 && gamePad.GetIndex() == mLastMovedGamePadIndex) || mTimeSinceLastMove > 0.3f) {
            mAlreadyMoved = false;
            mTimeSinceLastMove = 0;
        }

        if (Mathf.Abs(y) > THRESHOLD) {
            // The step scales with thumb size; e.g. y 1, a 0.02 s frame and thumb 0.25 move the
            // value by 0.01.
            mScrollbar.SetValue(sbValue + y * RealTimesystem.RealDeltaTime * mScrollbar.GetThumbSize() * SCROLL_SPEED, false);
        }
        if (Mathf.Abs(x) <= THRESHOLD) {
            x = 0;
        }
        // sbValue was read before scrolling; vertical navigation survives only at value 0 with
        // negative y or at value 1 with positive y.
        if (sbValue > 0f && sbValue < 1f) {
            y = 0;
        } else if (sbValue == 0 && y > 0) {
            y = 0;
        } else if (sbValue == 1 && y < 0) {
            y = 0;
        }
        if (!mAlreadyMoved) {
            OnDirectionalInput(x,y);
            // OnDirectionalInput sets mAlreadyMoved when it moves, so the pad that caused the move
            // is remembered for the neutral-input reset.
            if (mAlreadyMoved)
                mLastMovedGamePadIndex = gamePad.GetIndex();
        }

        if (gamePad.GetButtonDown(GamePadButton.kButtonA) && mHighlightedInputHandler != null) {
            mHighlightedInputHandler.HitControllerInput(gamePad.GetIndex());
        }
    }
}
