/*
 * Routes touch, mouse and gamepad presses to scene objects, then runs each frame's input updates
 * for the handlers that claimed them. Each press is raycast first through the UI camera and then,
 * if nothing is hit there, through the main camera. The winning handler is told about the press
 * and added to a claimed list; when nothing is hit, a fallback handler on defaultGameObject claims
 * it instead. Claimed handlers get UpdateInputs every frame until ReleaseClaimedInput queues them
 * for removal, which only takes effect at the end of Update. A separate ObjectHighlightHandler
 * reads the registered handler list to pick, for each requester such as a gamepad cursor, the
 * nearest matching object and draw a four-corner highlight around it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine;
using Object = UnityEngine.Object;

[AddComponentMenu("CloudsAndSheep/Interact/InputMaster")]
public class InputMaster : MonoBehaviour
{
    public const float VALUE_NOT_INTERESTED = 1e+07f;
    private Camera mUiCamera;
    private ModularInputHandler mFallbackInputHandler;
    /// <summary>
    /// Set by TouchUpdate when a touch begins; MouseUpdate reads it later in the same Update to
    /// skip left clicks. It is reset only when Update gets past the block check.
    /// </summary>
    private bool mTouchDownThisTick = false;
    public GameObject defaultGameObject;
    private List<InputHandler> _currentlyActiveInputHandlers = null;
    /// <summary>
    /// The list is created on first access, so handlers can register before Start runs.
    /// ObjectHighlightHandler searches this list for highlight targets.
    /// </summary>
    public List<InputHandler> CurrentlyActiveInputHandlers
    {
        get 
        {
            if (_currentlyActiveInputHandlers == null)
            {
                _currentlyActiveInputHandlers = new List<InputHandler>();
            }
            return _currentlyActiveInputHandlers;
        }
    }
    /// <summary>
    /// Handlers that currently own an input and get UpdateInputs each frame. The list is ordered by
    /// when each handler was claimed, and a handler appears at most once.
    /// </summary>
    private List<InputHandler> mClaimedHandler;
    /// <summary>
    /// Removals waiting to be applied at the end of Update. Deferring them keeps mClaimedHandler
    /// unchanged while the claimed handlers run UpdateInputs.
    /// </summary>
    private List<InputHandler> mRemoveClaimedHandler;
    /// <summary>
    /// When set, a press that misses the UI camera can only reach this handler through the main
    /// camera raycast in HitTargets.
    /// </summary>
    private InputHandler mExclusiveHandler;
    /// <summary>
    /// Nesting count for BlockAllInputs. Input stays blocked while it is above zero.
    /// </summary>
    private int mBlockInputsCounter = 0;

	void Start ()
	{
        // The gamepad controller is initialised before any of the handlers below are fetched.
        GamePadController.Init();
	    mUiCamera = GlobalGameObjects.UICamera;
        mFallbackInputHandler = defaultGameObject.GetComponent<ModularInputHandler>();
	    mClaimedHandler = new List<InputHandler>();
        mRemoveClaimedHandler = new List<InputHandler>();
        


	    // Each controller attach or detach shows a localized text-only message.
	    InputManager.OnDeviceDetached += device => 
            MessageSystem.ShowMessage<TextOnlyMessage>(galrerel.Language.Get("T_MESSAGE_CONTROLLER_DISCONNECTED"));
	    InputManager.OnDeviceAttached += device => 
            MessageSystem.ShowMessage<TextOnlyMessage>(galrerel.Language.Get("T_MESSAGE_CONTROLLER_CONNECTED"));
	}

    /// <summary>
    /// A handler appears at most once in the list, so registering it twice has no effect.
    /// </summary>
    public void RegisterInputHandler(InputHandler that)
    {
        if (!this.CurrentlyActiveInputHandlers.Contains(that))
        {
            this.CurrentlyActiveInputHandlers.Add(that);
        }
    }

    public void RemoveInputHandler(InputHandler that)
    {
        this.CurrentlyActiveInputHandlers.Remove(that);
    }

    /// <summary>
    /// Calls nest. For example, block, block, unblock leaves the counter at 1, so cursors stay
    /// blocked; a second unblock brings it to 0 and frees them. Extra unblocks are clamped at 0 and
    /// do nothing.
    /// </summary>
    public void BlockAllInputs(bool blockInputs)
    {
        if (blockInputs)
        {
            mBlockInputsCounter++;
            if (mBlockInputsCounter > 0)
            {
                // Only handlers whose GetClaimedGamepadIndex is negative are released here;
                // handlers holding a gamepad index stay claimed. The walk goes backwards, and
                // ReleaseClaimedInput only queues the removal, so the list is not changed during
                // the loop.
                for (int i = mClaimedHandler.Count - 1; i >= 0; i--)
                {
                    if (mClaimedHandler[i].GetClaimedGamepadIndex() < 0)
                    {
                        mClaimedHandler[i].ReleaseAllInputs(false);
                        ReleaseClaimedInput(mClaimedHandler[i]);
                    }
                }
            }
            
            // Cursors are blocked on every block call, even when the counter was already above
            // zero.
            List<GamePad> gamePads = GamePadController.GetActiveGamePads();
            for (int i = 0; i < gamePads.Count; i++)
            {
                gamePads[i].SetCursorBlocked(true);
            }
        }
        else
        {
            int oldState = mBlockInputsCounter;
            mBlockInputsCounter = Mathf.Max(mBlockInputsCounter - 1, 0);
            // Cursors are freed only on the transition from blocked to unblocked, not on extra
            // unblock calls made at zero.
            if (mBlockInputsCounter == 0 && oldState > 0)
            {
                
                List<GamePad> gamePads = GamePadController.GetActiveGamePads();
                for (int i = 0; i < gamePads.Count; i++)
                {
                    gamePads[i].SetCursorBlocked(false);

                    // If the shop is open when input comes back, each cursor passes its inputs to
                    // the shop's gamepad handler, so the pad keeps driving the shop.
                    if (GlobalGameObjects.ShopHud.IsShopOnScreen())
                    {
                        gamePads[i].GetCursorInputHandler().GiveInputsToHandler(GlobalGameObjects.ShopHud.GetGamePadInputHandler());
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Runs in this order each frame: new touches, mouse presses and gamepad presses claim
	/// handlers; null entries are pruned; claimed handlers run UpdateInputs; queued releases are
	/// applied; and finally the back key is handled.
	/// </summary>
	void Update ()
	{
        // While blocked, nothing runs, including the queued releases and the back key. Releases
        // queued by BlockAllInputs wait until input is unblocked.
        if (mBlockInputsCounter > 0)
        {
            return;
        }

        mTouchDownThisTick = false;
        if (mFallbackInputHandler == null)
        {
            mFallbackInputHandler = defaultGameObject.GetComponent<ModularInputHandler>();
        }

        // Touch is processed before the mouse so that mTouchDownThisTick is already set when
        // MouseUpdate checks it.
        if (Input.touchCount > 0)
        {
            TouchUpdate();
        }

        if (Input.mousePresent)
        {
            MouseUpdate();
        }

        // Pads are refreshed before GamePadUpdate reads their button states.
        GamePadController.UpdateGamePads();
	    if (InputManager.Devices.Count > 0)
	    {
            GamePadUpdate();
	    }

        for (int i1 = 0; i1 < CurrentlyActiveInputHandlers.Count; i1++)
        {
            InputHandler inputHandler = CurrentlyActiveInputHandlers[i1];
            if (inputHandler == null)
            {
                CurrentlyActiveInputHandlers.Remove(inputHandler);
            }
        }

        // Null entries at the tail are popped until the last live handler is found. That handler
        // marks where the update loop below stops.
        if (mClaimedHandler.Count > 0)
        {
            InputHandler lastClaimed = null;
            do
            {
                lastClaimed = mClaimedHandler[mClaimedHandler.Count - 1];
                if (lastClaimed == null)
                {
                    mClaimedHandler.RemoveAt(mClaimedHandler.Count - 1);
                }
            } while (lastClaimed == null && mClaimedHandler.Count > 0);

            if (lastClaimed != null)
            {
                // Each live handler up to and including lastClaimed gets UpdateInputs. A null met
                // on the way is removed, and i-- makes the loop revisit the index that the next
                // entry has moved into.
                bool foundTarget = false;
                for (int i = 0; i < mClaimedHandler.Count && !foundTarget; i++)
                {
                    foundTarget = mClaimedHandler[i] == lastClaimed;
                    InputHandler ih = mClaimedHandler[i];
                    if (ih != null)
                    {
                        ih.UpdateInputs();
                    }
                    else
                    {
                        mClaimedHandler.RemoveAt(i);
                        i--;
                    }
                }
                if (!foundTarget)
                {
                    Debug.LogWarning("Couldn't find target element.");
                }
            }
        }
        // Queued releases are applied only now, after every claimed handler has run. A handler
        // that was claimed again before this point has already been taken off the queue by
        // ClaimInputHandler.
        for (int i = mRemoveClaimedHandler.Count - 1; i >= 0; i--)
        {
            InputHandler ih = mRemoveClaimedHandler[i];
            mClaimedHandler.Remove(ih);
            mRemoveClaimedHandler.RemoveAt(i);
        }

        // The back key is handled after the input updates, so it sees any back-button receivers
        // that were added or removed this frame.
        HandleBackKey();
	}

    /// <summary>
    /// Asks every claimed handler to release its inputs and queues each one for removal. The
    /// removals take effect in the next unblocked Update.
    /// </summary>
    public void ReleaseAllInputs(bool callInputEndMethods)
    {
        for (int i = mClaimedHandler.Count - 1; i >= 0; i--)
        {
            mClaimedHandler[i].ReleaseAllInputs(callInputEndMethods);
            ReleaseClaimedInput(mClaimedHandler[i]);
        }
    }

    /// <summary>
    /// Does nothing during a state transition. Otherwise it opens the settings menu and passes
    /// whether the game is currently in the Menu state.
    /// </summary>
    public void OnBackKeyFallback()
    {
        if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Transition)
        {
            return;
        }
        GlobalGameObjects.MainMenuController.OpenSettingsMenu(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu, false);
    }

    /// <summary>
    /// Kept sorted with the highest GetBackButtonPriority first, so index 0 is the receiver that
    /// gets the back press.
    /// </summary>
    List<IBackButtonReceiver> mBackButtonReceiver = new List<IBackButtonReceiver>();
    public void AddBackButtonReceiver(IBackButtonReceiver receiver)
    {
        if (!mBackButtonReceiver.Contains(receiver))
        {
            mBackButtonReceiver.Add(receiver);
            // The list is re-sorted on every add. Removal does not need a sort because removing an
            // entry keeps the remaining order.
            mBackButtonReceiver.Sort(new BackButtonReceiverComparer());
        }
    }

    public void RemoveBackButtonReceiver(IBackButtonReceiver receiver)
    {
        mBackButtonReceiver.Remove(receiver);
    }

    /// <summary>
    /// Escape or the B button on any active pad counts as one back press per frame. A press goes to
    /// the top receiver if there is one, otherwise to closing a visible shop, otherwise to the
    /// settings fallback.
    /// </summary>
    private void HandleBackKey()
    {
        bool isClicked = false;
        isClicked |= Input.GetKeyDown(KeyCode.Escape);
        List<GamePad> gamePads = GamePadController.GetActiveGamePads();
        for (int i = gamePads.Count - 1; i >= 0; i--)
        {
            isClicked |= gamePads[i].GetButtonDown(GamePadButton.kButtonB);
        }
        if (isClicked)
        {
            if (mBackButtonReceiver.Count > 0)
            {
                IBackButtonReceiver receiver = mBackButtonReceiver[0];
                // Equals(null) is used here: when the receiver is a UnityEngine.Object that has
                // been destroyed, Unity's Equals override reports it as null, and the fallback
                // runs instead.
                if (!receiver.Equals(null))
                {
                    receiver.OnBackButtonPressed();
                }
                else
                {
                    OnBackKeyFallback();
                }
            }
            else if (GlobalGameObjects.ShopHud.shopVisible)
            {
                GlobalGameObjects.ShopHud.CloseShop();
            }
            else
            {
                OnBackKeyFallback();
            }
        }
    }

    /// <summary>
    /// Only queues the handler; Update removes it from mClaimedHandler after the claimed handlers
    /// have run. Duplicate requests are ignored.
    /// </summary>
    public void ReleaseClaimedInput(InputHandler handler)
    {
        if (!mRemoveClaimedHandler.Contains(handler))
        {
            mRemoveClaimedHandler.Add(handler);
        }
    }

    /// <summary>
    /// Fetches the fallback handler again when it is null, which covers calls made before Start.
    /// </summary>
    public ModularInputHandler GetFallbackInputHandler()
    {
        if (mFallbackInputHandler == null)
        {
            mFallbackInputHandler = defaultGameObject.GetComponent<ModularInputHandler>();
        }
        return mFallbackInputHandler;
    }

    /// <summary>
    /// Scans every collider on the RaycastOnly, UI and Clouds layers within 100 units. It reports
    /// two results: bestInput, the claiming handler with the highest GetPrioritizedInputValue, and
    /// hitInput, the best non-claiming hit found while no claimer has been seen. Handlers already
    /// holding user input, handlers paused without ContinueOnPause, and hits outside a handler's
    /// InputArea are skipped.
    /// </summary>
    private void FindTargets(Ray ray, Vector3 screenpos, ref InputHandler bestInput, ref InputHandler hitInput)
    {
        int rayCastLayerMask = LayerMask.GetMask(new string[] { "RaycastOnly", "UI", "Clouds" });
        RaycastHit[] hit = Physics.RaycastAll(ray, 100, rayCastLayerMask);
        float bestValue = 0;
        float highestHit = 0;
        float bestPriority = 0;
        InputHandler highestPriorityOverall = null;
        float highestPriorityOverallValue = 0;
        for (int h = 0; h < hit.Length; h++)
        {
            RaycastHit artefact = hit[h];
            // A collider without its own InputHandler can point to one through an InputCollider
            // component.
            InputHandler inputHandler = artefact.collider.gameObject.GetComponent<InputHandler>();
            if (inputHandler == null)
            {
                inputHandler = InputMaster.GetHandlerFromInputCollider(artefact.collider);
            }
            if (inputHandler != null && !inputHandler.HasUserInput())
            {
                if (!GlobalGameObjects.PauseHandler.IsPaused() || inputHandler.ContinueOnPause())
                {
                    // Colliders tagged IgnoreInputArea skip the InputArea test, so any point on
                    // them counts.
                    if (!artefact.collider.CompareTag("IgnoreInputArea"))
                    {
                        InputArea inputArea = inputHandler.GetInputArea();
                        if (inputArea != null && !inputArea.IsAreaHit(artefact.point))
                        {
                            continue;
                        }
                    }

                    if (inputHandler.WantsToClaim())
                    {
                        float prioritizedInputValue = inputHandler.GetPrioritizedInputValue(screenpos);
                        float priority = inputHandler.GetPriority();
                        // Tracks the highest priority among all claiming handlers, even ones that
                        // lose on value. Priorities of 0 or below are never recorded.
                        if (priority > highestPriorityOverallValue)
                        {
                            highestPriorityOverallValue = priority;
                            highestPriorityOverall = inputHandler;
                        }

                        // Values must be strictly greater, so on a tie the first hit wins. A
                        // handler that takes the lead skips the hit scoring below.
                        if (prioritizedInputValue > bestValue)
                        {
                            bestValue = prioritizedInputValue;
                            bestInput = inputHandler;
                            bestPriority = priority;
                            continue;
                        }
                    }

                    //if inputHandler doesn't claim input choose highest priority otherwise most close will do
                    if (bestInput == null)
                    {
                        // The score is priority divided by distance. For example, priority 10 at
                        // distance 2 scores 5 and priority 6 at distance 1 scores 6, so the nearer
                        // one wins. Scoring stops once any claimer has been chosen.
                        float workingValue = inputHandler.GetPriority() / artefact.distance;
                        if (workingValue > highestHit)
                        {
                            highestHit = workingValue;
                            hitInput = inputHandler;
                        }
                    }
                }
            }
        }

        // A claimer with priority 10000 or more overrides the value winner, unless the value
        // winner's own priority is already 10000 or more. For example, a winner with priority 50
        // loses to any claimer with priority 10000.
        if (bestPriority < 10000 && highestPriorityOverallValue >= 10000) //highest priority allways wins
        {
            bestInput = highestPriorityOverall;
        }
    }

    private delegate void InputAction(InputHandler arg);

    /// <summary>
    /// What it returns depends on onlyHit. With onlyHit false, it returns the claiming handler, or
    /// null after passing a non-claiming hit to the hit callback. With onlyHit true, it returns the
    /// non-claiming hit handler, or null when a claimer was found. onlyHud stops the search after
    /// the UI camera.
    /// </summary>
    private InputHandler HitTargets(Vector3 screenpos, InputAction hit, bool onlyHit = false, bool onlyHud = false)
    {
        screenpos.z = float.MinValue;
        InputHandler bestInput = null;
        InputHandler hitInput = null;

        // The UI camera is tried first. The main camera is used only when this raycast finds
        // neither a claimer nor a hit.
        Ray ray = GlobalGameObjects.UICamera.ScreenPointToRay(screenpos);
        FindTargets(ray, screenpos, ref bestInput, ref hitInput);

        // Which target wins depends on onlyHit. When a claimer wins, the hit callback is not
        // invoked.
        if (bestInput != null)
        {
            if (onlyHit)
                return null;
            else
                return bestInput;
        }
        else
        {
            if (hitInput != null)
            {
                if (hit != null)
                {
                    hit(hitInput);
                }
                if (onlyHit)
                {
                    return hitInput;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (onlyHud)
                {
                    return null;
                }
                // This second raycast excludes only the ColorZone layer, and it is used only for
                // the exclusive-handler search.
                ray = Camera.main.ScreenPointToRay(screenpos);
                RaycastHit[] additionalHits = Physics.RaycastAll(ray, 100, ~LayerMask.GetMask(new string[] { "ColorZone" }));
                // With an exclusive handler set, only that handler can be returned. If it is hit
                // but the point falls outside its InputArea, null is returned. The hit callback is
                // not invoked in this branch.
                if (mExclusiveHandler != null)
                {
                    for (int a = 0; a < additionalHits.Length; a++)
                    {
                        RaycastHit hit0 = additionalHits[a];
                        InputHandler inputHandler = hit0.collider.gameObject.GetComponent<InputHandler>();
                        if (inputHandler == null)
                        {
                            inputHandler = GetHandlerFromInputCollider(hit0.collider);
                        }
                        if (inputHandler != null && !inputHandler.HasUserInput())
                        {
                            // Instance IDs are compared to match the hit handler against the
                            // exclusive one.
                            if (inputHandler.GetInstanceID() == mExclusiveHandler.GetInstanceID())
                            {
                                if (!hit0.collider.CompareTag("IgnoreInputArea"))
                                {
                                    InputArea inputArea = inputHandler.GetInputArea();
                                    if (inputArea != null && !inputArea.IsAreaHit(hit0.point))
                                    {
                                        return null;
                                    }
                                }
                                return inputHandler;
                            }
                        }
                    }
                    return null;
                }
                else
                {
                    if (mExclusiveHandler == null)
                    {
                        FindTargets(ray, screenpos, ref bestInput, ref hitInput);
                    }
                    // Only a non-claiming hit fires the hit callback here. The callback is not
                    // null-checked in this branch, unlike at the UI-camera stage.
                    if (bestInput == null && hitInput != null)
                    {
                        hit(hitInput);
                        if (onlyHit)
                        {
                            return hitInput;
                        }
                    }

                    if (onlyHit)
                    {
                        return null;
                    }
                    else
                    {
                        return bestInput;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Searches only the UI layer through the UI camera and returns the claiming handler with the
    /// highest prioritized value. It does not check HasUserInput or InputArea.
    /// </summary>
    private InputHandler FindUiTarget(Vector3 screenpos)
    {
        Ray ray = mUiCamera.ScreenPointToRay(screenpos);
        RaycastHit[] hit = Physics.RaycastAll(ray, 100.0f, LayerMask.GetMask(new string[] { "UI" }));
        float bestValue = 0.0f;
        InputHandler bestInput = null;
        for (int h = 0; h < hit.Length; h++)
        {
            RaycastHit artefact = hit[h];
            InputHandler inputHandler = artefact.collider.gameObject.GetComponent<InputHandler>();
            if (inputHandler == null)
            {
                inputHandler = InputMaster.GetHandlerFromInputCollider(artefact.collider);
            }
            if (inputHandler != null)
            {
                if (!GlobalGameObjects.PauseHandler.IsPaused() || inputHandler.ContinueOnPause())
                {
                    if (inputHandler.WantsToClaim())
                    {
                        float value = inputHandler.GetPrioritizedInputValue(screenpos);
                        if (value > bestValue)
                        {
                            bestValue = value;
                            bestInput = inputHandler;
                        }
                    }
                }
            }
        }
        return bestInput;
    }

    /// <summary>
    /// Returns the handler linked by an InputCollider on the collider's object, or null when there
    /// is none.
    /// </summary>
    public static InputHandler GetHandlerFromInputCollider(Collider source)
    {
        InputHandler handler = null;
        InputCollider inputCollider = source.gameObject.GetComponent<InputCollider>();
        if (inputCollider != null && inputCollider.handler != null)
        {
            handler = inputCollider.handler;
        }
        return handler;
    }

    /// <summary>
    /// Handles button A on each active pad in two modes: when the pad is driven by its own cursor,
    /// and when it is driven by the shop.
    /// </summary>
    private void GamePadUpdate()
    {
        for (int i = 0; i < GamePadController.GetActiveGamePads().Count; i++)
        {
            GamePad gamePad = GamePadController.GetActiveGamePads()[i];

	        // This branch runs only while the pad's cursor handler owns the pad and the pad is not
	        // occupied.
	        if (gamePad.IsClaimedBy(gamePad.GetCursorInputHandler()))
	        {
                if (!gamePad.IsOccupied())
                {
                    InputAction claimCursor = delegate(InputHandler inputHandler)
                    {
                        inputHandler.ClaimControllerInput(gamePad.GetIndex());
                        gamePad.GetCursorInputHandler().GiveInputsToHandler(inputHandler);
                    };
                    InputAction hitCursor = delegate(InputHandler inputHandler)
                    {
                        inputHandler.HitControllerInput(gamePad.GetIndex());
                    };

                    if (gamePad.GetButtonDown(GamePadButton.kButtonA))
                    {
                        InputHandler target = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(gamePad.GetCursorInputHandler());
                        // With onlyHit true, the result is non-null only when a non-claiming
                        // target sits under the cursor. In that case hitCursor has already sent it
                        // HitControllerInput, and the highlighted object is not claimed.
                        bool isUIElement = (HitTargets(gamePad.GetCursorScreenPosition(false), hitCursor, true) != null);
                        // The claimed target gets the pad's index, and the cursor gives its inputs
                        // to the target.
                        if (!isUIElement && target != null)
                        {
                            claimCursor(target);
                            ClaimInputHandler(target);
                        }
                    }
                }
	        }

            // While the shop handler owns the pad, A claims whatever the shop's highlighted screen
            // position hits.
            if (gamePad.IsClaimedBy(GlobalGameObjects.ShopHud.GetGamePadInputHandler()))
            {
                InputAction claimShop = delegate(InputHandler inputHandler)
                {
                    inputHandler.ClaimControllerInput(gamePad.GetIndex());
                };

                if (gamePad.GetButtonDown(GamePadButton.kButtonA))
                {
                    // onlyHud set to true limits the search to the UI camera, and no hit callback
                    // is passed, so only a claiming handler can come back.
                    InputHandler target = HitTargets(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), null, false, true);
                    if (target != null)
                    {
                        // The current claimee releases its inputs and is queued for removal before
                        // the new target claims the pad.
                        gamePad.GetClaimee().ReleaseAllInputs(false);
                        ReleaseClaimedInput(gamePad.GetClaimee());
                        claimShop(target);
                        ClaimInputHandler(target);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only touches in their Began phase are routed. Once one of them is accepted, gamepads that
    /// were driven by their cursor are deactivated.
    /// </summary>
    private void TouchUpdate()
    {
        bool touchInput = false;
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch0 = Input.GetTouch(i);
            if (touch0.phase == TouchPhase.Began)
            {
                // Unity measures touch y from the bottom of the screen, so this skips a band at
                // the top. For example, with a height of 1000 and a fraction of 0.9, only touches
                // with y below 900 are routed.
                if (touch0.position.y < Screen.height * Config.GetAvailableScreenHeight(true))
                {
                    mTouchDownThisTick = true;
                    Vector3 screenpos = new Vector3(touch0.position.x, touch0.position.y, 0.0f);
                    InputAction claim = delegate(InputHandler inputHandler) { inputHandler.ClaimTouch(touch0); };
                    InputAction hit = delegate(InputHandler inputHandler) { inputHandler.HitTouch(touch0.fingerId); };
                    // The touch goes to the target HitTargets returns. When nothing claims it, the
                    // fallback handler takes it, unless the game is paused and the fallback does
                    // not continue on pause.
                    InputHandler handler = HitTargets(screenpos, hit);
                    if (handler != null)
                    {
                        claim(handler);
                        ClaimInputHandler(handler);
                    }
                    else if (!GlobalGameObjects.PauseHandler.IsPaused() || mFallbackInputHandler.ContinueOnPause())
                    {
                        claim(mFallbackInputHandler);
                        ClaimInputHandler(mFallbackInputHandler);
                    }
                    // The touch counts as input even when no handler claimed it.
                    touchInput = true;
                }
            }
        }
        if (touchInput)
        {
            DeactivateGamePads();
        }
    }

    /// <summary>
    /// Checks the left, right and middle buttons (0 to 2) with the same routing as touches, using
    /// Input.mousePosition.
    /// </summary>
    private void MouseUpdate()
    {
        bool mouseInput = false;
        for (int buttonId = 0; buttonId < 3; buttonId++)
        {
            // The return exits MouseUpdate altogether, so the right and middle buttons are also
            // skipped in such a frame.
            if (buttonId == 0)
            {
                //ignore MouseDown if there's a touch input is this frame. Very bad behaviour to ignore left click when using a touch device
                if (mTouchDownThisTick || Input.touchCount > 0)
                    return;
            }


            if (Input.GetMouseButtonDown(buttonId))
            {
                if (Input.mousePosition.y < Screen.height * Config.GetAvailableScreenHeight(true))
                {
                    InputAction claim = delegate(InputHandler inputHandler) { inputHandler.ClaimMouseInput(buttonId); };
                    InputAction hit = delegate(InputHandler inputHandler) { inputHandler.HitMouseInput(buttonId); };
                    InputHandler handler = HitTargets(Input.mousePosition, hit);
                    if (handler != null)
                    {
                        claim(handler);
                        ClaimInputHandler(handler);
                    }
                    else if (!GlobalGameObjects.PauseHandler.IsPaused() || mFallbackInputHandler.ContinueOnPause())
                    {
                        claim(mFallbackInputHandler);
                        ClaimInputHandler(mFallbackInputHandler);
                    }
                    mouseInput = true;
                }
            }
        }

        if (mouseInput)
        {
            DeactivateGamePads();
        }
    }

    /// <summary>
    /// Only pads whose own cursor handler owns them are deactivated. A pad that the shop owns stays
    /// active.
    /// </summary>
    private void DeactivateGamePads()
    {
        List<GamePad> gamePads = GamePadController.GetActiveGamePads();
        for (int i = 0; i < gamePads.Count; i++)
        {
            if (gamePads[i].IsClaimedBy(gamePads[i].GetCursorInputHandler()))
            {
                gamePads[i].SetIsActive(false);
            }
        }
    }

    /// <summary>
    /// Claims the best UI-layer target for the action and reports whether one was found.
    /// </summary>
    private bool HandleUiTarget(Vector3 screenPosition, InputAction action)
    {
        InputHandler target = FindUiTarget(screenPosition);
        if (target != null)
        {
            action(target);
            ClaimInputHandler(target);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A null handler is never added. Claiming a handler that is queued for release cancels the
    /// release, so it stays claimed after Update's removal step.
    /// </summary>
    public void ClaimInputHandler(InputHandler handler)
    {
        if (!mClaimedHandler.Contains(handler) && handler != null)
            mClaimedHandler.Add(handler);
        if (mRemoveClaimedHandler.Contains(handler))
            mRemoveClaimedHandler.Remove(handler);

    }

    /// <summary>
    /// Pass null to lift the restriction in HitTargets.
    /// </summary>
    public void SetExclusiveHandler(InputHandler handler)
    {
        mExclusiveHandler = handler;
    }

    public bool HasExclusiveHandler()
    {
        return mExclusiveHandler != null;
    }

    /// <summary>
    /// Returns true when any claimed handler counts as active. A CursorInputHandler counts only
    /// while HasInteractModule is true, a ShopGamePadInputHandler never counts, and every other
    /// handler always counts.
    /// </summary>
    public bool HasActiveInputs()
    {
        for (int i = 0; i< mClaimedHandler.Count; i++)
        {

            bool result = true;
            // The exact type is compared, so subclasses of these two types fall into the "every
            // other handler" case.
            if (mClaimedHandler[i].GetType() == typeof(CursorInputHandler))
            {
                if (!((CursorInputHandler)mClaimedHandler[i]).HasInteractModule())
                {
                    result = false;
                }
            }
            else if (mClaimedHandler[i].GetType() == typeof(ShopGamePadInputHandler))
            {
                result = false;
            }
            if (result) {
                return true;
            }
        }
        return false;
    }
}

/// <summary>
/// Sorts receivers by descending back-button priority. For example, priorities 5 and 2 compare as
/// -1, so the receiver with 5 comes first.
/// </summary>
public class BackButtonReceiverComparer : IComparer<IBackButtonReceiver>
{
    public int Compare(IBackButtonReceiver x, IBackButtonReceiver y)
    {
        return x.GetBackButtonPriority() == y.GetBackButtonPriority() ? 
            0 :
            x.GetBackButtonPriority() > y.GetBackButtonPriority() ?
            -1 : 1;
    }
}

/// <summary>
/// Describes one highlight request: which kinds of objects are eligible (bitmask), where to search
/// from, and whether position is in screen pixels or world units.
/// </summary>
public struct HighlightProperties
{
    public int bitmask;
    public Vector3 position;
    public bool useScreenSpace;

    public HighlightProperties(int bitmask, Vector3 position, bool useScreenSpace)
    {
        this.bitmask = bitmask;
        this.position = position;
        this.useScreenSpace = useScreenSpace;
    }

    /// <summary>
    /// Each kind uses its own bit, 0 to 11, so kinds can be combined with |. For example,
    /// HIGHLIGHT_CLOUD | HIGHLIGHT_SHEEP_ADULT gives 10.
    /// </summary>
    public static int HIGHLIGHT_PROPS = 1;
    public static int HIGHLIGHT_SHEEP_ADULT = 1 << 1;
    public static int HIGHLIGHT_SHEEP_BABY = 1 << 2;
    public static int HIGHLIGHT_CLOUD = 1 << 3;
    public static int HIGHLIGHT_RESOURCE = 1 << 4;
    public static int HIGHLIGHT_HAPPY_STAR = 1 << 5;
    public static int HIGHLIGHT_FLOWER = 1 << 6;
    public static int HIGHLIGHT_MUSHROOM = 1 << 7;
    public static int HIGHLIGHT_HEART = 1 << 8;
    public static int HIGHLIGHT_SHEEP_WITH_HAIR = 1 << 9;
    public static int HIGHLIGHT_TOYS = 1 << 10;
    public static int HIGHLIGHT_RESOURCE_COLLECTED = 1 << 11;
}

/// <summary>
/// For each requester, it picks the nearest claiming handler whose Highlightable mask matches the
/// request and draws a four-sprite cursor around it. GetHighlightedObject hands that choice back to
/// InputMaster's gamepad handling.
/// </summary>
public class ObjectHighlightHandler : MonoBehaviour
{
    /// <summary>
    /// Requester i uses the cursor mHighlightCursors[i], so the two lists share indices.
    /// </summary>
    private List<IHighlightRequester> mHighlightRequesters;
    private List<GameObject> mHighlightCursors;
    private bool mIsInitialized = false;
    private Camera mUiCamera;
    /// <summary>
    /// Holds the current target for each requester, or null when it has none. It is rewritten every
    /// Update.
    /// </summary>
    private Dictionary<IHighlightRequester, InputHandler> mHighlightedObjects;

    /// <summary>
    /// The screen-space search radius in pixels. For example, a densityScale of 2 gives 500.
    /// </summary>
    public float maxDistanceToObject { get { return ScreenData.densityScale * 250.0f; }}

    /// <summary>
    /// Init is called here because requesters can be added before Start. Cursors are created only
    /// when the number of requesters goes above the number of cursors, and removal never destroys
    /// them, so they are reused.
    /// </summary>
    public void AddHighlightRequester(IHighlightRequester hr)
    {
        Init();
        if (mHighlightRequesters.Contains(hr))
        {
            return;
        }
        mHighlightRequesters.Add(hr);
        if (mHighlightRequesters.Count > mHighlightCursors.Count)
        {
            mHighlightCursors.Add(CreateHighlightCursor());
        }
        // The Contains check above keeps this Add from throwing on a duplicate key.
        mHighlightedObjects.Add(hr, null);
    }

    public void RemoveHighlightRequester(IHighlightRequester hr)
    {
        Init();
        // Removing a requester shifts the indices of the ones after it, so every cursor is hidden.
        // The next Update turns back on and repositions the cursors that are still needed.
        if (mHighlightRequesters.Remove(hr))
        {
            for (int i = 0; i < mHighlightCursors.Count; i++)
            {
                mHighlightCursors[i].SetActive(false);
            }
        }
        mHighlightedObjects.Remove(hr);
    }

    void Start()
    {
        Init();
    }

    private void Init()
    {
        if (!mIsInitialized)
        {
            mIsInitialized = true;
            mUiCamera = GlobalGameObjects.UICamera;
            mHighlightRequesters = new List<IHighlightRequester>();
            mHighlightCursors = new List<GameObject>();
            mHighlightedObjects = new Dictionary<IHighlightRequester, InputHandler>();
        }
    }

    /// <summary>
    /// Recomputes each requester's target every frame, notifies a gamepad cursor whose target
    /// changed so it can refresh its hints, and shows or hides that requester's cursor.
    /// </summary>
    void Update()
    {
        if (mHighlightRequesters.Count == 0)
        {
            return;
        }
        for (int i = 0; i < mHighlightRequesters.Count; i++)
        {
            HighlightProperties prop = mHighlightRequesters[i].GetHighlightProperties();
            InputHandler closestInputHandler = null;
            if (prop.useScreenSpace)
            {
                closestInputHandler = FindClosestInputHandlerScreenSpace(GlobalGameObjects.InputMaster.CurrentlyActiveInputHandlers, prop);
            }
            else
            {
                closestInputHandler = FindClosestInputHandlerWorldSpace(GlobalGameObjects.InputMaster.CurrentlyActiveInputHandlers, prop);
            }
            
            InputHandler oldInputHandler = mHighlightedObjects[mHighlightRequesters[i]];
            mHighlightedObjects[mHighlightRequesters[i]] = closestInputHandler;

            // The gamepad is told only when the target actually changes, not every frame.
            if (mHighlightRequesters[i] is CursorInputHandler && oldInputHandler != closestInputHandler)
            {
                (mHighlightRequesters[i] as CursorInputHandler).GetGamePad().UpdateGamePadHints();
            }

            if (closestInputHandler == null)
            {
                mHighlightCursors[i].SetActive(false);
            }
            else
            {
                mHighlightCursors[i].SetActive(true);
                SetCursorPositions(closestInputHandler, i);
            }
        }
    }

    /// <summary>
    /// Projects each handler's position plus averageColliderCenter to the screen and keeps the
    /// nearest one within maxDistanceToObject. The cheap distance tests come before the component
    /// scan in ColliderIsValidForRequest.
    /// </summary>
    private InputHandler FindClosestInputHandlerScreenSpace(List<InputHandler> currentlyActiveInputHandlers, HighlightProperties properties)
    {
        float bestDistanceSq = float.MaxValue;
        InputHandler bestInputHandler = null;
        float maxDistance = maxDistanceToObject;
        Camera mainCam = Camera.main;
        int uiHandlerLayerMask = LayerMask.NameToLayer("UI");
        for (int i = 0; i < currentlyActiveInputHandlers.Count; i++)
        {
            InputHandler inputHandler = currentlyActiveInputHandlers[i];
            if (inputHandler == null || !inputHandler.WantsToClaim())
            {
                continue;
            }

            // Handlers on the UI layer are projected through the UI camera and all others through
            // the main camera, so both are measured in the same screen pixels.
            Camera cam = inputHandler.gameObject.layer == uiHandlerLayerMask ? mUiCamera : mainCam;
            float distanceSq = (properties.position - cam.WorldToScreenPoint(inputHandler.transform.position + inputHandler.averageColliderCenter)).sqrMagnitude;
            // Comparing squared values avoids a square root. For example, a radius of 500 becomes
            // 250000.
            if (distanceSq > maxDistance * maxDistance) //avoid expensive sqrt operation every frame
            {
                continue;
            }

            if (distanceSq >= bestDistanceSq)
            {
                continue;
            }

            if (!ColliderIsValidForRequest(inputHandler, properties))
            {
                continue;
            }

            // Only the screen-space search skips disabled handlers; the world-space search does
            // not check this.
            if (!inputHandler.enabled)
            {
                continue;
            }

            bestInputHandler = inputHandler;
            bestDistanceSq = distanceSq;
        }

        return bestInputHandler;
    }

    /// <summary>
    /// Same search as the screen-space version, but measured in world units from the handler's
    /// transform position, without the collider center.
    /// </summary>
    private InputHandler FindClosestInputHandlerWorldSpace(List<InputHandler> currentlyActiveInputHandlers, HighlightProperties properties)
    {
        float bestDistanceSq = float.MaxValue;
        InputHandler bestInputHandler = null;
        // The fixed world radius is 2 units, compared squared as 4.
        float maxDistance = 2.0f;
        for (int i = 0; i < currentlyActiveInputHandlers.Count; i++)
        {
            InputHandler inputHandler = currentlyActiveInputHandlers[i];
            if (inputHandler == null || !inputHandler.WantsToClaim())
            {
                continue;
            }
            float distanceSq = (properties.position - inputHandler.transform.position).sqrMagnitude;
            if (distanceSq > maxDistance * maxDistance)
            {
                continue;
            }
            if (distanceSq >= bestDistanceSq)
            {
                continue;
            }
            if (!ColliderIsValidForRequest(inputHandler, properties))
            {
                continue;
            }
            bestInputHandler = inputHandler;
            bestDistanceSq = distanceSq;
        }
        return bestInputHandler;
    }

    /// <summary>
    /// Returns true when any Highlightable on the handler or its children shares at least one bit
    /// with the request. For example, a mask of 8 against a bitmask of 10 gives 8, which is a
    /// match.
    /// </summary>
    private bool ColliderIsValidForRequest(InputHandler handler, HighlightProperties properties)
    {
        // Scans every MonoBehaviour in the hierarchy on each call, which is why the callers run
        // this test last.
        Highlightable[] highlighters = handler.GetComponentsInChildren<MonoBehaviour>().Where(x => x is Highlightable).Select(x => (Highlightable) x).ToArray();
        foreach (Highlightable hl in highlighters)
        {
            if ((hl.GetHighlightMask() & properties.bitmask) > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The prefab is expected to hold at least four SpriteRenderers. Sprites 0 to 3 take corners 0,
    /// 3, 2 and 1 respectively and are all tinted white.
    /// </summary>
    private void SetCursorPositions(InputHandler closestInputHandler, int cursorIndex)
    {
        Color color = Color.white;
        Vector3[] corners = Helper.CalculateCursorWorldPositionForInputHandler(closestInputHandler, mUiCamera);

        SpriteRenderer[] sprites = mHighlightCursors[cursorIndex].GetComponentsInChildren<SpriteRenderer>();
        sprites[0].transform.position = corners[0];
        sprites[0].color = color;
        sprites[1].transform.position = corners[3];
        sprites[1].color = color;
        sprites[2].transform.position = corners[2];
        sprites[2].color = color;
        sprites[3].transform.position = corners[1];
        sprites[3].color = color;
    }

    /// <summary>
    /// Builds a "Highlighting" container parented to the UI camera and puts a HighlightCursor
    /// prefab instance under it. The instance is returned, not the container.
    /// </summary>
    private GameObject CreateHighlightCursor()
    {
        GameObject go = new GameObject("Highlighting");
        go.transform.parent = mUiCamera.transform;
        go.transform.localPosition = Vector3.zero;
        var prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/HighlightCursor");
        GameObject g = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        g.transform.parent = go.transform;
        g.transform.localPosition = Vector3.zero;
        g.name = "HighlightingCursor_" + mHighlightRequesters.Count;
        return g;
    }

    /// <summary>
    /// Returns null for an unknown requester and for a requester that has no target this frame.
    /// </summary>
    public InputHandler GetHighlightedObject(IHighlightRequester requester)
    {
        if (mHighlightedObjects.Keys.Contains(requester))
        {
            return mHighlightedObjects[requester];
        }
        return null;
    }
}
