/*
 * Abstract base for gem shop tiles. Under a root object at the cell centre, InitModule builds a
 * background sprite, a title, a hidden spinner and a price button, then a collider wired to the
 * subclass's OnClicked. With buttonOnly set, only the button and a button-sized collider are made.
 * CreateRoot must run first, since every part parents to mRoot, and InitializeInput last, since it
 * reads the background's bounds. Subclasses supply the title text and click handling and can call
 * ShowSpinner and HideSpinner while waiting.
 */
using System.Collections;
using galrerel;
using UnityEngine;

public abstract class GemsModul : FlexGridModule
{
    [Header("Main Settings")]
    public Sprite background;
    public float height;
    public float heightOffset;
    public Sprite spinnerSprite;
    public Sprite spinnerShadowSprite;
    /// <summary>
    /// Skips background, title and spinner, and sizes the collider to the button alone.
    /// </summary>
    public bool buttonOnly;

    [Header("Title Settings")]
    public Material textMaterial;
    public Material textBackgroundMaterial;
    public Material textShadowMaterial;
    public CCFont customFont;
    public Color textColor;
    public Color outlineColor;
    public Vector2 maxTextSize;
    public float textHeightOffset;
    public float titleRotation;

    [Header("Button Settings")]
    public Sprite stretchBox;
    public Sprite stretchBoxBackground;
    public Material defaultMaterial;
    public Vector2 buttonSize;
    public float buttonHeightOffset;
    public float buttonRotation;
    public string buttonText;
    public bool useLocaleForButton;
    public Color buttonColor;
    public Material buttonMaterial;
    public Material numberMaterial;
    public CCFont numberFont;
    public Color buttonTextColor;
    public Color buttonTextOutlineColor;

    protected GameObject mRoot;
    /// <summary>
    /// Layout origin relative to mRoot; only heightOffset moves it.
    /// </summary>
    protected Vector3 mRootPosition;
    protected GameObject mBackground;
    protected GameObject mPriceBox;
    protected StretchBox mPriceStretchbox;
    protected CCText mPriceLabel;
    protected GameObject mTitle;
    protected GameObject mTitleShadow;
    protected GameObject mTitleBackground;
    protected CCText mTitleLabel;
    private GameObject mSpinner;
    private GameObject mSpinnerShadow;
    /// <summary>
    /// Running spin coroutine, or null when none runs; it keeps ShowSpinner from starting a second
    /// one.
    /// </summary>
    private IEnumerator mSpinnerUpdate;

    /// <summary>
    /// Handler wired to the root's collider in InitializeInput.
    /// </summary>
    protected abstract void OnClicked();
    protected abstract string GetTitle();

    protected override void InitModule()
    {
        CreateRoot();
        if(!buttonOnly)
        {
            CreateBackground();
            CreateTitle();
            CreateSpinner();
        }
        CreatePriceBox();
        InitializeInput();
    }

    protected void CreateRoot()
    {
        mRoot = new GameObject("Root");
        mRoot.transform.parent = transform;
        mRoot.transform.localPosition = new Vector3(GridWidth * 0.5f, -GridHeight * 0.5f, 0f);
        mRootPosition = new Vector3(0f, heightOffset, 0f);
    }

    protected void InitializeInput()
    {
        BoxCollider collider = mRoot.AddComponent<BoxCollider>();
        if(!buttonOnly)
        {
            // The box spans the background's rendered width and its height plus 0.1, centred 2.5%
            // of that height lower and 0.2 in front; this needs mBackground from CreateBackground.
            collider.size = new Vector3(mBackground.GetComponent<Renderer>().bounds.size.x, mBackground.GetComponent<Renderer>().bounds.size.y + 0.1f, 0.2f);
            collider.center = new Vector3(0f, -mBackground.GetComponent<Renderer>().bounds.size.y * 0.025f, -0.2f);
        }
        else
        {
            collider.size = new Vector3(buttonSize.x, buttonSize.y, 0.2f);
            collider.center = new Vector3(0f, 0f, -0.2f);
        }
        
        AddButtonComponents(mRoot, OnClicked);
    }

    protected void CreateBackground()
    {
        if(background != null)
        {
            mBackground = new GameObject("Background");
            mBackground.transform.parent = mRoot.transform;            
            SpriteRenderer spriteRenderer = mBackground.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = background;
            spriteRenderer.sharedMaterial = defaultMaterial;            
            // Uniform scale that makes the sprite's rendered height equal height; e.g. bounds
            // height 2.5 and height 1.25 give 0.5, with width following by aspect.
            float puffer = 1f / spriteRenderer.bounds.size.y;
            mBackground.transform.localScale = Vector3.one * puffer * height;
            mBackground.transform.localPosition = mRootPosition;
        }
    }

    protected void CreateTitle()
    {
        string title = GetTitle();
        // An empty title skips the whole title block, leaving mTitle and mTitleLabel null.
        if(title != string.Empty)
        {
            mTitle = new GameObject("Title");
            mTitle.transform.parent = mRoot.transform;
            mTitle.transform.localPosition = new Vector3(mRootPosition.x, mRootPosition.y + textHeightOffset, -0.05f);
            mTitleLabel = Helper.CreateText(mTitle, textMaterial, title);
            if(customFont != null)
            {
                mTitleLabel.Font = customFont;
            }
            mTitle.transform.localScale = GetTextScale(mTitleLabel, maxTextSize.x, maxTextSize.y);
            mTitle.transform.localRotation = Quaternion.Euler(0f, 0f, titleRotation);
            mTitleLabel.mesh.RecalculateBounds();
            mTitleLabel.Width = mTitleLabel.mesh.bounds.size.x + 0.5f;

            if(textBackgroundMaterial != null)
            {
                mTitleBackground = Helper.CreateTextBackground(mTitle, textBackgroundMaterial);    
            }
            if(textShadowMaterial != null)
            {
                mTitleShadow = Helper.CreateTextShadow(mTitle, textShadowMaterial, new Vector2(0f, -0.04f));
            }
        }
    }

    protected void CreatePriceBox()
    {
        Material material = new Material(defaultMaterial);
        float spaceFactor = 0.075f;

        mPriceBox = new GameObject("PriceBox");
        mPriceBox.transform.parent = mRoot.transform;
        // The button centre sits at the background's bottom edge, half of height below the layout
        // origin, raised by buttonHeightOffset.
        mPriceBox.transform.localPosition = new Vector3(mRootPosition.x, mRootPosition.y - height * 0.5f + buttonHeightOffset, -0.05f);
        
        // The third argument scales with grid width clamped to 1..2: 0.3 for width 1, 0.6 for
        // width 2 or more.
        mPriceStretchbox = new StretchBox(buttonSize.x, buttonSize.y, 0.3f * Mathf.Clamp((float)GridWidth, 1f, 2f), stretchBoxBackground, material);
        mPriceStretchbox.gameObject.transform.parent = mPriceBox.transform;
        mPriceStretchbox.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.1f);

        // Reassigning the field leaves it pointing at this coloured front box; the background box
        // behind it stays reachable only through the hierarchy.
        mPriceStretchbox = new StretchBox(buttonSize.x, buttonSize.y, 0.3f * Mathf.Clamp((float)GridWidth, 1f, 2f), stretchBox, material);
        mPriceStretchbox.gameObject.transform.parent = mPriceBox.transform;
        mPriceStretchbox.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.15f);
        mPriceStretchbox.SetColor(buttonColor);

        GameObject priceLabelHolder = new GameObject("Price");
        priceLabelHolder.transform.parent = mPriceBox.transform;

        // The local shadows the field; with useLocaleForButton the field is a localisation key,
        // otherwise the literal text.
        string buttonText = useLocaleForButton ? galrerel.Language.Get(this.buttonText) : this.buttonText;
        mPriceLabel = Helper.CreateText(priceLabelHolder, buttonMaterial, buttonText);
        priceLabelHolder.transform.localScale = GetTextScale(mPriceLabel, buttonSize.x - spaceFactor * 2f, buttonSize.y - spaceFactor * 2f);
        priceLabelHolder.transform.localPosition = new Vector3(0f, 0f, -0.2f);
        // Rotation comes last, so the label is fitted and placed in the button's unrotated frame.
        mPriceBox.transform.localRotation = Quaternion.Euler(0f, 0f, buttonRotation);
    }

    protected void CreateSpinner()
    {
        if(spinnerSprite != null)
        {
            mSpinner = new GameObject("Spinner");
            mSpinner.layer = LayerMask.NameToLayer("UI");
            mSpinner.transform.parent = mRoot.transform;
            mSpinner.transform.localPosition = new Vector3(0f, heightOffset, -0.3f);
            SpriteRenderer spinnerSpriteRenderer = mSpinner.AddComponent<SpriteRenderer>();
            spinnerSpriteRenderer.sprite = spinnerSprite;
            // The spinner is scaled so its width equals 35% of the grid width; e.g. GridWidth 2
            // gives 0.7 units.
            mSpinner.transform.localScale = Vector3.one * (GridWidth * 0.35f / spinnerSpriteRenderer.bounds.size.x);

            mSpinnerShadow = new GameObject("SpinnerShadow");
            mSpinnerShadow.layer = LayerMask.NameToLayer("UI");
            mSpinnerShadow.transform.parent = mRoot.transform;
            // The shadow sits 0.05 lower and behind the spinner, at 70% opacity, with the same
            // scale.
            mSpinnerShadow.transform.localPosition = new Vector3(0f, heightOffset - 0.05f, -0.25f);
            SpriteRenderer mSpinnerShadowSpriteRenderer = mSpinnerShadow.AddComponent<SpriteRenderer>();
            mSpinnerShadowSpriteRenderer.sprite = spinnerShadowSprite;
            mSpinnerShadowSpriteRenderer.color = new Color(1f, 1f, 1f, 0.7f);
            mSpinnerShadow.transform.localScale = mSpinner.transform.localScale;

            // Both start hidden until ShowSpinner reveals them.
            mSpinner.SetActive(false);
            mSpinnerShadow.SetActive(false);
        }
    }

    protected void ShowSpinner()
    {
        if(mSpinner != null)
        {
            mSpinner.SetActive(true);
            mSpinnerShadow.SetActive(true);
            // The guard keeps repeated calls from starting a second coroutine that would double
            // the spin speed.
            if(mSpinnerUpdate == null)
            {
                mSpinnerUpdate = SpinnerUpdate();
                StartCoroutine(mSpinnerUpdate);
            }
        }
    }

    private IEnumerator SpinnerUpdate()
    {
        while(true)
        {
            // Turns -180 degrees per unit of RealTimesystem.RealDeltaTime and applies the same
            // turn to the shadow so both stay aligned.
            float rotation = -180f * RealTimesystem.RealDeltaTime;
            mSpinner.transform.Rotate(Vector3.forward, rotation);
            mSpinnerShadow.transform.Rotate(Vector3.forward, rotation);
            yield return null;
        }
    }

    protected void HideSpinner()
    {
        if(mSpinner != null)
        {
            mSpinner.SetActive(false);
            mSpinnerShadow.SetActive(false);
            if(mSpinnerUpdate != null)
            {
                StopCoroutine(mSpinnerUpdate);
                // Clearing the handle lets the next ShowSpinner start a new coroutine.
                mSpinnerUpdate = null;
            }
        }        
    }

    public override void UpdateModule()
    {        
    }
}
