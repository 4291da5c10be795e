/*
 * Moves the gamepad highlight among the popup's input handlers and scrolls the child
 * ScrollAreaModule so the newly highlighted one is on screen, moving at most once until
 * mAlreadyMoved is cleared.
 */
using UnityEngine;


public class EnvironmentSelectionInputHandler : PopupInputhandler {
    private ScrollAreaModule mScrollModule;

    protected override void Start() {
        base.Start();
        mScrollModule = GetComponentInChildren<ScrollAreaModule>();
    }

    protected override void OnDirectionalInput(float x, float y) {
        if ((x == 0 && y == 0) || mAlreadyMoved || mInputHandlers.Length == 0) 
        {
            return;
        }
        InputHandler nextInputHandler = GetInputHandlerWithGamepadInput(x, y);
        if (nextInputHandler != null) {
            HighlightInputHandler(nextInputHandler);
            mScrollModule.MoveOnScreen(nextInputHandler, 0.1f);
            mAlreadyMoved = true;
        }
    }
}
