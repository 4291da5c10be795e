/*
 * Composes input behaviour from IInputModule components: it keeps a sorted, duplicate-free list
 * and forwards mouse, touch, gamepad and hit events to the modules from the end of the list
 * backwards. Begin and update events stop at the first module that returns true, while end events
 * reach every module with a flag saying whether an earlier one already released. Claim, pause,
 * shop and release-on-A decisions combine the modules' answers. A controller claim registers the
 * handler as a back-button receiver until no controller claim remains. Modules can be added before
 * Start because AddInputModule initializes lazily.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModularInputHandler : InputHandler, IBackButtonReceiver, IInputModuleDispatcher {
    public enum InputMode {
        kModeNone,
        kModeSheepMove,
        kModeSheepRoll,
        kModeSheepThrow,
        kModeSheepToy
    }
    /// <summary>
    /// Dispatch walks this list backwards, so after sorting the last element gets each event first;
    /// the list is null until Init runs.
    /// </summary>
    private List<IInputModule> mInputModules;
    private bool mInitialized;
    /// <summary>
    /// When set, WantsToClaim refuses and the Hit methods ignore input, but end and release events
    /// still reach the modules.
    /// </summary>
    private bool mBlockInput;

    public delegate void OnInputBlocked();
    /// <summary>
    /// Invoked from WantsToClaim only when claiming is refused solely because input is blocked,
    /// that is while enabled and initialized.
    /// </summary>
    public OnInputBlocked onInputBlocked;

    public InputMode inputMode = InputMode.kModeNone;

    protected override void Start() {
        base.Start();
        Init();
    }

    public override bool WantsToClaim() {
        if (!enabled || mBlockInput || !mInitialized) {
            if (mBlockInput && enabled &&  mInitialized && onInputBlocked != null) {
                onInputBlocked();
            }
            return false;
        }
        // Every module is asked with no short-circuit; the result is true if any module wants to
        // claim, and while paused only if some module also continues on pause.
        bool claim = false;
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            claim |= mInputModules[i].WantsToClaim();
        }
        return claim && (!GlobalGameObjects.PauseHandler.IsPaused() || ContinueOnPause());
    }

    private void Init() {
        // Start and the add and remove methods may all call this, and only the first call resets
        // inputMode and creates the list.
        if (mInitialized) {
            return;
        }
        mInitialized = true;
        inputMode = InputMode.kModeNone;
        mInputModules = new List<IInputModule>();
    }

    public void FindInputModules() {
        // GetComponents returns every IInputModule on this GameObject; AddInputModule skips ones
        // already registered.
        IInputModule[] allModules = GetComponents<IInputModule>();
        for (int i = 0; i < allModules.Length; i++) {
            AddInputModule(allModules[i]);
        }
    }

    protected override float GetInputValue(Vector3 screenPosition) {
        // Takes the highest value among modules that currently want to claim; e.g. values 0.4 and
        // 0.9 give 0.9. The base value applies only when none is above zero.
        float highestValue = 0f;
        for (int i = 0; i < mInputModules.Count; i++) {
            if (mInputModules[i].WantsToClaim()) {
                highestValue = Mathf.Max(highestValue, mInputModules[i].GetInputValue(screenPosition));
            }
        }
        if (highestValue > 0f) {
            return highestValue;
        }
        return base.GetInputValue(screenPosition);
    }

    public void AddInputModule(IInputModule module) {
        if (!mInitialized) {
            Init();
        }
        if (mInputModules.Contains(module)) {
            return;
        }
        mInputModules.Add(module);
        // Sorting after each insertion makes dispatch order depend on the modules' comparison
        // rather than on the order they were added.
        mInputModules.Sort();
    }

    public void RemoveInputModule(IInputModule module) {
        if (!mInitialized) {
            Init();
        }
        mInputModules.Remove(module);
    }


    public List<IInputModule> GetModules() {
        return mInputModules;
    }

    /// <summary>
    /// Matches the exact runtime type, so a module of a subclass of T is not returned; returns
    /// default(T) when nothing matches.
    /// </summary>
    public T GetModule<T>() where T : IInputModule {
        for (int i = 0; i < mInputModules.Count; i++) {
            if (mInputModules[i].GetType() == typeof(T)) {
                return (T) mInputModules[i];
            }
        }
        return default(T);
    }
    #region mouse

    protected override void MouseBegin(int mouseBtn) {
        // The first module that returns true consumes the event and the remaining ones are
        // skipped.
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            if (mInputModules[i].MouseBegin(mouseBtn)) {
                break;
            }
        }
    }

    protected override void MouseUpdate(int btnId, Vector3 movement) {
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            if (mInputModules[i].MouseUpdate(btnId, movement)) {
                break;
            }
        }
    }

    protected override void MouseWheelUpdate(float wheel) {
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            if (mInputModules[i].MouseWheelUpdate(wheel)) {
                break;
            }
        }
    }

    protected override void MouseEnded(int mouseBtn) {
        bool release = false;
        // Every module is told; release turns true once any module reports a release and is passed
        // on, so later modules know the input was already handled.
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            release |= mInputModules[i].MouseEnded(mouseBtn, release);
        }
        inputMode= InputMode.kModeNone;
    }

    #endregion

    #region touch

    protected override void TouchBegin(int fingerId) {
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            if (mInputModules[i].TouchBegin(fingerId)) {
                break;
            }
        }
    }

    protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch) {
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            if (mInputModules[i].TouchUpdate(fingerId, movement, touch)) {
                break;
            }
        }
    }

    protected override void TouchEnded(int fingerId, Touch t) {
        bool release = false;
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            release |= mInputModules[i].TouchEnded(fingerId, t, release);
        } 
        if (mClaimedTouches.Count <= 1) // <= 1 because TouchEnded is called before InputHandler releases claimed touches
        {
            inputMode = InputMode.kModeNone;
        }
    }

    #endregion

    #region gamepad

    protected override void GamePadBegin(int index) {
        for (int i = mInputModules.Count- 1; i >= 0; i--) {
            if (mInputModules[i].GamePadBegin(index)) {
                break;
            }
        }
    }

    protected override void GamePadUpdate(GamePad gamePad, Vector3 movement) {
        // The base update runs first, then the modules in reverse order until one consumes the
        // update.
        base.GamePadUpdate(gamePad, movement);
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            if (mInputModules[i].GamePadUpdate(gamePad, movement)) {
                break;
            }
        }
        if (gamePad.GetButtonUp(GamePadButton.kButtonA)) {
            // Starts true and is ANDed, so the pad is released on A-up only if every module
            // agrees; with no modules it is always released.
            bool releaseGamepad = true;
            for (int i = mInputModules.Count - 1; i >= 0; i--) {
                releaseGamepad &= mInputModules[i].ShouldReleaseGamePadInputWhenButtonAIsReleased();
            }
            if (releaseGamepad) {
                ReleaseControllerInput(gamePad.GetIndex());
            }
        }
    }

    protected override void GamePadEnd(int index) {
        bool release = false;
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            release |= mInputModules[i].GamePadEnd(index, release);
        }
        inputMode = InputMode.kModeNone;
    }

    #endregion

    public override void HitTouch(int fingerId) {
        // The same gate as WantsToClaim but without the onInputBlocked callback; every module
        // receives the hit and none can stop it.
        if (mBlockInput || !mInitialized || !enabled) {
            return;
        }
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            mInputModules[i].HitTouch(fingerId);
        }
    }

    public override void HitMouseInput(int buttonNumber) {
        if (mBlockInput || !mInitialized || !enabled) {
            return;
        }
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            mInputModules[i].HitMouseInput(buttonNumber);
        }
    }

    public override void HitControllerInput(int number) {
        if (mBlockInput || !mInitialized || !enabled) {
            return;
        }
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            mInputModules[i].HitControllerInput(number);
        }
    }

    public void SetHeightMode(InputHeightMode heightMode) {
        mHeightMode = heightMode;
    }

    public List<int> GetClaimedControllerInputs() {
        // Returns the base list itself, so callers see later claims and releases, and any change
        // they make affects this handler.
        return mClaimedControllerInput;
    }

    public List<int> GetClaimedTouches() {
        return mClaimedTouches;
    }

    public List<int> GetClaimedMouseInputs() {
        return mClaimedMouseInputs;
    }

    public override void ClaimControllerInput(int number) {
        base.ClaimControllerInput(number);
        // Each controller claim registers this handler for back-button presses;
        // ReleaseControllerInput unregisters it.
        GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
    }

    protected override bool AllowResourceShopToBeOpened() {
        // True if any module allows the shop; with no modules it is false.
        bool allowed = false;
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            allowed |= mInputModules[i].AllowResourceShopToBeOpened();
        }
        return allowed;
    }

    public override void ReleaseMouseInput(int mouseBtn) {
        base.ReleaseMouseInput(mouseBtn);
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            mInputModules[i].ReleaseMouseInput(mouseBtn);
        }

    }

    public override void ReleaseTouchInput(int fingerId) {
        base.ReleaseTouchInput(fingerId);
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            mInputModules[i].ReleaseTouchInput(fingerId);
        }
    }

    public override void ReleaseControllerInput(int number) {
        base.ReleaseControllerInput(number);
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            mInputModules[i].ReleaseControllerInput(number);
        }

        // Only releasing the last claimed controller unregisters the back-button receiver, so
        // another pad still claimed keeps it active.
        if (mClaimedControllerInput.Count <= 0) {
            GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
        }
    }

    public override bool ContinueOnPause() {
        bool continueOnPause = false;
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            continueOnPause |= mInputModules[i].ContinueOnPause();
        }
        return continueOnPause;
    }

    public void BlockInput(bool block) {
        mBlockInput = block;
    }

    public override Vector3 GetHighlightedPosition() {
        if (mInputModules != null) {
            System.Func<Vector3> highlightMethod = null;
            int highestPriority = 0;
            // Only modules with priority above zero and a non-null method are considered. Because
            // the comparison is strict, a tie goes to the module visited first, the later one in
            // the list; e.g. priority 3 at index 0 and at index 2 picks index 2.
            for (int i = mInputModules.Count - 1; i >= 0; i--) {
                System.Func<Vector3> candidateMethod = mInputModules[i].GetHighlightPositionMethodPointer();
                int priority = mInputModules[i].priority;
                if (candidateMethod != null && highestPriority < priority) {
                    highlightMethod = candidateMethod;
                    highestPriority = priority;
                }
            }
            if (highlightMethod != null) {
                return highlightMethod();
            }
        }
        return base.GetHighlightedPosition();
    }

    public override Vector3 GetHighlightedSize() {
        // Uses the same priority rule as GetHighlightedPosition, so a module that supplies both
        // methods provides both position and size.
        if (mInputModules != null) {
            System.Func<Vector3> highlightMethod = null;
            int highestPriority = 0;
            for (int i = mInputModules.Count - 1; i >= 0; i--) {
                System.Func<Vector3> candidateMethod = mInputModules[i].GetHighlightSizeMethodPointer();
                int priority = mInputModules[i].priority;
                if (candidateMethod != null && highestPriority < priority) {
                    highlightMethod = candidateMethod;
                    highestPriority = priority;
                }
            }
            if (highlightMethod != null) {
                return highlightMethod();
            }
        }
        return base.GetHighlightedSize();
    }

    #region BackButtonReceiver implementation

    public void OnBackButtonPressed() {
        // Modules are notified before all inputs are released, so they still hold their claimed
        // inputs while handling back.
        for (int i = mInputModules.Count - 1; i >= 0; i--) {
            mInputModules[i].OnBackButtonPressed();
        }
        ReleaseAllInputs(false);
    }

    public int GetBackButtonPriority() {
        return 6;
    }

    #endregion

    /// <summary>
    /// The list is otherwise sorted only when a module is added, so changes to what the modules
    /// compare on take effect only after this call.
    /// </summary>
    public void SortModules() {
        mInputModules.Sort();
    }
}
