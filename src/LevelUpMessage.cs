/*
 * Shows the level-up title. Start builds a localized, shadowed title with a background and five
 * drifting bubbles under a scaled UI-layer root, makes the title tappable and starts
 * UpdateMessage, kept in mUpdateAction. UpdateMessage triggers the experience display's level-up
 * animation, pops the title in, waits, moves and halves it, waits again and starts FadeOut. A tap
 * before the fade starts FadeOut at once. FadeOut squashes the title, opens an ItemUnlockMessage
 * for mIcons if there are any, and removes this message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelUpMessage
    : ItemMessage
{
    #region Memebers

    GameObject mRoot;
    GameObject mLevelText;
    /// <summary>
    /// Set as FadeOut starts; OnTapped checks it so later taps do nothing.
    /// </summary>
    bool mIsFadingOut;
    /// <summary>
    /// The running UpdateMessage enumerator, kept so OnTapped can stop it; it is null once the
    /// sequence has handed over to FadeOut.
    /// </summary>
    IEnumerator mUpdateAction;

    #endregion

    #region Initlialization

    protected override void Start()
    {
        // set layer of all components to UI
        int layer = LayerMask.NameToLayer("UI");

        mRoot = new GameObject("MessageRoot");
        mRoot.transform.parent = transform;

        // level text
        mLevelText = CreateLevelText(0.425f);
        mLevelText.transform.parent = mRoot.transform;
        mLevelText.transform.localPosition = Vector3.zero;

        // create bubbles
        Vector3 textSize = mLevelText.transform.FindChild("Main").GetComponent<Renderer>().bounds.size;
        // Five bubbles with heights drawn between 0.075 and 0.125, spread over the title's
        // measured size.
        CreateBubbles(mRoot, textSize, 5, 0.075f, 0.125f);

        // orientate root
        mRoot.transform.localScale = Vector3.one * ScreenData.densityScale;
        mRoot.transform.localScale *= Config.GetAvailableScreenHeight();
        SetMessagePosition();

        // set layers
        foreach (var transform in mRoot.GetComponentsInChildren<Transform>(true))
            transform.gameObject.layer = layer;

        // Only the title receives input. Its collider is the measured text size divided by the
        // root's x scale, plus 5%.
        mLevelText.AddComponent<ModularInputHandler>();
        ButtonInputHandler buttonInput = mLevelText.AddComponent<ButtonInputHandler>();
        buttonInput.ShouldBounce(false);
        buttonInput.UseHitAction(true);
        buttonInput.OnInputEnd += new ButtonInputHandler.InputEndDelegate(OnTapped);
        textSize /= mRoot.transform.localScale.x;
        BoxCollider col = mLevelText.AddComponent<BoxCollider>();
        col.size = new Vector3(textSize.x * 1.05f, textSize.y * 1.05f, 0.1f);

        mUpdateAction = UpdateMessage();
        StartCoroutine(mUpdateAction);
    }

    #endregion

    protected override void Update()
    {
    }

    protected void SetMessagePosition()
    {
        float posX = Screen.width * 0.5f;
        // Horizontally centered, halfway up the screen height minus the ad height, 0.75 units from
        // the UI camera.
        float posY = (Screen.height - Config.GetAdHeight()) * 0.5f;
        transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(posX, posY, 0.75f));
    }

    /// <summary>
    /// The scale is the smaller of the one fitting height tall and the one fitting 2.5 wide. A mesh
    /// 8 by 1 with height 0.425 gets min(0.425, 0.3125) = 0.3125.
    /// </summary>
    protected GameObject CreateLevelText(float height)
    {
        float ySize = 2.5f;
        float shadowDistance = 0.04f;

        mLevelText = new GameObject("LevelText");
        GameObject foreground = new GameObject("Main");
        CCText textComponent = foreground.AddComponent<CCText>();
        textComponent.transform.parent = mLevelText.transform;
        textComponent.Text = galrerel.Language.Get("T_LEVELUP_TITLE");
        textComponent.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        textComponent.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        textComponent.Alignment = CCText.AlignmentMode.Center;
        textComponent.Bounding = CCText.BoundingMode.Margin;
        textComponent.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.RewardTitleMaterial();
        textComponent.Font = BitmapManager.GetFont(PopupConfiguration.RewardTitleMaterial());
        textComponent.Color = Color.white;

        textComponent.mesh.RecalculateBounds();
        float scaleFactor = height / textComponent.mesh.bounds.size.y;
        scaleFactor = Mathf.Min(scaleFactor, ySize / textComponent.mesh.bounds.size.x);
        textComponent.transform.localScale = Vector3.one * scaleFactor;
        textComponent.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);

        // background & shading
        Helper.CreateTextBackground(textComponent.gameObject, GlobalGameObjects.PopupProvider.materialBackground, 0.0f);
        GameObject shadow = Helper.CreateTextShadow(textComponent.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -shadowDistance));
        // Shifted a further 0.01 along z from where CreateTextShadow placed it.
        shadow.transform.Translate(0.0f, 0.0f, 0.01f);

        return mLevelText;
    }

    /// <summary>
    /// Splits 80% of the width into amount equal slots and puts one bubble at a random x in each,
    /// so they spread left to right; y is random within the height. Width 2.5 with 5 bubbles gives
    /// slots 0.4 wide, the first from -1.0 to -0.6.
    /// </summary>
    protected void CreateBubbles(GameObject root, Vector3 size, int amount, float maxHeight, float minHeight)
    {
        List<GameObject> bubbles = new List<GameObject>();
        float stepSize = size.x * 0.8f / (float)amount;

        for (int index = 0; index < amount; index++)
        {
            // create bubble
            GameObject bubble = new GameObject(string.Format("Bubble_{0:00}", index));
            SpriteRenderer spriteRenderer = bubble.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = PopupConfiguration.TransparentBubble();
            spriteRenderer.transform.localScale = Vector3.one * (Random.Range(minHeight, maxHeight) / spriteRenderer.bounds.size.y);
            bubble.transform.parent = root.transform;

            // move bubble to position
            bubble.transform.localPosition = new Vector3(Random.Range(-size.x * 0.4f + (float)index * stepSize, -size.x * 0.4f + ((float)index + 1) * stepSize), Random.Range(-size.y * 0.5f, size.y * 0.5f), -0.1f);
            bubbles.Add(bubble);
        }

        // update bubbles
        StartCoroutine(UpdateBubbles(bubbles));
    }

    /// <summary>
    /// Runs on real time with no exit and ignores mPaused. Each bubble bobs 0.05 units around the
    /// world position read here, before Start scales and moves the root, with a 2 s period and a
    /// random phase. It stays at zero scale for 0.25 s, grows until 0.75 s, and holds until its own
    /// time between 1.5 and 2 s. It then shrinks to zero over 0.5 s and stays there, because the
    /// clamped t keeps cos at 0.
    /// </summary>
    IEnumerator UpdateBubbles(List<GameObject> bubbles)
    {
        float timer = 0.0f;
        Vector3[] defaultPositions = new Vector3[bubbles.Count];
        Vector3[] defaultScale = new Vector3[bubbles.Count];
        float[] modifier = new float[bubbles.Count];
        float[] duration = new float[bubbles.Count];

        for (int index = 0; index < defaultPositions.Length; ++index)
        {
            defaultPositions[index].x = bubbles[index].transform.position.x;
            defaultPositions[index].y = bubbles[index].transform.position.y;
            defaultPositions[index].z = bubbles[index].transform.position.z;

            defaultScale[index] = bubbles[index].transform.localScale;
            modifier[index] = Random.value * Mathf.PI * 2.0f;
            duration[index] = Random.Range(1.5f, 2.0f);
        }

        while (true)
        {
            timer += RealTimesystem.RealDeltaTime;

            for (int index = 0; index < bubbles.Count; ++index)
            {
                // move up and down
                float y = defaultPositions[index].y + 0.05f * Mathf.Sin(modifier[index] + timer * Mathf.PI * 1.0f);
                bubbles[index].transform.localPosition = new Vector3(defaultPositions[index].x, y, defaultPositions[index].z);

                // apply scaling
                if (timer < 0.75f)
                {
                    float t = Mathf.Max((timer - 0.25f) / (0.5f), 0.0f);
                    bubbles[index].transform.localScale = defaultScale[index] * Mathf.Sin(t * Mathf.PI * 0.5f);
                }
                else if (timer > duration[index])
                {
                    float t = Mathf.Min((timer - duration[index]) / 0.5f, 1.0f);
                    bubbles[index].transform.localScale = defaultScale[index] * Mathf.Cos(t * Mathf.PI * 0.5f);
                }
                else
                {
                    bubbles[index].transform.localScale = defaultScale[index];
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Pop-in over 0.3 s: the scale grows linearly to 1 in the first half, then wobbles with 1.25
    /// sine cycles as the amplitude falls from 0.25 to 0. It ends at exactly 1 because t is
    /// clamped.
    /// </summary>
    protected IEnumerator UpdateMessage()
    {
        GlobalGameObjects.ExperienceDisplay.TriggerLevelUpAnimation();

        float t = 0.0f;
        float duration = 0.3f;

        while (t < duration)
        {
            t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
            float percentage = t / duration;

            // scale lerping
            if (percentage < 0.5f)
            {
                mLevelText.transform.localScale = Vector3.one * percentage * 2.0f;
            }
            else
            {
                Vector3 offset = new Vector3(0.25f, 0.25f) * Mathf.Sin((percentage - 0.5f) * 5.0f * Mathf.PI) * ((1.0f - percentage) * 2.0f);
                mLevelText.transform.localScale = Vector3.one + offset;
            }
            yield return null;
        }

        yield return StartCoroutine(Helper.WaitForRealSeconds(1.75f));

        // animate text
        Vector3 startPosition = mLevelText.transform.position;
        // The target is the same screen point that ItemUnlockMessage.SetMessagePosition uses. The
        // title halves in size on the way, eased by a quarter sine over 0.35 s.
        float posX = Screen.width * 0.5f;
        float posY = (Screen.height - Config.GetAdHeight()) * (0.75f - 0.1f * (1.0f - Config.GetAvailableScreenHeight()));
        Vector3 targetPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(posX, posY, 0.75f));
        Vector3 startScale = mLevelText.transform.localScale;
        Vector3 targetScale = startScale * 0.5f;

        // animate text
        t = 0.0f;
        duration = 0.35f;

        while (t < duration)
        {
            if (!mPaused)
            {
                t += RealTimesystem.RealDeltaTime;
                float percentage = t / duration;

                mLevelText.transform.position = Vector3.Lerp(startPosition, targetPosition, Mathf.Sin(percentage * Mathf.PI * 0.5f));
                mLevelText.transform.localScale = Vector3.Lerp(startScale, targetScale, Mathf.Sin(percentage * Mathf.PI * 0.5f));
            }

            yield return null;
        }
        // WaitForSeconds counts scaled game time, unlike the real-time waits above.
        yield return new WaitForSeconds(3f); 
        // mUpdateAction is cleared so OnTapped no longer stops this sequence. FadeOut sets
        // mIsFadingOut before its first yield, so taps are ignored from here on.
        StartCoroutine(FadeOut());
        mUpdateAction = null;
    }

    /// <summary>
    /// Squashes the title from its current scale to zero height over 0.2 s of unpaused real time
    /// with a quarter-sine ease, so it also works from a scale that a tap interrupted.
    /// </summary>
    IEnumerator FadeOut()
    {
        mIsFadingOut = true;
        float t = 0.0f;
        float duration = 0.2f;
        Vector3 startScale = mLevelText.transform.localScale;
        Vector3 targetScale = new Vector3(startScale.x, 0.0f, startScale.z);

        while (t < duration)
        {
            if (!mPaused)
            {
                t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
                float percentage = t / duration;

                mLevelText.transform.localScale = Vector3.Lerp(startScale, targetScale, Mathf.Sin(percentage * Mathf.PI * 0.5f));
            }

            yield return null;
        }

        // show message
        if (mIcons != null && mIcons.Count > 0)
            MessageSystem.ShowMessage<ItemUnlockMessage>(mIcons);

        RemoveObject();
    }

    #region Input

    /// <summary>
    /// Stops UpdateMessage if it is still running and fades out at once; does nothing once a fade
    /// has begun.
    /// </summary>
    protected override void OnTapped()
    {
        if (!mIsFadingOut)
        {
            if (mUpdateAction != null)
            {
                StopCoroutine(mUpdateAction);
                mUpdateAction = null;
            }

            StartCoroutine(FadeOut());
        }
    }

    #endregion

    #region Pause

    public override void PauseMessage()
    {
        base.PauseMessage();
        // The title and bubbles all sit under mRoot, so hiding it hides them all.
        mRoot.SetActive(false);
    }

    public override void UnpauseMessage()
    {
        base.UnpauseMessage();
        mRoot.SetActive(true);
    }

    #endregion
}
