/*
 * Builds and drives one shop category tab. On first use, Init creates an icon sprite with
 * background sprites under it: a hidden selected background with a foreground, and an unselected
 * background. Select and UnSelect then swap which background is active and rescale the tab. The
 * scale comes from categoryTabSize.x divided by the icon sprite's width, so tabs match in width
 * whatever their icons' pixel sizes. mInitialized makes Init run once, and Select and GetSize
 * initialize on demand when called before Start.
 */
using UnityEngine;
using System.Collections;

public class CategoryTab : HighlightableCategory
{
    /// <summary>
    /// Multipliers applied after fitting the icon to categoryTabSize.x: a selected tab is full
    /// size, an unselected one three quarters of it.
    /// </summary>
    private const float SELECTED_SCALE = 1;
    private const float UNSELECTED_SCALE = 0.75f;

    public Sprite categorySmall;
    public Sprite categoryBigBackground;
    public Sprite categoryBigForeground;

    public bool isBackButton;
    /// <summary>
    /// Only the x component is read, as the width the icon is fitted to in GetTargetScale.
    /// </summary>
    public Vector3 categoryTabSize;

    private Sprite _backIcon;

    /// <summary>
    /// Before Init the value is only stored, for Init to give a back button's icon. After Init the
    /// setter also swaps the icon sprite directly.
    /// </summary>
    public Sprite backIcon
    {
        get { return _backIcon; }
        set
        {
            if (mCategoryTabIconSpriteRenderer != null)
            {
                mCategoryTabIconSpriteRenderer.sprite = value;
            }
            _backIcon = value;
        }
    }

    protected GameObject mCategoryTabSelectedGameObject;
    protected GameObject mCategoryTabUnselectedGameObject;
    protected GameObject mCategoryTabIconGameObject;

    protected SpriteRenderer mCategoryTabSelectedSpriteRenderer;
    protected SpriteRenderer mCategoryTabUnselectedSpriteRenderer;
    protected SpriteRenderer mCategoryTabIconSpriteRenderer;

    protected GameObject mSelectedForeground;
    private bool mInitialized;

    /// <summary>
    /// Init returns true only on its first run. So UnSelect is skipped here when Select or GetSize
    /// has already initialized the tab, which keeps an earlier Select in place.
    /// </summary>
    public override void Start()
    {
        base.Start();
        if (Init())
        {
            UnSelect();
        }
    }

    /// <summary>
    /// Returns false and changes nothing when already initialized. The backgrounds are children of
    /// the icon, so they follow its position and depth.
    /// </summary>
    protected bool Init()
    {
        if (mInitialized)
            return false;

        mInitialized = true;

        mCategoryTabIconGameObject = new GameObject("_icon");
        mCategoryTabIconGameObject.transform.parent = transform;
        mCategoryTabIconGameObject.transform.localPosition = Vector3.zero + Vector3.back * 0.1f;
        mCategoryTabIconGameObject.layer = LayerMask.NameToLayer("UI");
        mCategoryTabIconGameObject.transform.localScale = Vector3.one;
        mCategoryTabIconSpriteRenderer = mCategoryTabIconGameObject.AddComponent<SpriteRenderer>();
        mCategoryTabIconSpriteRenderer.sprite = isBackButton ? backIcon : GlobalGameObjects.ShopItemHolder.GetCategoryIcon(category);

        // Back buttons get no selected background or foreground, which is why later code checks
        // isBackButton before touching mCategoryTabSelectedGameObject.
        if (!isBackButton)
        {
            mCategoryTabSelectedGameObject = new GameObject("_Selected");
            mCategoryTabSelectedGameObject.transform.parent = mCategoryTabIconGameObject.transform;
            mCategoryTabSelectedGameObject.transform.localScale = Vector3.one;
            mCategoryTabSelectedGameObject.layer = LayerMask.NameToLayer("UI");
            mCategoryTabSelectedSpriteRenderer = mCategoryTabSelectedGameObject.AddComponent<SpriteRenderer>();
            mCategoryTabSelectedSpriteRenderer.sprite = categoryBigBackground;
            mCategoryTabSelectedGameObject.SetActive(false);

            // The foreground is parented to the selected background, so it is shown and hidden
            // together with it.
            mSelectedForeground = new GameObject("_Selected");
            mSelectedForeground.transform.parent = mCategoryTabSelectedSpriteRenderer.transform;
            mSelectedForeground.transform.localScale = Vector3.one;
            mSelectedForeground.layer = LayerMask.NameToLayer("UI");
            mSelectedForeground.AddComponent<SpriteRenderer>().sprite = categoryBigForeground;
        }

        mCategoryTabUnselectedGameObject = new GameObject("_Unselected");
        mCategoryTabUnselectedGameObject.transform.parent = mCategoryTabIconGameObject.transform;
        mCategoryTabUnselectedGameObject.transform.localScale = Vector3.one;
        mCategoryTabUnselectedGameObject.layer = LayerMask.NameToLayer("UI");
        mCategoryTabUnselectedSpriteRenderer = mCategoryTabUnselectedGameObject.AddComponent<SpriteRenderer>();
        mCategoryTabUnselectedSpriteRenderer.sprite = categoryBigBackground;

        MoveShadowToIndex(0, 1);

        // This start scale lasts only until Start's UnSelect sets the unselected scale.
        if (isBackButton)
        {
            transform.localScale = GetTargetScale(false);
        }
        else
        {
            transform.localScale = GetTargetScale(true);
        }

        return true;
    }

    /// <summary>
    /// Spreads the background layers over slightly different depths per tab, using the fraction
    /// indexInShow / amountOfDisplayedCategories, which needs a non-zero count. Example, index 1 of
    /// 4: fraction 0.25, selected background z 0.2025, unselected z 0.1025.
    /// </summary>
    public void MoveShadowToIndex(int indexInShow, int amountOfDisplayedCategories)
    {
        float stepSize = 0.01f;
        if (mCategoryTabSelectedGameObject)
        {
            mCategoryTabSelectedGameObject.transform.localPosition = Vector3.zero + Vector3.forward * (0.2f + stepSize * (indexInShow * 1f / (amountOfDisplayedCategories * 1f)));
        }

        if (mSelectedForeground != null)
        {
            // The foreground's local z first cancels its parent's offset, so relative to the icon
            // it ends at 0.01 + 0.01 × fraction, e.g. 0.0125 for index 1 of 4. It exists only
            // together with the selected object, so the parent read here has a target.
            mSelectedForeground.transform.localPosition = Vector3.forward * (-mCategoryTabSelectedGameObject.transform.localPosition.z + 0.01f + stepSize * (indexInShow * 1f / (amountOfDisplayedCategories * 1f)));
        }

        if (mCategoryTabUnselectedGameObject)
        {
            mCategoryTabUnselectedGameObject.transform.localPosition = Vector3.zero + Vector3.forward * (0.1f + stepSize * (indexInShow * 1f / (amountOfDisplayedCategories * 1f)));
        }
    }

    bool mIsSelected;

    public void Select()
    {
        mIsSelected = true;

        // A missing unselected object, or a missing selected object on a non back tab, means Init
        // has not run yet; Init then creates them and the repeated call takes this branch. For a
        // back button that branch returns before changing anything.
        if ((mCategoryTabSelectedGameObject != null || this.isBackButton) && mCategoryTabUnselectedGameObject != null)
        {
            if (this.isBackButton)
            {
                return;
            }

            mCategoryTabSelectedGameObject.SetActive(true);
            mCategoryTabUnselectedGameObject.SetActive(false);
            mCategoryTabIconGameObject.transform.localPosition = new Vector3(0,0,mCategoryTabIconGameObject.transform.localPosition.z);

            // An inactive tab can't start a coroutine, so its scale is left alone here; OnEnable
            // later applies the selected scale from mIsSelected.
            if (gameObject.activeSelf && gameObject.activeInHierarchy)
            {
                StartCoroutine(Scale(true, !GlobalGameObjects.ShopHud.shopVisible));
            }
        }
        else
        {
            Init();
            Select();
        }
    }

    /// <summary>
    /// Restarts the scale animation that disabling the object may have cut short. Before Init there
    /// is no icon sprite to measure, so nothing happens.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (!mInitialized)
            return;

        mDefaultScale = GetTargetScale(mIsSelected);
        StartCoroutine(Scale(mIsSelected, !GlobalGameObjects.ShopHud.shopVisible));
    }

    /// <summary>
    /// Fits the icon sprite's width to categoryTabSize.x, then applies the selection multiplier.
    /// Example: categoryTabSize.x 2 and a sprite 1 unit wide give 2 selected and 1.5 unselected on
    /// every axis.
    /// </summary>
    private Vector3 GetTargetScale(bool big)
    {
        return Vector3.one
                * (categoryTabSize.x / mCategoryTabIconSpriteRenderer.sprite.bounds.size.x)
                * (big ? SELECTED_SCALE : UNSELECTED_SCALE);
    }

    /// <summary>
    /// Moves from the current scale to the target over 0.1 seconds of frame time. Vector3.Lerp
    /// clamps its fraction, so with 0.04 s frames the fractions 0.4, 0.8 and 1.2 end exactly on the
    /// target. The final assignment also serves the instant path and records mDefaultScale.
    /// </summary>
    private IEnumerator Scale(bool big, bool instant = false)
    {
        var origin = transform.localScale;
        var timer = 0f;
        var duration = 0.1f;

        Vector3 target = GetTargetScale(big);

        if (!instant)
        {
            while (timer < duration)
            {
                timer += Time.deltaTime;
                transform.localScale = Vector3.Lerp(origin, target, timer / duration);

                yield return null;
            }
        }

        transform.localScale = target;
        mDefaultScale = target;

        yield return null;
    }

    /// <summary>
    /// Unlike Select, this doesn't initialize when objects are missing; before Init it only clears
    /// mIsSelected.
    /// </summary>
    public void UnSelect()
    {
        mIsSelected = false;

        if (mCategoryTabSelectedGameObject != null || this.isBackButton)
        {
            if (mCategoryTabUnselectedGameObject != null)
            {
                mCategoryTabUnselectedGameObject.SetActive(true);
                mCategoryTabIconGameObject.transform.localPosition = new Vector3(0, 0, mCategoryTabIconGameObject.transform.localPosition.z);
                if (!this.isBackButton)
                {
                    mCategoryTabSelectedGameObject.SetActive(false);
                }

                if (gameObject.activeSelf && gameObject.activeInHierarchy)
                {
                    StartCoroutine(Scale(false, !GlobalGameObjects.ShopHud.shopVisible));
                }
                else
                {
                    transform.localScale = GetTargetScale(false);
                    mDefaultScale = GetTargetScale(false);
                }
            }
        }
    }

    /// <summary>
    /// Initializes on demand as unselected, so a tab can be measured before Start. The result is
    /// square, with both sides taken from the icon renderer's world-space height, so it includes
    /// the tab's current scale.
    /// </summary>
    public Vector2 GetSize()
    {
        if (mCategoryTabIconSpriteRenderer == null)
        {
            Init();
            UnSelect();
        }

        return Vector2.one * mCategoryTabIconSpriteRenderer.bounds.size.y;
    }

    /// <summary>
    /// Unlike GetSize, this reads the sprite's own bounds with no transform scale applied, and
    /// doesn't initialize first.
    /// </summary>
    public override Vector3 GetAbsoluteSize()
    {
        return mCategoryTabIconSpriteRenderer.sprite.bounds.size;
    }
}
