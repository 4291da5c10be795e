/*
 * Builds a challenge popup on the UI layer: a headline background, a description box with the
 * target icon and amount, a reward box with resource and experience amounts, and confirm and
 * remove buttons. Create drives the build. It sets the shared layout fields, optionally stops time
 * scale, builds each part under the popup object, and aligns the reward box to the first button.
 * It then centres the popup in the screen area left after the ad height, puts every descendant on
 * the UI layer and logs an analytics view.
 */
using System;
using UnityEngine;
using galrerel;
using System.Collections.Generic;

public abstract class PopupChallengeBase : Popup
{
    /// <summary>
    /// Set by Create; CreateDescriptionBox reads it for its children, so that method relies on
    /// Create having run first.
    /// </summary>
    protected int mLayer;
    protected float mPopupBorder;
    protected Vector2 mPopupSize;
    protected float mHeadLineHeight;
    protected float mOffset;
    private string mDescription;
    private Sprite mTargetIcon;
    private Sprite mOverlayIcon;
    private Color mOverlayColor;
    private int mTargetAmount;

    protected virtual void Create(GameObject obj, PopupQueue.PopupGemChallengeParametersCommon param, string analyticsHandler, Action callbackRemove = null)
    {
        if (param.ShouldPause) { Popup.StopTimeScale(); }

        mLayer = LayerMask.NameToLayer("UI");
        mPopupBorder = 0.5f;
        mPopupSize = new Vector2(2.0f, 1.1f);
        // With the fixed popup size 2.0 x 1.1, the headline band is 0.15125 high and the gap below
        // the top is 0.0825.
        mHeadLineHeight = mPopupSize.y * 0.1375f;
        mOffset = mPopupSize.y * 0.075f;
        obj.layer = mLayer;

        PopupChallengeBase me = obj.GetComponent<PopupChallengeBase>();
        me.mPauseGame = param.ShouldPause;
        me.mSoundAppear = "sfx_popup_challenge_appears";
        me.mSoundDisappear = "sfx_popup_challenge_disappears";

        // Pressing back runs the confirm callback, the same callback the accept button runs after
        // closing the popup.
        me.backbuttonCallback += param.CallbackConfirm;

        me.CreateBackgroundWithText(mPopupSize, param.Headline, mPopupBorder, mHeadLineHeight, mOffset);

        // The inherited FONT_SIZE_TEXT serves twice: as the reward box border and as a fraction of
        // popup height for the extra gap posY.
        float rewardBoxHeight = FONT_SIZE_TEXT;
        Vector2 descBoxSize = new Vector2(mPopupSize.x * 0.7f, mPopupSize.y * 0.33f);
        float posY = mPopupSize.y * FONT_SIZE_TEXT;

        GameObject boxObject = CreateDescriptionBox(descBoxSize, param.Description, param.TargetIcon, param.OverlayIcon, param.OverlayColor, param.TargetAmount, rewardBoxHeight);

        boxObject.transform.parent = obj.transform;
        // X centres the box: (2.0 - 1.4) * 0.5 = 0.3. Y stacks it under the headline: 1.1 - 0.363
        // - 0.15125 - 0.0825 = 0.50325, then minus posY.
        boxObject.transform.localPosition = new Vector3((mPopupSize.x - descBoxSize.x) * 0.5f, mPopupSize.y - descBoxSize.y - mHeadLineHeight - mOffset - posY, -0.01f);

        GameObject buttonObject = me.GetButtons(mPopupSize, callbackRemove, param.CallbackConfirm, param.ShouldPause, mPopupBorder);
        buttonObject.transform.parent = obj.transform;

        Vector2 rewardBoxSize = new Vector2(mPopupSize.x * 0.4f, 0.125f);

        GameObject rewardBoxObject = me.CreateRewardBox(rewardBoxSize, param.ResourceType, param.SolvedResourceAmount, param.SolvedExpAmount, rewardBoxHeight);
        // Centres the reward box vertically on the first child of the Buttons object. Buttons sits
        // at the popup origin, so that child's local y is already in popup space. GetChild(0)
        // needs at least one button, meaning a confirm callback or a distinct remove callback.
        rewardBoxObject.transform.localPosition = new Vector3((mPopupSize.x - rewardBoxSize.x) * 0.5f, buttonObject.transform.GetChild(0).localPosition.y - rewardBoxSize.y * 0.5f, -0.075f);

        // Horizontal screen centre, and the vertical centre of the height left after
        // Config.GetAdHeight, one unit in front of the UI camera.
        Vector3 positionOnScreen = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight(true))* 0.5f, 1f));
        // The popup's content is laid out from its bottom-left corner, so shifting by half the
        // size centres it on that point.
        positionOnScreen.x -= mPopupSize.x * 0.5f;
        positionOnScreen.y -= mPopupSize.y * 0.5f;

        obj.transform.position = positionOnScreen;

        // Includes obj itself. It also covers the background, reward and button objects, whose
        // builders never set a layer.
        foreach (Transform t in obj.GetComponentsInChildren<Transform>()) { t.gameObject.layer = mLayer; }

        GoogleAnalyticsHandler.LogView(analyticsHandler);
    }


    /// <summary>
    /// Adds a background box and a centred headline with two offset shadow copies, parented to this
    /// component's transform, so callers need not parent the result.
    /// </summary>
    protected GameObject CreateBackgroundWithText(Vector2 size, string headline, float border, float headlineHeight, float headlineOffset)
    {
        GameObject ret = new GameObject("Background");

        GameObject Box = CreateBackground(size, border);
        Box.transform.parent = ret.transform;

        GameObject contentObject = new GameObject("TextboxCarrier");

        CCText textbox = contentObject.AddComponent<CCText>();
        textbox.transform.parent = ret.transform;
        textbox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        textbox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        Popup.SetUpTextBox(textbox, headline, GlobalGameObjects.PopupProvider.materialChallengeTitle);

        // The available width is size.x scaled by the configured headline percentage, minus the
        // border, then widened by 1.2.
        Popup.FitTextBoxInSpace(textbox, (size.x * PopupConfiguration.HeadlineWidthPercentage() - border) * 1.2f, headlineHeight, 0.15f);
        // Centres the text in the headline band. With Create's values y = 1.1 - 0.075625 - 0.0825
        // = 0.941875.
        textbox.gameObject.transform.localPosition = new Vector3(size.x / 2.0f, size.y - headlineHeight * 0.5f - headlineOffset, -0.05f);

        // The first shadow sits 0.015 below in a fixed blue. The second sits 0.03 below with the
        // shadow material and is pushed 0.01 further along z than the first.
        Helper.CreateTextShadow(textbox.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0, -0.015f), 0f, new Color(0.133f, 0.314f, 0.455f, 1.0f));
        GameObject shadow = Helper.CreateTextShadow(textbox.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0, -0.03f), 0, null);
        shadow.transform.Translate(0.0f, 0.0f, 0.01f);

        ret.transform.parent = transform;

        return ret;
    }

    /// <summary>
    /// Lays out, from left to right, the resource amount, the resource icon, the experience amount
    /// and the experience icon inside a stretched background. All four share one vertical centre.
    /// </summary>
    protected GameObject CreateRewardBox(Vector2 size, Resource resourceType, int resourceAmount, int expAmount, float border)
    {
        GameObject ret = new GameObject("Rewards");
        StretchBox bg = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial());
        bg.gameObject.transform.parent = ret.transform;

        // The icon comes from the shared resource display for the given resource type.
        ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resourceType);

        GameObject resourceObject = new GameObject("ResourceRoot");
        resourceObject.transform.parent = ret.transform;

        SpriteRenderer shadowedR = resourceObject.AddComponent<SpriteRenderer>();
        shadowedR.sprite = graphics.IconWithshadow;

        float offset = 0.02f;

        // Renderer bounds are world-space. ret stays unparented at the origin until the end, so
        // they equal local sizes here. The icon ends 1.4 times the box height, for example 0.175
        // for a 0.125-high box.
        resourceObject.transform.localScale = Vector3.one * (size.y / shadowedR.bounds.size.y) * 1.4f;
        // Bounds are read again after scaling. For the 0.8-wide box Create passes, x = (0.8 -
        // iconWidth) * 0.5 - 0.02, putting the resource icon just left of centre.
        resourceObject.transform.localPosition = new Vector3((size.x - shadowedR.bounds.size.x) * 0.5f - offset, size.y * 0.5f, -0.05f);

        GameObject expObject = new GameObject("ExpIcon");
        expObject.transform.parent = ret.transform;

        SpriteRenderer shadowedSR = expObject.AddComponent<SpriteRenderer>();
        shadowedSR.sprite = GlobalGameObjects.ExperienceDisplay.ExperienceBubbleWithShadow;

        expObject.transform.localScale = Vector3.one * (size.y / shadowedSR.bounds.size.y) * 1.4f;
        // Keeps the experience icon's right edge 0.02 inside the box's right side.
        expObject.transform.localPosition = new Vector3(size.x - shadowedSR.bounds.extents.x - offset, size.y * 0.5f, -0.05f);

        GameObject resourceAmountObject = new GameObject("ResourceAmount"); 
        CCText textBox = resourceAmountObject.AddComponent<CCText>();
        textBox.transform.parent = ret.transform;
        textBox.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
        textBox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

        // Each amount text is fitted into a quarter of the box width and 92.5% of its height.
        Vector2 currentTBSize = new Vector2(size.x * 0.25f, size.y * 0.925f);

        Popup.SetUpTextBox(textBox, resourceAmount.ToString(), GlobalGameObjects.PopupProvider.materialChallengeReward);
        textBox.Alignment = CCText.AlignmentMode.Right;
        textBox.Font = GlobalGameObjects.PopupProvider.fontChallengeReward;
        Popup.FitTextBoxInSpace(textBox, currentTBSize.x, currentTBSize.y, 0.15f);
        // The text is right-anchored, so it ends 0.02 left of the resource icon's left edge.
        textBox.gameObject.transform.localPosition =
            new Vector3((resourceObject.transform.localPosition.x - shadowedR.bounds.extents.x - offset), resourceObject.transform.localPosition.y, resourceObject.transform.localPosition.z);

        GameObject expTextObject = new GameObject("ExpAmount");
        textBox = expTextObject.AddComponent<CCText>();
        textBox.transform.parent = ret.transform;
        textBox.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
        textBox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        Popup.SetUpTextBox(textBox, expAmount.ToString(), GlobalGameObjects.PopupProvider.materialChallengeReward);
        textBox.Alignment = CCText.AlignmentMode.Right;
        textBox.Font = GlobalGameObjects.PopupProvider.fontChallengeReward;
        Popup.FitTextBoxInSpace(textBox, currentTBSize.x, currentTBSize.y, 0.15f);
        // Same placement, left of the experience icon, using the resource icon's y and z so both
        // rows line up.
        textBox.gameObject.transform.localPosition = 
            new Vector3(shadowedSR.gameObject.transform.localPosition.x - shadowedSR.bounds.extents.x - offset, resourceObject.transform.localPosition.y, resourceObject.transform.localPosition.z);

        ret.transform.parent = transform;

        return ret;
    }

    /// <summary>
    /// Builds, unparented, a tinted background, a target icon in a size.y square at the left, a
    /// tilted "x amount" badge on the top edge, and the description text in the remaining width.
    /// Create parents the result.
    /// </summary>
    protected GameObject CreateDescriptionBox(Vector2 size, string description, Sprite icon, Sprite overlayIcon, Color overlayColor, int amount, float border)
    {
        GameObject ret = new GameObject("Description");
        ret.layer = mLayer;

        StretchBox bg = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeDescriptionBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);

        StretchBox overlay = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeDescriptionBackgroundOverlay(), PopupConfiguration.PopupBackgroundMaterial(), false);
        overlay.SetColor(PopupConfiguration.ChallengeDescriptionBackgroundOverlayColor());

        overlay.gameObject.transform.parent = bg.gameObject.transform;
        // The overlay is a child of the background, drawn 0.005 in front of it.
        overlay.gameObject.transform.localPosition = new Vector3(0, 0, -0.005f);
        overlay.gameObject.layer = mLayer;

        bg.gameObject.transform.parent = ret.transform;
        bg.gameObject.layer = mLayer;

        GameObject iconObject = new GameObject("Icon");
        iconObject.layer = mLayer;
        iconObject.transform.parent = ret.transform;
        iconObject.transform.localPosition = new Vector3(size.y * 0.5f, size.y * 0.5f, -0.05f);
        SpriteRenderer sr = iconObject.AddComponent<SpriteRenderer>();
        sr.sprite = icon;
        // Scales the icon so its larger side is 80% of the box height. For a 0.363-high box that
        // is about 0.29.
        iconObject.transform.localScale = Vector3.one * (size.y * 0.8f / Mathf.Max(sr.bounds.size.x, sr.bounds.size.y));

        // The overlay sprite is a child of the icon, so it inherits the icon's scale and sits
        // FONT_SIZE_TEXT toward the camera.
        if (overlayIcon != null)
        {
            GameObject overlayIconObject = new GameObject("overlay");
            overlayIconObject.transform.parent = iconObject.transform;
            overlayIconObject.layer = LayerMask.NameToLayer("UI");
            overlayIconObject.transform.localPosition = Vector3.back * FONT_SIZE_TEXT;
            overlayIconObject.transform.localScale = Vector3.one;
            overlayIconObject.AddComponent<SpriteRenderer>().sprite = overlayIcon;
            overlayIconObject.GetComponent<SpriteRenderer>().color = overlayColor;
        }

        GameObject amountObject = new GameObject("TextAmount");
        CCText textbox;
        amountObject.layer = mLayer;
        textbox = amountObject.AddComponent<CCText>();
        textbox.transform.parent = ret.transform;
        textbox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        textbox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        Popup.SetUpTextBox(textbox, string.Format("x {0}", amount), GlobalGameObjects.PopupProvider.materialChallengeAmount);
        textbox.Font = GlobalGameObjects.PopupProvider.fontChallengeAmount;
        Vector2 currentTBSize = new Vector2(size.x * 0.25f, size.y * 0.35f);
        FitTextBoxInSpace(textbox, currentTBSize.x, currentTBSize.y, 0.15f);
        // The badge sits on the top edge of the box, near its left end, and is rotated 8 degrees.
        textbox.gameObject.transform.localPosition = new Vector3(currentTBSize.x * 0.25f, size.y, -0.075f);
        textbox.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 8.0f);

        GameObject textObject = new GameObject("TextDescription");
        textObject.layer = mLayer;
        textbox = textObject.AddComponent<CCText>();
        textbox.transform.parent = ret.transform;
        textbox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        textbox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        Popup.SetUpTextBox(textbox, description, GlobalGameObjects.PopupProvider.materialChallengeDescription);

        // The text set just above is replaced by the language lookup of description, with the
        // "number" parameter filled from amount.
        Dictionary<string, string> keys = new Dictionary<string, string>();
        keys.Add("number", amount.ToString());
        textbox.Text = galrerel.Language.GetStringWithParams(description, keys);

        // The width is the area right of the icon square, times 0.9. For a 1.4 x 0.363 box that is
        // (1.4 - 0.363) * 0.9 = 0.9333.
        currentTBSize = new Vector2((size.x - size.y) * 0.9f, size.y * 0.75f);
        Popup.FitTextBoxInSpace(textbox, currentTBSize.x, currentTBSize.y, FONT_SIZE_TEXT);
        // Centres the text in that area: x = 0.363 + 1.037 * 0.5 = 0.8815, at 55% of the height.
        textbox.gameObject.transform.localPosition = new Vector3((size.y + (size.x - size.y) * 0.5f), size.y * 0.55f, -0.075f);

        return ret;
    }

    /// <summary>
    /// Returns an unparented Buttons object. Create parents it, so the bounds read here are still
    /// local sizes.
    /// </summary>
    protected GameObject GetButtons(Vector2 size, Action negativeCallback, Action positveCallback, bool ShouldPauseGame, float border)
    {
        float scaleFactor = 0.275f;

        GameObject ret = new GameObject("Buttons");

        // The accept button exists only with a positive callback, and becomes the popup's default
        // input handler.
        if (positveCallback != null)
        {
            ButtonInputHandler.InputEndDelegate del = () =>
            {
                ClosePopup();
                if (positveCallback != null) { positveCallback();  }
            };

            GameObject accept = BasicButton.CreateButton("ButtonConfirm", PopupConfiguration.ButtonAccept(), del, ret.transform);
            accept.transform.parent = ret.transform;
            defaultInputHandler = accept.GetComponent<InputHandler>();
            SpriteRenderer sr = accept.GetComponent<SpriteRenderer>();
            accept.transform.localScale = Vector3.one * scaleFactor;
            // Bottom-right corner, inset by border * 0.275 * 0.85. With Create's border of 0.5 the
            // inset is about 0.117 beyond half the button size.
            accept.transform.localPosition = new Vector3(size.x - sr.bounds.extents.x - border * scaleFactor * 0.85f, sr.bounds.extents.y + border * scaleFactor * 0.85f, -0.05f);
        }

        // If both callbacks are the same delegate, no remove button is made.
        if (negativeCallback != null && negativeCallback != positveCallback)
        {
            
            // Remove does not remove directly. It closes this popup and opens a yes/no popup:
            // confirm runs the negative callback, and cancel runs the positive one.
            ButtonInputHandler.InputEndDelegate del = () =>
                {
                    ClosePopup();
                    PopupQueue.PopupYesNoParameters param = new PopupQueue.PopupYesNoParameters();
                    param.ShouldPause = true;
                    param.Title = galrerel.Language.Get("T_SKIP_CHALLENGE");
                    param.CallbackConfirm += () => { if (negativeCallback != null) { negativeCallback(); } };

                    GoogleAnalyticsHandler.LogView("SKIP_QUEST_POPUP");

                    param.CallbackCancel += () => { if (positveCallback != null) { positveCallback(); } };
                    PopupQueue.CreatePopup<PopupYesNo>(param);
                };

            GameObject decline = BasicButton.CreateButton("ButtonRemove", PopupConfiguration.ButtonDustBin(), del, ret.transform);
            decline.transform.parent = ret.transform;
            SpriteRenderer sr = decline.GetComponent<SpriteRenderer>();
            decline.transform.localScale = Vector3.one * scaleFactor;
            // Mirrors the accept button's inset in the bottom-left corner.
            decline.transform.localPosition = new Vector3(sr.bounds.extents.x + border * scaleFactor * 0.85f, sr.bounds.extents.y + border * scaleFactor * 0.85f, -0.05f);
        }

        return ret;
    }
}
