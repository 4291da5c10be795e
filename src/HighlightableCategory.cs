/*
 * Adds a badge showing a count of new unlocks to a shop category object. UpdateUnlockDisplay only
 * records the count and marks it dirty, first creating the badge sprite and its text child when
 * allowed. The next Update applies the count: at zero or below it removes the badge, otherwise it
 * sets the digits and scales them to fit.
 */
using UnityEngine;

public abstract class HighlightableCategory : HighlightableShopObject
{
    public ShopItem.ShopItemCategory category;
    private GameObject mUnlockDisplay;
    private CCText mUnseenText;
    private bool mIsDirty = false;
    /// <summary>
    /// -1 until a count is given; UpdateUnlockDisplay sets it and Update consumes it.
    /// </summary>
    private int mAmount = -1;

    public void UpdateUnlockDisplay(int amountOfUnlocks)
    {
        if (mUnlockDisplay == null && IsAllowedToDisplayUnlock())
        {
            CreateUnlockDisplay();
        }

        mAmount = amountOfUnlocks;
        mIsDirty = true;
    }

    protected GameObject GetUnlockDisplay()
    {
        return mUnlockDisplay;
    }

    /// <summary>
    /// By default only categories without a parent get a badge. When none is created, Update's null
    /// checks leave the count pending.
    /// </summary>
    protected virtual bool IsAllowedToDisplayUnlock()
    {
        return ShopItemCategoryRelations.GetParentCategoryFor(category) == ShopItem.ShopItemCategory.kNone;
    }

    protected virtual void CreateUnlockDisplay()
    {
        mUnlockDisplay = new GameObject("newUnlocks");
        SpriteRenderer unlockSpriteRenderer = mUnlockDisplay.AddComponent<SpriteRenderer>();
        mUnlockDisplay.transform.parent = this.transform;
        unlockSpriteRenderer.sprite = GlobalGameObjects.ShopHud.unlockedIndicatorCategory;
        mUnlockDisplay.layer = this.gameObject.layer;
        // Places the badge toward the upper right at 35% of the object's size from its centre,
        // slightly toward negative z. For a 2 × 2 object that is (0.7, 0.7, −0.11).
        mUnlockDisplay.transform.localPosition = Vector3.back * 0.11f + Vector3.up * GetAbsoluteSize().y * 0.35f +
                                                 Vector3.right * GetAbsoluteSize().x * 0.35f;
        mUnlockDisplay.transform.localScale = Vector3.one;

        GameObject unlockLabelGameObject = new GameObject("newItemLabel");
        unlockLabelGameObject.transform.parent = mUnlockDisplay.transform;
        unlockLabelGameObject.transform.localPosition = Vector3.back * 0.1f;
        unlockLabelGameObject.layer = mUnlockDisplay.gameObject.layer;
        unlockLabelGameObject.transform.localScale = Vector3.one;

        mUnseenText = unlockLabelGameObject.AddComponent<CCText>();
        mUnseenText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        mUnseenText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        mUnseenText.Alignment = CCText.AlignmentMode.Center;
        mUnseenText.Text = string.Empty;
        mUnseenText.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.ShopHud.materialChestUnlockedItems;
        mUnseenText.Font = GlobalGameObjects.ShopHud.fontChestUnlockedItems;
        mUnseenText.Color = Color.white;

        if (mUnseenText.mesh != null)
        {
            mUnseenText.mesh.RecalculateBounds();
        }
    }

    void HandleUnlockDisplayChange(int amountOfUnlocks)
    {
        mAmount = amountOfUnlocks;

        mIsDirty = false;

        // A zero or negative count removes the badge and its text entirely, so a later positive
        // count has to create them again through UpdateUnlockDisplay.
        if (amountOfUnlocks <= 0)
        {
            mAmount = 0;
            Destroy(mUnlockDisplay);
            mUnlockDisplay = null;

            Destroy(mUnseenText);
            mUnseenText = null;
            return;
        }

        mUnseenText.Text = amountOfUnlocks.ToString();
    }

    protected override void Update()
    {
        if (mIsDirty && mUnseenText != null && mUnlockDisplay != null)
        {
            HandleUnlockDisplayChange(mAmount);

            if (mAmount > 0)
            {
                mUnseenText.UpdateText();
                mUnseenText.mesh.RecalculateBounds();

                // Scales the text to fill at most 60% of the badge in each direction. Both bounds
                // are world-space and already include the text's current scale, so repeating this
                // keeps the same result. Example: a 1 × 1 badge and 2 × 0.5 text give min(0.3,
                // 1.2) = 0.3.
                Vector3 textSize = mUnseenText.GetComponent<Renderer>().bounds.size;
                Vector3 backgroundSize = mUnlockDisplay.GetComponent<Renderer>().bounds.size;
                Vector3 wantedTextSize = backgroundSize * 0.6f;

                float newScale = Mathf.Min(wantedTextSize.x / textSize.x, wantedTextSize.y / textSize.y);
                mUnseenText.transform.localScale *= newScale;
                mUnseenText.mesh.RecalculateBounds();
                mUnseenText.Width = mUnseenText.mesh.bounds.size.x;
                mUnseenText.WordWrap = false;
            }
        }
    }

    /// <summary>
    /// Leaves mAmount and mIsDirty as they are.
    /// </summary>
    public void RemoveUnlockDisplay()
    {
        if (mUnlockDisplay)
        {
            Destroy(mUnlockDisplay);
            mUnlockDisplay = null;
        }
    }
}
