/*
 * Shows an unlocked-items banner. Start builds a UI-layer hierarchy under a scaled root: a
 * stretched background bar, localized text with a shadow, a glow sprite and the mIcons objects. It
 * then adds tap input and a collider, and starts two coroutines. UpdateGlow spins and pulses the
 * glow. UpdateMessage runs three phases in order: it opens the bar while the text slides in, shows
 * each icon before it flies with the glow to the shop HUD chest, then closes the bar and calls
 * RemoveObject. Each phase resets and advances the shared mTimer, so OnTapped ends the running
 * phase by pushing mTimer past its duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class ItemUnlockMessage
    : ItemMessage
{
    #region Constants

    protected const float GLOW_SCALE_FACTOR = 2.5f;
    /// <summary>
    /// Icon size relative to SIZE.y, and also the collider height factor: 0.2 times 1.25 gives a
    /// collider 0.25 tall.
    /// </summary>
    protected const float ICON_SCALE_FACTOR = 1.25f;

    #endregion

    #region Memebers

    GameObject mRoot;
    GameObject mBackground;
    GameObject mGlow;
    GameObject mText;
    GameObject mIcon;
    /// <summary>
    /// Clock of the running animation phase; each phase coroutine resets it to zero before using
    /// it.
    /// </summary>
    float mTimer;

    #endregion

    #region Initialization

    /// <summary>
    /// Bar size in root-local units. The width is the camera's visible world width, 2 times
    /// orthographicSize times the aspect ratio, divided by densityScale and twice by the
    /// available-height factor, which offsets Start scaling mRoot by densityScale times that
    /// factor. With the factor at 1, orthographicSize 5 at 16:9 gives 17.78 / densityScale, which
    /// the root scale turns back into 17.78 world units.
    /// </summary>
    protected static Vector2 SIZE
    {
        get
        {
            float heightModifier = Config.GetAvailableScreenHeight();
            float ratio = (float)Screen.width / (((float)Screen.height) * heightModifier);
            return new Vector2(GlobalGameObjects.UICamera.orthographicSize * 2.0f * ratio / ScreenData.densityScale / heightModifier, 0.2f);
        }
    }

    /// <summary>
    /// The renderer widths used for layout are measured while mRoot still has unit scale. mIcons
    /// must hold at least one entry, because mIcons[0] is read directly.
    /// </summary>
    protected override void Start()
    {
        // set layer of all components to UI
        int layer = LayerMask.NameToLayer("UI");

        // create background
        float borderDistance = 0.2f;
        mRoot = new GameObject("MessageRoot");
        mRoot.transform.parent = transform;

        // background
        GameObject backgroundObject = CreateBackground(new Vector2(SIZE.x, SIZE.y), borderDistance);
        backgroundObject.transform.parent = mRoot.transform;
        backgroundObject.transform.localPosition = Vector3.zero;

        // level text
        GameObject textObject = CreateText(SIZE.y * 0.55f);
        textObject.transform.parent = backgroundObject.transform;

        // glow
        GameObject glow = CreateGlow(SIZE.y * GLOW_SCALE_FACTOR);
        glow.transform.parent = backgroundObject.transform;

        // icons
        GameObject unlockedIcon = mIcons[0];
        unlockedIcon.transform.parent = backgroundObject.transform;
        unlockedIcon.SetActive(false);

        // Every icon, including the first, ends up under mBackground at zero scale and stays
        // invisible until FadeIcon sizes it.
        for (int index = 0; index < mIcons.Count; index++)
        {
            mIcons[index].transform.parent = mBackground.transform;
            mIcons[index].transform.localScale = Vector3.zero;
        }

        // orientate textObject
        float backgroundWidth = textObject.transform.FindChild("Main").GetComponent<Renderer>().bounds.size.x;
        float glowWidth = glow.GetComponent<Renderer>().bounds.size.x;
        float spaceBetween = 0.05f;

        textObject.transform.localPosition = new Vector3(glowWidth * 0.5f + spaceBetween * 0.5f, 0.0f, -0.1f);
        glow.transform.localPosition = new Vector3(-backgroundWidth * 0.5f - spaceBetween * 0.5f, 0.0f, -0.05f);
        unlockedIcon.transform.localPosition = new Vector3(-backgroundWidth * 0.5f - spaceBetween * 0.5f, 0.0f, -0.1f);
        glow.transform.localScale = Vector3.zero;

        // orientate root
        mRoot.transform.localScale = Vector3.one * ScreenData.densityScale;
        mRoot.transform.localScale *= Config.GetAvailableScreenHeight();
        SetMessagePosition();

        // set layers
        foreach (var transform in mRoot.GetComponentsInChildren<Transform>(true))
            transform.gameObject.layer = layer;

        mRoot.AddComponent<ModularInputHandler>();
        ButtonInputHandler buttonInput = mRoot.AddComponent<ButtonInputHandler>();
        buttonInput.ShouldBounce(false);
        buttonInput.UseHitAction(true);
        buttonInput.OnInputEnd += new ButtonInputHandler.InputEndDelegate(OnTapped);
        BoxCollider col = mRoot.AddComponent<BoxCollider>();
        col.size = new Vector3(SIZE.x, SIZE.y * ICON_SCALE_FACTOR, 0.1f);

        // start animations
        StartCoroutine(UpdateGlow(mGlow.transform));
        StartCoroutine(UpdateMessage());
    }

    #endregion

    #region Input

    /// <summary>
    /// Every phase loop runs while mTimer is below a duration of a few seconds, so 999 ends it at
    /// the next check. FadeBackgroundAndMoveText then snaps the text and bar to their end state.
    /// FadeIcon moves to the next icon, which resets mTimer. FadeOut stops where it is before the
    /// object is removed.
    /// </summary>
    protected override void OnTapped()
    {
        mTimer = 999.0f;
    }

    #endregion

    #region Visuals

    protected void SetMessagePosition()
    {
        // Horizontally centered. Vertically at 0.75 of the screen height minus the ad height,
        // counted from the screen bottom and lowered by 0.1 times the missing share of the
        // available height: a factor of 0.8 gives 0.73. The point lies 0.75 units from the UI
        // camera.
        float posX = Screen.width * 0.5f;
        float posY = (Screen.height - Config.GetAdHeight()) * (0.75f - 0.1f * (1.0f - Config.GetAvailableScreenHeight()));
        transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(posX, posY, 0.75f));
    }

    /// <summary>
    /// Stores the container in mBackground, which the open and close animations scale vertically.
    /// The stretch box inside it is offset by half of size on both axes.
    /// </summary>
    protected GameObject CreateBackground(Vector2 size, float borderDistance)
    {
        mBackground = new GameObject("Background");
        StretchBox backgoundStretch = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.RewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
        backgoundStretch.gameObject.transform.parent = mBackground.transform;
        backgoundStretch.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f);

        return mBackground;
    }

    /// <summary>
    /// Scales the glow uniformly so its height equals height. Start passes 0.2 times 2.5 = 0.5, so
    /// a sprite 2 units tall at unit scale gets a scale of 0.25.
    /// </summary>
    protected GameObject CreateGlow(float height)
    {
        mGlow = new GameObject("Glow");
        SpriteRenderer spriteRenderer = mGlow.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = PopupConfiguration.RewardGlow();

        // orientate sprite
        float scaleFactorY = height / spriteRenderer.bounds.size.y;
        mGlow.transform.localScale = Vector3.one * scaleFactorY;

        return mGlow;
    }

    /// <summary>
    /// The label child is named Main because Start and UpdateMessage look it up by that name to
    /// measure its width.
    /// </summary>
    protected GameObject CreateText(float height)
    {
        float shadowDistance = 0.02f;

        mText = new GameObject("Text");
        GameObject foreground = new GameObject("Main");
        CCText textComponent = foreground.AddComponent<CCText>();
        textComponent.transform.parent = mText.transform;
        textComponent.Text = galrerel.Language.Get("T_LEVELUP_ITEMS");
        textComponent.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        textComponent.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        textComponent.Width = 40.0f;
        textComponent.Alignment = CCText.AlignmentMode.Center;
        textComponent.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.RewardTextMaterial();
        textComponent.Font = BitmapManager.GetFont(PopupConfiguration.RewardTextMaterial());
        textComponent.Color = Color.white;

        // The scale is the smaller of the one fitting 1.65 units wide and the one fitting height
        // tall. A mesh 10 by 1 with height 0.11 gets min(0.165, 0.11) = 0.11.
        textComponent.mesh.RecalculateBounds();
        float scaleFactor = 1.65f / textComponent.mesh.bounds.size.x;
        scaleFactor = Mathf.Min(scaleFactor, height / textComponent.mesh.bounds.size.y);
        textComponent.transform.localScale = Vector3.one * scaleFactor;
        textComponent.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);

        // shading
        Helper.CreateTextShadow(textComponent.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -shadowDistance));

        return mText;
    }

    /// <summary>
    /// Spins the glow at 7 degrees per second of real time and pulses it by up to 7.5% around the
    /// scale read at start, with a period of about 3.14 s. The loop has no exit and holds still
    /// while mPaused is set.
    /// </summary>
    protected IEnumerator UpdateGlow(Transform glowTransform)
    {
        float timer = 0.0f;
        Vector3 scale = glowTransform.localScale;

        while (true)
        {
            if (!mPaused)
            {
                timer += RealTimesystem.RealDeltaTime;

                glowTransform.rotation = Quaternion.Euler(0.0f, 0.0f, timer * -7.0f);

                glowTransform.localScale = scale * (1.0f + Mathf.Sin(timer * 2.0f) * 0.075f);
            }

            yield return null;
        }
    }

    /// <summary>
    /// First phase: in the first half of duration the text slides in. In the second half it wobbles
    /// sideways around its target with 1.5 sine cycles, and the amplitude falls from 0.5 to 0, so
    /// it joins the target smoothly at both ends.
    /// </summary>
    protected IEnumerator FadeBackgroundAndMoveText(float duration, Vector3 textStartPosition, Vector3 textTargetPosition)
    {
        MasterAudio.PlaySound3DAtVector3("Popup", Camera.main.transform.position, 1.0f, null, 0.0f, "ItemUnlockedBarAppears");

        mTimer = 0.0f;
        float backgroundScale = 0.0f;

        while (mTimer < duration)
        {
            if (!mPaused)
            {
                mTimer += RealTimesystem.RealDeltaTime;
                float percentage = mTimer / duration;

                if (percentage < 0.5f)
                {
                    mText.transform.localPosition = Vector3.Lerp(textStartPosition, textTargetPosition, percentage * 2.0f);
                }
                else
                {
                    Vector3 offset = new Vector3(-0.5f, 0.0f) * Mathf.Sin((percentage - 0.5f) * 6.0f * Mathf.PI) * ((1.0f - percentage) * 2.0f);
                    mText.transform.localPosition = textTargetPosition + offset;
                }

                // The running maximum lets the bar reach full height at the halfway point and stay
                // open while the sine falls again.
                backgroundScale = Mathf.Max(backgroundScale, Mathf.Sin(Mathf.PI * percentage));
                mBackground.transform.localScale = new Vector3(1.0f, backgroundScale, 1.0f);
            }

            yield return null;
        }

        // The end state is set after the loop because the last frame can stop short of percentage
        // 1, or a tap can skip it.
        mText.transform.localPosition = textTargetPosition;
        mBackground.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Second phase: each icon shows for duration seconds, from 3 down to 1.5 at five or more
    /// icons, since Lerp clamps; two icons give 3 - 1.5 * 0.4 = 2.4. An icon grows in at the glow's
    /// position over 0.25 s, holds, then flies with the glow toward the chest during the last 0.66
    /// s.
    /// </summary>
    protected IEnumerator FadeIcon()
    {
        mGlow.transform.localScale = Vector3.one;
        Vector3 glowScale = Vector3.one * (SIZE.y * GLOW_SCALE_FACTOR / mGlow.GetComponent<Renderer>().bounds.size.y) * Config.GetAvailableScreenHeight();
        // Every icon appears at this glow position, and each fly-out starts from it.
        Vector3 defaultPosition = mGlow.transform.position;
        float duration = Mathf.Lerp(3.0f, 1.5f, (float)mIcons.Count / 5.0f);

        for (int index = 0; index < mIcons.Count; ++index)
        {
            mTimer = 0.0f;
            UpdateIcon(mIcons[index]);
            if (mIcons.Count == 1)
            {
                MasterAudio.PlaySound3DAtVector3("RewardItemAppears", Camera.main.transform.position);
            }
            else
            {
                int steps = index;
                // With several icons the pitch is 1.05946 raised to the index: 1.0, then about
                // 1.0595, then 1.1225.
                float pitch = 1.0f * Mathf.Pow(1.05946f, (float)steps);
                MasterAudio.PlaySound3DAtVector3("RewardItemAppearsRepeat", Camera.main.transform.position, 1.0f, pitch);
            }

            // Measured after UpdateIcon set unit scale; the scale fits the icon's larger side to
            // SIZE.y times ICON_SCALE_FACTOR.
            Bounds iconBounds = mIcon.GetComponent<SpriteRenderer>().bounds;
            Vector3 iconScale = Vector3.one * (SIZE.y * ICON_SCALE_FACTOR * transform.localScale.x / Mathf.Max(iconBounds.size.x, iconBounds.size.y)) * Config.GetAvailableScreenHeight();
            mIcon.transform.localScale = Vector3.zero;

            while (mTimer < duration)
            {
                if (!mPaused)
                {
                    mTimer += RealTimesystem.RealDeltaTime;
                    float factor = 1.0f;
                    float fadeInDuration = 0.25f;
                    float fadeOutDuration = 0.66f;

                    // In the fade-in, a quarter sine raises factor from 0 to 1, and the glow
                    // becomes opaque again after the previous icon's fade.
                    if (mTimer < fadeInDuration)
                    {
                        factor = Mathf.Sin(mTimer / fadeInDuration * Mathf.PI * 0.5f);
                        mGlow.transform.position = defaultPosition;
                        mIcon.transform.position = defaultPosition + new Vector3(0.0f, 0.0f, -0.1f);

                        Color glowColor = mGlow.GetComponent<SpriteRenderer>().color;
                        glowColor.a = 1.0f;
                        mGlow.GetComponent<SpriteRenderer>().color = glowColor;
                    }
                    else if (mTimer > duration - fadeOutDuration)
                    {
                        // Fly-out, with s the elapsed share of 0.66 s: the path eases from
                        // defaultPosition, taken at the chest's depth, to the chest with t = sin(s
                        // * pi / 2). A bulge of 0.4 * sin(s * pi) is added in +x, because cos(pi)
                        // is -1. Glow alpha falls to 0 at s = 0.5. factor stays 1 until t passes
                        // 0.33 and ends at 0.33.
                        Vector3 target = GlobalGameObjects.ShopHud.GetChest().transform.position;
                        Vector3 start = defaultPosition + new Vector3(0.0f, 0.0f, target.z - defaultPosition.z);
                        float offsetX = -0.4f * Mathf.Sin((mTimer - (duration - fadeOutDuration)) / fadeOutDuration * Mathf.PI);
                        Vector3 offset = new Vector3(Mathf.Cos(Mathf.PI) * offsetX, Mathf.Sin(Mathf.PI) * offsetX);
                        float t = Mathf.Sin((mTimer - (duration - fadeOutDuration)) / fadeOutDuration * Mathf.PI * 0.5f);

                        mGlow.transform.position = Vector3.Lerp(start, target, t) + offset;
                        Color glowColor = mGlow.GetComponent<SpriteRenderer>().color;
                        glowColor.a = 1.0f - 1.0f * (((mTimer - (duration - fadeOutDuration)) * 2.0f) / fadeOutDuration);
                        mGlow.GetComponent<SpriteRenderer>().color = glowColor;

                        mIcon.transform.position = Vector3.Lerp(start - new Vector3(0.0f, 0.0f, 0.1f), target - new Vector3(0.0f, 0.0f, 0.1f), t) + offset;
                        factor = Mathf.Min(1.0f - t + 0.33f, 1.0f);
                    }

                    float textFactor = 0.0f;
                    float textBounceDuration = 0.25f;

                    // From the second icon on, the text bounces to 110% and back in the icon's
                    // first 0.25 s; the rest of the time its scale is reset to one.
                    if (index > 0 && mTimer > 0.0f && mTimer < textBounceDuration)
                        textFactor = Mathf.Sin(mTimer / textBounceDuration * Mathf.PI);

                    mText.transform.localScale = Vector3.one + new Vector3(0.1f, 0.1f, 0.1f) * textFactor;

                    mIcon.transform.localScale = iconScale * factor;
                    mGlow.transform.localScale = glowScale * factor;
                }

                yield return null;
            }
        }

        mGlow.transform.localScale = Vector3.zero;
        mIcon.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// The text starts just past the bar's right edge: half of SIZE.x plus half the label's world
    /// width divided by this object's x scale.
    /// </summary>
    protected IEnumerator UpdateMessage()
    {
        mTimer = 0.0f;
        Vector3 textTargetPosition = mText.transform.localPosition;
        float x = SIZE.x * 0.5f + mText.transform.FindChild("Main").GetComponent<Renderer>().bounds.size.x * 0.5f / transform.localScale.x;
        Vector3 textStartPosition = new Vector3(x, textTargetPosition.y, textTargetPosition.z);
        mText.transform.localPosition = textStartPosition;
        mBackground.transform.localScale = Vector3.zero;

        yield return StartCoroutine(FadeBackgroundAndMoveText(0.6f, textStartPosition, textTargetPosition));

        yield return StartCoroutine(FadeIcon());

        yield return StartCoroutine(FadeOut(0.3f));

        RemoveObject();
    }

    /// <summary>
    /// Closes the bar along 0.5 * cos(pi * p) + 0.5, going 1, 0.5, 0 at p = 0, 0.5, 1. Clamping
    /// mTimer makes the normal last frame land exactly on 0.
    /// </summary>
    protected IEnumerator FadeOut(float duration)
    {
        mTimer = 0f;

        while (mTimer < duration)
        {
            mTimer = Mathf.Min(mTimer + RealTimesystem.RealDeltaTime, duration);
            float percentage = mTimer / duration;

            mBackground.transform.localScale = new Vector3(1f, Mathf.Cos(Mathf.PI * percentage) * 0.5f + 0.5f, 1f);

            yield return null;
        }
    }

    /// <summary>
    /// Empty, so the base Update is not called here.
    /// </summary>
    protected override void Update()
    {
    }

    /// <summary>
    /// The new icon takes the previous icon's world position, which is then hidden. It moves under
    /// this transform, outside mBackground, so the bar's scaling no longer affects it.
    /// </summary>
    protected virtual void UpdateIcon(GameObject icon)
    {
        if (mIcon != null && mIcon != icon)
        {
            icon.transform.position = mIcon.transform.position;
            mIcon.SetActive(false);
        }

        mIcon = icon;
        mIcon.SetActive(true);
        mIcon.transform.parent = transform;
        mIcon.transform.localScale = Vector3.one;
    }

    #endregion

    #region Pause

    /// <summary>
    /// The current icon is toggled separately because UpdateIcon moved it out of mRoot's hierarchy.
    /// </summary>
    public override void PauseMessage()
    {
        base.PauseMessage();
        mRoot.SetActive(false);

        if (mIcon != null)
        {
            mIcon.SetActive(false);
        }
    }

    public override void UnpauseMessage()
    {
        base.UnpauseMessage();
        mRoot.SetActive(true);

        if (mIcon != null)
        {
            mIcon.SetActive(true);
        }
    }

    #endregion
}
