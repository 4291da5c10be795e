/*
 * Lets the player grab the sheep's tail by mouse, touch or gamepad, stretch it and release it to
 * launch a roll. A pointer press near the tail collider, or a left shoulder press on a gamepad,
 * switches the shared ModularInputHandler into roll mode and forces a new StateUserInputRoll. Each
 * update then moves the tail through that state's SetTailPosition, while a sliding window of
 * recent deltas drives the stretch sounds. On release, InitiateRoll forces a StateRoll when the
 * sideways pull is strong enough; otherwise the SnapBackTail coroutine resets the tail and picks a
 * move or idle state. The input mode on mInputHandler is the shared state that every entry point
 * checks first.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System;

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ties the hint text key to the upper left shoulder button, which GamePadUpdate treats, together
/// with the left trigger axis, as the grab button.
/// </summary>
[RegisterButtonCombination("T_GAMEPAD_HINT_SHEEP_TAILSHOT", (int)GamePadButton.kButtonLeftShoulderUpper)]
public class PullTail : IInputModule
{
    /// <summary>
    /// Length in seconds of the delta window that UpdateModeRoll sums to drive the stretch sounds.
    /// </summary>
    private const float TRACK_DURATION = 0.25f;
    /// <summary>
    /// These thresholds are compared with squared magnitudes. 0.0004 means a summed movement above
    /// 0.02 starts the rubber sound, 0.0625 means above 0.25 plays the extend or shorten sound, and
    /// 0.000025 means below 0.005 stops the rubber sound.
    /// </summary>
    private const float MIN_DELTA_FOR_SOUND = 0.0004f;
    private const float MIN_DELTA_FOR_SPECIAL_SOUND = 0.0625f;
    private const float MIN_DELTA_TO_STOP_SOUND = 0.000025f;
    /// <summary>
    /// Cooldown in seconds between extend or shorten sounds; SnapBackTail also compares
    /// groundDistance against this value.
    /// </summary>
    private const float MIN_DELAY_FOR_SOUND = 0.6f;

    /// <summary>
    /// Tail offset being driven; each write goes through StateUserInputRoll.SetTailPosition, whose
    /// return value may replace it.
    /// </summary>
    private Vector3 mTailPos = Vector3.zero;
    private SheepPartTail mTail;
    private SheepPartTailCollider mTailCollider;
    /// <summary>
    /// Tail local position captured on the first roll update and cleared to zero on release, so
    /// zero means it has not been captured yet.
    /// </summary>
    protected Vector3 mRollTailTarget;
    /// <summary>
    /// Per-frame movement samples, newest last, trimmed in UpdateModeRoll to just over
    /// TRACK_DURATION.
    /// </summary>
    private List<TrackDelta> mDeltas = new List<TrackDelta>();
    /// <summary>
    /// Starts at the cooldown so the first qualifying movement of a gesture can play the special
    /// sound at once.
    /// </summary>
    private float mSpecialSoundTimer = MIN_DELAY_FOR_SOUND;
    /// <summary>
    /// Squared reach from the tail collider within which a press grabs the tail; set in Init.
    /// </summary>
    private float mMaxDistToPullTail = 1f;
    /// <summary>
    /// Real time of the last snap-back, read by GamePadUpdate for its 0.5 second roll window and
    /// exposed by GetLastPullRelease.
    /// </summary>
    private float mLastPullRelease;
    
    ModularInputHandler mInputHandler;
    SheepStateMachine mStateMachine;
    SheepMover mSheepMover;
    /// <summary>
    /// Offset of the tail collider from the input handler at Init. It is subtracted from the
    /// pointer's world position so that the grab point maps onto the tail.
    /// </summary>
    Vector3 mTailPositionStart;
    SheepSoundController mSound;
    float mSoundTimer;
    /// <summary>
    /// Set when InitiateRoll forces a roll during the current gesture; GamePadEnd reports it as
    /// handled.
    /// </summary>
    bool mStartedRolling;
    /// <summary>
    /// Trigger state from the previous GamePadUpdate, used to detect the analog trigger crossing
    /// Config.AxisPressedRatio in either direction.
    /// </summary>
    bool mLeftTriggerWasPressed;

    protected override void Init()
    {
        base.Init();
        mTail = GetComponentInChildren<SheepPartTail>();
        mTailCollider = GetComponentInChildren<SheepPartTailCollider>();
        mRollTailTarget = Vector3.zero;
        
        mInputHandler = GetComponent<ModularInputHandler>();
        mStateMachine = GetComponent<SheepStateMachine>();
        mSheepMover = GetComponent<SheepMover>();
        mSound = GetComponent<SheepSoundController>();

        // Needs both the tail collider child and the input handler present, or this line throws.
        mTailPositionStart = mTailCollider.transform.position - mInputHandler.transform.position;

        priority = 100;

        BaseAnimationController anim = GetComponent<BaseAnimationController>();
        // The thresholds are squared distances: 0.0225 lets a baby sheep's tail be grabbed within
        // 0.15 units, and 0.09 lets an adult's be grabbed within 0.3 units.
        if (anim.isBaby)
        {
            mMaxDistToPullTail = 0.0225f;
        }
        else
        {
            mMaxDistToPullTail = 0.09f;
        }
        
    }

    /// <summary>
    /// Ends a pull that did not launch a roll. It eases the tail toward zero over a duration scaled
    /// by the pull length, or sets the tail to zero at once when that duration is not positive,
    /// then resets the pull state and forces the next state.
    /// </summary>
    private IEnumerator SnapBackTail()
    {
		StateUserInputRoll stateRoll = GetComponent<StateUserInputRoll>();

        float maxDuration = 0f;
		// The duration is the pull length as a fraction of the maximum drag length, multiplied by
		// maxDuration.
		float duration = Mathf.Abs(stateRoll.GetPullValue().magnitude / stateRoll.GetMaxDragLength()) * maxDuration;

        if (duration > 0)
        {
			stateRoll.isSnappingBack = true;

            float time = 0;
            Vector3 start = mTailPos;

            if (start.x < 0)
            {
                start.x = 0;
            }

            Vector3 end = Vector3.zero;

            while (time < duration && stateRoll != null)
            {
                time += Time.deltaTime;
                float percentage = time / duration;
                // Sine easing takes progress as sin(p·π/2), so the tail moves fast at first and
                // slows into zero; halfway through the time it has covered about 71 percent.
                mTailPos = Vector3.Lerp(start, end, Mathf.Sin(percentage * Mathf.PI * 0.5f));
				mTailPos = stateRoll.SetTailPosition(mTailPos);
                yield return new WaitForEndOfFrame();
            }

        }
        else
        {
			stateRoll.SetTailPosition(Vector3.zero);
        }

        mTailPos = Vector3.zero;
        mRollTailTarget = Vector3.zero;
        // Stamps the release time that GamePadUpdate compares against for its 0.5 second roll
        // window.
        mLastPullRelease = Time.realtimeSinceStartup;
        // A sheep with groundDistance above 0.6 returns to user-controlled movement. Otherwise it
        // plays the separated idle animation, enters StateIdle and has its input mode cleared.
        if (mSheepMover.groundDistance > MIN_DELAY_FOR_SOUND)
        {
			StateUserInputMove stateMove = gameObject.AddComponent<StateUserInputMove>();
            mStateMachine.ForceState(stateMove);
        }
        else
        {
            GetComponent<BaseAnimationController>().ForcePlayAnimation(Animations.BodyIdleSeparated);
			mStateMachine.ForceState (gameObject.AddComponent<StateIdle> ());
			mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
        }
        yield return null;
    }

    /// <summary>
    /// Hands the shared input handler back to sheep movement after a gamepad pull that did not
    /// launch a roll.
    /// </summary>
    private void ReenableMovement()
    {
        mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
    }

    /// <summary>
    /// Per-frame roll-mode step. It keeps a short window of movement for the stretch sounds, then
    /// moves the tail either by clamped controller deltas or by projecting the pointer onto the
    /// sheep's depth plane.
    /// </summary>
    private void UpdateModeRoll(Vector3 delta, Vector3 screenPos, Ray screenRay)
    {
		StateUserInputRoll stateRoll = GetComponent<StateUserInputRoll>();
		if (stateRoll == null)
		{
			// Failsafe in case state broke or got lost.
			mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepRoll;
			return;
		}

        if (mRollTailTarget == Vector3.zero)
        {
			mRollTailTarget = mTail.transform.localPosition;
        }
        
        mDeltas.Add(new TrackDelta(delta, Time.deltaTime));

        float timePassed = 0f;
        Vector3 timedDeltaSum = Vector3.zero;

        // Walks from newest to oldest, summing until more than TRACK_DURATION is covered and
        // removing everything older. With 0.1 s frames the newest three are kept (0.3 s) and the
        // fourth is dropped.
        for (int i = mDeltas.Count - 1; i >= 0; i--)
        {
            if (timePassed > TRACK_DURATION)
            {
                mDeltas.RemoveAt(i);
            }
            else
            {
                timedDeltaSum += mDeltas[i].worldDelta;
                timePassed += mDeltas[i].deltaTime;
            }
        }

        mSoundTimer -= Time.deltaTime;

        // A new rubber variation (integer Random.Range gives 1 to 4) starts only after the
        // previous clip's length has elapsed; barely moving stops the clip early.
        if (mSoundTimer <= 0 && timedDeltaSum.sqrMagnitude > MIN_DELTA_FOR_SOUND)
        {
            string clipName = string.Format("sfx_rolling_tail_draw_rubber_var{0}", UnityEngine.Random.Range(1, 5));
            mSoundTimer = MasterAudio.GetVariationLength("SheepPullTailDefault", clipName);
            mSound.PlaySound(SheepSoundController.SheepSoundType.kPullTailDefault, clipName);
        }
        else if (mSoundTimer > 0 && timedDeltaSum.sqrMagnitude < MIN_DELTA_TO_STOP_SOUND)
        {
            mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailDefault);
            mSoundTimer = 0f;
        }

        mSpecialSoundTimer += Time.deltaTime;
        if (timedDeltaSum.sqrMagnitude > MIN_DELTA_FOR_SPECIAL_SOUND && mSpecialSoundTimer >= MIN_DELAY_FOR_SOUND)
        {
            // Movement along the direction from the sheep to the tail counts as extending;
            // movement against it counts as shortening.
            Vector3 dir = (mTailPos - transform.position).normalized;
            float dot = Vector3.Dot(dir, timedDeltaSum.normalized);

            if (dot > 0)
            {
                mSound.PlaySound(SheepSoundController.SheepSoundType.kPullTailExtend, string.Empty);
            }
            else
            {
                mSound.PlaySound(SheepSoundController.SheepSoundType.kPullTailShorten, string.Empty);
            }
            
            // Clearing the window, together with the 0.6 second cooldown, keeps one motion from
            // triggering the sound again.
            mDeltas.Clear();
            mSpecialSoundTimer = 0;
        }

        // Sign of the sheep's facing, taken from its x scale; a mirrored sheep pulls its tail
        // toward negative x.
        int inputMode = transform.localScale.x < 0 ? (-1) : 1;

        // when snapping back, ignore further input
        if (mInputHandler.GetClaimedControllerInputs().Count > 0)
        {
            if (!stateRoll.isSnappingBack)
            {
                // Controller delta is scaled by 1/250 after InputUpdate's 0.4 factor, so a stick
                // delta of 10 becomes 4 and moves the tail 0.016.
                mTailPos.x += delta.x / 250;
                mTailPos.y += delta.y / 250;

                // Clamp on x-axis
                float lowerBoundX = 0f;
                float upperBoundX = 1.8f;
                // A mirrored sheep clamps x to [-1.8, 0]; any other sheep clamps x to [0, 1.8].
                mTailPos.x = Mathf.Clamp(mTailPos.x, inputMode == -1 ? -upperBoundX : lowerBoundX, inputMode == -1 ? lowerBoundX : upperBoundX);

                // Clamp on y-axis
                float lowerBoundY = -1.5f * 0.4f;
                // The vertical range is ±0.6.
                float upperBoundY = 1.5f * 0.4f;
                mTailPos.y = Mathf.Clamp(mTailPos.y, lowerBoundY, upperBoundY);

                mTailPos = stateRoll.SetTailPosition(mTailPos);
            }
        }
        else
        {
            float z = transform.position.z;
            // Intersects the screen ray with the plane at the sheep's z: the ray parameter is the
            // z gap divided by the ray's z direction.
            float division = (z - screenRay.origin.z) / screenRay.direction.z;
            Vector3 rayWorldPos = screenRay.origin + division * screenRay.direction;
            mTailPos = rayWorldPos - mTailPositionStart;
			stateRoll.SetTailPosition(mTailPos);

			// When the roll state reports that the pull should release, input returns to movement
			// and all three tail sounds stop.
			if (stateRoll.ShouldBeReleased())
            {
                mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;

                mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailDefault);
                mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailShorten);
                mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailExtend);
            }
        }

    }

    /// <summary>
    /// Returns the squared XY distance to the tail collider, to match the squared
    /// mMaxDistToPullTail. float.MaxValue, returned when there is no collider, makes every grab
    /// test fail.
    /// </summary>
    private float GetDistanceToTail(Vector3 worldPos)
    {
        if (mTailCollider == null)
        {
            return float.MaxValue;
        }

        return new Vector2(worldPos.x - mTailCollider.transform.position.x, worldPos.y - mTailCollider.transform.position.y).sqrMagnitude;
    }

    /// <summary>
    /// Launches a roll only when the sideways pull is at least 0.5. A pull of (0.4, 2, 0) returns
    /// false and the caller snaps the tail back, while (-0.8, 0, 0) forces a StateRoll carrying
    /// that force.
    /// </summary>
    private bool InitiateRoll(Vector3 pullValue)
    {
        Vector3 force = pullValue;

        if (Mathf.Abs(force.x) < 0.5f)
        {
            return false;
        }
        else
        {
			StateRoll stateRoll = gameObject.AddComponent<StateRoll>();
            stateRoll.force = force;
            mStateMachine.ForceState(stateRoll);
            mStartedRolling = true;
            return true;
        }
    }

    /// <summary>
    /// Releases the global claim, then the first claimed mouse, touch and controller input of this
    /// handler.
    /// </summary>
    private void ReleaseInput()
    {
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(mInputHandler);

        if (mInputHandler.GetClaimedMouseInputs().Count > 0)
        {
            mInputHandler.ReleaseMouseInput(mInputHandler.GetClaimedMouseInputs()[0]);
        }

		if (mInputHandler.GetClaimedTouches().Count > 0)
		{
			mInputHandler.ReleaseTouchInput(mInputHandler.GetClaimedTouches()[0]);
		}

		if (mInputHandler.GetClaimedControllerInputs().Count > 0)
		{
			mInputHandler.ReleaseControllerInput(mInputHandler.GetClaimedControllerInputs()[0]);
		}
    }

    public float GetLastPullRelease()
    {
        return mLastPullRelease;
    }

    public override bool TouchBegin(int fingerId)
    {
        // Returns false when the finger id is not among the current touches.
        Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			return InputBegin(new Vector3(touch.position.x, touch.position.y, 0.0f));
		}

        return false;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        return InputEnd((Vector3)t.position);
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        return InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0f), InputHandler.InputHeightMode.kModeDynamic);
    }

    public override bool MouseBegin(int buttonNumber)
    {
        return InputBegin(Input.mousePosition);
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        return InputEnd(Input.mousePosition);
    }

    public override bool MouseUpdate(int mouseBtn, Vector3 movement)
    {
        return InputUpdate(movement, Input.mousePosition, InputHandler.InputHeightMode.kModeDynamic);
    }

    /// <summary>
    /// Polls one gamepad per frame. An A release in roll mode can launch a roll shortly after a
    /// snap-back; the shoulder button or trigger grabs the tail, holding it pulls, and letting go
    /// either launches a roll or snaps back.
    /// </summary>
    public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        if (gamePad.GetButtonUp(GamePadButton.kButtonA)
            && mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepRoll)
        {
            mSound.StopSound();
			StateUserInputRoll stateRoll = GetComponent<StateUserInputRoll>();
            if (stateRoll != null)
            {
				// A roll is attempted only within 0.5 seconds after the last snap-back.
				if (mLastPullRelease + 0.5f >= Time.realtimeSinceStartup)
				{
					mTailPos = Vector3.zero;
                	InitiateRoll(stateRoll.GetPullValue());
				}
            }
            mInputHandler.ReleaseControllerInput(gamePad.GetIndex());
        }

        // A grab begins on the shoulder button press or when the trigger crosses
        // Config.AxisPressedRatio from below. StopCoroutine by name halts a snap-back that was
        // started by name.
        if (gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper) ||
            (!mLeftTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio))
        {
            StopCoroutine("SnapBackTail");
            mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepRoll;

			StateUserInputRoll stateRoll = gameObject.AddComponent<StateUserInputRoll>();
			stateRoll.tail = mTail.transform;
			mStateMachine.ForceState(stateRoll);
        }

        if (gamePad.GetButton(GamePadButton.kButtonLeftShoulderUpper) || Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio)
        {
            // Holding the right shoulder as well switches the pull to kModeFixZ instead of
            // kModeFixY. The screen point is the sheep's own screen position offset by the stick
            // movement.
            if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) || Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)
            {
                InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixZ);
            }
            else
            {
                InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixY);
            }
        }

        if (gamePad.GetButtonUp(GamePadButton.kButtonLeftShoulderUpper) ||
            (mLeftTriggerWasPressed && !(Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio)))
        {
            // Only a pull still in StateUserInputRoll is resolved; a successful roll releases
            // every claimed input and reports the pad as handled.
            if (mStateMachine.GetCurrentState() is StateUserInputRoll)
            {
                mSound.StopSound();

                if (InitiateRoll((mStateMachine.GetCurrentState() as StateUserInputRoll).GetPullValue()))
                {
                    ReleaseInput();
                    return true;
                }
                else
                {
                    StartCoroutine("SnapBackTail");
                    ReenableMovement();
                }
            }
        }

        // Updated last so that the next frame's edge tests compare against this frame.
        mLeftTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio;

        return false;
    }

    public override bool GamePadBegin(int number)
    {
        return InputBegin(Camera.main.WorldToScreenPoint(transform.position));
    }

    /// <summary>
    /// Reports handled when a roll started at any point of this gesture, even if InputEnd did not
    /// start it.
    /// </summary>
    public override bool GamePadEnd(int number, bool justCleanUp)
    {
        mTailPos = Vector3.zero;
        bool handled = InputEnd(Camera.main.WorldToScreenPoint(transform.position));
        return mStartedRolling
            || handled;
    }

    /// <summary>
    /// Resolves a pointer or pad release in roll mode. It plays the snap sound, then either
    /// launches a roll and clears the input mode, or starts SnapBackTail.
    /// </summary>
    private bool InputEnd(Vector3 screenPos)
    {
        if (mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepRoll)
        {
            mRollTailTarget = Vector3.zero;

            StateUserInputRoll stateRoll = GetComponent<StateUserInputRoll>();
            if (stateRoll != null)
            {
                mSound.StopSound();
                mSound.PlaySound(SheepSoundController.SheepSoundType.kSnapBackTail, string.Empty);

                if (InitiateRoll(stateRoll.GetPullValue()))
                {
                    mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
                    return true;
                }
                else
                {
                    StartCoroutine("SnapBackTail");
                }
            }
            else
            {
                mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
            }
        }

        return false;
    }

    private bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode)
    {
        if (mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepRoll)
        {
            Ray ray = Camera.main.ScreenPointToRay(screenPos);

            // smooth out controller delta movement
            const float kDivider = 1 / 2.5f;
            UpdateModeRoll(delta * (heightMode != InputHandler.InputHeightMode.kModeDynamic ? kDivider : 1f), screenPos, ray);
        }

        return false;
    }

    /// <summary>
    /// Starts a gesture by resetting the per-gesture sound and roll state. It grabs the tail only
    /// if the pointer lands within reach, the sheep is grounded (groundDistance below 0.1) and it
    /// is not already in StateRoll.
    /// </summary>
    private bool InputBegin(Vector3 screenPos, object touchOffset = null)
    {		
        mStartedRolling = false;
        mDeltas.Clear();
        mSoundTimer = 0;
        mSpecialSoundTimer = MIN_DELAY_FOR_SOUND;

        Ray ray = Camera.main.ScreenPointToRay(screenPos);

        float z = transform.position.z;
        // Same plane intersection as in UpdateModeRoll, at the sheep's z.
        float division = (z - ray.origin.z) / ray.direction.z;
        Vector3 rayWorldPos = ray.origin + division * ray.direction;

        float distanceToTail = GetDistanceToTail(rayWorldPos);
        
        if (distanceToTail < mMaxDistToPullTail && mSheepMover.groundDistance < 0.1f && !(mStateMachine.GetCurrentState() is StateRoll))
        {
            mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepRoll;

			StateUserInputRoll stateRoll = gameObject.AddComponent<StateUserInputRoll>();
			stateRoll.tail = mTail.transform;
			mStateMachine.ForceState(stateRoll);

            // A grab sets the next long press delay to 0.5 seconds and its drag tolerance factor
            // to 0.5.
            LongPressable lp = GetComponent<LongPressable>();
            if (lp != null)
            {
                lp.SetDelay(0.5f);
                lp.dragToleranceFactorForNextLongPress = 0.5f;
            }
        }
        
        return false;
    }
}
