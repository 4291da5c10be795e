/*
 * Base component for a purchasable, lockable item that charges resources, runs a per-item cooldown
 * and refills charges over time, plus a static map from each category to a parent category.
 * BuyItem is the entry point: a locked item does nothing, a free purchase goes straight to the
 * success callback, and an item in cooldown offers a gem-priced skip popup. Otherwise
 * CheckResources gates PayForItem before UseItem fires events, analytics, a new cooldown and
 * challenge progress. Cooldown and reload run as coroutines on this MonoBehaviour and share the
 * progress fields that the SaveGameValue properties read and write. The identifier and
 * requirements come from the object name, so InitRequirements must run before itemIdentifier is
 * valid; Awake and CheckUnlock both call it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using galrerel;

/// <summary>
/// Derived types supply ActivateItem and GetHighlightBitMask; CompareTo orders items by
/// sortingOrder, and SupplyIcon builds the icon object.
/// </summary>
public abstract class ShopItem : MonoBehaviour, IComparable, IIconSupplier, ISavegameSerializeable
{
    /// <summary>
    /// kNone is the default category of an item and the no-parent value in
    /// ShopItemCategoryRelations, where it is never itself a key.
    /// </summary>
    public enum ShopItemCategory
    {
        kSheepItem,
        kSheepHat,
        kSheepColor,
        kPlant,
        kBuilding,
        kBackground,
        kTree = 7,
        kDecoObjects = 9,
        kFarm = 10,
        kPirate = 11,
        kWildWest = 12,
        kCheat = 1000000,
        kNone = 1000001,
    }

    public enum ShopItemType
    {
        kUndefined,
        kTypePlaceableItem,
        kTypeConsumableItem
    }

    [Serializable]
    public class CurrencyPrices
    {
        public Resource resource;
        public int amount = 0;
        public CurrencyPrices(Resource _resource, int _amount) { resource = _resource; amount = _amount; }
        public CurrencyPrices(CurrencyPrices cp) { resource = cp.resource; amount = cp.amount; }
    }

    public delegate void ChargesAdded();
    public delegate void ItemUsed();
    public delegate void ItemUnlocked();
    public delegate void PriceChanged();

    public ShopItemCategory category = ShopItemCategory.kNone;

    public string displayName = "item";

    public string description = "Item Description";

    public Sprite icon;

    public bool hasOverlay = false;

    public Sprite overlayImage;

    public Color overlayColor = Color.white;

    public Color backgroundColor = Color.red;

    public ShopItemType itemType = ShopItemType.kUndefined;

    // Object pool
    public ObjectPool.ObjectType poolType;

    public int poolVariation = 0;

    // reward info
    public TextAsset[] challengeTypes = null;

    // price
    public List<CurrencyPrices> itemPrice;

    // charges
    public int maxCharges;

    /// <summary>
    /// Serialized so an initial charge count can be set in the Inspector; Awake starts reloading if
    /// it is below maxCharges.
    /// </summary>
    [SerializeField]
    private int _charges = 0;

    public float chargeReloadDuration;

    /// <summary>
    /// Seconds accumulated toward the next charge; the remainder carries over after each added
    /// charge.
    /// </summary>
    private float mChargeReloadProgress = 0.0f;

    private bool mChargesAreReloading = false;

    // cooldown
    public float cooldownDuration = 1.0f;

    /// <summary>
    /// Fraction from 0 to 1 of the current cooldown; 1 means no cooldown is running, which is why
    /// it starts at 1.
    /// </summary>
    private float mCooldownProgress = 1.0f;

    private bool mIsInCooldown = false;

    /// <summary>
    /// Handle kept so ResetCooldown can stop the running cooldown coroutine early.
    /// </summary>
    private Coroutine mCooldownCoroutine;

    // unlock

    private bool _isLocked = true;

    /// <summary>
    /// Hidden in the Inspector because InitRequirements overwrites it on first use.
    /// </summary>
    [HideInInspector]
    public Requirement[] Requirements;

    // for ordering the items in Shop 
    public int sortingOrder;

    /// <summary>
    /// Parsed from the object name by InitRequirements; holds the enum default until then.
    /// </summary>
    public ItemEnum itemIdentifier { get; private set; }

    public ChargesAdded OnChargesAdded;
    public ItemUsed OnItemUsed;
    public ItemUnlocked OnItemUnlocked;
    public PriceChanged OnPriceChanged;

    [SaveGameValue]
    public int charges 
    { 
        get { return _charges; } 
        // During play, a value below maxCharges starts ReloadCharges unless one is already
        // running; outside play mode the value is only stored, so editor changes never start
        // coroutines.
        set 
        { 
            _charges = value;
            if (Application.isPlaying)
            {
                if (_charges < maxCharges && !mChargesAreReloading)
                    StartCoroutine(ReloadCharges());
            }
        }
    }

    [SaveGameValue]
    public float chargeReloadProgress 
    { 
        get { return mChargeReloadProgress; } 
        // Stored as-is; a running or restarted ReloadCharges continues from this accumulated time.
        set { mChargeReloadProgress = value; }
    }

    [SaveGameValue]
    public float cooldownProgress { 
        get { return mCooldownProgress; }
        // A value below 1 while no cooldown is running resumes the cooldown from that point, e.g.
        // 0.5 with a 60 s duration leaves 30 s.
        set
        { 
            mCooldownProgress = value; 
            if (!mIsInCooldown && value < 1f)
            { 
                mCooldownCoroutine = StartCoroutine(StartCooldown(value));
            }
        }
    }

    [SaveGameValue]
    public string identifier   
    { 
        // The saved identity is the GameObject name, which InitRequirements also parses into
        // itemIdentifier.
        get { return name; }
        set { name = value;  }
    }

    [SaveGameValue]
    public bool isLocked
    { 
        get { return _isLocked; }
        set { _isLocked = value; }
    }

    private bool _isLoadedFromSavegame = false;

    [SaveGameValue]
    public bool isLoadedFromSavegame {
        get { return _isLoadedFromSavegame;} 
        // The setter ignores value: any assignment, including false, sets the flag to true, and
        // Awake then skips CheckUnlock.
        set { _isLoadedFromSavegame = true;} 
    }

    private bool mRequirementsAreInitialized = false;

    /// <summary>
    /// Runs once per instance. Removing "(Clone)" lets an instantiated copy named "X(Clone)" parse
    /// as X; Enum.Parse throws if the rest is not an ItemEnum member name, so the object name must
    /// match one exactly.
    /// </summary>
    void InitRequirements()
    {
        if (!mRequirementsAreInitialized)
        {
            mRequirementsAreInitialized = true;
            string identifierString = name.Replace("(Clone)", string.Empty);
            itemIdentifier = (ItemEnum)Enum.Parse(typeof(ItemEnum), identifierString);
            Requirements = Requirement.GetRequirements(itemIdentifier);
        }
    }

    void Awake()
    {
        InitRequirements();

        // Resumes refilling when the serialized charge count starts below the maximum.
        if (Application.isPlaying)
        {
            if (_charges < maxCharges && !mChargesAreReloading)
                StartCoroutine(ReloadCharges());
        }

        // Items restored from a savegame keep their saved lock state instead of being re-evaluated
        // here.
        if (!isLoadedFromSavegame)
        {
            CheckUnlock();
        }
    }

    public string GetLocalizedDisplayName()
    {
        // displayName and description are localization keys passed to Language.Get.
        return galrerel.Language.Get(displayName);
    }

    public string GetLocalizedDescription()
    {
        return galrerel.Language.Get(description);
    }

    protected ShopItem()
    {
    }

    /// <summary>
    /// Every price entry is checked with no early exit; an empty price list counts as enough, and
    /// the free-items config flag overrides any shortfall.
    /// </summary>
    public bool HasEnoughResources()
    {
        ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
        bool allResourcesEnough = true;
        for (int i = 0; i < itemPrice.Count; i++)
            allResourcesEnough &= resourceManager.HasResource(itemPrice[i].resource, itemPrice[i].amount);

        return allResourcesEnough || Config.ShopItemsForFree;
    }

    public void UpdateChallenges(int amount, GameObject target)
    {
        for (int i = 0; i < challengeTypes.Length; i++)
        {
            if (challengeTypes[i] != null)
            {
                // The TextAsset's name is resolved as a type name; names that resolve to no type
                // are skipped.
                Type challengeType = Type.GetType(challengeTypes[i].name);
                if(challengeType != null)
                {
                    if (target != null)
                    {
                        // With a target, progress is reported at a point one unit above its
                        // position.
                        GlobalGameObjects.ChallengeController.OnChallengeProgress(
                            challengeType, 
                            amount, 
                            true, 
                            itemIdentifier, 
                            target.transform.position + Vector3.up
                        );
                    }
                    else
                    {
                        GlobalGameObjects.ChallengeController.OnChallengeProgress(
                            challengeType, 
                            amount, 
                            true, 
                            itemIdentifier
                       );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shared tail of every paid purchase: fires OnItemUsed, logs analytics, restarts the cooldown
    /// from 0, then lets successCallback report the amount used for challenge progress.
    /// </summary>
    private void UseItem(ShopItemSuccess successCallback, GameObject target, int completeCost)
    {
        // notify about usage
        if (OnItemUsed != null)
            OnItemUsed();

        // analytics event call for category
        string categoryName = category.ToString();
        // Drops the leading k and upper-cases the rest, so kSheepHat logs as
        // PURCHASED_CATEGORY_SHEEPHAT.
        categoryName = categoryName.Substring(1).ToUpper();
        GoogleAnalyticsHandler.LogEvent("PURCHASED_CATEGORY_" + categoryName, identifier, completeCost);

        // analytics event call for item
        GoogleAnalyticsHandler.LogEvent("ITEM_PURCHASED", identifier, completeCost);

        // start cooldown
        mCooldownCoroutine = StartCoroutine(StartCooldown(0.0f));

        // get challenge reward info
        int amount = successCallback();

        // Runs after successCallback because that callback supplies the amount.
        UpdateChallenges(amount, target);
    }
    
    /// <summary>
    /// Free purchases skip cooldown, payment, OnItemUsed and analytics, and call successCallback
    /// directly.
    /// </summary>
    public void BuyItem(ShopItemSuccess successCallback, Action failCallback, bool isForFree, GameObject target = null)
    {
        // A locked item returns without calling either callback.
        if (IsLocked())
        {
            return;
        }

        // Wraps failCallback so the popups always receive a non-null cancel action.
        Action OnFailCallback = () => { if (failCallback != null) failCallback(); };

        if (isForFree || Config.ShopItemsForFree)
        {
            int amount = successCallback();

            // update challenge progress
            UpdateChallenges(amount, target);
        }
        else if (IsInCooldown())
        {
            // The skip is paid in gems first; after that a stored charge is spent if one is
            // available, otherwise the price is paid through PayForItem.
            CreateSkipCooldownPopup(() => 
                { 
                    if(HasCharges())
                    {
                        // With a charge, no resources are taken, but the summed price amounts are
                        // still logged as the cost, e.g. prices of 10 and 5 log 15.
                        charges--;

                        int completeCost = 0;
                        for (int i = 0; i < itemPrice.Count; i++)
                            completeCost += itemPrice[i].amount;
                        UseItem(successCallback, target, completeCost);
                    }
                    else
                    {
                        UseItem(successCallback, target, PayForItem());    
                    }
                },
                OnFailCallback,
                GetGemCostsForCooldown()
            );
        }
        else
        {
            // Outside cooldown, CheckResources either confirms at once or opens the pay-with-gems
            // popup first.
            CheckResources(() =>
                {
                    UseItem(successCallback, target, PayForItem());
                },
                OnFailCallback
            );
        }
    }

    /// <summary>
    /// Takes at most what the player owns of each resource and totals the shortfall, e.g. a price
    /// of 10 with 6 owned removes 6 and counts 4 missing. The shortfall is only logged here as gem
    /// spending; no gems are taken in this method.
    /// </summary>
    protected virtual int PayForItem()
    {
        ResourceManager resourceManager = GlobalGameObjects.ResourceManager;

        int missingResources = 0;
        int completeCost = 0;
        for (int i = 0; i < itemPrice.Count; i++)
        {
            completeCost += itemPrice[i].amount;

            int subtractResources = Mathf.Min(itemPrice[i].amount, resourceManager.ResourceAmounts[itemPrice[i].resource]);            
            resourceManager.UseResource(itemPrice[i].resource, subtractResources);

            GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + itemPrice[i].resource.ToString().ToUpper(), identifier, subtractResources);

            missingResources += itemPrice[i].amount - subtractResources;

        }

        if (missingResources > 0)
            GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.Gem.ToString().ToUpper(), identifier, missingResources);

        return 0;
    }

    protected int GetGemCostsForCooldown()
    {
        // Rounds up the remaining cooldown in minutes times the per-minute gem rate; e.g. at 2
        // gems per minute, 90 s left gives ceil(3.0) = 3 and 61 s gives ceil(2.03) = 3.
        return Mathf.CeilToInt(ResourceManager.GEMS_TO_SKIP_COOLDOWN_PER_MINUTE * GetRemainingCooldownTime() / 60.0f);
    }

    public bool HasCharges()
    {
        return charges > 0;
    }

    public void AddCharges(int amount)
    {
        // Goes through the charges setter, so a count still below maximum can start a reload;
        // OnChargesAdded fires after the change.
        charges += amount;

        if (OnChargesAdded != null)
            OnChargesAdded();
    }

    public int GetAmountOfCharges()
    {
        return charges;
    }

    public float GetCooldownProgress()
    {
        return mCooldownProgress;
    }

    public float GetRemainingCooldownTime()
    {
        // With progress 0.25 and a 120 s duration, 90 s remain; the result is 0 when no cooldown
        // runs, since progress is then 1.
        return (1.0f - mCooldownProgress) * cooldownDuration;
    }

    public bool IsInCooldown()
    {
        return mIsInCooldown;
    }

    /// <summary>
    /// Clears the flags and stops a running StartCooldown coroutine.
    /// </summary>
    public void ResetCooldown()
    {
        // Does nothing when no cooldown is active, leaving progress untouched.
        if (mIsInCooldown)
        {
            if (mCooldownCoroutine != null)
                StopCoroutine(mCooldownCoroutine);
            mIsInCooldown = false;
            mCooldownProgress = 1.0f;
        }
    }

    public bool IsLocked()
    {
        return isLocked;
    }

    /// <summary>
    /// Adds frame time divided by duration each frame and clamps at 1; at 30 fps with a 60 s
    /// duration, each frame adds about 0.00056. The item stays marked in cooldown until progress
    /// reaches 1.
    /// </summary>
    private IEnumerator StartCooldown(float progress)
    {
        mCooldownProgress = progress;
        mIsInCooldown = true;
        while (mCooldownProgress < 1.0f)
        {
            mCooldownProgress += Time.deltaTime / cooldownDuration;
            mCooldownProgress = Mathf.Min(mCooldownProgress, 1.0f);
            yield return null;
        }
        mIsInCooldown = false;
        mCooldownProgress = 1.0f;
        yield return null;
    }

    /// <summary>
    /// The flag set here stops the charges setter, reached through AddCharges, from starting a
    /// second coroutine while this one runs. At most one charge is added per frame, and leftover
    /// time is kept so reload timing does not drift.
    /// </summary>
    private IEnumerator ReloadCharges()
    {
        mChargesAreReloading = true;
        while (charges < maxCharges)
        {
            mChargeReloadProgress += Time.deltaTime;

            if (mChargeReloadProgress >= chargeReloadDuration)
            {
                AddCharges(1);
                mChargeReloadProgress -= chargeReloadDuration;
            }
            yield return null;
        }
        mChargesAreReloading = false;
        yield return null;
    }

    public abstract void ActivateItem(InputHandler target, bool isForFree = false);

    /// <summary>
    /// Returns the flags for objects to highlight as targets; ShopItemSheep combines adult and baby
    /// sheep.
    /// </summary>
    public abstract int GetHighlightBitMask();

    /// <summary>
    /// Called by input handler to determine if it can actually activate the shopitem.
    /// </summary>
    public virtual bool ReleaseGamePadInput()
    {
        return true;
    }

    /// <summary>
    /// Runs wakeUpCallback once the target is awake: subscribes if it is already waking up, asks a
    /// sleeping target to wake when ready, and otherwise calls it immediately with the target.
    /// </summary>
    protected void HandleSleepingSheep(InputHandler target, StateWakeUp.WokeUp wakeUpCallback)
    {
        StateWakeUp stateWakeUp = target.GetComponent<StateWakeUp>();
        if (stateWakeUp != null)
        {
            stateWakeUp.OnWokeUp += wakeUpCallback;
        }
        else
        {
            StateSleeping stateSleeping = target.GetComponent<StateSleeping>();
            if (stateSleeping != null)
                stateSleeping.WakeUpWhenReady(wakeUpCallback);
            else
                wakeUpCallback(target);
        }
    }

    /// <summary>
    /// When affordable, confirm runs at once; otherwise the pay-with-gems popup receives the gem
    /// price of the missing part and the missing entries, and handles the callbacks from then on.
    /// </summary>
    public void CheckResources(Action confirmCallback, Action cancelCallback)
    {
        if( HasEnoughResources() )
        {
            if( confirmCallback != null )
                confirmCallback();
            return;
        }

        int gemCosts = ResourceManager.GetGemCostForMissingResources(itemPrice);
        CurrencyPrices[] missingResources = ResourceManager.GetMissingResources(itemPrice);

        ResourceManager.CreatePayWithGemsPopup(confirmCallback, cancelCallback, gemCosts, missingResources);
    }

    /// <summary>
    /// Runs confirm immediately outside cooldown; otherwise it offers the skip popup at the current
    /// gem cost.
    /// </summary>
    public void CheckCooldown(Action confirmCallback, Action cancelCallback)
    {
        if( !IsInCooldown() )
        {
            if( confirmCallback != null )
                confirmCallback();
        }
        else
        {
            CreateSkipCooldownPopup( confirmCallback, cancelCallback, GetGemCostsForCooldown() );
        }
    }

    /// <summary>
    /// The popup price combines the cooldown gems with the gem value of the resources the player
    /// lacks, so the skip and the shortfall are paid together.
    /// </summary>
    private void CreateSkipCooldownPopup(Action confirmCallback, Action cancelCallback, int gemCosts)
    {
        int missingResourcesAsGemCosts = ResourceManager.GetMissingResourcesAsGemCosts(itemPrice);
        int combinedGemCosts = gemCosts + missingResourcesAsGemCosts;

        Action confirm = () => 
                            {
                                // shouldn't let the player buy when he has no gems...
                                if( GlobalGameObjects.ResourceManager.HasResource(Resource.Gem, combinedGemCosts) )
                                {
                                    // The full combined amount is deducted, while the analytics
                                    // entry records gemCosts, the cooldown part.
                                    GlobalGameObjects.ResourceManager.UseResource(Resource.Gem, combinedGemCosts);
                                    GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.Gem.ToString().ToUpper(), "skip cooldown", gemCosts);

                                    // Stops the old cooldown coroutine before confirm, so when the
                                    // purchase starts a new cooldown only one coroutine updates
                                    // the progress.
                                    ResetCooldown();
                                    if( confirmCallback != null )
                                        confirmCallback();
                                }
                                else
                                {
                                    // If the player buys gems, the skip popup is rebuilt with the
                                    // same cooldown gem price and a recomputed resource shortfall;
                                    // cancelling the gem shop cancels the purchase.
                                    Action subCancelCallback = () =>
                                                                {
                                                                    CreateSkipCooldownPopup( confirmCallback, cancelCallback, gemCosts );
                                                                };

                                    PopupQueue.CreatePopup<PopupGems>(new PopupQueue.PopupGemsParameters()
                                        {
                                            CallbackSuccess = subCancelCallback,
                                            CallbackCancel = cancelCallback,
                                            ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
                                            AddBackgroundPlane = true

                                        }
                                    );
                                }
                            };

        Action cancel = () => 
                            {
                                if( cancelCallback != null )
                                    cancelCallback();
                            };

        // Remaining seconds are rounded to whole seconds and shown as minutes:seconds, e.g. 90 s
        // gives 1:30.
        TimeSpan t = TimeSpan.FromSeconds( Mathf.RoundToInt(cooldownDuration * (1.0f-mCooldownProgress)) );
        string formatedCooldownTime = string.Format("{0}:{1:00}", (int)t.TotalMinutes, t.Seconds );

        string title, text;
        // Uses the buy-instantly wording when resources are also missing.
        if( missingResourcesAsGemCosts > 0 )
        {
            title = galrerel.Language.GetStringWithParams("T_POPUP_BUY_INSTANTLY_TITLE", "number", combinedGemCosts.ToString());
            text = galrerel.Language.GetStringWithParams("T_POPUP_BUY_INSTANTLY_TEXT", "number", formatedCooldownTime);
        }
        else
        {
            title = galrerel.Language.GetStringWithParams("T_POPUP_SKIP_COOLDOWN", "number", combinedGemCosts.ToString());
            text = galrerel.Language.GetStringWithParams("T_POPUP_SKIP_COOLDOWN_MIN", "number", formatedCooldownTime);
        }

        CurrencyPrices[] cooldownPrice = new CurrencyPrices[]
                                            {
                                                new CurrencyPrices(Resource.Gem, combinedGemCosts)
                                            };

        PopupQueue.CreatePopup<PopupYesNoPriceText>(new PopupQueue.PopupYesNoPriceTextParameters()
                                                    {
                                                        Title = title,
                                                        Text = text,
                                                        Prices = cooldownPrice,
                                                        CallbackCancel = cancel,
                                                        CallbackConfirm = confirm,
                                                        ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
                                                        AddBackgroundPlane = true
                                                    });
        
        GoogleAnalyticsHandler.LogView("SKIP_COOLDOWN_POPUP");
    }

    /// <summary>
    /// Null or empty requirements count as fulfilled; otherwise every requirement is evaluated and
    /// all must hold. Unlocks without a message and returns true only when this call changed the
    /// item from locked to unlocked.
    /// </summary>
    public bool CheckUnlock()
    {
        InitRequirements();
        bool requirementsFulfilled = (Requirements == null || Requirements.Count() < 1);
        if (!requirementsFulfilled)
        {
            requirementsFulfilled = true;
            for (int j = 0; j < Requirements.Length; j++)
            {
                requirementsFulfilled &= Requirements[j].IsFulfilled();
            }
        }
        
        if (isLocked && requirementsFulfilled)
        {
            return Unlock(false);
        }

        return false;
    }

    /// <summary>
    /// Assigns through the properties so a partial cooldown or missing charges resume their
    /// coroutines. Lock state is set directly, bypassing Unlock and its message, and OnItemUnlocked
    /// fires for unlocked items.
    /// </summary>
    public void RestoreFromSavegame(bool isLocked, float reloadProgress, float cooldownProgress, int charges)
    {
        this.isLocked = isLocked;
        chargeReloadProgress = reloadProgress;
        this.cooldownProgress = cooldownProgress;
        this.charges = charges;

        if (!isLocked && OnItemUnlocked != null)
            OnItemUnlocked();
    }

    public bool Unlock(bool showUnlockMessage)
    {
        // Returns false with no side effects when the item is already unlocked or uses the
        // PlaceHolder identifier.
        if (!isLocked || itemIdentifier == ItemEnum.PlaceHolder)
        {
            return false;
        }

        isLocked = false;

        if (showUnlockMessage)
        {
            List<GameObject> unlockIconList = new List<GameObject>();
            unlockIconList.Add(SupplyIcon());
            MessageSystem.ShowMessage<ItemUnlockMessage>(unlockIconList);
        }

        if (OnItemUnlocked != null)
            OnItemUnlocked();

        return true;
    }

    /// <summary>
    /// Builds a new GameObject on the UI layer on each call; the caller owns it. With an overlay, a
    /// child sprite tinted overlayColor sits at the same position, offset 0.01 along Vector3.back.
    /// </summary>
    public GameObject SupplyIcon()
    {
        int uiLayer = LayerMask.NameToLayer("UI");

        GameObject shopItemIcon = new GameObject("icon");
        shopItemIcon.AddComponent<SpriteRenderer>().sprite = icon;
        shopItemIcon.layer = uiLayer;

        if (hasOverlay)
        {
            // This local shadows the icon field; inside the block, icon is the overlay object.
            GameObject icon = new GameObject("overlay");
            icon.transform.parent = shopItemIcon.transform;
            icon.transform.localPosition = Vector3.zero + Vector3.back*0.01f;
            icon.transform.localScale = Vector3.one;
            SpriteRenderer overlaySpriteRenderer = icon.AddComponent<SpriteRenderer>();
            overlaySpriteRenderer.sprite = overlayImage;
            overlaySpriteRenderer.color = overlayColor;
            icon.layer = uiLayer;
        }

        return shopItemIcon;
    }

    public virtual bool ShowGreyscaledInShop()
    {
        // True exactly when CanBeBought is false.
        return (IsLocked() || IsLockedByEnvironment());
    }

    public virtual bool CanBeBought()
    {
        return !IsLocked() && !IsLockedByEnvironment();
    }

    /// <summary>
    /// An item whose category maps to an environment is available only while that environment is
    /// current; kUndefined means no restriction.
    /// </summary>
    private bool IsLockedByEnvironment()
    {
        Environments envForThisCategory = ShopItemHolder.GetInstance().GetCategoryEnvironment(category);
        if (envForThisCategory != Environments.kUndefined)
        {
            return GlobalGameObjects.EnvironmentsManager.CurrentEnvironment != envForThisCategory;
        }
        return false;
    }

    /// <summary>
    /// Called whenever inventory has been opened (refreshed).
    /// </summary>
    public virtual void OnRefresh()
    {
    }
    
    public void OnLoad()
    {
    }

    /// <summary>
    /// Orders ascending by sortingOrder; null or non-ShopItem arguments compare equal.
    /// </summary>
    public int CompareTo(object obj)
    {
        ShopItem item = obj as ShopItem;
        if (item != null)
        {
            if (item.sortingOrder > this.sortingOrder)
            {
                return -1;
            }
            if (item.sortingOrder < this.sortingOrder)
            {
                return 1;
            }
        }
        return 0;
    }
}

/// <summary>
/// Lazily built static map from each category to its parent category; kNone as a parent marks a
/// top-level category.
/// </summary>
public static class ShopItemCategoryRelations
{
    private static Dictionary<ShopItem.ShopItemCategory, ShopItem.ShopItemCategory> mCategoryRelations;
    private static bool didInitialize = false;

    /// <summary>
    /// Builds the map on the first call only. Every category except kNone starts as top-level; the
    /// custom lines then re-parent the sheep hat and colour, the tree, and the three environment
    /// decoration categories.
    /// </summary>
    private static void InitializeCategoryRelations()
    {
        if (didInitialize)
            return;

        didInitialize = true;
        mCategoryRelations = new Dictionary<ShopItem.ShopItemCategory, ShopItem.ShopItemCategory>();

        // everything has no parent as default
        ShopItem.ShopItemCategory[] allCategories = (ShopItem.ShopItemCategory[])Enum.GetValues(typeof(ShopItem.ShopItemCategory));
        foreach (ShopItem.ShopItemCategory category in allCategories)
        {
            if (category == ShopItem.ShopItemCategory.kNone)
                continue;

            mCategoryRelations.Add(category, ShopItem.ShopItemCategory.kNone);
        }

        // custom relations
        mCategoryRelations[ShopItem.ShopItemCategory.kSheepHat] = ShopItem.ShopItemCategory.kSheepItem;
        mCategoryRelations[ShopItem.ShopItemCategory.kSheepColor] = ShopItem.ShopItemCategory.kSheepItem;

        mCategoryRelations[ShopItem.ShopItemCategory.kTree] = ShopItem.ShopItemCategory.kCheat;
        mCategoryRelations[ShopItem.ShopItemCategory.kWildWest] = ShopItem.ShopItemCategory.kDecoObjects;
        mCategoryRelations[ShopItem.ShopItemCategory.kFarm] = ShopItem.ShopItemCategory.kDecoObjects;
        mCategoryRelations[ShopItem.ShopItemCategory.kPirate] = ShopItem.ShopItemCategory.kDecoObjects;
    }

    /// <summary>
    /// Returns the categories whose parent is the given one, with the current environment's
    /// category swapped into the first slot. E.g. for kDecoObjects in the pirate environment,
    /// kPirate moves to index 0 and the former first entry takes its place; if that category is not
    /// among the children, the order is unchanged.
    /// </summary>
    public static ShopItem.ShopItemCategory[] GetChildCategorysFor(ShopItem.ShopItemCategory category)
    {
        InitializeCategoryRelations();

        ShopItem.ShopItemCategory[] childCategories = mCategoryRelations.Where(x=>x.Value == category).Select(x=>x.Key).ToArray();

        ShopItem.ShopItemCategory categoryToPutIntoFirstSlot = ShopItem.ShopItemCategory.kNone;
        switch(GlobalGameObjects.EnvironmentsManager.CurrentEnvironment)
        {
            case Environments.kFarm: categoryToPutIntoFirstSlot = ShopItem.ShopItemCategory.kFarm; break;
            case Environments.kPirate: categoryToPutIntoFirstSlot = ShopItem.ShopItemCategory.kPirate; break;
            // kWildWest and any other environment fall through to the wild west category.
            case Environments.kWildWest:
            default: categoryToPutIntoFirstSlot = ShopItem.ShopItemCategory.kWildWest; break;
        }

        for (int i = 0; i < childCategories.Length; i++)
        {
            if(childCategories[i] == categoryToPutIntoFirstSlot)
            {
                ShopItem.ShopItemCategory swapTemp = childCategories[0];
                childCategories[0] = childCategories[i];
                childCategories[i] = swapTemp;
            }
        }

        return childCategories;
    }

    /// <summary>
    /// kNone is never a key, so it, and any value outside the map, reports kNone.
    /// </summary>
    public static ShopItem.ShopItemCategory GetParentCategoryFor(ShopItem.ShopItemCategory category)
    {
        InitializeCategoryRelations();

        if(mCategoryRelations.ContainsKey(category))
            return mCategoryRelations[category];

        return ShopItem.ShopItemCategory.kNone;
    }
}
