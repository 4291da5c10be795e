/*
 * Builds a speech-bubble popup on a long press, with an optional headline and a description text,
 * sized from the screen's world dimensions and physical height. It fades in and out by scaling a
 * root object. CreateItemDescription builds the hierarchy once and leaves it at zero scale. The
 * FadeItemDescriptionBox coroutine, started in OnEnable, waits for mIsInitialized and then grows
 * or shrinks the root each frame. The bubble stays while the press is held, or for at least 3
 * seconds, and is destroyed once fully shrunk after release.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ItemDescription : MonoBehaviour
{
    /// <summary>
    /// Root of the popup. Once destroyed it compares equal to null, which lets the next long press
    /// build a fresh one.
    /// </summary>
    protected GameObject mItemDescription;
    /// <summary>
    /// Layer given to the nose sprite only; the texts are put on the UI layer.
    /// </summary>
    public int layer;
    protected bool mItemDescriptionVisible;
    protected float mItemDescriptionTimer;
    /// <summary>
    /// Seconds the bubble stays visible even after the press ends, counted down by the fade
    /// coroutine.
    /// </summary>
    protected float mDescriptionMinTimer;
    protected ShopHud mShopHud;
    protected bool mIsInitialized = false;
    public string headline;
    public string description;

    private void Start()
    {
        mShopHud = GlobalGameObjects.ShopHud;
    }

    /// <summary>
    /// Only clears the flag; the fade coroutine then shrinks and destroys the popup.
    /// </summary>
    public void OnLongPressEnded()
    {
        mItemDescriptionVisible = false;
    }

    private void CreateItemDescription()
    {
        // the description will be displayed and removed automatically as soon as the finger is not on the screen
        mItemDescriptionVisible = true;
        // The manager calls Remove on the descriptions it already holds before this one is
        // registered, and this happens before the check for an existing popup.
        mShopHud.shopItemDescriptionmanager.OnDisplay(this);

        // An existing popup is kept, and its minimum display time is not restarted.
        if (mItemDescription != null)
            return;
        
        mDescriptionMinTimer = 3f;

        string actualDescription = GetDescription();

        // Physical screen height in inches, clamped to 2–4. Screen.dpi is 0 when Unity cannot
        // determine it, which gives infinity here and clamps to 4.
        float inchesHeightClamped = Mathf.Clamp(Screen.height / Screen.dpi, 2f, 4f);
        // Maps 2 in to 1, 3 in to 0.625 and 4 in to 0.25, so physically taller screens get a lower
        // height cap.
        float resolutionScale = Mathf.Lerp(1f, 0.25f, (inchesHeightClamped - 2f) / 2f);

        int charCount = actualDescription.Length;
        float worldHeight = ScreenHelper.GetScreenWorldHeight(true);
        float worldWidth = ScreenHelper.GetScreenWorldWidth();
        
        float descMinHeight = (worldHeight * 0.15f);
        // The cap is 2·worldHeight at scale 1 and 0.5·worldHeight at 0.25, so it never falls below
        // the 0.15 minimum.
        float descMaxHeight = (worldHeight * 2 * resolutionScale);
        
        // Estimates 0.0075 screen heights per character; 40 characters give 0.3·worldHeight before
        // clamping.
        float descHeight = Mathf.Clamp(worldHeight * charCount * 0.0075f, descMinHeight, descMaxHeight);
        
        Vector2 boxSize = new Vector2(worldWidth * 0.6f, descHeight);

        // create item description gameobject
        mItemDescription = new GameObject("itemDescription");
        // make it UI child of item shop
        mItemDescription.transform.parent = transform.parent.parent;
        // set position above the shop to avoid overscaling some items (especially if they are scaled up when selected)
        mItemDescription.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, 0f, 0f)) - new Vector3((worldWidth * 0.25f) - (worldWidth * 0.5f) + boxSize.x, 0f) + (Vector3.up * worldHeight * 0.09f) + (Vector3.back * 1f);

        mItemDescription.transform.localScale = Vector3.one;
        // create nose
        GameObject speechBubbleNose = new GameObject("speechBubbleNose");
        speechBubbleNose.layer = layer;
        speechBubbleNose.transform.localScale = Vector3.one * (0.2f / 0.72f);
        SpriteRenderer sr = speechBubbleNose.AddComponent<SpriteRenderer>();
        sr.sprite = mShopHud.itemDescriptionSpeachBubble;

        // create title
        string title = GetName();
        float headlineWidth = 0f;
        float headlineHeight = 0f;
        GameObject labelName = null;
        CCText nameTextComp = null;
        if (!string.IsNullOrEmpty (title))
        {
            headlineHeight = worldHeight * 0.05f;
            labelName = new GameObject("LabelName");
            nameTextComp = labelName.AddComponent<CCText>();
            nameTextComp.Text = title;
            nameTextComp.Color = Color.white;
            nameTextComp.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.PopupProvider.materialChallengeTitle;
            nameTextComp.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialChallengeTitle);
            
            labelName.layer = LayerMask.NameToLayer("UI");
            nameTextComp.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
            nameTextComp.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
            nameTextComp.Alignment = CCText.AlignmentMode.Center;
            // Sizes the title so its rendered height equals headlineHeight before it is fitted
            // into 80% of the box width.
            nameTextComp.transform.localScale = Vector3.one * (headlineHeight / nameTextComp.GetComponent<Renderer>().bounds.size.y);
            Popup.FitTextBoxInSpace(nameTextComp, boxSize.x * 0.8f, headlineHeight, 0.15f);
            nameTextComp.mesh.RecalculateBounds();
            headlineWidth = Mathf.Max(headlineWidth, nameTextComp.GetComponent<Renderer>().bounds.size.x);
        }

        // create description text
        GameObject labelDescription = new GameObject("LabelDescription");
        CCText descTextComp = labelDescription.AddComponent<CCText>();
        descTextComp.Text = actualDescription;
        descTextComp.Color = Color.white;
        descTextComp.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.PopupProvider.materialSpeechBubble;
        descTextComp.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialSpeechBubble);
        labelDescription.layer = LayerMask.NameToLayer("UI");
        descTextComp.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        descTextComp.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        descTextComp.Alignment = CCText.AlignmentMode.Center;
        // Fits the description into 80% of the estimated width and half the estimated height.
        Popup.FitTextBoxInSpace(descTextComp, boxSize.x * 0.8f, boxSize.y * 0.5f, 0.1f);
        descTextComp.mesh.RecalculateBounds();
        // Replaces the width estimate with the wider of the two texts plus 0.2 units. The root's
        // position above was computed from the estimate.
        boxSize.x = Mathf.Max(headlineWidth, descTextComp.GetComponent<Renderer>().bounds.size.x) + 0.2f;
        
        // fit text in box and create stretch box
        float paddingTop = 0.03f * worldHeight;
        float paddingInnerMiddle = 0.05f * worldHeight;
        float paddingName = labelName == null ? 0f : 0.025f * worldHeight;
        // The bubble height is the headline, the text and the three paddings, clamped to the same
        // range as the estimate.
        StretchBox speechBubble = new StretchBox(boxSize.x, Mathf.Clamp(headlineHeight + descTextComp.GetComponent<Renderer>().bounds.size.y + paddingTop + paddingInnerMiddle + paddingName, descMinHeight, descMaxHeight), 0.33f, mShopHud.itemDescriptionBackground, mShopHud.material);
        speechBubble.gameObject.name = "ItemDescriptionStretchBox";
        speechBubble.gameObject.layer = LayerMask.NameToLayer("UI");
        speechBubble.gameObject.transform.parent = mItemDescription.transform;
        speechBubble.gameObject.transform.localScale = Vector3.one;

        // position nose at bottom of box and text
        float noseY = Mathf.Lerp(0.15f, 0.18f, (speechBubble.height-descMinHeight) / (descMaxHeight-descMinHeight));
        speechBubbleNose.transform.parent = speechBubble.gameObject.transform;
        descTextComp.transform.parent = speechBubble.gameObject.transform;
        speechBubbleNose.transform.localPosition = Vector3.back * 0.05f + Vector3.up * noseY + Vector3.left * speechBubbleNose.GetComponent<Renderer>().bounds.size.x * 0.2f;

        // position text at center of box
        // but because we fit text in box at width we need the add some ypos offset at the top
        float minYPos = descTextComp.GetComponent<Renderer>().bounds.extents.y + paddingInnerMiddle;
        float maxYPos = speechBubble.gameObject.GetComponent<Renderer>().bounds.size.y - (minYPos + descTextComp.GetComponent<Renderer>().bounds.extents.y + headlineHeight + paddingName + paddingTop);
        float yPos = minYPos;
        // maxYPos is the free space left after the text, headline and paddings. Half of it is
        // added to centre the text; with no free space the text's lower edge sits
        // paddingInnerMiddle above local y 0.
        if (maxYPos > 0f)
            yPos += maxYPos * 0.5f;

        // Half the box width centres the text horizontally in the bubble.
        descTextComp.transform.localPosition = new Vector3(boxSize.x * 0.5f, yPos, -0.1f);
        // position name at top if given
        if (labelName != null)
        {
            labelName.transform.parent = speechBubble.gameObject.transform;
            // Puts the title centre half a headline below the bubble's top, lowered further by
            // 0.75·paddingTop.
            labelName.transform.localPosition = new Vector3(boxSize.x * 0.5f, speechBubble.gameObject.GetComponent<Renderer>().bounds.size.y - (headlineHeight * 0.5f) + -paddingTop * 0.75f, -0.1f);
        }        

        // position box above description and near to nose
        speechBubble.gameObject.transform.localPosition = Vector3.down * noseY + Vector3.right * (speechBubbleNose.GetComponent<Renderer>().bounds.size.x - speechBubbleNose.transform.localPosition.x) / 2f + Vector3.up * speechBubbleNose.GetComponent<Renderer>().bounds.size.y * 0.275f;

        // add shadow
        if (nameTextComp != null)
        {
            float shadowOffsetYDisplacement = 0.03f;
            // Adds two shadows: a tinted copy slightly below the title, and a further offset copy
            // pushed 0.01 back in z.
            Helper.CreateTextShadow(nameTextComp.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0f, -shadowOffsetYDisplacement * 0.4f), 0f, new Color(0.133f, 0.314f, 0.455f));
            GameObject shadow = Helper.CreateTextShadow(nameTextComp.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0f, -shadowOffsetYDisplacement));
            shadow.transform.Translate(0, 0, 0.01f);
        }

        // Starts at zero scale so the fade coroutine grows it from nothing.
        mItemDescription.transform.localScale = Vector3.zero;
        mIsInitialized = true;
        mItemDescriptionVisible = true;
    }

    /// <summary>
    /// Moves visibility by 4 per RealTimesystem.RealDeltaTime second towards 1 or 0, so a full fade
    /// takes 0.25 s. The value doubles as the root's scale.
    /// </summary>
    private IEnumerator FadeItemDescriptionBox()
    {
        while (mIsInitialized == false)
            yield return new WaitForEndOfFrame();

        float visibility = 0f;
        while (true)
        {
            if (mItemDescription != null)
            {
                bool show = mItemDescriptionVisible || (mDescriptionMinTimer > 0f);
                if (mDescriptionMinTimer > 0f)
                    mDescriptionMinTimer -= RealTimesystem.RealDeltaTime;

                float targetAlpha = show ? 1f : 0f;
                
                if (targetAlpha <= 0f)
                    visibility -= RealTimesystem.RealDeltaTime * 4;
                if (targetAlpha > 0f)
                    visibility += RealTimesystem.RealDeltaTime * 4;

                visibility = Mathf.Clamp01(visibility);

                // The scale is never set to exactly zero; at that point the root is destroyed
                // instead, once the press has ended.
                if (visibility > Mathf.Epsilon)
                    mItemDescription.gameObject.transform.localScale = Vector3.one * visibility;
                    
                if (mItemDescription.gameObject != null)
                {
                    if (visibility <= Mathf.Epsilon && mItemDescriptionVisible == false)
                        Destroy(mItemDescription.gameObject);
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Destroys any popup at once and stops the fade loop; OnEnable starts the loop again.
    /// </summary>
    private void OnDisable()
    {
        if (mItemDescription != null)
        {
            Destroy(mItemDescription);
        }
        mItemDescriptionVisible = false;
        StopAllCoroutines();
    }

    protected void OnEnable()
    {
        // The loop runs for as long as the component is enabled, not only while a popup exists.
        StartCoroutine(FadeItemDescriptionBox());
    }

    public void OnLongPress()
    {
        CreateItemDescription();
        // Each long press also reports the long-press tutorial as finished.
        TutorialSystem.GetInstance().FinishTutorial<TutorialLongpressItem>();
    }

    /// <summary>
    /// Clearing both the timer and the flag makes the fade coroutine shrink and destroy the popup.
    /// The root is also moved 0.5 along local z.
    /// </summary>
    public void Remove()
    {
        mDescriptionMinTimer = 0f;
        mItemDescriptionVisible = false;
        if (mItemDescription != null)
        {
            mItemDescription.transform.localPosition = mItemDescription.transform.localPosition + Vector3.forward * 0.5f;
        }
    }

    /// <summary>
    /// Subclasses can override this and GetName to supply text other than the inspector fields.
    /// </summary>
    protected virtual string GetDescription()
    {
        return description;
    }

    protected virtual string GetName()
    {
        return headline;
    }
}
