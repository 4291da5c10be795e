/*
 * Builds a yes/no consent popup with a title, a message, and a privacy-policy button. Elements are
 * stacked downward from y = 0 while usedHeight accumulates their heights plus borders. The
 * background is then sized to the total, and every part is shifted up by half of it so the block
 * is centred. Finally, every child is moved to the UI layer.
 */
using UnityEngine;

public class PopupGoogleAnalytics : PopupYesNoText
{
    public PopupGoogleAnalytics()
    {
    }

    public static Popup Create(PopupQueue.PopupGoogleAnalyticsParameters param)
    {
        if (param.ShouldPause)
        {
            Popup.StopTimeScale();
        }

        var size = new Vector2(2f, 2f);
        int popupLayer = LayerMask.NameToLayer("UI");
        float border = 0.06f;
        // usedHeight starts at one border and grows with each element; for example, a headline 0.3
        // tall brings it to 0.06 + 0.3 + 0.06 = 0.42.
        float usedHeight = border;
        // Passed as borderDistance to GetButtons and as the second value to CreateBackground, not
        // as a content height.
        float height = 0.4f;

        GameObject popupRoot = new GameObject("PopupRoot");
        PopupGoogleAnalytics popup = popupRoot.AddComponent<PopupGoogleAnalytics>();
        popup.mPauseGame = param.ShouldPause;

        // setup title
        float titleheight = 0f;
        var titleSize = new Vector2(size.x, FONT_SIZE_TEXT);
        GameObject headline = Popup.CreateHeadline(titleSize, param.Title, out titleheight);

        headline.transform.parent = popupRoot.transform;
        // Each element is centred in its slot by going down by the used height plus half its own
        // height.
        headline.transform.localPosition = new Vector3(0f, -usedHeight - titleheight * 0.5f, -1);
        usedHeight += titleheight + border;

        // set up google analytics message
        titleheight = 0.7f;

        GameObject textcarrier = new GameObject("textCarrier");
        textcarrier.transform.parent = popupRoot.transform;

        //Create Text
        GameObject text = new GameObject("text");
        text.transform.parent = textcarrier.transform;
        text.transform.localPosition = Vector3.zero;
        CCText ct = Helper.CreateText(text, GlobalGameObjects.PopupProvider.materialChallengeDescription, param.Text);
        Popup.FitTextBoxInSpace(ct, size.x * 0.8f, titleheight, FONT_SIZE_TEXT);
        textcarrier.transform.localPosition = new Vector3(0f, -usedHeight - ct.GetComponent<Renderer>().bounds.size.y * 0.5f, -1f);

        // Uses the rendered height after fitting, so a short message takes less than the 0.7 cap.
        usedHeight += ct.GetComponent<Renderer>().bounds.size.y + border;

        // set up buttons
        GameObject buttons = popup.GetButtons(size, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, height);
        buttons.transform.parent = popupRoot.transform;

        titleheight = 0.25f;
        buttons.transform.localPosition = new Vector3(0f, -usedHeight - titleheight * 0.5f, -1.1f);
        usedHeight += titleheight + border;

        // Adds a second border so the bottom margin matches the top.
        usedHeight += border;
        GameObject background = popup.CreateBackground(new Vector2(size.x, usedHeight), height);

        background.transform.parent = popupRoot.transform;
        // Puts the background at the left edge and the bottom of the stacked content, before the
        // whole group is shifted.
        background.transform.localPosition = new Vector3(-size.x * 0.5f, -usedHeight, 0f);
        popupRoot.transform.localScale = Vector3.one;
        Popup.PlaceInMidOfScreen(popupRoot, false);

        // The shift comes after the background is sized, because usedHeight is only final at that
        // point.
        headline.transform.localPosition += new Vector3(0f, usedHeight * 0.5f, 0f);
        textcarrier.transform.localPosition += new Vector3(0f, usedHeight * 0.5f, 0f);
        buttons.transform.localPosition += new Vector3(0f, usedHeight * 0.5f, 0f);
        background.transform.localPosition += new Vector3(0f, usedHeight * 0.5f, 0f);

        var childs = popupRoot.GetComponentsInChildren<Transform>();
        // Runs last so objects made by helpers also end up on the UI layer.
        foreach (var child in childs)
        {
            child.gameObject.layer = popupLayer;
        }
        // The back button acts like the no button.
        popup.backbuttonCallback += param.CallbackCancel;
        return popup;
    }

    /// <summary>
    /// Scales both round buttons to the given height and sets them border-inset from the popup's
    /// left and right edges. The yes button's inset uses the no button's half-width. The privacy
    /// button is centred between them, and yes becomes the default input handler.
    /// </summary>
    protected override GameObject GetButtons(Vector2 popupSize, float height, System.Action negativeCallback, System.Action positiveCallback, bool shouldPauseGame, float borderDistance)
    {
        var result = new GameObject("ButtonRoot");

        float border = 0.125f;
        GameObject noButton = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(),
        ClosePopupWithCallback(negativeCallback), result.transform, 12000f, true);

        noButton.transform.parent = result.transform;
        // Divides by the current rendered height, so a button 0.5 tall scaled for height 0.25 gets
        // a scale of 0.5.
        noButton.transform.localScale = Vector3.one * height / noButton.GetComponent<Renderer>().bounds.size.y;
        noButton.transform.localPosition = new Vector3(-popupSize.x * 0.5f + (noButton.GetComponent<Renderer>().bounds.extents.x + border), 0f, -1f);

        GameObject yesButton = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(),
        ClosePopupWithCallback(positiveCallback), result.transform, 12000f, true);

        yesButton.transform.parent = result.transform;
        yesButton.transform.localScale = Vector3.one * height / yesButton.GetComponent<Renderer>().bounds.size.y;
        yesButton.transform.localPosition = new Vector3(popupSize.x * 0.5f - noButton.GetComponent<Renderer>().bounds.extents.x - border, 0f, -1f);
        defaultInputHandler = yesButton.GetComponent<InputHandler>();

        // With height 0.25 the privacy button is 0.875 wide and 0.1875 tall.
        GameObject textButton = CreateTextButton(new Vector2(height * 3.5f, height * 0.75f));
        textButton.transform.parent = result.transform;

        textButton.transform.localPosition = new Vector3(0f, 0f, -1f);

        return result;
    }

    private GameObject CreateTextButton(Vector2 buttonSize)
    {
        Material bgMaterial = new Material(PopupConfiguration.PopupBackgroundMaterial());
        var button = new GameObject("Button");
        button.transform.parent = this.transform;
        // The root sits at the button's centre, while each StretchBox is placed by its corner, so
        // the boxes are moved back by half the size.
        button.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, 0f);

        var backBox = new StretchBox(buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonBack(), bgMaterial);
        backBox.gameObject.transform.parent = button.transform;
        backBox.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, 0f);

        var foreBox = new StretchBox(buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonFront(), bgMaterial);
        foreBox.gameObject.transform.parent = button.transform;
        // The front box, the label, and the collider step toward the camera (-0.05, -0.1, -0.2),
        // so the front box draws over the back box and the collider is hit first.
        foreBox.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.05f);
        foreBox.SetColor(new Color(197f / 255f, 210f / 255f, 1f, 1f));

        GameObject label = new GameObject("Label");
        label.transform.parent = foreBox.gameObject.transform;
        label.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, -0.1f);

        string textData = galrerel.Language.Get("T_INFO_PRIVACY_POLICY");
        CCText textMesh = Helper.CreateText(label, PopupConfiguration.PrivacyPolicyTextMaterial(), textData);
        Popup.FitTextBoxInSpace(textMesh, buttonSize.x * 0.85f, buttonSize.y * 0.85f, 1f);
        Helper.CreateTextShadow(label, PopupConfiguration.TextShadowSmall(), new Vector2(0f, -0.01f));

        BoxCollider collider = button.AddComponent<BoxCollider>();
        collider.size = new Vector3(buttonSize.x, buttonSize.y, 0.2f);
        collider.center = new Vector3(0f, 0f, -0.2f);
        ModularInputHandler mih = button.AddComponent<ModularInputHandler>();
        // Uses the same 12000 priority as the yes and no buttons.
        mih.SetPriority(12000f);
        ButtonInputHandler bih = button.AddComponent<ButtonInputHandler>();
        // The policy page opens when the touch ends, not when it starts.
        bih.OnInputEnd += new ButtonInputHandler.InputEndDelegate(ShowPrivacyPolicy);
        return button;
    }

    private void ShowPrivacyPolicy()
    {
        galrerel.Framework.OpenURL("http://play.gamestudio.example/privacy");
    }
}
