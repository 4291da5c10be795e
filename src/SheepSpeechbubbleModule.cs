/*
 * Turns the sheep's tutorial speech bubble into a tap target. On Start it forces StateTutorialTalk
 * unless that state is already current. It then times each pointer press: a press shorter than
 * Config.TapDuration closes the popup, and a longer one forces a fresh StateTutorialTalk. Updates
 * return true while pressed, and a gamepad A release goes through the same end check.
 */
using UnityEngine;


public class SheepSpeechbubbleModule : IInputModule
{
    public Popup popup;

    private float mInputTime;

    protected override void Start()
    {
        base.Start();
        priority = 800;
        if (!(GetComponent<SheepStateMachine>().GetCurrentState() is StateTutorialTalk))
            GetComponent<SheepStateMachine>().ForceState(gameObject.AddComponent<StateTutorialTalk>());
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    private void InputBegin()
    {
        // Time is reset on each press and grown by frame time in InputUpdate, so a press held
        // three frames at 0.02 s gives 0.06.
        mInputTime = 0f;
    }

    private void InputUpdate(Vector3 movement)
    {
        mInputTime += Time.deltaTime;
    }

    private bool InputEnd(ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (mInputTime < Config.TapDuration)
        {
            popup.ClosePopup();
        }
        else
        {
            // Each long press adds another StateTutorialTalk component before forcing it.
            GetComponent<SheepStateMachine>().ForceState(gameObject.AddComponent<StateTutorialTalk>());
        }

        return true;
    }

    public override bool MouseBegin(int mouseBtn)
    {
        InputBegin();

        return false;
    }

    public override bool MouseUpdate(int btnId, Vector3 movement)
    {
        InputUpdate(movement);

        return true;
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        return InputEnd(ActivateOnTap.ActivatedByInputMethod.kMouse);
    }

    public override bool TouchBegin(int fingerId)
    {
        InputBegin();

        return false;
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        InputUpdate(movement);

        return true;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        return InputEnd(ActivateOnTap.ActivatedByInputMethod.kTouch);
    }

    public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        if (gamePad.GetButtonUp(GamePadButton.kButtonA))
        {
            return InputEnd(ActivateOnTap.ActivatedByInputMethod.kGamePad);
        }

        return false;
    }
}
