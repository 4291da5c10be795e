/*
 * Drives the shop HUD with gamepads 0 and 1: it tracks whether the cursor is in the category tab
 * column or the item column, steps a highlight through them with stick or d-pad, and forwards pad
 * input to a prop being placed. Start subscribes to pad activation and to the ShopHud's open-state
 * and move callbacks. OnGamePadBecameActive claims active pads while the shop is relevant, and
 * every claim registers this handler with InputMaster as both a back-button receiver and the
 * claimed handler. One index addresses both subcategory tiles (negative) and shop items (zero and
 * up), and mIgnoredFrame lets other code mute shop handling for the current frame.
 */
using UnityEngine;
using System;

public class ShopGamePadInputHandler : InputHandler, IBackButtonReceiver
{
    protected ShopHud mShopHud;
    protected CategorySelectionInputHandler mCategorySelectionInputHandler;

    protected bool shopOpened;
    protected bool itemSelection;
    /// <summary>
    /// Negative values address subcategories counted back from the end; with 3 subcategories, -3
    /// maps to subcategory 0 and -1 to subcategory 2. Values from 0 upward index CategoryShopItems.
    /// </summary>
    private int _mCurrentlySelectedShopItemIndex;
    /// <summary>
    /// Realtime of the last navigation step, used for the repeat delay in NavigateInShop.
    /// </summary>
    private float mLastInputTime;
    /// <summary>
    /// True until the first step of a held direction has been taken; it makes the second step wait
    /// the full delay.
    /// </summary>
    private bool mFirstInput;
    /// <summary>
    /// Last category reached through tab navigation; isCursorOnBackButton compares it with kNone.
    /// </summary>
    private ShopItem.ShopItemCategory mPreviousCategory;

    /// <summary>
    /// Filled lazily by RemoveAllHighlights; ResetHighlights clears it so the next call collects
    /// the objects again.
    /// </summary>
    private HighlightableShopObject[] mHighlightableObjects;
    /// <summary>
    /// -1 matches no frame, so input is not ignored until IgnoreInputForTheRestOfTheFrame is
    /// called.
    /// </summary>
    private int mIgnoredFrame = -1;
    /// <summary>
    /// Previous trigger states, so an analog trigger pushed past the threshold acts once per press,
    /// like a button-down.
    /// </summary>
    private bool mLeftTriggerWasPressed;
    private bool mRightTriggerWasPressed;

    

    #region InputHandler

    protected override void Start()
    {
        base.Start();

        mShopHud = GlobalGameObjects.ShopHud;
        mPriority = PRIORITY_HUD_SHOP;
        mCategorySelectionInputHandler = mShopHud.GetCategoryInputHandler();

        for (int i = 0; i < 2; i++)
        {
            GamePad pad = GamePadController.GetGamePad(i);
            pad.becomeActiveCallback += OnGamePadBecameActive;
        }

        mShopHud.shopOpenStateChangedCallback += OnShopOpenStateChanged;
        mShopHud.shopMoved += ResetCursorPositions;
    }

    private void OnShopOpenStateChanged()
    {
        // On close, all inputs are released, cursors are restored and every highlight is cleared.
        if (!mShopHud.shopVisible) {
            ReleaseAllInputs();
            ResetCursorPositions();
            RemoveAllHighlights();
        } else {
            bool isActive = false;
            for (int i = 0; i < 2; i++) {
                isActive |= GamePadController.GetGamePad(i).IsActive();
            }
            // With no active pad, no highlight is drawn, so mouse or touch users see none.
            if (!isActive) {
                return;
            }

            if (itemSelection) {
                HighlightableShopObject shopHudItem = GetHighlightableShopObjectByIndex(_mCurrentlySelectedShopItemIndex);
                shopHudItem.AddHighlight();
            } else {
                // Direction 0 yields the current category, so its tab is re-highlighted.
                mCategorySelectionInputHandler.GetCategoryTabForCategory(mCategorySelectionInputHandler.GetCategoryInDirection(0)).AddHighlight();
            }
        }
    }

    private void ResetCursorPositions()
    {
        for (int i = 0; i < 2; ++i) {
            GamePad gamepad = GamePadController.GetGamePad(i);
            if (mShopHud.cursorScreenPositionBeforeOpeningShop.ContainsKey(gamepad.GetIndex()))
            {
                Vector2 position = mShopHud.cursorScreenPositionBeforeOpeningShop[gamepad.GetIndex()];
                // In case the shop has been moved we should return the cursor on screen instead of the original position we had stored
                if (position.x < 0 || position.x > Screen.width || position.y < 0 || position.y > Screen.height) {
                    position.x = Screen.width / 2;
                    position.y = Screen.height / 2;
                }
                gamepad.SetCursorScreenPosition(position);
            }
        }
    }

    private HighlightableShopObject GetHighlightableShopObjectByIndex(int index)
    {
        ItemSelectionInputHandler selectionHandler = mShopHud.GetCurrentItemSelectionInputHandler();
        if (index < 0) {
            // Maps a negative index by adding the subcategory count; for example, -1 with 4
            // subcategories gives subcategory 3. Indexes past the last item return null.
            return selectionHandler.GetSubCategory(index + selectionHandler.GetSubCategoryAmount());
        } else if (index < selectionHandler.CategoryShopItems.Length) {
            return selectionHandler.GetShopHudItemForShopItem(selectionHandler.CategoryShopItems[index]);
        }
        return null;
    }

    /// <summary>
    /// Only records the state; no highlight is drawn here.
    /// </summary>
    public void SetSelectedItem(int index)
    {
        itemSelection = true;
        _mCurrentlySelectedShopItemIndex = index;
    }

    public void RemoveAllHighlights()
    {
        if (mHighlightableObjects == null) {
            // The true argument includes inactive children, so tiles that are hidden now are
            // cleared as well.
            mHighlightableObjects = mShopHud.GetComponentsInChildren<HighlightableShopObject>(true);
        }
        for (int i = 0; i < mHighlightableObjects.Length; i++) {
            if (mHighlightableObjects[i] != null) {
                mHighlightableObjects[i].RemoveHighlight();
            }
        }
    }

    public void ResetHighlights()
    {
        mHighlightableObjects = null;
    }

    public void IgnoreInputForTheRestOfTheFrame()
    {
        // GamePadUpdate and OnBackButtonPressed compare against this frame and skip their shop
        // handling until the frame changes.
        mIgnoredFrame = Time.frameCount;
    }

    protected override void GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        base.GamePadUpdate(gamePad, movement);

        // While a prop is being placed and any active pad has input, pad input goes to the prop's
        // handler instead of shop navigation.
        if (mShopHud.GetCurrentItemSelectionInputHandler().GetIsPlacingProp() && HasGamePadInput() && mIgnoredFrame != Time.frameCount)
        {
            InputHandler inputHandler = mShopHud.GetCurrentItemSelectionInputHandler().GetPlacedProp().GetComponent<InputHandler>();
            if (inputHandler != null)
            {
                // X or B cancels placement through the prop's back-button handling and brings the
                // shop back on screen.
                if (gamePad.GetButtonDown(GamePadButton.kButtonX) || gamePad.GetButtonDown(GamePadButton.kButtonB))
                {
                    (inputHandler as IBackButtonReceiver).OnBackButtonPressed();
                    mShopHud.MoveShopIntoScreen(true);
                    return;
                }
                else if (gamePad.GetButtonDown(GamePadButton.kButtonY))
                {
                    // Y opens the resource shop only when AllowResourceShopToBeOpened permits it;
                    // the return skips handing over inputs either way.
                    if (AllowResourceShopToBeOpened())
                    {
                        OpenResourceShop();
                    }
                    return;
                }

                GiveInputsToHandler(inputHandler);

                // Called only while the shop is on screen, with false, the counterpart of the true
                // used when placement is cancelled.
                if (mShopHud.IsShopOnScreen())
                {
                    mShopHud.MoveShopIntoScreen(false);
                }
            }
        }
        
        // When an item is selected, X first clears the selection; only a later X reaches the close
        // branch below.
        if (gamePad.GetButtonDown(GamePadButton.kButtonX) && mShopHud.GetSelectedShopItem() != null)
        {
            mShopHud.SetSelectedShopItem(null);
        }
        else if (mIgnoredFrame != Time.frameCount && mShopHud.IsShopOnScreen())
        {
            if (gamePad.GetButtonDown(GamePadButton.kButtonX)) {
                // The shop is closed only if it has not been moved out of screen, but it is moved
                // back into the screen in both cases.
                if (!mShopHud.IsShopMovedOutOfScreen()) {
                    mShopHud.CloseShop();
                }
                mShopHud.MoveShopIntoScreen(true);
            }

            // A shoulder button or a fresh trigger press steps the category up or down and returns
            // the cursor to the tab column.
            if (gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper) || (!mLeftTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio))
            {
                itemSelection = false;
                HandleCategorySelection(-1);
            }
            if (gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper) || (!mRightTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio))
            {
                itemSelection = false;
                HandleCategorySelection(1);
            }

            // Stored after both checks, so on the next update they compare against this frame's
            // trigger state.
            mLeftTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio;
            mRightTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio;

            NavigateInShop(gamePad);
        }
    }

    /// <summary>
    /// Checks every active pad of the two, not only the pad whose update is running.
    /// </summary>
    private bool HasGamePadInput()
    {
        bool hasInput = false;
        for (int i = 0; i < 2; i++) {
            GamePad pad = GamePadController.GetGamePad(i);
            if (pad.IsActive())
            {
                hasInput |= pad.GetAnyAxisMoved() || pad.GetAnyButtonPressed();
            }
        }
        return hasInput;
    }

    /// <summary>
    /// Returns the highlighted tile's position through the UI camera, or Vector2.zero when nothing
    /// valid is highlighted.
    /// </summary>
    public Vector2 GetHighlightedScreenPosition()
    {
        if (itemSelection) {
            HighlightableShopObject shopHudItem = GetHighlightableShopObjectByIndex(_mCurrentlySelectedShopItemIndex);
            if (shopHudItem != null) {
                return GlobalGameObjects.UICamera.WorldToScreenPoint(shopHudItem.transform.position);
            }
        } else {
            HighlightableShopObject currentCategory = mShopHud.GetCategoryInputHandler().GetCurrentCategoryTab();
            if (currentCategory != null) {
                return GlobalGameObjects.UICamera.WorldToScreenPoint(currentCategory.transform.position);
            }
        }
        return Vector2.zero;
    }
    #endregion

    #region Category and Item selection

    public void OnCategoryChanged()
    {
        RemoveAllHighlights();
        ItemSelectionInputHandler currentInputHandler = mShopHud.GetCurrentItemSelectionInputHandler();
        if (currentInputHandler != null) {
            // Puts the cursor on the first subcategory tile, which is -n; this is 0 when the
            // category has no subcategories.
            _mCurrentlySelectedShopItemIndex = -currentInputHandler.GetSubCategoryAmount();
        } else {
            _mCurrentlySelectedShopItemIndex = 0;
        }

        if (itemSelection)
        {
            if (currentInputHandler == null) {
                return;
            }
            if (currentInputHandler.GetSubCategoryAmount() > 0)
            {
                if (!mShopHud.NonGamePadInputsPresent()) {
                    currentInputHandler.GetSubCategory(0).AddHighlight();
                }
                if (currentInputHandler.CategoryShopItems.Length > 0 && GetClaimedGamepadIndex() >= 0) {
                    // The index sum here is 0, so the placeholder preview is requested at
                    // subcategory position 0; the flag is true only for the second pad.
                    currentInputHandler.ShowItem(ItemEnum.PlaceHolder, GetClaimedGamepadIndex() > 0, currentInputHandler.GetSubCategoryAmount() + _mCurrentlySelectedShopItemIndex);
                }
            }
            else if (GetClaimedGamepadIndex() >= 0)
            {
                if (!mShopHud.NonGamePadInputsPresent()) {
                    // With no subcategories the index is 0 here, so CategoryShopItems must not be
                    // empty.
                    currentInputHandler.GetShopHudItemForShopItem(currentInputHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex]).AddHighlight();
                } else {
                    // While other inputs are present, the item preview is shown instead of a
                    // highlight.
                    currentInputHandler.ShowItem(currentInputHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemIdentifier, GetClaimedGamepadIndex() > 0, 10000);
                }
            }
        }
        else
        {
            // In the tab column, direction 0 re-highlights the current category without switching.
            HandleCategorySelection(0);
        }
        if (GetClaimedGamepadIndex() >= 0)
        {
            GamePadController.GetGamePad(GetClaimedGamepadIndex()).UpdateGamePadHints();
        }
    }

    protected virtual void OnGamePadBecameActive()
    {
        // Pads are taken over only while the shop is on screen, a prop is being placed or an item
        // is selected. A pad held by another handler is handed over through that handler's
        // GiveInputsToHandler, and a free pad is claimed directly.
        if (mShopHud.IsShopOnScreen() ||
           (mShopHud.GetCurrentItemSelectionInputHandler() != null && mShopHud.GetCurrentItemSelectionInputHandler().GetPlacedProp() != null) ||
            mShopHud.GetSelectedShopItem() != null)
        {
            for (int i = 0; i < 2; i++) {
                GamePad pad = GamePadController.GetGamePad(i);
                if (pad.IsActive() && !pad.IsClaimedBy(this)) {
                    if (pad.GetClaimee() != null)
                    {
                        pad.GetClaimee().GiveInputsToHandler(this);
                    } else {
                        ClaimControllerInput(pad.GetIndex());
                    }
                }
            }
        }
    }

    private void NavigateInShop(GamePad gamePad)
    {
        // Stick and d-pad axes are summed, so either one navigates.
        Vector2 direction = new Vector2(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) + gamePad.GetAxis(GamePadAxis.kAxisDPadX),
            gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) + gamePad.GetAxis(GamePadAxis.kAxisDPadY));

        // A magnitude under 0.5 (squared 0.25) without A counts as released, which resets the
        // repeat timer so the next push steps at once.
        if (direction.sqrMagnitude < 0.25f && !gamePad.GetButtonDown(GamePadButton.kButtonA))
        {
            mFirstInput = true;
            mLastInputTime = 0;
            return;
        }

        //Hier wird zwischen Kategorie und ShopSection verglichen ob die Switchen        
        Vector2 comparisonDirection = Vector2.zero;
        // Left switches from tabs to items and right from items to tabs, since the tabs sit right
        // of the items.
        if (itemSelection) {
            comparisonDirection = new Vector2(1, 0);
        } else {
            comparisonDirection = new Vector2(-1, 0);
        }

        // A dot above 0.75 means the push is within about 41 degrees of the direction that leaves
        // the current column.
        float dot = Vector2.Dot(direction.normalized, comparisonDirection);

        if (dot > 0.75f)
        {
            // Switching columns zeroes y, so the step below moves by 0 and only re-highlights in
            // the new column. Clearing mLastInputTime lets that step run at once.
            itemSelection = !itemSelection;
            RemoveAllHighlights();
            direction.y = 0;
            mLastInputTime = 0;
            if (GetClaimedGamepadIndex() >= 0)
            {
                GamePadController.GetGamePad(GetClaimedGamepadIndex()).UpdateGamePadHints();
            }
        }

        // Sign yields -1, 0 or 1; pushing up gives positive y, which becomes -1 and moves to a
        // lower index.
        int verticalDirection = Mathf.RoundToInt(Math.Sign(direction.y));
        verticalDirection *= -1; //Invert the diretion axis because Y-axis is a joke!!
        float currentTime = Time.realtimeSinceStartup;
        // Repeat timing: the first step is immediate, the next waits 0.4 s, and each one after
        // that waits 0.1 s because the stored time is set back by 0.3. For example, steps at 0,
        // 0.4 and 0.5 s store 0, 0.1 and 0.2.
        if ((currentTime - mLastInputTime) > 0.4f)
        {
            if (!itemSelection) {
                HandleCategorySelection(verticalDirection);
            } else {
                HandleItemSelection(verticalDirection);
            }
            mLastInputTime = currentTime - (mFirstInput ? 0.0f : 0.30f);
            mFirstInput = false;

            if (GetClaimedGamepadIndex() >= 0)
            {
                GamePadController.GetGamePad(GetClaimedGamepadIndex()).UpdateGamePadHints();
            }
        }
    }

    private void HandleCategorySelection(int verticalDirection)
    {
        RemoveAllHighlights();
        ShopItem.ShopItemCategory newCategory = mCategorySelectionInputHandler.GetCategoryInDirection(verticalDirection);
        // The background category opens the environment selection instead of switching, and the
        // callback re-highlights the current tab afterwards.
        if (newCategory != ShopItem.ShopItemCategory.kBackground) {
            mPreviousCategory = newCategory;
            // Direction 0 only refreshes the highlight and keeps the category.
            if (verticalDirection != 0) {
                mShopHud.ChangeCategory(newCategory);
            }
            // The tab highlight is drawn only while this handler holds a pad and no other inputs
            // are present.
            if (mClaimedControllerInput.Count > 0 && !mShopHud.NonGamePadInputsPresent()) {
                mCategorySelectionInputHandler.AddHighlightToCategory(newCategory);
            }
        } else {
            mShopHud.OpenEnvironmentSelection(mCategorySelectionInputHandler.AddHighlightToCurrentCategory);
        }
    }
    #endregion

    #region Utility

    public ShopHud GetShopHud()
    {
        return mShopHud;
    }

    public void SetIsItemSelection(bool isItemSel)
    {
        if (itemSelection != isItemSel)
        {
            itemSelection = isItemSel;
            if (itemSelection)
            {
                RemoveAllHighlights();
                HighlightableShopObject item = null;
                ItemSelectionInputHandler currentInputHandler = mShopHud.GetCurrentItemSelectionInputHandler();
                // Subcategories take precedence: the cursor starts on the first subcategory tile,
                // or on item 0 when there are none. With neither, nothing is highlighted and the
                // index keeps its old value.
                if (currentInputHandler.GetSubCategoryAmount() > 0)
                {
                    item = currentInputHandler.GetSubCategory(0);
                    _mCurrentlySelectedShopItemIndex = -currentInputHandler.GetSubCategoryAmount();
                } else if (currentInputHandler.CategoryShopItems.Length > 0)
                {
                    item = currentInputHandler.GetShopHudItemForShopItem(currentInputHandler.CategoryShopItems[0]);
                    _mCurrentlySelectedShopItemIndex = 0;
                }
                if (item != null)
                {
                    currentInputHandler.MoveToTop();
                    item.AddHighlight();
                }
            }
        }
    }
    #endregion

    public override void ClaimControllerInput(int number)
    {
        base.ClaimControllerInput(number);
        
        // Registration happens on every claim; ReleaseControllerInput unregisters the back-button
        // receiver only when no pad is left.
        GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
        GlobalGameObjects.InputMaster.ClaimInputHandler(this);
    }

    public override void ReleaseControllerInput(int number)
    {
        base.ReleaseControllerInput(number);
        if (mClaimedControllerInput.Count <= 0)
        {
            GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
        }
    }

    private void HandleItemSelection(int verticalDirection)
    {
        int lastShopHudItemIndex = _mCurrentlySelectedShopItemIndex;
        ItemSelectionInputHandler currentInputHandler = mShopHud.GetCurrentItemSelectionInputHandler();
        _mCurrentlySelectedShopItemIndex += verticalDirection;

        // Clamps the index to the range from -n to the last item index; for example, with 2
        // subcategories and 5 items it stays between -2 and 4, so pushing past either end does
        // nothing.
        if (_mCurrentlySelectedShopItemIndex < -currentInputHandler.GetSubCategoryAmount()) {
            _mCurrentlySelectedShopItemIndex = -currentInputHandler.GetSubCategoryAmount();
        }
        if (_mCurrentlySelectedShopItemIndex >= currentInputHandler.CategoryShopItems.Length) {
            _mCurrentlySelectedShopItemIndex = currentInputHandler.CategoryShopItems.Length - 1;
        }

        // The old tile's highlight is removed using the index from before the move, whether it was
        // a subcategory tile or an item.
        if (lastShopHudItemIndex < 0) {
            HighlightableShopObject highlightable = currentInputHandler.GetSubCategory(lastShopHudItemIndex + currentInputHandler.GetSubCategoryAmount());
            if (highlightable != null) {
                highlightable.RemoveHighlight();
            }
        } else if (lastShopHudItemIndex < currentInputHandler.CategoryShopItems.Length) {
            currentInputHandler.GetShopHudItemForShopItem(currentInputHandler.CategoryShopItems[lastShopHudItemIndex]).RemoveHighlight();
        }

        if (_mCurrentlySelectedShopItemIndex < 0 || currentInputHandler.CategoryShopItems.Length == 0)
        {
            currentInputHandler.GetSubCategory(_mCurrentlySelectedShopItemIndex + currentInputHandler.GetSubCategoryAmount()).AddHighlight();
            if (currentInputHandler.CategoryShopItems.Length > 0)
            {
                // The placeholder preview is shown only when the category has items to preview.
                currentInputHandler.ShowItem(ItemEnum.PlaceHolder, false, currentInputHandler.GetSubCategoryAmount() + _mCurrentlySelectedShopItemIndex);
            }
        } else {
            currentInputHandler.GetShopHudItemForShopItem(currentInputHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex]).AddHighlight();
            currentInputHandler.ShowItem(currentInputHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemIdentifier, GetClaimedGamepadIndex() > 0, 10000);
        }
    }

    private bool ShouldUseGamePad(GamePad gamePad)
    {
        bool returnVal = gamePad.IsClaimed();
        if (!returnVal) {
            returnVal = gamePad.GetClaimee() is PlaceablePropInputHandler;
        }
        return returnVal;
    }

    public override Camera GetReferenceCamera()
    {
        return GlobalGameObjects.UICamera;
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    protected override bool AllowResourceShopToBeOpened()
    {
        // The resource shop may open only while the shop has not been moved out of screen.
        return !mShopHud.IsShopMovedOutOfScreen();
    }

    #region Activate

    public void ActivateWithGamepad(GamePad gamePad)
    {
        // Triggers the chest's ActivateOnTap as a gamepad activation at a zero position; without
        // that component nothing happens.
        ActivateOnTap activationComponent = mShopHud.GetChest().GetComponent<ActivateOnTap>();
        if (activationComponent != null)
        {
            activationComponent.InvokeActivation(Vector3.zero, ActivateOnTap.ActivatedByInputMethod.kGamePad);
        }
    }
    #endregion

    public override void GiveInputsToHandler(InputHandler handler)
    {
        base.GiveInputsToHandler(handler);
        // A popup receives the cursor positions saved before the shop opened, so its cursors start
        // where they were; other handlers get only the base hand-over.
        PopupInputhandler popup = handler as PopupInputhandler;
        if (popup != null) {
            foreach (int cursor in mShopHud.cursorScreenPositionBeforeOpeningShop.Keys) {
                popup.cursorScreenPositions[cursor] = mShopHud.cursorScreenPositionBeforeOpeningShop[cursor];
            }
        }
    }

    #region IBackButtonReceiver implementation
    // React on Android Back Button input
    public void OnBackButtonPressed()
    {
        // Pressing back twice simulates closing the shop AND exiting a subcategory
        if (mIgnoredFrame == Time.frameCount) {
            return;
        }
        // Inside a subcategory, back returns to the parent category, putting the cursor on its
        // first subcategory tile or on item 0. At the top level, back first clears a selected
        // item, and otherwise closes the shop, restores the cursors and releases all inputs.
        ItemSelectionInputHandler currentHandler = mShopHud.GetCurrentItemSelectionInputHandler();
        if (ShopItemCategoryRelations.GetParentCategoryFor(currentHandler.category) != ShopItem.ShopItemCategory.kNone) {
            mShopHud.ChangeCategory(ShopItemCategoryRelations.GetParentCategoryFor(currentHandler.category));
            RemoveAllHighlights();
            _mCurrentlySelectedShopItemIndex = 0;

            currentHandler = mShopHud.GetCurrentItemSelectionInputHandler();
            itemSelection = true;
            if (currentHandler.GetSubCategoryAmount() > 0) {
                _mCurrentlySelectedShopItemIndex = -currentHandler.GetSubCategoryAmount();
                currentHandler.GetSubCategory(0).AddHighlight();
            } else {
                // This branch indexes item 0, so a parent category without subcategories must
                // contain items.
                currentHandler.GetShopHudItemForShopItem(currentHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex]).AddHighlight();
            }
        } else {
            if (mShopHud.GetSelectedShopItem() != null) {
                mShopHud.SetSelectedShopItem(null);
            } else {
                mShopHud.CloseShop();
                mShopHud.ResetCursorPositions();
                ReleaseAllInputs();
                GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
            }
            RemoveAllHighlights();
        }
    }

    public int GetBackButtonPriority()
    {
        // The constant priority this receiver reports through IBackButtonReceiver.
        return 4;
    }
    #endregion
    
    #region Tooltip
    private bool isCursorInSubcategory()
    {
        // These tooltip predicates derive the cursor's location only from itemSelection, the
        // shared index and mPreviousCategory.
        return _mCurrentlySelectedShopItemIndex < 0 && itemSelection;
    }

    private bool isCursorOnCategoryTab()
    {
        return !itemSelection && !isCursorOnBackButton();
    }

    private bool isCursorOnSheepItem()
    {
        bool result = itemSelection;
        if (result) {
            result &= _mCurrentlySelectedShopItemIndex >= 0;
        }
        if (result) {
            // The length check runs first and && short-circuits, so the item array is indexed only
            // while the index is within range.
            result &= mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems.Length > _mCurrentlySelectedShopItemIndex
                && mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemType == ShopItem.ShopItemType.kTypeConsumableItem;
        }
        return result;
    }

    private bool isCursorOnProp()
    {
        bool result = itemSelection;
        if (result) {
            result &= _mCurrentlySelectedShopItemIndex >= 0;
        }
        if (result) {
            result &= mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems.Length > _mCurrentlySelectedShopItemIndex
                && mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemType == ShopItem.ShopItemType.kTypePlaceableItem;
        }
        return result;
    }

    private bool isCursorOnBackButton()
    {
        bool result = !itemSelection;
        if (result) {
            // In the tab column, the cursor counts as being on the back button when the last
            // category reached is kNone.
            result &= mPreviousCategory == ShopItem.ShopItemCategory.kNone;
        }
        return result;
    }
#endregion

}
