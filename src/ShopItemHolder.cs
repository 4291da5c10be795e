/*
 * Holds the single set of shop items and the category data the shop displays. GetInstance
 * instantiates the holder prefab on first use. Awake then builds the category-icon table,
 * instantiates every item prefab, and files each item under its category and all parent
 * categories. An unlocked view of those lists is rebuilt whenever an item raises OnItemUnlocked,
 * and the availability queries read only that view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopItemHolder : MonoBehaviour
{
    [HideInInspector]
    public Sprite btnAccept;
    [HideInInspector]
    public Sprite btnCancel;
    [HideInInspector]
    public Sprite btnDustBin;
    [HideInInspector]
    public Sprite btnRandomize;
    [HideInInspector]
    public Material defaultMaterial;
    [HideInInspector]
    public Material desaturatedMaterial;

    [HideInInspector]
    public System.Collections.Generic.List<CategoryIcon> categoryIcons;

    /// <summary>
    /// This is set only by GetInstance; Awake does not register a holder created any other way.
    /// </summary>
    private static ShopItemHolder mInstance;

    /// <summary>
    /// There is one item per ItemEnum; Awake throws on a second prefab with the same identifier.
    /// </summary>
    private System.Collections.Generic.Dictionary<ItemEnum, ShopItem> mItems = new System.Collections.Generic.Dictionary<ItemEnum, ShopItem>();
    /// <summary>
    /// Each category maps to every item in it or in any child category, locked or not. Only
    /// categories with at least one item get a key.
    /// </summary>
    private System.Collections.Generic.Dictionary<ShopItem.ShopItemCategory, System.Collections.Generic.List<ShopItem>> mCategoryItems = new System.Collections.Generic.Dictionary<ShopItem.ShopItemCategory, System.Collections.Generic.List<ShopItem>>();
    /// <summary>
    /// Uses the same keys as mCategoryItems but lists only unlocked items; OnItemUnlocked rebuilds
    /// it in full.
    /// </summary>
    private System.Collections.Generic.Dictionary<ShopItem.ShopItemCategory, List<ShopItem>> mUnlockedCategoryItems = new System.Collections.Generic.Dictionary<ShopItem.ShopItemCategory, List<ShopItem>>();
    private System.Collections.Generic.Dictionary<ShopItem.ShopItemCategory, CategoryIcon> mDictCategoryIcons;

    [HideInInspector]
    public Material moveObjectOverlayMaterial;

    [System.Serializable]

    public class CategoryIcon
    {
        public ShopItem.ShopItemCategory category;
        public Sprite icon;
        public Sprite backIcon;
        public string descriptionHeadline;
        public string descriptionContent;
        public Environments relatedEnvironment;

        public CategoryIcon(ShopItem.ShopItemCategory _category, Sprite _icon, Sprite _backIcon, string _descriptionHeadline, string _descriptionContent, Environments _relatedEnvironment)
        {
            this.category = _category;
            this.icon = _icon;
            this.backIcon = _backIcon;
            this.descriptionHeadline = _descriptionHeadline;
            this.descriptionContent = _descriptionContent;
            this.relatedEnvironment = _relatedEnvironment;
        }

    }

    /// <summary>
    /// Loads the prefab only while no instance is stored. Unity runs Awake of an active instance
    /// during Instantiate, so the items are loaded before this returns.
    /// </summary>
    public static ShopItemHolder GetInstance()
    {
        if (mInstance == null)
        {
            GameObject prefabShopItemHolder = Resources.Load<GameObject>("Prefabs/prefabShopItemHolder");
            GameObject instantiated = GameObject.Instantiate(prefabShopItemHolder, Vector3.zero, Quaternion.identity) as GameObject;
            mInstance = instantiated.GetComponent<ShopItemHolder>();
        }

        return mInstance;
    }

    /// <summary>
    /// This getter and the category getters below throw KeyNotFoundException for a category with no
    /// entry in categoryIcons.
    /// </summary>
    public Sprite GetCategoryIcon(ShopItem.ShopItemCategory category)
    {
        return mDictCategoryIcons[category].icon;
    }

    public Sprite GetBackIcon(ShopItem.ShopItemCategory category)
    {
        return mDictCategoryIcons[category].backIcon;
    }

    public string GetCategoryHeadline(ShopItem.ShopItemCategory category)
    {
        // The stored headline and content strings are passed through galrerel.Language.Get before
        // being returned.
        return galrerel.Language.Get(mDictCategoryIcons[category].descriptionHeadline);
    }

    public string GetCategoryContent(ShopItem.ShopItemCategory category)
    {
        return galrerel.Language.Get(mDictCategoryIcons[category].descriptionContent);
    }

    public Environments GetCategoryEnvironment(ShopItem.ShopItemCategory category)
    {
        return mDictCategoryIcons[category].relatedEnvironment;
    }

    /// <summary>
    /// Calls CheckUnlock on every item and collects those that return true; an empty list means no
    /// item unlocked on this pass.
    /// </summary>
    public List<IIconSupplier> CheckUnlocks()
    {
        List<IIconSupplier> iconSuppliers = new List<IIconSupplier>();

        foreach (ShopItem item in mItems.Values)
        {
            if (item.CheckUnlock())
            {
                iconSuppliers.Add(item);
            }
        }

        return iconSuppliers;
    }



    private void Awake()
    {
        // Moves the holder, and with it every item placed at local zero below, to y 10000.
        transform.position = new Vector3(0, 10000, 0);
        mDictCategoryIcons = new Dictionary<ShopItem.ShopItemCategory, CategoryIcon>();

        for (int i = 0; i < categoryIcons.Count; i++)
        {
            mDictCategoryIcons.Add(categoryIcons[i].category, categoryIcons[i]);
        }

        var shopItems = Resources.LoadAll<GameObject>("Prefabs/Shop/ShopItems");

        foreach (var item in shopItems)
        {
            var instanced = Instantiate(item) as GameObject;
            // Strips the "(Clone)" suffix Unity adds, so each object keeps its prefab name.
            instanced.name = instanced.name.Replace("(Clone)", string.Empty);
            instanced.transform.parent = transform;
            instanced.transform.localPosition = Vector3.zero;
            instanced.AddComponent<SaveGameObjectItem>();

            ShopItem shopItem = instanced.GetComponent<ShopItem>();
            shopItem.OnItemUnlocked += OnItemUnlocked;
            mItems.Add(shopItem.itemIdentifier, shopItem);

            // Walks up the category tree until it reaches kNone. An item in a subcategory whose
            // parent is a top category is added to both lists, so each parent lists all of its
            // children's items.
            for (ShopItem.ShopItemCategory currentCategory = shopItem.category;
                currentCategory != ShopItem.ShopItemCategory.kNone;
                currentCategory = ShopItemCategoryRelations.GetParentCategoryFor(currentCategory))
            {
                if (!mCategoryItems.ContainsKey(currentCategory))
                {
                    mCategoryItems.Add(currentCategory, new List<ShopItem>());
                }

                mCategoryItems[currentCategory].Add(shopItem);
            }
            // The unlocked view is rebuilt after each item is added, so it is complete when the
            // loop ends, even before any item raises the event.
            OnItemUnlocked();
        }
    }

    private void OnDestroy()
    {
        foreach (KeyValuePair<ItemEnum, ShopItem> item in mItems)
        {
            item.Value.OnItemUnlocked -= OnItemUnlocked;
        }
    }

    /// <summary>
    /// Clears and refills the whole unlocked view on every call. A category whose items are all
    /// locked keeps its key with an empty list.
    /// </summary>
    public void OnItemUnlocked()
    {
        mUnlockedCategoryItems.Clear();

        foreach (KeyValuePair<ShopItem.ShopItemCategory, List<ShopItem>> category in mCategoryItems)
        {
            ShopItem.ShopItemCategory shopItemCategory = category.Key;
            List<ShopItem> shopItems = new List<ShopItem>();

            for (int i = 0; i < category.Value.Count; i++)
            {
                ShopItem shopItem = category.Value[i];
                if (!shopItem.IsLocked())
                    shopItems.Add(shopItem);
            }

            mUnlockedCategoryItems.Add(shopItemCategory, shopItems);
        }
    }

    /// <summary>
    /// Returns null only for categories that hold no items at all; the list returned is the stored
    /// one, not a copy.
    /// </summary>
    public List<ShopItem> GetAvailableItemsForCategory(ShopItem.ShopItemCategory category)
    {
        if (mUnlockedCategoryItems.ContainsKey(category))
        {
            return mUnlockedCategoryItems[category];
        }
        else
        {
            return null;
        }
    }

    public int GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory category)
    {
        var shopItems = GetAvailableItemsForCategory(category);
        return (shopItems != null) ? (shopItems.Count) : (0);
    }

    public ShopItem[] GetAllShopItems()
    {
        return mItems.Values.ToArray();
    }

    public ShopItem GetItem(ItemEnum itemType)
    {
        ShopItem item = null;
        mItems.TryGetValue(itemType, out item);
        return item;
    }

    public bool IsItemLocked(ItemEnum itemType)
    {
        ShopItem itemToCheck = GetItem(itemType);
        // An identifier with no loaded item counts as locked.
        return (itemToCheck != null) ? (itemToCheck.IsLocked()) : (true);
    }

    /// <summary>
    /// Lets each item recompute its state; for example, ItemBuySheep rescales its HappyStars price
    /// here.
    /// </summary>
    public void RefreshAllItems()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            mItems.ElementAt(i).Value.OnRefresh();
        }
    }

}
