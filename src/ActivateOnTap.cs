/*
 * Turns raw touch, mouse and gamepad presses into tap events for a priority-ordered list of
 * registered activatables. A Begin call records the start time and screen position, then offers
 * the press to the activatables until one claims it. The matching End call subtracts the end
 * position, and OnInputEnded decides whether the press was short and still enough to count as a
 * tap. Hit calls skip the begin stage and set the timer to now before testing. Timer, delta and
 * the ignore-movement flag are shared by all these calls and are reset after every end.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateOnTap : IInputModule
{
    // Sorted Higher Values To Top
    protected List<IActivatableOnTap> mActivatables = new List<IActivatableOnTap>();
    private float mTimer;
    /// <summary>
    /// Holds the start position after a Begin call, and start minus end after an End call. Its
    /// length decides whether the press moved too far to be a tap.
    /// </summary>
    private Vector3 mDelta = Vector3.zero;
    private bool mIgnoresDeltaForOneInput = false;

    public enum ActivatedByInputMethod
    {
        kTouch,
        kMouse,
        kGamePad,
    }

    /// <summary>
    /// Registering the same instance twice does nothing. After re-sorting, an instance with a
    /// higher priority raises this module's own priority, and the module removes and re-adds itself
    /// with the input handler.
    /// </summary>
    public void RegisterActivatable(IActivatableOnTap instance)
    {
        if (!mActivatables.Contains(instance))
        {
            mActivatables.Add(instance);

            this.SortActivatables();

            if (instance.GetPriority() > this.priority)
            {
                this.priority = instance.GetPriority();
                this.RemoveFromInputHandler();
                this.AddToInputHandler();
            }
        }
    }

    public void UnregisterActivatable(IActivatableOnTap instance)
    {
        mActivatables.Remove(instance);
    }

    /// <summary>
    /// Delivers a tap directly, highest priority first. Once any instance returns true, every later
    /// one receives cleanUp as true, so lower-priority instances can tell the tap was already
    /// handled. The accumulated flag is not returned.
    /// </summary>
    public void InvokeActivation(Vector3 screenPos, ActivatedByInputMethod inputMethod)
    {
        bool cleanUp = false;

        for (int i = this.mActivatables.Count - 1; i >= 0; i--)
        {
            IActivatableOnTap instance = this.mActivatables[i];
            cleanUp |= instance.OnTapSuccess(screenPos, cleanUp, inputMethod);
        }
    }

    private void SortActivatables()
    {
        this.mActivatables.Sort(new ActivatableComparer());
    }

    /// <summary>
    /// Setting the start time to now makes the duration check in OnInputEnded pass. isHitEvent
    /// limits delivery to instances whose ReceiveHitEvents returns true.
    /// </summary>
    public override void HitTouch(int fingerId)
    {
        Touch touch;

        if (Helper.GetTouchByFingerId(fingerId, out touch))
        {
            this.mTimer = Time.timeSinceLevelLoad;
            this.OnInputEnded(touch.position, false, ActivatedByInputMethod.kTouch, true);
        }
    }

    public override void HitControllerInput(int number)
    {
        var pad = GamePadController.GetGamePad(number);
        
        this.mTimer = Time.timeSinceLevelLoad;
        this.OnInputEnded(pad.GetCursorScreenPosition(), false, ActivatedByInputMethod.kGamePad, true);
    }

    public override void HitMouseInput(int buttonNumber)
    {
        this.mTimer = Time.timeSinceLevelLoad;
        this.OnInputEnded(Input.mousePosition, false, ActivatedByInputMethod.kMouse, true);
    }

    /// <summary>
    /// Records the start time and cursor position, then offers the press to the activatables from
    /// the highest priority down. The first OnTapBegan that returns true claims the press and stops
    /// the loop.
    /// </summary>
    public override bool GamePadBegin(int index)
    {
        var pad = GamePadController.GetGamePad(index);
        
        this.mTimer = Time.timeSinceLevelLoad;
        this.mDelta = pad.GetCursorScreenPosition();

        for (int i = this.mActivatables.Count - 1; i >= 0; i--)
        {
            IActivatableOnTap instance = this.mActivatables[i];

            if (instance.OnTapBegan(pad.GetCursorScreenPosition(), ActivatedByInputMethod.kGamePad))
            {
                return true;
            }
        }

        return false;
    }

    public override bool MouseBegin(int mouseBtn)
    {
        this.mTimer = Time.timeSinceLevelLoad;
        this.mDelta = Input.mousePosition;

        for (int i = this.mActivatables.Count - 1; i >= 0; i--)
        {
            IActivatableOnTap instance = this.mActivatables[i];

            if (instance.OnTapBegan(Input.mousePosition, ActivatedByInputMethod.kMouse))
            {
                return true;
            }
        }

        return false;
    }

    public override bool TouchBegin(int fingerId)
    {
        Touch touch;

        if (Helper.GetTouchByFingerId(fingerId, out touch))
        {
            this.mTimer = Time.timeSinceLevelLoad;
            this.mDelta = touch.position;

            for (int i = this.mActivatables.Count - 1; i >= 0; i--)
            {
                IActivatableOnTap instance = this.mActivatables[i];

                if (instance.OnTapBegan(touch.position, ActivatedByInputMethod.kTouch))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        this.mDelta -= Input.mousePosition;
        return this.OnInputEnded(Input.mousePosition, justCleanUp, ActivatedByInputMethod.kMouse, false);
    }

    public override bool GamePadEnd(int index, bool justCleanUp)
    {
        var pad = GamePadController.GetGamePad(index);

        // A cursor locked over this handler follows the target, so the press counts as not moved;
        // otherwise the end position is subtracted from the start position.
        if (pad.GetCursorOver() != this.GetComponent<InputHandler>())
        {
            this.mDelta -= GamePadController.GetGamePad(index).GetCursorScreenPosition();
        }
        else
        {
            this.mDelta = Vector3.zero;
        }

        return this.OnInputEnded(pad.GetCursorScreenPosition(), justCleanUp, ActivatedByInputMethod.kGamePad, false);
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        this.mDelta -= (Vector3)t.position;
        return this.OnInputEnded(t.position, justCleanUp, ActivatedByInputMethod.kTouch, false);
    }

    /// <summary>
    /// A press is a tap when it lasted at most Config.TapDuration seconds and moved under 30
    /// pixels, unless movement is ignored. Squared lengths avoid a square root. Start (100,100) and
    /// end (120,115) give a delta of (-20,-15), and 400 + 225 = 625 &lt; 900, so it is a tap. A
    /// 30-pixel move gives exactly 900 and fails.
    /// </summary>
    private bool OnInputEnded(Vector3 screenPosition, bool justCleanUp, ActivatedByInputMethod inputMethod, bool isHitEvent)
    {
        float activationRadius = 30f;
        if (Time.timeSinceLevelLoad - this.mTimer <= Config.TapDuration)
        {
            if (this.mIgnoresDeltaForOneInput || this.mDelta.sqrMagnitude < activationRadius * activationRadius)
            {
                for (int i = this.mActivatables.Count - 1; i >= 0; i--)
                {
                    IActivatableOnTap instance = this.mActivatables[i];

                    if (!isHitEvent || instance.ReceiveHitEvents())
                        justCleanUp |= instance.OnTapSuccess(screenPosition, justCleanUp, inputMethod);
                }
            }
        }

        // These resets happen on every end, tap or not, so the next press starts fresh.
        this.mIgnoresDeltaForOneInput = false;

        this.mDelta = Vector3.zero;
        this.mTimer = 0f;

        return justCleanUp;
    }

    public void IgnoreMovementForNextInput()
    {
        this.mIgnoresDeltaForOneInput = true;
    }
}

/// <summary>
/// Orders activatables by ascending priority. Equal priorities compare as 0, so List.Sort may leave
/// them in any order.
/// </summary>
public class ActivatableComparer : IComparer<IActivatableOnTap>
{
    public int Compare(IActivatableOnTap x, IActivatableOnTap y)
    {
        if (x.GetPriority() == y.GetPriority())
        {
            return 0;
        }

        return 1 * ((x.GetPriority() < y.GetPriority()) ? -1 : 1);
    }
}
