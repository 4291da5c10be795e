/*
 * Builds and runs the in-game shop panel anchored to the UI camera's lower-left corner. Awake
 * creates a chest under a carrier object, a category selector, one item-selection handler per
 * category (initialized only after the savegame has loaded) and a gamepad handler. OpenShop and
 * CloseShop flip shopVisible, fire the open-state callback, register the back-button receiver and
 * run UpdateItemLocation to keep the item root aligned with the chest band. MoveShopIntoScreen
 * slides the whole panel off to the left and back, with a request counter deciding when it may
 * return. mLastCategoryIndex stays -1 until a category is first shown, and OpenShop uses that to
 * run first-open setup.
 */
using UnityEngine;
using galrerel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using DarkTonic.MasterAudio;

public class ShopHud : MonoBehaviour, IBackButtonReceiver {

    /// <summary>
    /// Logical open state; it stays true while the panel is slid out, so IsShopOnScreen combines it
    /// with mMovedOutOfScreen.
    /// </summary>
    public bool shopVisible;
    protected Camera mUICamera;
    protected Mesh mMesh;
    public delegate void CategoryChangedCallback();

	public Material material;
    public Material lockedMaterial;
	public Material desaturatedMaterial;
	public Sprite cooldownSprite;
	public Sprite cooldownBackground;
    public ShopOpenStateChangedCallback shopOpenStateChangedCallback;
    public ShopOpenStateChangedCallback shopMoved;
    public delegate void ShopOpenStateChangedCallback();
    private GameObject mChestCarrier;
    private ShopChestController mChestController;

    /// <summary>
    /// Keyed by gamepad index. UpdateCursorPosition fills it on open, CloseShop clears it, and
    /// ResetCursorPositions reads it back.
    /// </summary>
    public Dictionary<int, Vector3> cursorScreenPositionBeforeOpeningShop;

	private const float SHOP_SLIDE_DURATION = 0.125f;
	private Transform mItemRootTransform;
    public Transform itemRootTransform {
        get {
            return mItemRootTransform;
        }
    }
	private GameObject mItemSelectionParent;
	private GameObject mCategorySelectionParent;
    public Material shopDescriptionMaterial;

    public CategoryChangedCallback onCategoryChanged;

    /// <summary>
    /// -1 is the sentinel for "not measured yet"; GetShopWidth asks the chest controller once and
    /// keeps the value.
    /// </summary>
    private float mShopWidth = -1;

    public ChestAnimationController chestAnimationController;

    public Sprite itemDescriptionBackground, itemDescriptionSpeachBubble;

    public Vector3 openShopHudButtonPosition {
        get {
            return mChest.transform.position;
        }
    }
    private Vector3 mShopDefaultPosition;

    private IEnumerator mMoveCoroutine;
    private ShopHudItem mSelectedShopHudItem;
    public Vector3 shopPosition;

    public Material materialChestUnlockedItems;
    public CCFont fontChestUnlockedItems;
    public Sprite unlockedIndicatorCategory;

    private bool mMovedOutOfScreen;
    /// <summary>
    /// Net count of slide-out requests: each MoveShopIntoScreen(false) adds one and each
    /// MoveShopIntoScreen(true) removes one.
    /// </summary>
    private int mMoveShopOutRequestAmount;

    public Sprite shopItemUnlockIcon;

    public ItemDescriptionManager shopItemDescriptionmanager;

    /// <summary>
    /// Frame in which OpenShop last ran; OnBackButtonPressed ignores presses in that same frame so
    /// the shop is not closed in the frame it opened.
    /// </summary>
    private long mShopOpenFrame = 0;

    private bool mShopIsMoving;
    private Transform mBeamPosition;

    public GameObject chestPrefab;
    private GameObject mChest;

    public Sprite categoryBackgroundBig;
    public Sprite categoryBackgroundBigForeground;
    public Sprite categoryBackgroundSmall;
    public Sprite iconBackground;
    public Sprite iconBackgroundSmall;

    private CategorySelectionInputHandler mCategorySelectionInputHandler;
    private Dictionary<int, ItemSelectionInputHandler> mItemSelectionInputHandlers;

    public Sprite priceTagBackgroundBoxBig;
    public Sprite priceTagBackgroundBoxBigForegroundUpper;
    public Sprite priceTagBackgroundBoxBigForegroundLower;
    public Sprite priceTagBackgroundBoxSmall;
    public Sprite priceTagBackgroundBoxSmallForeground;
    public Sprite subcategoryBackground;
    public Sprite lockedIcon;

    public void Awake() {
        mUICamera = GlobalGameObjects.UICamera;
        mMesh = new Mesh();
        // InitializeChest must come first, because GetItemRoot, GetShopWidth and
        // CalculateCategoryParentPosition all read mChest or mChestController. StartCoroutine runs
        // InitializeItemSelection up to its first yield at once, so mItemSelectionParent exists
        // before PositionElements uses it.
        transform.position = mUICamera.ScreenToWorldPoint(Vector3.zero);
        InitializeChest();
        InitializeCategorySelection();
        InitializeGamePadControls();
        StartCoroutine(InitializeItemSelection());
        PositionElements();

        cursorScreenPositionBeforeOpeningShop = new Dictionary<int, Vector3>();

        transform.position = mUICamera.ScreenToWorldPoint(Vector3.zero);
        // Captured after the children are built; MoveShopCoroutine slides back to this local
        // position.
        mShopDefaultPosition = transform.localPosition;

        shopItemDescriptionmanager = gameObject.AddComponent<ItemDescriptionManager>();
        // When ads are turned off the category row height changes, because
        // CalculateCategoryParentPosition reads Config.HasAds, so the panel is re-anchored.
        Config.OnAdsDisabled += UpdateShopPosition;

        GlobalGameObjects.EnvironmentsManager.OnEnvironmentUnlocked += OnEnvironmentUnlocked;

        mMovedOutOfScreen = false;
    }

    public float GetShopWidth() {
        if (mShopWidth == -1) {
            mShopWidth = mChestController.GetWidthOfItemArea();
        }
        return mShopWidth;
    }

    public bool IsShopOnScreen() {
        return shopVisible && !mMovedOutOfScreen;
    }

    public bool IsShopMovedOutOfScreen() {
        return mMovedOutOfScreen;
    }

    /// <summary>
    /// Prefers the position a popup handler stored for this pad when the pad is claimed by a
    /// PopupInputhandler; otherwise it uses the pad's own cursor. Anything off screen falls back to
    /// the centre, e.g. on 1920x1080 a cursor at (-5, 300) becomes (960, 540).
    /// </summary>
    private Vector3 FindInitialCursorPosition(GamePad gp) {
        InputHandler mMainGamePadInputHandler = gp.GetClaimee();
        Vector3 initCursorPos = new Vector3(Screen.width / 2, Screen.height / 2);
        if (mMainGamePadInputHandler is PopupInputhandler) {
            PopupInputhandler popup = mMainGamePadInputHandler as PopupInputhandler;
            if (popup.cursorScreenPositions.ContainsKey(gp.GetIndex())) {
                initCursorPos = (Vector3) popup.cursorScreenPositions[gp.GetIndex()];
            }
        } else {
            initCursorPos = gp.GetCursorScreenPosition(true);
        }
        if (initCursorPos.x < 0 || initCursorPos.x > Screen.width || initCursorPos.y < 0 || initCursorPos.y > Screen.height) {
            initCursorPos = new Vector3(Screen.width / 2, Screen.height / 2);
        }

        return initCursorPos;
    }

    public void UpdateCursorPosition() {
        // Covers pads 0 and 1, overwriting or adding each entry, and hides each pad's cursor while
        // the shop is open.
        for (int i = 0; i < 2; ++i) {
            GamePad gp = GamePadController.GetGamePad(i);
            if (cursorScreenPositionBeforeOpeningShop.ContainsKey(gp.GetIndex())) {
                cursorScreenPositionBeforeOpeningShop[gp.GetIndex()] = FindInitialCursorPosition(gp);
            } else {
                cursorScreenPositionBeforeOpeningShop.Add(gp.GetIndex(), FindInitialCursorPosition(gp));
            }
            gp.GetCursorInputHandler().SetIsVisible(false, true);
        }
    }

    public void OpenShop(List<ItemEnum> items = null) {
        // Runs before the early return, so requested items are revealed even when the shop is
        // already open or slid out.
        HighlightItem(items);

        if (mMovedOutOfScreen || shopVisible) {
            return;
        }

        EnableInputColliders();

        UpdateCursorPosition();

        // First open only. If HighlightItem has already switched category, the index is no longer
        // negative and the default kSheepItem switch is skipped.
        if (mLastCategoryIndex < 0) {
            foreach (KeyValuePair<int, ItemSelectionInputHandler> kvp in mItemSelectionInputHandlers) {
                kvp.Value.Init();
            }

            ChangeCategory(ShopItem.ShopItemCategory.kSheepItem);
        }
        
        shopVisible = true;
        
        if (shopOpenStateChangedCallback != null) {
            shopOpenStateChangedCallback();
        }
        
        // Started on both open and close; see UpdateItemLocation.
        StartCoroutine(UpdateItemLocation());

        GlobalGameObjects.PauseButtonController.DisablePauseButton();
        GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);

        mShopOpenFrame = Time.frameCount;

        MasterAudio.PlaySound("ShopItemOpen");

    }

    public ShopHudItem GetSelectedShopItem() {
        return mSelectedShopHudItem;
    }
    /// <summary>
    /// Each non-null selection adds one slide-out request. Clearing or replacing it removes that
    /// request, which keeps mMoveShopOutRequestAmount balanced. While an item is selected, the main
    /// camera's InputHandler gets exclusive input, and clearing the selection releases that.
    /// </summary>
    public void SetSelectedShopItem(ShopHudItem shopItem) {
        if (mSelectedShopHudItem != null) {
            mSelectedShopHudItem.RemoveHighlight();
            MoveShopIntoScreen(true);
        }
        mSelectedShopHudItem = shopItem;
        if (mSelectedShopHudItem != null) {
            mSelectedShopHudItem.AddHighlight();
            MoveShopIntoScreen(false);
            MessageSystem.ShowMessage<SelectedShopItemMessage>(galrerel.Language.Get(shopItem.GetShopItem().displayName), shopItem.GetShopItem().icon, true);
            GlobalGameObjects.InputMaster.SetExclusiveHandler(Camera.main.GetComponent<InputHandler>());
        } else {
            GlobalGameObjects.InputMaster.SetExclusiveHandler(null);
        }
    }

    public GameObject GetDragShopItem(ShopHudItem item) {
        if (item == null) {
            return null;
        }
        return GetDragShopItem(item.GetShopItem());
    }

    public GameObject GetDragShopItem(ShopItem item) {
        if (item == null) {
            return null;
        }
        return GetDragShopItem(item.icon, item.overlayImage, item.overlayColor);
    }

    /// <summary>
    /// Builds a drag visual under the HUD: the root is scaled to a third, and a child overlay is
    /// placed 0.2 units along negative z. Both copy the HUD layer so the UI camera draws them. The
    /// overlay is hidden when no overlay sprite is given, and its colour defaults to white. The
    /// caller gets the root object.
    /// </summary>
    public GameObject GetDragShopItem(Sprite icon, Sprite overlay = null, Color? overlayColor = null) {
        GameObject itemDrag = new GameObject("_ItemDrag");
        itemDrag.transform.parent = transform;
        itemDrag.transform.localScale = Vector3.one / 3;
        itemDrag.layer = gameObject.layer;
        SpriteRenderer itemDragSprite = itemDrag.AddComponent<SpriteRenderer>();
        GameObject itemDragOverlay = new GameObject("_ItemDragOverlay");
        itemDragOverlay.transform.parent = itemDrag.transform;
        itemDragOverlay.transform.localScale = Vector3.one;
        itemDragOverlay.transform.localPosition = Vector3.back / 5;
        itemDragOverlay.layer = gameObject.layer;
        SpriteRenderer itemDragOverlaySprite = itemDragOverlay.AddComponent<SpriteRenderer>();
        itemDrag.SetActive(true);

        itemDragSprite.sprite = icon;
        if (overlay != null) {
            itemDragOverlay.SetActive(true);
            itemDragOverlaySprite.sprite = overlay;
            itemDragOverlaySprite.color = overlayColor.HasValue ? overlayColor.Value : Color.white;
        } else {
            itemDragOverlay.SetActive(false);
        }

        return itemDrag;
    }

    /** Returns the x position of the shop ui extension at left edge of the screen */
    public float GetShopExtentX() {
        // Returns the collider's right side measured from the screen's left edge, clamped to zero
        // or more. With a category collider it adds the full width to the centre. The fallback
        // adds half the width, e.g. centre 2, width 1, left edge -3 gives 2 + 0.5 + 3 = 5.5.
        Collider col = mCategorySelectionParent.GetComponentInChildren<Collider>();
        if (col == null) {
            // Failproof code if category selection is not done
            col = GetComponentInChildren<Collider>();
            return Mathf.Clamp(col.bounds.center.x + col.bounds.size.x / 2 - ScreenHelper.GetScreenLowerLeftCorner().x, 0, float.MaxValue);
        } else {
            return Mathf.Clamp(col.bounds.center.x + col.bounds.size.x - ScreenHelper.GetScreenLowerLeftCorner().x, 0, float.MaxValue);
        }
    }

    public int GetAmountOfUnseenItems() {
        return mChestController.GetAmountOfUnseenItems();
    }

    public void CloseShop() {
        if (!shopVisible) {
            return;
        }

        // The range check treats the handler keys as running from 0 to Count-1, and it skips the
        // call while no category has been shown.
        if (this.mLastCategoryIndex >= 0 && this.mLastCategoryIndex < mItemSelectionInputHandlers.Count) {
            mItemSelectionInputHandlers[this.mLastCategoryIndex].BecameInactive();
        }

        shopVisible = false;
        if (shopOpenStateChangedCallback != null) {
            shopOpenStateChangedCallback();
        }
        StartCoroutine(UpdateItemLocation());
        // After this, ResetCursorPositions finds no stored entries until the shop is opened again.
        cursorScreenPositionBeforeOpeningShop.Clear();

        GlobalGameObjects.PauseButtonController.EnablePauseButton();
        GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);

        MasterAudio.PlaySound("ShopItemClose");

    }

    /// <summary>
    /// For one second of Time.deltaTime it snaps the item root's x to the front band sprite under a
    /// "big" parent, then undoes the scale of the ancestors. The loop multiplies the local scales
    /// from the band-back's grandparent up to the root, and y also divides by the band-back's own y
    /// scale. With a grandparent at (2,2,1), a root at (1,1,1) and a band-back y of 0.5, the result
    /// is (0.5, 1, 1). This is repeated every frame, so it follows any motion of the band during
    /// that second.
    /// </summary>
    private IEnumerator UpdateItemLocation() {
        float duration = 1;
        float timer = 0;

        // Precondition: the chest prefab must contain a matching sprite and a ShopPartBandBack, or
        // indexing [0] throws.
        Transform t = mChest.GetComponentsInChildren<Transform>(true).Where(x => x.name == "band_front_sprite" && x.parent.parent.name.Contains("big")).ToArray()[0];
        Transform shopUIParentTransform = mChest.GetComponentsInChildren<ShopPartBandBack>(true).ToArray()[0].transform;        
        while (timer < duration) {
            timer += Time.deltaTime;

            Vector3 pos = mItemRootTransform.position;
            mItemRootTransform.position = pos + new Vector3(t.position.x - pos.x, 0, 0);

            var tempTrans = shopUIParentTransform.parent;
            var scaleFac = Vector3.one;
            while (tempTrans.parent != null) {
                tempTrans = tempTrans.parent;
                scaleFac.x *= tempTrans.localScale.x;
                scaleFac.y *= tempTrans.localScale.y;
                scaleFac.z *= tempTrans.localScale.z;
            }

            mItemRootTransform.localScale = new Vector3(1 / (scaleFac.x), 1 / (shopUIParentTransform.localScale.y * scaleFac.y), 1 / (scaleFac.z));
            yield return null;
        }
    }

    /// <summary>
    /// Screen x of the shop's right extent. In world units this is screen left + shop width +
    /// (band-back x - screen left), e.g. -5 + 3 + (-4 + 5) = -1, which is then converted to screen
    /// space. It is 0 while the shop is hidden or slid out.
    /// </summary>
    public float GetCurrentWidth() {
        if (!IsShopOnScreen()) {
            return 0;
        }

        float low = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero).x;
        float width = low + GetShopWidth();
        if (mBeamPosition == null) {
            mBeamPosition = mChest.GetComponentsInChildren<Transform>(true).Where(x => x.name == "band_back_sprite").ToArray()[0];
        }

        width += mBeamPosition.position.x - low;

        return GlobalGameObjects.UICamera.WorldToScreenPoint(new Vector3(width, 0,0)).x;
    }

    /// <summary>
    /// Created lazily under the first ShopPartBandBack, so the category and item selections both
    /// move with the band.
    /// </summary>
    private Transform GetItemRoot() {
        if (mItemRootTransform == null) {
            mItemRootTransform = new GameObject("ShopUI").transform;
            mItemRootTransform.parent = mChest.GetComponentsInChildren<ShopPartBandBack>(true)[0].transform;
            mItemRootTransform.localPosition = Vector3.zero;
        }
        return mItemRootTransform;
    }

    /// <summary>
    /// Zeroes only x and keeps y and z; the category row gets its height from
    /// CalculateCategoryParentPosition.
    /// </summary>
    private void PositionElements() {
        mChestCarrier.transform.localPosition = new Vector3(0, mChestCarrier.transform.localPosition.y, mChestCarrier.transform.localPosition.z);
        mItemSelectionParent.transform.localPosition = new Vector3(0, mItemSelectionParent.transform.localPosition.y, mItemSelectionParent.transform.localPosition.z);
        mCategorySelectionParent.transform.localPosition = CalculateCategoryParentPosition();
    }

    public GameObject GetChest() {
        return mChest;
    }

    public void OpenShopLater(List<ItemEnum> items)
    {
        StartCoroutine(OpenShopLaterCoroutine(items));
    }

    /// <summary>
    /// Waits, one end-of-frame at a time, until the panel is back on screen. Each active pad among
    /// 0 and 1 is then routed to the shop gamepad handler: a pad already claimed hands its inputs
    /// over, and an unclaimed pad is claimed directly.
    /// </summary>
    private IEnumerator OpenShopLaterCoroutine(List<ItemEnum> items)
    {
        while (mMovedOutOfScreen)
        {
            yield return new WaitForEndOfFrame();
        }
        for (int i = 0; i < 2; ++i)
        {
            GamePad currentGamePad = GamePadController.GetGamePad(i);
            if (currentGamePad.IsActive())
            {
                mShopGamePadInputHandler.ActivateWithGamepad(currentGamePad);
                if (currentGamePad.GetClaimee() != null)
                {
                    currentGamePad.GetClaimee().GiveInputsToHandler(mShopGamePadInputHandler);
                }
                else
                {
                    mShopGamePadInputHandler.ClaimControllerInput(currentGamePad.GetIndex());
                }
            }
        }
        OpenShop(items);
    }

    public void MoveShopIntoScreen(bool intoScreen = true) {
        // The counter changes before any early return, so every request is counted even when no
        // slide happens.
        mMoveShopOutRequestAmount += (intoScreen ? -1 : 1);
        // Returns when the panel is already where it was asked to be.
        if (mMovedOutOfScreen != intoScreen) {
            return;
        }

        // With && binding before ||, sliding out needs only the panel to be on screen. Sliding in
        // needs the counter at zero or below and the game state to be Game. For example, a
        // selection (count 1) slides out; a second out-request (2) returns early; one in-request
        // (1) stays out; the next (0) slides in.
        if ((!mMovedOutOfScreen && !intoScreen) || (mMoveShopOutRequestAmount <= 0 && intoScreen) && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game) {
            // A running slide is stopped only here, where a new one replaces it, so two
            // coroutines never lerp the transform at once; the new slide starts from wherever the
            // old one stopped.
            if (mMoveCoroutine != null) {
                StopCoroutine(mMoveCoroutine);
                mMoveCoroutine = null;
            }

            if (mMovedOutOfScreen || !shopVisible || !intoScreen) {
                mMoveCoroutine = MoveShopCoroutine(intoScreen);
                StartCoroutine(mMoveCoroutine);
            }
            // The flag flips at once, before the slide finishes; IsShopMoving reports the slide
            // itself.
            mMovedOutOfScreen = !intoScreen;
            if (shopMoved != null) {
                shopMoved();
            }
        }
    }

    /// <summary>
    /// Each id is matched by a linear scan of all shop items, and ids with no match are skipped.
    /// The loop runs backwards, so the category switch for the first id happens after the other
    /// items have been shown. Handlers are keyed by the category's integer value.
    /// </summary>
    public void HighlightItem(List<ItemEnum> items) {
        if (items != null) {
            ShopItem[] allShopItems = GlobalGameObjects.ShopItemHolder.GetAllShopItems();
            for (int i = items.Count - 1; i >= 0; i--) {
                ShopItem curItem = null;
                for (int j = 0; j < allShopItems.Length; j++) {
                    if (allShopItems[j].itemIdentifier == items[i]) {
                        curItem = allShopItems[j];
                        break;
                    }
                }

                if (curItem != null) {
                    if (i == 0) {
                        ChangeCategory(curItem.category);
                    }

                    mItemSelectionInputHandlers[((int)curItem.category)].ShowItem(items[i], true, 10000);
                }
            }
        }
    }


    /// <summary>
    /// Sliding out moves the panel twice the shop width to the left, e.g. 8 units for a width of 4.
    /// Sliding in returns it to mShopDefaultPosition. Vector3.Lerp clamps the ratio to 1, so the
    /// last step lands exactly on the target even when the timer overshoots.
    /// </summary>
    private IEnumerator MoveShopCoroutine(bool intoScreen=false) {
        mShopIsMoving = true;
        float duration = 0.25f;
        float timer = 0.0f;
        Vector3 currentPos = transform.localPosition;
        Vector3 destinationPosition = intoScreen ? mShopDefaultPosition : currentPos + Vector3.left * GetShopWidth() * 2;

        if (shopVisible) {
            if (intoScreen) {
                GlobalGameObjects.ResourceDisplay.ShowAllResources(true);
            } else {
                GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
            }
        }
        // Turns off colliders before sliding out, so the hidden panel does not receive taps; they
        // come back only at the end of a slide in.
        if (shopVisible && !intoScreen) {
            foreach (KeyValuePair<int, ItemSelectionInputHandler> isih in mItemSelectionInputHandlers) {
                isih.Value.GetComponent<Collider>().enabled = false;
            }
            if (mCategorySelectionParent != null) {
                Collider col = mCategorySelectionParent.GetComponentInChildren<Collider>();
                if (col != null) col.enabled = false;
            }
        }
        while (timer < duration) {
            yield return new WaitForEndOfFrame();
            // Steps by RealTimesystem.RealDeltaTime rather than Time.deltaTime, after waiting for
            // the end of each frame.
            timer += RealTimesystem.RealDeltaTime;
            float ratio = timer / duration;
            transform.localPosition = Vector3.Lerp(currentPos, destinationPosition, ratio);
        }

        if (shopVisible && intoScreen) {
            EnableInputColliders();
        }
        mShopIsMoving = false;
    }

    public bool IsShopMoving() {
        return mShopIsMoving;
    }

    /// <summary>
    /// Enables the collider of each item handler and the first collider under the category parent,
    /// including inactive ones.
    /// </summary>
    private void EnableInputColliders() {
        foreach (KeyValuePair<int, ItemSelectionInputHandler> isih in mItemSelectionInputHandlers) {
            var col = isih.Value.GetComponent<Collider>();
            if (col != null) {
                col.enabled = true;
            }
        }
        if (mCategorySelectionParent != null) {
            var col = mCategorySelectionParent.GetComponentsInChildren<Collider>(true)[0];
            if (col != null) {
                col.enabled = true;
            }
        }
    }

    /// <summary>
    /// Re-anchors only while on screen, so a slid-out panel is not snapped back. The default
    /// position is updated so a later slide in goes to the new anchor. The category height is
    /// always recomputed.
    /// </summary>
    private void UpdateShopPosition() {
        if (!mMovedOutOfScreen) {
            transform.position = mUICamera.ScreenToWorldPoint(Vector3.zero);
            mShopDefaultPosition = transform.localPosition;
        }
        Vector3 categoryPosition = CalculateCategoryParentPosition();
        if (mCategorySelectionParent != null) {
            mCategorySelectionParent.transform.localPosition = categoryPosition;
        }
    }



    /// <summary>
    /// The carrier and chest sit on the UI layer at the HUD position. ShopChestController.Init runs
    /// here, before anything calls GetShopWidth.
    /// </summary>
    private void InitializeChest() {
        mChestCarrier = new GameObject("chest_carrier");
        mChestCarrier.transform.parent = transform;
        mChestCarrier.transform.position = transform.position;
        mChestCarrier.layer = LayerMask.NameToLayer("UI");
        mChest = (GameObject)(Instantiate(chestPrefab, transform.position, Quaternion.identity));
        mChest.transform.parent = mChestCarrier.transform;
        mChest.layer = LayerMask.NameToLayer("UI");

        mChestController = mChest.AddComponent<ShopChestController>();
        mChestController.Init();

        chestAnimationController = mChest.AddComponent<ChestAnimationController>();
    }

    public void ShowTutorial<T>() where T : Tutorial {
        CloseShop();
        // The shop is closed first, and the tutorial is anchored on the chest.
        TutorialSystem.GetInstance().ShowTutorial<T>(mChest);
    }

    private void InitializeCategorySelection() {
        mCategorySelectionParent = new GameObject("category_selection_parent");
        mCategorySelectionParent.transform.parent = GetItemRoot();
        GameObject categorySelection = new GameObject("Category Selection");
        categorySelection.transform.parent = mCategorySelectionParent.transform;

        categorySelection.layer = LayerMask.NameToLayer("UI");
        mCategorySelectionInputHandler = categorySelection.AddComponent<CategorySelectionInputHandler>();

        mCategorySelectionInputHandler.categoryBgBig = categoryBackgroundBig;
        mCategorySelectionInputHandler.categoryBgBigForeground = categoryBackgroundBigForeground;
        mCategorySelectionInputHandler.categoryBgSmall = categoryBackgroundSmall;

        mCategorySelectionInputHandler.Init();

        // Places the selector at the big front band's x relative to the chest, plus 0.55 of the
        // shop width.
        float xPosition = mChest.GetComponentsInChildren<Transform>(true).Where(x => x.name == "band_front_sprite" && x.parent.parent.name.Contains("big")).ToArray()[0].position.x;
        categorySelection.transform.localPosition = new Vector3(xPosition - mChest.transform.position.x + GetShopWidth() * 0.55f, 0.0f, 0.0f);

        // The index is set to 0 only around this calculation and then restored, so it stays -1 and
        // OpenShop still runs first-open setup.
        int oldIndex = mLastCategoryIndex;
        mLastCategoryIndex = 0;
        mCategorySelectionParent.transform.localPosition = CalculateCategoryParentPosition();
        mLastCategoryIndex = oldIndex;
    }

    /// <summary>
    /// The target y is 87.5% of the screen's world height (100% with ads) minus the chest's height
    /// above the screen bottom, e.g. height 10, no ads, chest y -3, bottom -5 gives 8.75 - 2 =
    /// 6.75.
    /// </summary>
    protected Vector3 CalculateCategoryParentPosition() {
        float screenHeight = ScreenHelper.GetScreenWorldHeight(false);
        float offset = screenHeight * 0.875f;
        if (Config.HasAds) {
            offset = screenHeight;
        }
        return new Vector3(0, offset - (mChest.transform.position.y - ScreenHelper.GetScreenLowerLeftCorner().y));
    }

    public CategorySelectionInputHandler GetCategoryInputHandler() {
        return mCategorySelectionInputHandler;
    }

    public ItemSelectionInputHandler GetCurrentItemSelectionInputHandler() {
        // Falls back to the category 0 handler when the index is out of range, such as -1 before
        // the first open.
        if (mItemSelectionInputHandlers.Count > mLastCategoryIndex && mLastCategoryIndex >= 0) {
            return mItemSelectionInputHandlers[mLastCategoryIndex];
        } else if (mItemSelectionInputHandlers != null) {
            return mItemSelectionInputHandlers[0];
        }
        return null;
    }

    /// <summary>
    /// Holds the integer value of the shown category and doubles as the handler key; -1 means none
    /// has been shown yet.
    /// </summary>
    int mLastCategoryIndex = -1;
    public void ChangeCategory(ShopItem.ShopItemCategory category) {
        // Does nothing for the current category or kNone. Otherwise it clears the gamepad
        // highlights, activates the new handler, and clears the selection and deactivates the old
        // handler (the clear also removes one slide-out request). Listeners are then notified.
        if (mLastCategoryIndex != (int)category && category != ShopItem.ShopItemCategory.kNone) {
            mShopGamePadInputHandler.RemoveAllHighlights();
            mItemSelectionInputHandlers[((int)category)].gameObject.SetActive(true);
            if (mLastCategoryIndex != -1) {
                SetSelectedShopItem(null);
                mItemSelectionInputHandlers[mLastCategoryIndex].gameObject.SetActive(false);
                mItemSelectionInputHandlers[mLastCategoryIndex].BecameInactive();
            }
            mLastCategoryIndex = (int)category;

            if (onCategoryChanged != null) {
                onCategoryChanged();
            }

            mShopGamePadInputHandler.OnCategoryChanged();
        }
    }

    public ShopItem.ShopItemCategory GetCurrentlyShownCategory() {
        return (ShopItem.ShopItemCategory) mLastCategoryIndex;
    }

    public ShopGamePadInputHandler GetGamePadInputHandler() {
        return mShopGamePadInputHandler;
    }

    /// <summary>
    /// Items are sorted by sortingOrder and grouped per category; Where keeps that order. One
    /// inactive handler is made for every enum value except kNone, even when the category has no
    /// items (then CategoryShopItems is left unset). ChangeCategory activates a handler later.
    /// </summary>
    private IEnumerator InitializeItemSelection() {
        mItemSelectionInputHandlers = new Dictionary<int, ItemSelectionInputHandler>();

        List<ShopItem> allShopItems = GlobalGameObjects.ShopItemHolder.GetAllShopItems().ToList();

        allShopItems.Sort(delegate(ShopItem x, ShopItem y) {
            return x.sortingOrder.CompareTo(y.sortingOrder);
        });

        Dictionary<ShopItem.ShopItemCategory, ShopItem[]> shopItemsByCategory = allShopItems.Select(x => x.category).Distinct().ToDictionary(x => x, x => allShopItems.Where(a => a.category == x).ToArray());

        mItemSelectionParent = new GameObject("_CategoryItemSelection");
        mItemSelectionParent.transform.parent = GetItemRoot();
        mItemSelectionParent.transform.localPosition = Vector3.zero;

        ShopItem.ShopItemCategory[] categories = (ShopItem.ShopItemCategory[])Enum.GetValues(typeof(ShopItem.ShopItemCategory));

        for (int i = 0; i < categories.Length; ++i) {
            if (categories[i] == ShopItem.ShopItemCategory.kNone) {
                continue;
            }

            int index = (int)categories[i];
            GameObject tmpGameObject = new GameObject("_CategoryItemSelection_" + index);
            mItemSelectionInputHandlers.Add(index, tmpGameObject.AddComponent<ItemSelectionInputHandler>());
            tmpGameObject.AddComponent<LongPressable>();

            if (shopItemsByCategory.ContainsKey((ShopItem.ShopItemCategory)index)) {
                mItemSelectionInputHandlers[index].CategoryShopItems = shopItemsByCategory[(ShopItem.ShopItemCategory)index];
            }
            mItemSelectionInputHandlers[index].backgroundBox = priceTagBackgroundBoxSmall;
            mItemSelectionInputHandlers[index].backgroundBoxForeground = priceTagBackgroundBoxSmallForeground;
            mItemSelectionInputHandlers[index].material = material;

            mItemSelectionInputHandlers[index].category = (ShopItem.ShopItemCategory)index;
            mItemSelectionInputHandlers[index].subcategoryBackground = subcategoryBackground;
            mItemSelectionInputHandlers[index].iconBackground = iconBackground;
            mItemSelectionInputHandlers[index].iconBackgroundSmall = iconBackgroundSmall;

            tmpGameObject.transform.parent = mItemSelectionParent.transform;
            tmpGameObject.transform.localPosition = new Vector3(0, 0, -0.0000001f);
            tmpGameObject.layer = LayerMask.NameToLayer("UI");
            tmpGameObject.SetActive(false);
        }

        // Only initialize showing of items when the savegame has been fully loaded
        // If not all items will be shown with default stuff

        if (GlobalGameObjects.SaveGameManager != null) {
            // Init waits until the savegame has finished loading, so items show their saved state.
            while (!GlobalGameObjects.SaveGameManager.FinishedLoading()) {
                yield return null;
            }
        } else {
            yield return null;
        }

        foreach (KeyValuePair<int, ItemSelectionInputHandler> isih in mItemSelectionInputHandlers) {
            isih.Value.Init();
        }
    }

    protected GameObject mGamePadControlGameObject;
    protected ShopGamePadInputHandler mShopGamePadInputHandler;

    private void InitializeGamePadControls() {
        mGamePadControlGameObject = new GameObject("_ShopGamePadControls");
        mGamePadControlGameObject.transform.parent = transform;
        mGamePadControlGameObject.layer = LayerMask.NameToLayer("UI");
        mGamePadControlGameObject.transform.localPosition = Vector3.zero;

        mShopGamePadInputHandler = mGamePadControlGameObject.AddComponent<ShopGamePadInputHandler>();
    }

    /// <summary>
    /// A selected item is cleared first. Otherwise, for an open shop that did not open this frame,
    /// a slid-out panel is brought back; on screen, it steps to the parent of the current category,
    /// or closes the shop when there is none (kNone).
    /// </summary>
    public void OnBackButtonPressed() {

        if (mSelectedShopHudItem != null) {
            SetSelectedShopItem (null);
            return; 
        }
        if (shopVisible && mShopOpenFrame != Time.frameCount) {
            if (mMovedOutOfScreen)
            {
                MoveShopIntoScreen(true);
            }
            else
            {
                ShopItem.ShopItemCategory newCategory = ShopItemCategoryRelations.GetParentCategoryFor(mCategorySelectionInputHandler.GetCategoryInDirection(0));
                if (newCategory == ShopItem.ShopItemCategory.kNone)
                {
                    CloseShop();
                }
                else
                {
                    ChangeCategory(newCategory);
                }
            }
        }
    }

    /// <summary>
    /// Only pads with a stored entry are moved, and entries exist only between OpenShop and
    /// CloseShop.
    /// </summary>
    public void ResetCursorPositions() {
        foreach (GamePad gp in GamePadController.GetActiveGamePads()) {
            if (cursorScreenPositionBeforeOpeningShop.ContainsKey(gp.GetIndex())) {
                gp.SetCursorScreenPosition(cursorScreenPositionBeforeOpeningShop[gp.GetIndex()]);
            }
        }
    }
    
    /// <summary>
    /// Priority this receiver registers with for back-button presses.
    /// </summary>
    public int GetBackButtonPriority() {
        return 3;
    }
    
    /// <summary>
    /// True when the category handler or the current item handler holds a mouse or touch claim; -1
    /// means unclaimed.
    /// </summary>
    public bool NonGamePadInputsPresent() {
        return GetCategoryInputHandler().GetClaimedMouseIndex() != -1 
            || GetCategoryInputHandler().GetClaimedTouchIndex() != -1
            || GetCurrentItemSelectionInputHandler().GetClaimedMouseIndex() != -1 
            || GetCurrentItemSelectionInputHandler().GetClaimedTouchIndex() != -1;
    }

    /// <summary>
    /// Resets the chest controller and the gamepad highlights, then renews the items of every
    /// category.
    /// </summary>
    public void ResetItemSelection() {
        mChestController.Reset();
        mShopGamePadInputHandler.ResetHighlights();
        foreach (KeyValuePair<int, ItemSelectionInputHandler> isih in mItemSelectionInputHandlers) {
            isih.Value.RenewItems();
        }
    }

    public void EnableShop()
    {
        // Acts only on the first enable. It sets the flag and posts one move-in request, which
        // decrements the counter.
        if (!Config.ShowShop)
        {
            Config.ShowShop = true;      
            MoveShopIntoScreen(true);
        }
    }

    private void OnEnvironmentUnlocked() {
        mChestController.OnEnvironmentUnlocked();
    }

    public void OpenEnvironmentSelection(Action callback = null) {
        // Combined delegates run in order, so the caller's callback runs first and the chest
        // controller is then told the environments were seen. With no callback, only that
        // notification runs.
        if (callback != null) {
            callback += () => mChestController.OnUnlockedEnvironmentsSeen();
        } else {
            callback = () => mChestController.OnUnlockedEnvironmentsSeen();
        }

        var settings = new PopupQueue.PopupEnvironmentSelectionParameters();
        settings.CategoryIcon = ShopItemHolder.GetInstance().GetCategoryIcon(ShopItem.ShopItemCategory.kBackground);
        settings.BackButton = ShopItemHolder.GetInstance().GetBackIcon(ShopItem.ShopItemCategory.kBackground);
        settings.ButtonBackground = GlobalGameObjects.ShopHud.categoryBackgroundBig;
        // The popup hides the shop and the resource display, shows the XP bar, adds a background
        // plane and uses the background category's icon and back button.
        settings.ShopVisibility = PopupQueue.Visibility.kHide;
        settings.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
        settings.XpBarVisibility = PopupQueue.Visibility.kShow;
        settings.Callback = callback;
        settings.AddBackgroundPlane = true;
        PopupQueue.CreatePopup<PopupEnvironmentSelection>(settings);
    }
}
