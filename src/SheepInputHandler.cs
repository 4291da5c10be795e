/*
 * Lets the player grab, drag and toss a sheep with touch, mouse or gamepad, and all three phases
 * are ignored while the sheep is dying. A begin resets the gesture state and, unless roll or toy
 * mode rules it out, switches to move mode with a forced look state. Each update tracks drag
 * distance for intent, swaps between look and move states by height above ground, and moves the
 * sheep along a camera ray within depth, height and screen limits, recording per-frame world
 * deltas in a ring buffer. On end, the deltas from roughly the last 0.15 seconds may throw the
 * sheep. Otherwise it uses a highlighted toy, falls, ends its state or replans.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/SheepInputHandler")]
[RegisterButtonCombination("T_GAMEPAD_HINT_SHEEP_TOGGLE_HEIGHT", new int[] { (int)GamePadButton.kButtonB })]
[RequireComponent(typeof(SheepEventController))]
public class SheepInputHandler : IInputModule, IHighlightRequester
{
  //old:
  public float HEIGHT_CHANGE_MIN = 10;
  public float DEPTH_CHANGE_MAX = 20;
  public float minHeightOnDrag = 0.8f;
  public float fingerOffset = 1.5f;
  public Vector3 touchPosition = Vector3.zero;

  private struct MoveDelta
  {
    public Vector3 vector;
    public float time;
  }

  // Ring buffer of the last PAST_ENTRIES moves; mPastIndex marks the newest entry, and an entry
  // with time 0 marks the end of the recorded history.
  private MoveDelta[] mPastMoves = new MoveDelta[PAST_ENTRIES];
  public bool inputIsGamePad;
  // Screen offset from the touch point to the sheep's screen point, added before ray casting so
  // the sheep does not jump under the finger.
  private Vector3 mTouchOffset = Vector2.zero;
  private Vector3 mInputStart = Vector3.zero; // in screen space
  private Vector3 mInputStartWorld = Vector3.zero; // in world space
  private const int PAST_ENTRIES = 50;
  // Time window summed for a throw; InputEnd also reuses this value as a world-distance threshold.
  private const float THROW_INPUT_TIME = 0.15f;
  private const float THROW_POWER_X = 1.3f; // tweak this as we see fit
  private const float THROW_POWER_Y = 1.3f; // tweak this as we see fit
  private const float MAX_THROW_FORCE_X = 8.0f; // tweak this as we see fit
  private const float MAX_THROW_FORCE_Y = 10.0f; // tweak this as we see fit
  private const float MAX_POSITION_Y = 4.5f; // tweak this as we see fit
  private int mPastIndex;
  private WorldGenerator mWorldGen;
  private SheepMover mSheepMover;
  private SheepStateMachine mStateMachine;
  // World limits built on each InputBegin: constraint x and y become world x and z, and height
  // spans 0 to 2000.
  private Vector3 mMin;
  private Vector3 mMax;
  protected SheepEventController mSheepEventController;
  protected bool mHudWasVisible;
  protected Dictionary<float, Vector2> mDPadBuffer; // timeStamp -> vector2
  protected PlanController mPlanController;
  private ModularInputHandler mInputHandler;
  private float mLastGroundHeight;
  // False until the first move-mode update of a gesture, and reset in InputEnd; it forces one
  // state choice and registers the highlight requester once per gesture.
  private bool mFirstUpdate;
  private bool mMovedUp; //used to re-enable the StateUserInputLook if we've previously callse the StateUserInputMove (both when held a distance off the ground)

  private bool mGuessIntentionOnInputEnd; //true if we can be reasonably sure that we have a patient pressed on the sheep, not just an idle tap
  // Movement summed since InputBegin, compared against the long-press deadzone.
  private Vector3 mDelta;

  protected override void Start()
  {
    base.Start();

    mInputHandler = GetComponent<ModularInputHandler>();
    // Sets the ModularInputHandler's priority; Init separately sets this module's own priority
    // field.
    mInputHandler.SetPriority(1000);
    mWorldGen = GlobalGameObjects.WorldGenerator;
    mSheepMover = GetComponent<SheepMover>();
    mStateMachine = GetComponent<SheepStateMachine>();
    mSheepEventController = GetComponent<SheepEventController>();
    mPlanController = GetComponent<PlanController>();
    mHudWasVisible = false;
    mDPadBuffer = new Dictionary<float, Vector2>();
  }

  protected override void Init()
  {
    base.Init();
    priority = -100;

    // register for long press
    LongPressable lp = GetComponent<LongPressable>();
    if (lp != null)
    {
      // Only objects with a LongPressable get the long-press need display.
      lp.callbackSuccess += OnLongPress;
    }

  }

  public override bool WantsToClaim()
  {
    // Claims unless the current state refuses to be aborted by input; with no state machine or no
    // state it always claims.
    if (mStateMachine != null)
    {
      ISheepState state = mStateMachine.GetCurrentState();
      if (state != null)
      {
        return state.CanBeAborted(ISheepState.AbortType.kAbortByInput);
      }
    }

    return true;
  }

  public override bool TouchBegin(int fingerId)
  {
    Touch touch;
    if (Helper.GetTouchByFingerId(fingerId, out touch))
    {
      return InputBegin(new Vector3(touch.position.x, touch.position.y, 0f), null);
    }

    return false;
  }

  public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
  {
    return InputEnd(t.position, justCleanUp);
  }

  public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
  {
    return InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0f), InputHandler.InputHeightMode.kModeDynamic);
  }

  public override bool MouseBegin(int buttonNumber)
  {
    return InputBegin(Input.mousePosition, null);
  }

  public override bool MouseEnded(int mouseBtn, bool justCleanUp)
  {
    return InputEnd(Input.mousePosition, justCleanUp);
  }

  public override bool MouseUpdate(int mouseBtn, Vector3 movement)
  {
    return InputUpdate(movement, Input.mousePosition, InputHandler.InputHeightMode.kModeDynamic);
  }

  public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
  {
    return UpdateRegularGamepadInput(gamePad, movement);
  }

  public override bool GamePadBegin(int number)
  {
    inputIsGamePad = true;
    // The begin point is the sheep's own screen point, so mTouchOffset becomes zero for gamepad
    // drags.
    return InputBegin(Camera.main.WorldToScreenPoint(transform.position), null);
  }

  public override bool GamePadEnd(int number, bool justCleanUp)
  {
    inputIsGamePad = false;
    return InputEnd(Camera.main.WorldToScreenPoint(transform.position), justCleanUp);
  }

  private bool UpdateRegularGamepadInput(GamePad gamePad, Vector3 movement)
  {
    // Shoulder held or pressed past Config.AxisPressedRatio selects kModeFixZ; otherwise kModeFixY
    // keeps the sheep at its height.
    if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) ||
      Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)
    {
      return InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement,
        InputHandler.InputHeightMode.kModeFixZ);
    }
    
    // replicate sheep movement
    return InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement,
      InputHandler.InputHeightMode.kModeFixY);
  }

  private Vector2 GetDPadAverage()
  {
    // Empty buffer returns zero to avoid dividing by a count of 0.
    if (mDPadBuffer.Count == 0)
    {
      return Vector2.zero;
    }

    Vector2 average = Vector2.zero;
    foreach (KeyValuePair<float, Vector2> pair in mDPadBuffer)
    {
      average += pair.Value;
    }

    return average / mDPadBuffer.Count;
  }
  
  public bool InputBegin(Vector3 screenPos, object touchOffset = null)
  {
    if (mStateMachine.GetCurrentState() is StateDying)
    {
      return false;
    }

    // 2013-04-03
    mGuessIntentionOnInputEnd = false;
    mDelta = Vector3.zero;
    mSheepEventController.Throw("OnSheepTapped");

    mInputStart = screenPos;
    mInputStartWorld = transform.position;

    if (touchOffset == null)
    {
      // Example: sheep at screen (400,300) and touch at (390,280) give offset (10,20), so later
      // touch points plus the offset keep aiming at the sheep.
      mTouchOffset = Camera.main.WorldToScreenPoint(transform.position) - screenPos;
    }
    else
    {
      mTouchOffset = (Vector3)touchOffset;
    }

    mPlanController.RemovePausedPlan();
    WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;
    mMin = new Vector3(worldConstraints.worldMin.x, 0.0f, worldConstraints.worldMin.y);
    mMax = new Vector3(worldConstraints.worldMax.x, 2000.0f, worldConstraints.worldMax.y);

    // Clearing the history keeps InputEnd from throwing with moves from an earlier gesture.
    for (int i = 0; i < PAST_ENTRIES; i++)
    {
      mPastMoves[i].time = 0.0f;
      mPastMoves[i].vector.Set(0, 0, 0);
    }

    mPastIndex = 0;

    mSheepMover.StopTurn();
    GetComponent<SheepSoundController>().StopSound();
    
    // The selected sound replaces whatever the sheep was playing.
    SheepSoundController soundController = GetComponent<SheepSoundController>();
    if (soundController != null)
    {
      soundController.PlaySound(SheepSoundController.SheepSoundType.kSelected);
    }

    // Move mode starts unless the handler is in roll mode without a StateRoll component, or in toy
    // mode; it begins in the look state, so mMovedUp is false.
    if (mInputHandler.inputMode != ModularInputHandler.InputMode.kModeSheepRoll || GetComponent<StateRoll>() != null)
    {
      if (mInputHandler.inputMode != ModularInputHandler.InputMode.kModeSheepToy)
      {
        mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
        StateUserInputLook s = gameObject.AddComponent<StateUserInputLook>();
        mStateMachine.ForceState(s);
        mMovedUp = false;
      }
    }

    return false;
  }

  private bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode)
  {
    if (mStateMachine.GetCurrentState() is StateDying)
    {
      return false;
    }

    // 2013-04-03 do not allow idle taps to count as a declaration of intention
    mDelta += delta;
    float deadzone = LongPressable.maxMovementDelta;
    // Squared comparison avoids a square root; once the total drag leaves the LongPressable
    // deadzone, releasing guesses the intention instead of deciding a new plan.
    if (mDelta.sqrMagnitude > deadzone*deadzone)
    {
      mGuessIntentionOnInputEnd = true;
    }

    mSheepEventController.Throw("OnSheepInputUpdate"); // this executes corresponding rules

    if (mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepMove)
    {
      // choose movemode and don't let it change each update, clagging up the sheep state machine...
      if (((transform.position.y - mSheepMover.groundHeight) > 0.75f) && (!mMovedUp || !mFirstUpdate))
      {
        
        StateUserInputMove s = gameObject.AddComponent<StateUserInputMove>();
        mStateMachine.ForceState(s);
        mMovedUp = true;
      }
      if ((transform.position.y - mSheepMover.groundHeight) <= 0.75f && (mMovedUp || !mFirstUpdate))
      {
        StateUserInputLook s = gameObject.AddComponent<StateUserInputLook>();
        mStateMachine.ForceState(s);
        mMovedUp = false;
      }
      
      // Ray through the finger point shifted by the grab offset, so it aims at the sheep's
      // original screen spot.
      Ray ray = Camera.main.ScreenPointToRay(screenPos + mTouchOffset);
      
      UpdateModeMove(screenPos, delta, ray, heightMode);

      // Highlight requester is added once per gesture and removed in InputEnd.
      if (mFirstUpdate == false)
      {
        mFirstUpdate = true;
        GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
      }
        
    }

    return false;
  }
  


  private bool InputEnd(Vector3 screenPos, bool justCleanUp)
  {
    // jump state beats user managed control
    if (mStateMachine.GetCurrentState() is StateDying)
    {
      return false;
    }

    mFirstUpdate = false;

    // In roll or toy mode, release does nothing here and returns false, leaving inputMode
    // unchanged.
    if ((mInputHandler.inputMode != ModularInputHandler.InputMode.kModeSheepRoll) && (mInputHandler.inputMode != ModularInputHandler.InputMode.kModeSheepToy))
    {
      // The highlighted candidate is read before the requester is removed, since removal ends the
      // highlight query.
      InputHandler candidate = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);
      GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);

      // calculate past input time and past delta together to have the sheep toss the same amount on a tiny 'flick' or large 'smears'
      float totalTime = 0.0f;
      Vector3 totalVector = Vector3.zero;
      // Walks back from the newest entry until an empty slot or until 0.15 seconds are covered,
      // about nine frames at 60 fps; example wrap: mPastIndex 2 and i 4 give index -2, which
      // becomes 48. Depth is dropped from each summed vector.
      for (int i = 0; i < PAST_ENTRIES && totalTime < THROW_INPUT_TIME; i++)
      {
        int index = mPastIndex - i;
        if (index < 0)
        {
          index = PAST_ENTRIES + index;
        }

        if (mPastMoves[index].time <= 0.0f)
        {
          // no further input
          break;
        }

        totalTime += mPastMoves[index].time;
        totalVector += new Vector3(mPastMoves[index].vector.x, mPastMoves[index].vector.y, 0);
      }

      // A world-distance threshold of 0.15 units for treating the release as a click that left the
      // sheep in place.
      float distanceToDestroyToy = THROW_INPUT_TIME;

      // Without a throw, the order is: use a usable highlighted toy, else fall if the sheep was in
      // the move state, else end the state on a near-still click, else replan.
      if (!InitiateToss(totalVector, totalTime, justCleanUp)) 
      {
        ISheepState state = GetComponent<ISheepState>();
        Toy toy = candidate != null ? candidate.GetComponent<Toy>() : null; //only play with the toy if it can be used
        if (toy != null && !justCleanUp && toy.CanBeUsed(transform.position))
        {
          mPlanController.StartNewPlanWithState(toy.UseAction, new TargetedItem<Item>(toy));
        }
        else if (state != null && state is StateUserInputMove)
        {
          // we've been in moveMode, so initiate falling action here
          StateFalling fallingState = gameObject.AddComponent<StateFalling>();
          // Drops straight down with no force and lets the sheep guess an intention after landing.
          fallingState.guessIntentionWhenLanded = true;
          fallingState.force = Vector3.zero;
          
          mStateMachine.ForceState(fallingState);
        }
        else
        {
          if (!justCleanUp)
          {
            // Sheep moved less than 0.15 units from where the gesture began and its state allows
            // input abort, so the click simply ends that state.
            if ((transform.position - mInputStartWorld).sqrMagnitude < distanceToDestroyToy * distanceToDestroyToy && mStateMachine.GetCurrentState().CanBeAborted(ISheepState.AbortType.kAbortByInput))
            {
              // test: end state when sheep clicked and unchanged. we reject our arrival anyway
              mStateMachine.EndState();
            }
            else
            {
              PlanController pc = GetComponent<PlanController>();
              if (mGuessIntentionOnInputEnd)
              {
                pc.StartGuessIntention(null);
              }
              else
              {
                pc.DecideNewPlan();
              }
            }
          }
        }
      }

      // Every handled release returns the handler to kModeNone.
      mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
      return true;
    }

    return false;
  }

  private void OnLongPress(Vector3 notused)
  {
    // LONG PRESS: display urgent need exclamation mark and icon indicating current action intention
    SheepNeedHandler sn = GetComponent<SheepNeedHandler>();
    sn.DisplayMostUrgentNeed();

    // A long press shows needs instead, so releasing afterwards should not be read as intent.
    mGuessIntentionOnInputEnd = false;
  }

  // Converts one frame's screen delta into a world position: depth comes from a ground-plane
  // intersection weighted by height intensity, the position is solved on the input ray at that
  // depth, then height is adjusted per mode and clamped. The resulting world delta goes to
  // SheepMover and the ring buffer.
  private void UpdateModeMove(Vector3 screenPos, Vector3 delta, Ray screenRay, InputHandler.InputHeightMode heightMode)
  {
    // select height calculate mode
    mInputHandler.SetHeightMode(heightMode);

    float depthDeltaRelative = 0.0f;
    float heightIntensity = 0.0f;

    // With zero frame time, as when paused, heightIntensity stays 0 and no depth change is
    // computed.
    if (Time.deltaTime > 0.0f)
    {
      float heightSpeed = Mathf.Abs(delta.y) / Time.deltaTime;

      switch (heightMode)
      {
        case InputHandler.InputHeightMode.kModeFixZ:
          heightIntensity = 0.0f;
          break;

        case InputHandler.InputHeightMode.kModeFixY:
          heightIntensity = 1.0f;
          break;

        case InputHandler.InputHeightMode.kModeDynamic:
        default:
          // Slow vertical drags count as height, fast ones as depth. Example with defaults 10 and
          // 20: speed 15 gives 1 - 5/10 = 0.5, and speed 20 or more gives 0.
          if (heightSpeed < HEIGHT_CHANGE_MIN)
          {
            heightIntensity = 1.0f;
          }
          else if (heightSpeed < DEPTH_CHANGE_MAX)
          {
            heightIntensity = 1.0f - ((heightSpeed - HEIGHT_CHANGE_MIN) / (DEPTH_CHANGE_MAX - HEIGHT_CHANGE_MIN));
          }
          break;
      }
    }

    if (heightIntensity > 0.0f)
    {
      // intersect current ray with depth plane and use the delta between those two intersections
      // for further position calculations
      Vector3 ps = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x, 0.0f, transform.position.z));
      ps += delta;
      Ray mouseRay = Camera.main.ScreenPointToRay(ps);

      float tTest = -mouseRay.origin.y / mouseRay.direction.y;
      Vector3 hitPosition = mouseRay.origin + tTest * mouseRay.direction;
      depthDeltaRelative = (hitPosition.z - transform.position.z) * heightIntensity;
    }

    // add depth first to fit with clamped to plane positions for height and step calculations
    Vector3 newPosition = transform.position;

    // A ray with no z component cannot be solved for a depth, so the position is left unchanged.
    if (screenRay.direction.z != 0.0f)
    {
      float z = transform.position.z + depthDeltaRelative;
      if (z < mMin.z)
      {
        z = mMin.z;
      }

      if (z > mMax.z)
      {
        z = mMax.z;
      }

      // Without movement in a fixed mode the sheep keeps its current position instead of being
      // re-solved on the ray.
      if (delta.sqrMagnitude > 0.0f || heightMode == InputHandler.InputHeightMode.kModeDynamic)
      {
        float t = (z - screenRay.origin.z) / screenRay.direction.z;
        newPosition = screenRay.origin + t * screenRay.direction;
      }

      // Floor is the ground height under the sheep plus minHeightOnDrag, or minHeightOnDrag alone
      // without a world generator.
      float minHeight = (mWorldGen != null ? mWorldGen.GetGroundHeight(transform.position) + minHeightOnDrag : minHeightOnDrag);
      
      // sheep will never go under ground
      if (newPosition.y < minHeight)
      {
        // move on the slope in the level of the sheep!
        float diff = minHeight - newPosition.y;
        // Raises the sheep by the shortfall and, outside kModeFixZ, pulls it back in depth by the
        // same amount, so it slides along a slope instead of sinking.
        newPosition.y += diff;
        if (mInputHandler.GetHeightMode() != InputHandler.InputHeightMode.kModeFixZ)
        {
          newPosition.z -= diff;
        }

        if (newPosition.z < mMin.z)
        {
          newPosition.z = mMin.z;
        }
      }

      touchPosition = newPosition;

      if (mInputHandler.GetHeightMode() == InputHandler.InputHeightMode.kModeDynamic)
      {
        // Lowers by a third of the height above the floor, capped at fingerOffset; e.g. 3 units
        // above the floor lowers it by 1.
        float spaceBetweenFingerAndSheep = newPosition.y - minHeight;
        float distanceImpact = (Mathf.Clamp(spaceBetweenFingerAndSheep, 0f, fingerOffset * 3) / 3);
        newPosition.y -= distanceImpact;
      }
      else if (mInputHandler.GetHeightMode() == InputHandler.InputHeightMode.kModeFixZ)
      {
        // do nothing
      }
      else  if (mInputHandler.GetHeightMode() == InputHandler.InputHeightMode.kModeFixY)
      {
        float groundHeight = mWorldGen.GetGroundHeight(newPosition);
        // Within 0.1 of the ground it snaps to the ground; otherwise it keeps its current height.
        if (mSheepMover.groundDistance < 0.1f)
        {
          newPosition.y = groundHeight;
        }
        else 
        {
          newPosition.y = transform.position.y;
        }
      }

      // clamp in screen bounds
      newPosition = mInputHandler.ClampInScreenBounds(newPosition, true, true);

      // if sheep stays on line against object vertical movement above screen, undo moves
      if (newPosition.z <= mMin.z || Mathf.Abs(newPosition.z - mMax.z) < 0.01f)
      {
        if (Mathf.Abs(delta.x) <= 0.01f)
        {
          newPosition.x = transform.position.x;
        }
      }

      // From here on, delta is the world-space move, not the screen delta.
      delta = newPosition - transform.position;
    }
    
    mSheepMover.SetUserMovement(delta);

    //record the delta in the last touch for use in calculating throws
    mPastIndex++;

    if (mPastIndex >= PAST_ENTRIES)
    {
      mPastIndex = 0;
    }

    // Only the recorded throw vector gets this; any amount the target sits below groundHeight is
    // added to its upward part.
    delta.y += Mathf.Max(mSheepMover.groundHeight - newPosition.y, 0.0f);
    mPastMoves[mPastIndex].time = Time.deltaTime;
    mPastMoves[mPastIndex].vector = delta;

    // camera movement
    mInputHandler.ApplyCameraScrolling(screenPos, mInputStart, true, false);
  }

  private bool InitiateToss(Vector3 delta, float time, bool justCleanUp)
  {
    if (justCleanUp)
    {
      return false;
    }

    delta.z = 0.0f;
    float pixelDist = delta.magnitude;
    // Near the ground scale is 0.1, so the summed delta must reach length 2 to pass the 0.2
    // threshold; higher up smaller flicks suffice.
    float scale = Mathf.Min(0.1f + mSheepMover.groundDistance, 1.0f);

    if (time <= 0.0f || pixelDist * scale < 0.2f)
    {
      return false;
    }

    Vector3 direction = delta.normalized;
    
    float scaleToCm = 5.0f;
    // Example: summed length 50 gives max(1, 2) * 5 = 10, then times 1.3 = 13 along each axis,
    // which is clamped to 8 horizontally or 10 vertically.
    float minVal = Mathf.Max(1.0f, pixelDist / 25.0f) * scaleToCm;
    
    Vector3 force = direction * minVal;
    force.x *= THROW_POWER_X;
    force.y *= THROW_POWER_Y;

    force.x = Mathf.Clamp(force.x, -MAX_THROW_FORCE_X, MAX_THROW_FORCE_X);
    force.y = Mathf.Clamp(force.y, -MAX_THROW_FORCE_Y, MAX_THROW_FORCE_Y);

    StateFalling fallingState = gameObject.AddComponent<StateFalling>();
    // A thrown sheep does not guess an intention on landing.
    fallingState.guessIntentionWhenLanded = false;
    fallingState.force = force;

    mStateMachine.ForceState(fallingState);

    return true;
  }

  public override bool AllowResourceShopToBeOpened()
  {
    return false;
  }

  public HighlightProperties GetHighlightProperties()
  {
    // Requests highlighting of toys at the sheep's position.
    return new HighlightProperties(HighlightProperties.HIGHLIGHT_TOYS, transform.position, false);
  }
}
