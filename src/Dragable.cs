/*
 * Turns a long press on an object into a move: while the press barely drags, a timer runs, and
 * past the configured duration OnLongPress hands the inputs to a PlaceablePropInputHandler mover.
 * If a LongPressable component is present, its success callback starts the move instead and the
 * timer path is off. The mover's callbacks report the outcome: accepting places the object at the
 * mover, cancelling stops, and the dust bin asks for confirmation before removing the object and
 * pooling it. The shop HUD leaves the screen during the move and comes back however it ends,
 * guarded by one flag.
 */
using UnityEngine;


public class Dragable : IInputModule
{
    /// <summary>
    /// Summed world-space drag since the press began; it is signed, so moving away and back brings
    /// it down again.
    /// </summary>
    private Vector3 mDrag = Vector3.zero;
    private float mTimer;
    private ShadowMeshGenerator mShadowMeshGenerator;

    private bool mLongPressIndicatorAvailable;
    private bool mMovedShopOutOfScreen;

    public override bool WantsToClaim()
    {
        return true;
    }


    /// <summary>
    /// Optional hooks, each checked for null before it is called.
    /// </summary>
    public Dragged draggingSuccessfulCallback;
    public Dragged draggingCanceledCallback;
    public Dragged objectRemovedCallback;
    public Dragged startedDraggingCallback;

    /// <summary>
    /// Snaps the object to the mover's final position and refreshes its shadow before the success
    /// hook runs.
    /// </summary>
    private void OnDragAccepted( InputHandler sender )
    {
        transform.position = sender.transform.position;

        if (mShadowMeshGenerator != null)
        {
            mShadowMeshGenerator.UpdatePosition();
        }
        if (draggingSuccessfulCallback != null)
        {
            draggingSuccessfulCallback();
        }
        if (mMovedShopOutOfScreen)
        {
            GlobalGameObjects.ShopHud.MoveShopIntoScreen( true );
            mMovedShopOutOfScreen = false;
        }
    }
    private void OnDragCanceled()
    {
        StopDraggingObject();
        if (draggingCanceledCallback != null)
        {
            draggingCanceledCallback();
        }
        GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(GetComponent<ModularInputHandler>());
        if (mMovedShopOutOfScreen)
        {
            GlobalGameObjects.ShopHud.MoveShopIntoScreen( true );
            mMovedShopOutOfScreen = false;
        }
    }


    private void OnDustBin()
    {
        if (mMovedShopOutOfScreen)
        {
            GlobalGameObjects.ShopHud.MoveShopIntoScreen( true );
            mMovedShopOutOfScreen = false;
        }


        // Cancel in the popup goes through the normal cancel path, and confirm goes through
        // removal.
        PopupQueue.CreatePopup<PopupYesNo>( new PopupQueue.PopupYesNoParameters()
        {
            Title = galrerel.Language.Get( "T_POPUP_DELETE_OBJECT" ),
            CallbackCancel = OnDragCanceled,
            CallbackConfirm = RemoveObject,
        } );
    }
    private void StopDraggingObject()
    {
        GetComponent<InputHandler>().ReleaseAllInputs();
    }
    /// <summary>
    /// Releases inputs, then reports the removal to the hook, the tutorial and challenges, adding a
    /// revive challenge when a Tombstone is attached. Finally it hands the object to the pool.
    /// </summary>
    private void RemoveObject()
    {
        StopDraggingObject();
        if (objectRemovedCallback != null)
        {
            objectRemovedCallback();
        }

        TutorialSystem.GetInstance().FinishTutorial<TutorialMoveObjects>( 0, false, transform.position + Checkmark.OFFSET_SHEEP );
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeRemoveObject>( 1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP );
        if (GetComponent<Tombstone>() != null)
        {
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeReviveSheep>( 1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP );
        }
        TutorialSystem.GetInstance().OnObjectRemoved(gameObject);
        ObjectPool.GetInstance().TryToPoolObject( gameObject );
    }

    /// <summary>
    /// Does nothing while another handler holds exclusive input or a speech bubble popup is
    /// showing.
    /// </summary>
    private void OnLongPress(Vector3 inputScreenPosition)
    {
        if (GlobalGameObjects.InputMaster.HasExclusiveHandler())
        {
            return;
        }

        if (PopupQueue.GetCurrentPopup() is PopupSpeechbubble)
        {
            return;
        }
        
        if (startedDraggingCallback != null)
        {
            startedDraggingCallback();
        }
        
        // Lock the cursor in the current rendering plane (the very same we used to obtain the inputscreenPosition
        Vector3 movementScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
        
        // The mover starts from the object's own screen position rather than the press point and
        // saves its offset from there.
        PlaceablePropInputHandler mover = PlaceablePropInputHandler.CreateObject( gameObject, OnDragAccepted, OnDragCanceled, OnDustBin, null, true, movementScreenPosition);
        mover.transform.position = mover.GetTargetPosition(movementScreenPosition);
        mover.SaveOffset();

        if (!mMovedShopOutOfScreen)
        {
            GlobalGameObjects.ShopHud.MoveShopIntoScreen( false );
            mMovedShopOutOfScreen = true;
        }

        if (mover != null)
        {
            ModularInputHandler inputHandler = GetComponent<ModularInputHandler>();
            inputHandler.GiveInputsToHandler( mover );
            inputHandler.ReleaseAllInputs();
        }

        MoveCamera script = GetComponent<MoveCamera>();
        if (script != null)
        {
            script.ReleaseCamera();
        }
        GlobalGameObjects.InputMaster.ReleaseClaimedInput( GetComponent<InputHandler>() );
    }


    bool InputUpdate(Vector3 delta, Vector3 inputScreenPosition)
    {
        // With a LongPressable attached, the long press comes from its callback, so this timer
        // path is switched off.
        if (mLongPressIndicatorAvailable)
        {
            return false;
        }
        
        // get the current camera rendering plane
        Vector3 screenPosition = new Vector3( Screen.width * 0.5f, Screen.height * 0.5f, 10.0f );
        
        // get the worldPositions on the camera plane with and without the delta
        Vector3 worldPos = Camera.main.ScreenToWorldPoint( screenPosition );
        // Projecting from the screen centre at depth 10 turns the pixel delta into world units
        // regardless of where the pointer is.
        Vector3 worldPos2 = Camera.main.ScreenToWorldPoint( screenPosition + delta );
        
        // apply the change to the delta buffer
        mDrag += worldPos2 - worldPos;
        
        // only count the press time while the drag stays small
        const float MAX_DRAG = 0.5f;
        if (mDrag.sqrMagnitude < MAX_DRAG * MAX_DRAG)
        {
            mTimer += Time.deltaTime;
            
            if (mTimer > Config.LongPressDuration)
            {
                OnLongPress(inputScreenPosition);
            }
        }

        return false;
    }
    
    
    /// <summary>
    /// Each begin resets the timer and drag so that every press is timed from zero.
    /// </summary>
    public override bool MouseBegin(int mouseBtn)
    {
        mTimer = 0;
        mDrag = Vector3.zero;
        return false;
    }

    
    public override bool GamePadBegin(int index)
    {
        mTimer = 0;
        mDrag = Vector3.zero;
        return false;
    }
    
    
    public override bool TouchBegin(int fingerId)
    {
        mTimer = 0;
        mDrag = Vector3.zero;
        return false;
    }
    
    
    public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        // A gamepad counts only while A is held and resets on its release, so each A press is
        // timed separately.
        if (gamePad.GetButton(GamePadButton.kButtonA))
        {
            InputUpdate( movement, gamePad.GetCursorScreenPosition() );
        }

        if (gamePad.GetButtonUp( GamePadButton.kButtonA ))
        {
            mTimer = 0;
            mDrag = Vector3.zero;
        }
        
        return false;
    }
    
    
    public override bool MouseUpdate(int btnId, Vector3 movement)
    {
        return InputUpdate( movement, Input.mousePosition );
    }
    
    
    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        return InputUpdate( movement, touch.position );
    }


    /// <summary>
    /// Chooses between the LongPressable callback and the built-in timer.
    /// </summary>
    protected override void Init()
    {
        LongPressable longPressable = GetComponent<LongPressable>();
        if (longPressable != null)
        {
            longPressable.callbackSuccess += OnLongPress;
            mLongPressIndicatorAvailable = true;
        }
        else
        {
            mLongPressIndicatorAvailable = false;
        }
    }

    /// <summary>
    /// Shared signature of the four hooks: no arguments and no result.
    /// </summary>
    public delegate void Dragged();
}
