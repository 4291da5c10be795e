using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// All input mechanics used in-game should be inherited from this class.
/// Uses priority based input prioritization which decides if and when in regards to
/// other InputHandlers an inherited instance receives inputs.
/// </summary>
[UnityEngine.AddComponentMenu("CloudsAndSheep/Interact/InputHandler/InputHandler")]
[UnityEngine.SelectionBase]
public abstract class InputHandler : MonoBehaviour, IPoolable
{
    public enum InputHeightMode { kModeDynamic, kModeFixY, kModeFixZ }

    /// <summary>
    /// Input priorities for ingame.
    /// </summary>
    public const float PRIORITY_INGAME_LIMITTER = 100;
    /// <summary>
    /// Prop default priority value
    /// </summary>
    public const float PRIORITY_INGAME_PROPS = 100;
    /// <summary>
    /// For default interactions
    /// </summary>
    public const float PRIORITY_DEFAULT = 100;
    /// <summary>
    /// Usables priority value
    /// </summary>
    public const float PRIORITY_INGAME_USABLES = 100;
    /// <summary>
    /// Sheep priority value
    /// </summary>
    public const float PRIORITY_INGAME_SHEEP = 1000;
    /// <summary>
    /// Clouds priority value
    /// </summary>
    public const float PRIORITY_INGAME_CLOUDS = 100;
    public const float PRIORITY_INGAME_RESOURCES = 1000;
    /// <summary>
    /// Highlighting priority value
    /// </summary>
    public const float PRIORITY_INGAME_HIGHLIGHT = 1000;
    /// <summary>
    /// All UI ingame interactions priority value
    /// </summary>
    public const float PRIORITY_INGAME_UI = 5000;
    /// <summary>
    /// HUD default priority value
    /// </summary>
    public const float PRIORITY_HUD_DEFAULT = 10000;
    public const float PRIORITY_HUD_SHOP = 11000;
    /// <summary>
    /// Popups priority value
    /// </summary>
    public const float PRIORITY_HUD_POPUPS = 12000;
    /// <summary>
    /// Important message priority value
    /// </summary>
    public const float PRIORITY_HUD_IMPORTANT_MESSAGE = 13000;
    /// <summary>
    /// This has a higher priority than anything HUD related. Nothing should be able to interact with any elements when paused.
    /// </summary>
    public const float PRIORITY_PAUSE = 1000000;

    /// <summary>
    /// If true, this Input can be offered to gamepad inputs.
    /// </summary>
    public bool offerToGamepad = true;
    /// <summary>
    /// List containig all claimed touches(fingers)
    /// </summary>
    protected List<int> mClaimedTouches = new List<int>();
    /// <summary>
    /// List of all claimed mouse inputs
    /// </summary>
    protected List<int> mClaimedMouseInputs = new List<int>();
    /// <summary>
    /// List of all claimed gamepad inputs
    /// </summary>
    protected List<int> mClaimedControllerInput = new List<int>();

    /// <summary>
    /// Touch fingerId and last position are used to calculate delta which is given to the TouchUpdate function.
    /// </summary>
    protected Dictionary<int, Vector2> mLastTickTouches = new Dictionary<int, Vector2>();
    /// <summary>
    /// Mouse position from last tick
    /// </summary>
    private Vector3 mLastTicksMousePosition;
    /// <summary>
    /// If true, LateUpdate detects mouse enter, hover and leave over the collider
    /// </summary>
    protected bool mDetectMouseStates;
    /// <summary>
    /// last tick touches optimization, used to calculate leaked touches
    /// </summary>
    private Touch[] mAllTouches = new Touch[0];
    private float mScrollingInputDeltaX;
    private Vector3 mLastScrollingInputStartPosition = Vector3.zero;
    private Vector3 mLastScrollingInputPosition = Vector3.zero;
    private bool mAllowScrollingAtScreenBorder;
    /// <summary>
    /// Priority value defines which InputHandler should get the input first. Higher value wins.
    /// </summary>
    protected float mPriority = 100;
    /// <summary>
    /// Defines how the input handler decides which height to use for the new positions.
    /// </summary>
    protected InputHeightMode mHeightMode;
    /// <summary>
    /// Reference to the CameraController.
    /// </summary>
    protected CameraController mCameraController;
    /// <summary>
    /// All input areas of this inputhandlers GameObject
    /// </summary>
    private InputArea[] mInputAreas;
    /// <summary>
    /// Last valid input area.
    /// </summary>
    private InputArea mLastInputArea;

    /// <summary>
    /// Used to calculate the init offset from the first input.
    /// </summary>
    protected Vector3 _minColliderDimensions;
    /// <summary>
    /// Used to calculate the init offset from the first input.
    /// </summary>
    protected Vector3 _maxColliderDimensions;
    /// <summary>
    /// Used to calculate the center of the object.
    /// </summary>
    protected Vector3 _averageColliderCenter;

    /// <summary>
    /// min dimensions with scale applied
    /// </summary>
    public Vector3 minColliderDimensions
    {
        get
        {
            // The bounds are cached and are rebuilt only when localScale differs from the scale
            // recorded at the last calculation. The starting value of zero forces the first read
            // to calculate.
            if (mScaleWhenCalculatedColliderBounds != transform.localScale)
            {
                mScaleWhenCalculatedColliderBounds = transform.localScale;
                RecalculateColliderSize();
            }
            return _minColliderDimensions;
        }
        set { _minColliderDimensions = value; }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(averageColliderCenter + transform.position, colliderSize );
    }

    /// <summary>
   /// max dimensions with scale applied
   /// </summary>
    public Vector3 maxColliderDimensions
    {
        get
        {
            if (mScaleWhenCalculatedColliderBounds != transform.localScale)
            {
                mScaleWhenCalculatedColliderBounds = transform.localScale;
                RecalculateColliderSize();
            }
            return _maxColliderDimensions;
        }
        set { _maxColliderDimensions = value; }
    }

    /// <summary>
    /// Simply difference between maxColliderDimensions and minColliderDimensions
    /// </summary>
    public Vector3 colliderSize
    {
        get
        {
            // This getter and averageColliderCenter use CalculateColliderBounds, which skips
            // inactive colliders and mirrors for negative scale. The reads below still go
            // through the mirroring path only when the scale changes again.
            if (mScaleWhenCalculatedColliderBounds != transform.localScale)
            {
                mScaleWhenCalculatedColliderBounds = transform.localScale;
                CalculateColliderBounds();
            }

            return maxColliderDimensions - minColliderDimensions;
        }
    }

    public Vector3 averageColliderCenter
    {
        get
        {
            if (mScaleWhenCalculatedColliderBounds != transform.localScale)
            {
                mScaleWhenCalculatedColliderBounds = transform.localScale;
                CalculateColliderBounds();
            }
            // The stored center is already mirrored for negative x scale, so the center
            // and the bounds agree.
            float _x = _averageColliderCenter.x;
            return new Vector3(_x, _averageColliderCenter.y, _averageColliderCenter.z);
        }
        set
        {
            _averageColliderCenter = value;
        }
    }

    private Vector3 mScaleWhenCalculatedColliderBounds = Vector3.zero;

    /// <summary>
    /// Get height mode. This decides if you need to create pickup/movements based on x/y or x/z axis.
    /// </summary>
    /// <returns>HeigtMode of this input handler</returns>
    public InputHeightMode GetHeightMode()
    {
        return mHeightMode;
    }

    /// <summary>
    /// Can be overridden to allow continuing even if gameState is PAUSED.
    /// Basically if gamestate is paused no InputHandler gets any inputs
    /// unless this function return true. 
    /// This allows claims but not update function callbacks.
    /// </summary>
    /// <returns>True to allow continueing on pause</returns>
    public virtual bool ContinueOnPause() { return false; }

    /// <summary>
    /// Returns the camera this handler is using to convert screenspace to worldspace
    /// including z-axis information
    /// </summary>
    /// <returns>The reference camera.</returns>
    public virtual Camera GetReferenceCamera()
    {
        Camera cam = null;
        if (gameObject.layer == LayerMask.NameToLayer("UI"))
        {
            cam = GlobalGameObjects.UICamera;
        }
        else
        {
            cam = GlobalGameObjects.CameraController.GetComponent<Camera>();
        }
        return cam;
    }

    /// <summary>
    /// This function returns if inputhandler received any inputs that it is currently observing
    /// </summary>
    /// <returns>True if user has any active inputs for this handler.</returns>
    public virtual bool HasUserInput()
    {
        return (mClaimedTouches.Count > 0 || mClaimedMouseInputs.Count > 0 || mClaimedControllerInput.Count > 0);
    }

    private void CalculateColliderBounds()
    {		
        Helper.CalculateCombinedBoundsForColliders(GetComponentsInChildren<Collider>(),transform.position, ref _minColliderDimensions, ref _maxColliderDimensions, ref _averageColliderCenter);
        if (transform.localScale.x < 0)
        {
            float magicOffset = -_minColliderDimensions.x;
            _minColliderDimensions.x = -_maxColliderDimensions.x;
            _maxColliderDimensions.x = magicOffset;
            _averageColliderCenter.x *= -1;
        }
        mScaleWhenCalculatedColliderBounds = transform.localScale;
    }

    /// <summary>
    /// Called by unity before the first update, we need to make sure this gets called by the PushObjectPool if we use it
    /// </summary>
    protected virtual void Start()
    {
        // Start registers the handler and only then sets initialized, so UpdateInputs does nothing
        // until then.
        GlobalGameObjects.InputMaster.RegisterInputHandler(this);
        mCameraController = GlobalGameObjects.CameraController;
        initialized = true;
        CalculateColliderBounds();
    }

    /// <summary>
    /// Returns the only input area. If there are more than one, it will currently just return one of the active ones.
    /// </summary>
    /// <returns>the input area</returns>
    public InputArea GetInputArea()
    {
        // The cached area is kept while it is active. Otherwise the first active child area is
        // taken, including ones that were inactive when the search was first made.
        if (mLastInputArea == null || !mLastInputArea.isActiveAndEnabled)
        {
            mLastInputArea = null;
            if (mInputAreas == null)
            {
                // The child search happens once. Areas added later are not seen.
                mInputAreas = GetComponentsInChildren<InputArea>(true);
            }
            for (int i = 0; i < mInputAreas.Length && mLastInputArea == null; i++)
            {
                if (mInputAreas[i].isActiveAndEnabled)
                {
                    mLastInputArea = mInputAreas[i];
                }
            }
        }
        return mLastInputArea;
    }

    protected Vector3 GetMouseDelta()
    {
        return (Input.mousePosition - mLastTicksMousePosition);
    }

    protected Vector3 GetTouchDelta(Touch t)
    {
        if (mLastTickTouches.ContainsKey(t.fingerId))
        {
            Vector2 x = t.position;
            Vector2 y = mLastTickTouches[t.fingerId];
            return new Vector3(x.x, x.y) - new Vector3(y.x, y.y);
        }
        else
        {
            return Vector3.zero;
        }
    }

    protected Vector3 GetCursorDelta(GamePad g)
    {
        // The stick and the d-pad are summed, then clamped to -1..1 per axis. Values within 0.01
        // of zero count as no movement.
        Vector3 delta = new Vector3(Mathf.Clamp(g.GetAxis(GamePadAxis.kAxisLeftAnalogX) + g.GetAxis(GamePadAxis.kAxisDPadX), -1, 1),
                                    Mathf.Clamp(g.GetAxis(GamePadAxis.kAxisLeftAnalogY) + g.GetAxis(GamePadAxis.kAxisDPadY), -1, 1));
        if (Mathf.Abs(delta.x) > 0.01f)
        {
            // Both axes scale by screen width, so the cursor crosses the same fraction of the
            // screen on any resolution. Example: at 1280 px wide and 60 fps, full deflection moves
            // 12.5 px per frame.
            delta.x *= 750 * Time.deltaTime * Screen.width / 1280f;
        } else { delta.x = 0; }
        if (Mathf.Abs(delta.y) > 0.01f)
        {
            delta.y *= 750 * Time.deltaTime * Screen.width / 1280f;
        } else { delta.y = 0; }
        return delta;
    }

    protected virtual void OnDestroy()
    {
        // During application quit the gamepad controller may already be torn down, so releasing
        // pads is skipped then.
        if (!Config.applicationHasQuit)
        {
            for (int i = 0; i < mClaimedControllerInput.Count; ++i)
            {
                int number = mClaimedControllerInput[i];
                if (GamePadController.GetGamePad(number).IsClaimedBy(this))
                {
                    GamePadController.GetGamePad(number).SetIsClaimed(false, null);
                }
            }
            mClaimedControllerInput.Clear();
        }
    }

    /// <summary>
    /// Called by Unity when application has been paused, ie. alt-tabbed, checked notifications and so on.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Release only touch inputs
            for (int i = 0, count = Input.touches.Length; i < count; ++i)
            {
                Touch t = Input.touches[i];
                if (mClaimedTouches.Contains(t.fingerId))
                {
                    TouchEnded(t.fingerId, t);
                    mLastTickTouches.Remove(t.fingerId);
                }
            }
            // Runs before the claim list is cleared, so any leaked finger still gets its end
            // callback.
            CleanUpTouches();
            mClaimedTouches.Clear();
            // Release only mouse inputs
            for (int i = 0; i < mClaimedMouseInputs.Count; ++i)
            {
                MouseEnded(mClaimedMouseInputs[i]);
            }
            mClaimedMouseInputs.Clear();
        }
    }

    /// <summary>
    /// Tries the find the claimed fingers which leaked for some reason, and release them.
    /// </summary>
    protected void CleanUpTouches()
    {
        // There is a case in ios which causes touches to leak. The reason for this is not known.
        // touch ends but releasetouchinput does not get called, no cancel or ended status updates.
        // Initially we push all the touch ids to last tick's touches list
        // If this count is greater than the count of the inputs we just received AND we still have claimed inputs, then we started checking the past touches
        if (mAllTouches.Length > Input.touchCount && mClaimedTouches.Count > 0)
        {
            // Now go through all of them
            for (int i = 0; i < mAllTouches.Length && mClaimedTouches.Count > 0; ++i)
            {
                // Get tickfingerId
                int tickFingerId = mAllTouches[i].fingerId;
                // Check for the claimed
                // and wether or not this finger id is now missing from the set of real touches
                if ( mClaimedTouches.Contains(tickFingerId))
                {
                    bool fingerActive = false;
                    for (int j = Input.touchCount-1; j >= 0; --j)
                    {
                        if (Input.GetTouch(j).fingerId == tickFingerId)
                        {
                            fingerActive = true;
                            break;
                        }
                    }
                    if (!fingerActive)
                    {
                        Debug.Log("Removed leaked touch in InputHandler: " + gameObject.name);
                        TouchEnded(tickFingerId, mAllTouches[i]);
                        ReleaseTouchInput(tickFingerId);
                    }
                }
            }
        }
        // This snapshot is the reference for the next tick's leak check, so it has to be taken
        // after the comparison.
        mAllTouches = Input.touches;
    }

    /// <summary>
    /// Loop through all touches and update inputs.
    /// </summary>
    protected virtual void UpdateTouches()
    {
        // Also do not do the release/update check for touches if not even one was claimed.
        if (mClaimedTouches.Count > 0)
        {
            // Start from the end of the array for optimized remove
            for (int i = Input.touchCount - 1; i >= 0; --i)
            {
                Touch touch = Input.GetTouch(i);
                // If claimed we want to process and update this touch
                if (mClaimedTouches.Contains(touch.fingerId))
                {
                    // First check is the touch still begun
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        // TouchEnded function will get called with touch last position.
                        TouchEnded(touch.fingerId, touch);
                        mClaimedTouches.Remove(touch.fingerId);
                        mLastTickTouches.Remove(touch.fingerId);
                        // Make actual release if no touches claimed anymore.
                        if (mClaimedTouches.Count == 0)
                        {
                            GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
                        }
                    }
                    else
                    {
                        // Updatetouch(touchid, deltaposition) delta = positon - lasttickposition
                        TouchUpdate(touch.fingerId, GetTouchDelta(touch), touch);
                        // Update last tick data
                        if (mLastTickTouches.ContainsKey(touch.fingerId))
                        {
                            mLastTickTouches[touch.fingerId] = touch.position;
                        }
                    }
                }
            }
        }
        CleanUpTouches();
    }

    /// <summary>
    /// Loop through all claimed mouse inputs and update inputs.
    /// </summary>
    protected virtual void UpdateMouse()
    {
        if (Input.mousePresent)
        {
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            if (System.Math.Abs(wheel) > Mathf.Epsilon)
            {
                MouseWheelUpdate(wheel);
            }
        }
        // Also do not do the release/update check for mouse buttons if not even one was claimed.
        if (mClaimedMouseInputs.Count > 0)
        {
            // Start from the end of the array for optimized remove
            for (int i = mClaimedMouseInputs.Count - 1; i >= 0; --i)
            {
                int mouseBtn = mClaimedMouseInputs[i];
                if (Input.GetMouseButtonUp(mouseBtn))
                {
                    MouseEnded(mouseBtn);
                    ReleaseMouseInput(mouseBtn);
                }
                else if (Input.GetMouseButton(mouseBtn))
                {
                    MouseUpdate(mouseBtn, GetMouseDelta());
                }
            }
        }
        // Update mouse position
        mLastTicksMousePosition = Input.mousePosition;
    }

    protected virtual void OnMouseEnter() { }
    protected virtual void OnMouseHover() { }
    protected virtual void OnMouseLeave() { }

    protected virtual void UpdateGamePads()
    {
        for (int i = mClaimedControllerInput.Count - 1; i >= 0; --i)
        {
            int number = mClaimedControllerInput[i];
                GamePad g = GamePadController.GetGamePad(number);
                if (!g.IsActive()) {
                    ReleaseControllerInput(number);
                    continue;
                }
                GamePadUpdate(g, GetCursorDelta(g) );
        }
    }

    /// <summary>
    /// This is the function the GameMasterScript calls on every platform update for all InputHandler classes.
    /// </summary>
    public virtual void UpdateInputs()
    {
        if (initialized)
        {
            UpdateTouches();
            UpdateMouse();
            UpdateGamePads();
        }
    }

    /// <summary>
    /// Ranges from 0 to 1 depending on objects position in the world on world z axis 
    /// </summary>
    protected virtual float GetInputValue(Vector3 screenPosition)
    {
        WorldConstraints wc = GlobalGameObjects.WorldConstraints;
        // Maps world z between worldMin.y and worldMax.y onto 1 down to 0.001, so objects nearer
        // the front score higher. The clamp's upper bound of 0.999 keeps the result above zero, so
        // the priority still counts even for the rearmost object. Example: with worldMin.y 0,
        // worldMax.y 10 and z 2.5 the value is 0.75.
        return 1- Mathf.Clamp((transform.position.z - wc.worldMin.y) / (wc.worldMax.y - wc.worldMin.y), 0, 0.999f) ;
    }

    /// <summary>
    /// Final value that accounts for both the position in the world and the priority given to the input handler
    /// </summary>
    public float GetPrioritizedInputValue(Vector3 screenPosition)
    {
        // The depth value is at most 1 and is added to the priority, so a higher priority tier
        // always beats a lower one when the tiers differ by more than 1. Example: a HUD handler at
        // 10000 gives at least 10000, and a sheep at 1000 gives at most 1001. Depth orders handlers within a tier.
        return mPriority + GetInputValue(screenPosition);
    }

    public virtual void ClaimTouch( Touch touch ) {
        int fingerId = touch.fingerId;
        if (!mClaimedTouches.Contains(fingerId))
        {
            mClaimedTouches.Add(fingerId);
            // Dictionary.Add throws if the finger id is already present. The Contains guard on
            // mClaimedTouches relies on the two collections staying in step.
            mLastTickTouches.Add(fingerId, touch.position);
            TouchBegin(fingerId);
        }
    }

    public virtual void ClaimMouseInput(int buttonNumber) {
        // Resets the reference position so the first delta does not include the movement made
        // before the claim.
        mLastTicksMousePosition = Input.mousePosition;
        // No duplicate check is made here, unlike ClaimTouch, so claiming the same button twice
        // adds it twice.
        mClaimedMouseInputs.Add(buttonNumber);
        MouseBegin(buttonNumber);
    }
    public virtual void ClaimControllerInput(int number) {
        // Handlers that do not want gamepad claims ignore the call entirely, so the pad is not
        // marked as claimed either.
        if (!WantsToClaim())
            return;
        
        GamePad g = GamePadController.GetGamePad(number);
        // The pad is marked as claimed on every call, while the handler is registered and
        // GamePadBegin runs only on the first claim of this number.
        g.SetIsClaimed(true, this);
        
        if (!mClaimedControllerInput.Contains(number))
        {
            GlobalGameObjects.InputMaster.ClaimInputHandler(this);
            mClaimedControllerInput.Add(number);
            GamePadBegin(number);
        }
    }

    public void ReleaseAllInputs(bool callInputEndMethods = false)
    {
        // Release mouse inputs
        for (int i = mClaimedMouseInputs.Count - 1; i >= 0; --i)
        {
            int mouseBtn = mClaimedMouseInputs[i];
            // If callInputEndMethods call the release function on
            if (callInputEndMethods)
                MouseEnded(mouseBtn);
            ReleaseMouseInput(mouseBtn);
        }
        // Release touches
        for (int i = mClaimedTouches.Count - 1; i >= 0; --i)
        {
            int fingerId = mClaimedTouches[i];
            Touch t;
            // If callInputEndMethods call the release function on
            if (callInputEndMethods && Helper.GetTouchByFingerId(fingerId, out t))
                TouchEnded(fingerId, t);
            ReleaseTouchInput(fingerId);
        }
        // Release controller inputs
        for (int i = mClaimedControllerInput.Count - 1; i >= 0; --i)
        {
            int number = mClaimedControllerInput[i];
            // If callInputEndMethods call the release function on
            if (callInputEndMethods)
                GamePadEnd(number);
            ReleaseControllerInput(number);
        }
    }

    public virtual void ReleaseMouseInput(int mouseBtn)
    {
        mClaimedMouseInputs.Remove(mouseBtn);
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
    }

    public virtual void ReleaseTouchInput(int fingerId)
    {
        mClaimedTouches.Remove(fingerId);
        mLastTickTouches.Remove(fingerId);
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
    }

    public virtual void ReleaseControllerInput(int number)
    {
        if (mClaimedControllerInput.Contains(number))
        {
            mClaimedControllerInput.Remove(number);
            if (GamePadController.GetGamePad(number).IsClaimedBy(this))
                GamePadController.GetGamePad(number).SetIsClaimed(false, null);
            if (GamePadController.GetGamePad(number).GetCursorOver() == this)
            {
                GamePadController.GetGamePad(number).SetCursorOver(null);
            }
                
            GamePadEnd(number);
        }
        // The InputMaster is notified even when this number was not claimed.
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
    }

    public virtual void HitTouch(int fingerId) { }
    public virtual void HitMouseInput(int buttonNumber) { }
    public virtual void HitControllerInput(int number) { }

    /// <summary>
    /// Mouse Begin. Mouse button is down.
    /// </summary>
    /// <param name="mouseBtn">Mouse button id.</param>
    protected virtual void MouseBegin(int mouseBtn) { }
    protected virtual void MouseEnded(int mouseBtn) { }
    /// <summary>
    /// Virtual function. Claimed mouse button is held down.
    /// </summary>
    protected virtual void MouseUpdate(int btnId, Vector3 movement) { }
    protected virtual void MouseWheelUpdate(float wheel) { }

    /// <summary>
    /// Touch began at certain position
    /// </summary>
    /// <param name="fingerId">Finger Id.</param>
    protected virtual void TouchBegin(int fingerId) { }
    protected virtual void TouchEnded(int fingerId, Touch t) { }
    protected virtual void TouchUpdate(int fingerId, Vector3 movement, Touch touch) { }

    /// <summary>
    /// gamepad input functions
    /// </summary>
    protected virtual void GamePadBegin(int index) { }
    protected virtual void GamePadEnd(int index) { }
    protected virtual void GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        // When X and Y are pressed in the same frame, neither shop opens.
        if (AllowShopHudToBeOpened() && gamePad.GetButtonDown(GamePadButton.kButtonX) && !gamePad.GetButtonDown(GamePadButton.kButtonY) && Config.ShowShop)
        {
            ShopHud shopHud = GlobalGameObjects.ShopHud;
            if (!shopHud.shopVisible)
            {
                Action ShowShopAction =
                    () => {
                        // Runs at the end of the frame. The shop opens only if the pad's claimee
                        // is still the handler under its cursor, so a claim that changed during
                        // the frame cancels it.
                        if (gamePad.GetClaimee() == gamePad.GetCursorInputHandler())
                        {
                            ShopGamePadInputHandler i = shopHud.GetComponentInChildren<ShopGamePadInputHandler>();
                            i.ActivateWithGamepad(gamePad);
                            GiveInputsToHandler(i);
                        }
                    };
                Helper.CallAtEndOfFrame(ShowShopAction, this);
            }
        }
        if (AllowResourceShopToBeOpened() && gamePad.GetButtonDown(GamePadButton.kButtonY) && !gamePad.GetButtonDown(GamePadButton.kButtonX))
        {
            OpenResourceShop();
        }
        if (AllowScreenshot() && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
        {
            // Either shoulder held while the other is newly pressed takes a single screenshot,
            // whichever is pressed first.
            if ((gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) && gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper)) || (gamePad.GetButton(GamePadButton.kButtonLeftShoulderUpper) && gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper)))
            {
                GlobalGameObjects.ScreenshotManager.TakeScreenshot(Camera.main.pixelWidth, Camera.main.pixelHeight, Camera.main);
            }
        }
    }

    protected void OpenResourceShop()
    {
        if (!PopupQueue.PopupCurrentlyActive<PopupResourceShop>())
        {
            GlobalGameObjects.ResourceDisplay.ShowAllResources(false);
            PopupQueue.CreatePopup<PopupResourceShop>(new PopupQueue.PopupResourceShopParameters
            {
                Resource = Resource.Gem,
                AddBackgroundPlane = true,
                ShopVisibility = PopupQueue.Visibility.kHide,
                ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
            });
        }
    }

    protected virtual bool GamePadReleaseable(int index) { return true; }

    protected virtual void LateUpdate()
    {
        // Hover uses the screen rectangle of the collider bounds' front corners, projected through
        // the reference camera. The bounds z is ignored, and only the collider on this object
        // counts, not children.
        if (mDetectMouseStates && gameObject.GetComponent<Collider>() != null)
        {
            Vector2 mousePos = Input.mousePosition;
            Camera referenceCamera = GetReferenceCamera();
            Vector2 leftTop = referenceCamera.WorldToScreenPoint( gameObject.GetComponent<Collider>().bounds.center + new Vector3(-gameObject.GetComponent<Collider>().bounds.extents.x, gameObject.GetComponent<Collider>().bounds.extents.y));
            Vector2 rightDown = referenceCamera.WorldToScreenPoint( gameObject.GetComponent<Collider>().bounds.center + new Vector3(gameObject.GetComponent<Collider>().bounds.extents.x, -gameObject.GetComponent<Collider>().bounds.extents.y));
            bool hovering = mousePos.x > leftTop.x && mousePos.x < rightDown.x && mousePos.y < leftTop.y && mousePos.y > rightDown.y;
            if (hovering && !lastTickHovering)
            {
                OnMouseEnter();
            }
            else if (hovering && lastTickHovering)
            {
                OnMouseHover();
            }
            else if (!hovering && lastTickHovering)
            {
                OnMouseLeave();
            }
            lastTickHovering = hovering;
        }
    }
    private bool lastTickHovering = false;

    public virtual Vector3 ClampInScreenBounds(Vector3 target, bool clampHorizontal = true, bool clampVertical = true)
    {
        Vector3 screenPos = GetReferenceCamera().WorldToScreenPoint(target);
        float buildShopWidth = GlobalGameObjects.ShopHud.GetCurrentWidth();
        // -1 marks "unchanged". Only overridden axes are mapped back, at the original depth.
        float newScreenX = -1;
        float newScreenY = -1;
        if (clampHorizontal)
        {
            if (screenPos.x > Screen.width)
            {
                newScreenX = Screen.width;
            }
            // The left limit is the shop's current width, checked after the right limit, so the
            // shop edge wins if both apply.
            if (screenPos.x < buildShopWidth)
            {
                newScreenX = buildShopWidth;
            }
        }
        if (clampVertical)
        {
            // The top limit leaves out the ad height.
            float adHeight = Config.GetAdHeight(true);
            if (screenPos.y > Screen.height - adHeight)
            {
                newScreenY = Screen.height - adHeight;
            }
            if (screenPos.y < 0)
            {
                newScreenY = 0;
            }
        }
        if (newScreenX != -1 || newScreenY != -1)
        {
            target = GetReferenceCamera().ScreenToWorldPoint(new Vector3(newScreenX == -1 ? screenPos.x : newScreenX, newScreenY == -1 ? screenPos.y : newScreenY, screenPos.z));
        }
        return target;
    }

    /// <summary>
    /// Sets the priority value.
    /// </summary>
    public void SetPriority(float value) { mPriority = value; }

    /// <summary>
    /// Used to telly the CameraController where to move the camera.
    /// </summary>
    public virtual void ApplyCameraScrolling(Vector3 screenPosition, Vector3 startPosition, bool scrollUpwards = false, bool zoomOutAtBottomEdge = false )
    {
        float buildShopWidth = GlobalGameObjects.ShopHud.GetCurrentWidth();
        float screenWidthOfScrolling = Screen.width * CameraController.SCREEN_RATIO_OF_SCROLLING;
        // Initialize delta calculation data
        if (mLastScrollingInputStartPosition != startPosition)
        {
            mLastScrollingInputStartPosition = startPosition;
            mScrollingInputDeltaX = 0;
            mLastScrollingInputPosition = screenPosition;
            mAllowScrollingAtScreenBorder = false;
        }
        // if we don't already know it's ok to scroll
        if (!mAllowScrollingAtScreenBorder)
        {
            // if objectScreenPos X is inbetween DIRECTION_BORDER_WIDTH and screenwidth - DIRECTIONBORDERWIDTH then it's ok to start scrolling
            if (screenPosition.x > screenWidthOfScrolling + buildShopWidth && screenPosition.x < Screen.width - screenWidthOfScrolling)
            {
                mAllowScrollingAtScreenBorder = true;
            }
            else if (screenPosition.x < screenWidthOfScrolling + buildShopWidth || screenPosition.x > Screen.width - screenWidthOfScrolling)
            {
                // otherwise, calculate the delta x and add it to our total delta.
                float deltaScalar = 0;
                // if pos is left, we take mLastScrollingInputPosition - screenPosition, else screenPosition - mLastScrollingInputPosition
                if (screenPosition.x < screenWidthOfScrolling + buildShopWidth)
                    deltaScalar = Mathf.Max(mLastScrollingInputPosition.x - screenPosition.x, 0);
                else
                    deltaScalar = Mathf.Max(screenPosition.x - mLastScrollingInputPosition.x, 0);

                mScrollingInputDeltaX += deltaScalar;
                // if it's over treshold, allow the scrolling
                if (mScrollingInputDeltaX > Screen.width * CameraController.SCREEN_RATIO_OF_SCROLLING)
                {
                    mAllowScrollingAtScreenBorder = true;
                }
                mLastScrollingInputPosition = screenPosition;
            }
        }
        // if we know we're at the edge, let the mCameraController do its thing.
        if (mAllowScrollingAtScreenBorder)
        {
            mCameraController.ApplyCameraScrolling(screenPosition, startPosition, scrollUpwards, zoomOutAtBottomEdge);
        }
    }


    /// <summary>
    /// Gives current inputs to existing handler, releases the inputs at this handler
    /// </summary>
    /// <param name="handler">Handler.</param>
    public virtual void GiveInputsToHandler(InputHandler handler)
    {
        // The indices are read before ReleaseAllInputs empties the lists. ReleaseAllInputs runs
        // without end callbacks, and the callbacks are sent here only for inputs that are still
        // live.
        int claimedMouse = GetClaimedMouseIndex();
        int claimedTouch = GetClaimedTouchIndex();
        int claimedGamepad = GetClaimedGamepadIndex();
        ReleaseAllInputs();
        GlobalGameObjects.InputMaster.ClaimInputHandler(handler);
        if (claimedMouse >= 0)
        {
            // MouseEnded gets the first held button of 0..2, which may differ from the claimed
            // button.
            for (int i = 0; i < 3; ++i)
            {
                if (Input.GetMouseButton(i))
                {
                    MouseEnded(i);
                    break;
                }
            }
            handler.ClaimMouseInput(claimedMouse);
        }
        if (claimedTouch >= 0)
        {
            for (int i = 0, count = Input.touches.Length; i < count; ++i)
            {
                Touch t = Input.touches[i];
                if (t.fingerId == claimedTouch)
                {
                    TouchEnded(t.fingerId, t);
                    handler.ClaimTouch(t);
                    break;
                }
            }
        }
        if (claimedGamepad >= 0)
        {
            GamePadEnd(claimedGamepad);
            if (handler.WantsToClaim())
            {
                handler.ClaimControllerInput(claimedGamepad);
            } else
            {
                handler.HitControllerInput(claimedGamepad);
            }
            // The cursor-over is cleared so the pad's hover target is found again for the new
            // handler.
            GamePadController.GetGamePad(claimedGamepad).SetCursorOver(null);
        }
    }

    /// <summary>
    /// Gets the claimed mouse index.
    /// </summary>
    /// <returns>The claimed mouse index.</returns>
    public int GetClaimedMouseIndex() { if (mClaimedMouseInputs.Count > 0) return mClaimedMouseInputs[0]; return -1; }
    /// <summary>
    /// Gets the claimed touch index.
    /// </summary>
    /// <returns>The claimed touch index.</returns>
    public int GetClaimedTouchIndex() { if (mClaimedTouches.Count > 0) return mClaimedTouches[0]; return -1; }
    /// <summary>
    /// Gets the claimed gamepad index.
    /// </summary>
    /// <returns>The claimed gamepad index.</returns>
    public int GetClaimedGamepadIndex() { if (mClaimedControllerInput.Count > 0) return mClaimedControllerInput[0]; return -1; }

    bool initialized = false;

    /// <summary>
    /// True if this claims GamePad inputs.
    /// </summary>
    public abstract bool WantsToClaim();

    /// <summary>
    /// True if this inputhandler should allow the player to open the shop with gamepad.
    /// </summary>
    protected virtual bool AllowShopHudToBeOpened() { return false; }
    protected virtual bool AllowResourceShopToBeOpened() { return false; }

    /// <summary>
    /// True if this inputhandler should allow the player to take a screenshot with gamepad.
    /// </summary>
    protected virtual bool AllowScreenshot() { return true; }


    public virtual void RecalculateColliderSize()
    {
        Helper.CalculateCombinedBoundsForColliders(GetComponentsInChildren<Collider>(true), transform.position, ref _minColliderDimensions, ref _maxColliderDimensions, ref _averageColliderCenter);
        if (transform.localScale.x < 0)
        {
            // A negative x scale mirrors the bounds around the pivot. The old min is kept before
            // min is overwritten, then min becomes -max and max becomes -min. Example: min -1 and
            // max 3 become min -3 and max 1.
            float magicOffset = -_minColliderDimensions.x;
            _minColliderDimensions.x = -_maxColliderDimensions.x;
            _maxColliderDimensions.x = magicOffset;
            _averageColliderCenter.x *= -1;
        }
        mScaleWhenCalculatedColliderBounds = transform.localScale;
    }

    public float GetPriority()
    {
        return mPriority;
    }

    public virtual Vector3 GetPositionForDecayBar()
    {
        // A minimum height of 0.5 keeps the bar above very flat objects. The bar is placed 2 units
        // in front of the UI camera.
        float height = Mathf.Max(maxColliderDimensions.y, 0.5f);
        Vector3 maxScreenpos = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * height);
        maxScreenpos.z = 0;
        PlaceableObjectData pod = GetComponent<PlaceableObjectData>();
        Vector3 offet = new Vector3(0, pod != null ? pod.buttonOffset : 0, 0);
        return GlobalGameObjects.UICamera.ScreenToWorldPoint(maxScreenpos + new Vector3(0, 0, 2)) + offet;
    }

    public virtual Vector3 GetHighlightedSize()
    {
        return GetComponentInChildren<BoxCollider>().bounds.size;
    }

    public virtual Vector3 GetHighlightedPosition()
    {
        return GetComponentInChildren<BoxCollider>().bounds.center;
    }

    #region IPoolable implementation
    /// <summary>
    /// Called when an object is activated
    /// </summary>
    public void OnActivated()
    {
        RecalculateColliderSize();
    }
    /// <summary>
    /// Called when an object is deactivated.
    /// </summary>
    public void OnDeactivated()
    {
        // Pooled deactivation releases without end callbacks.
        ReleaseAllInputs();
    }

    /// <summary>
    /// Called on first time creation by the PushObjectPool
    /// Not called when instantiating a new item and adding it to the pool ( only available through the Add-function anyway )
    /// </summary>
    public void OnCreated()
    {
    }

    /// <summary>
    /// Bigger number means it will be placed before other items
    /// when making space for a new item
    /// </summary>
    public int GetPoolPriority()
    {
        return 0;
    }
    #endregion
}
