/*
 * Builds a gems tile whose click requests the offerwall and greys the tile out under a spinner
 * until the virtual currency system raises OnOfferwallClosedAction. isWaitingForOfferwall blocks
 * further clicks in between. The handler is subscribed in InitModule and removed in OnDestroy.
 */
using System;
using galrerel;
using UnityEngine;

public class GemsFreeModule : GemsModul {
    private bool isWaitingForOfferwall;
    /// <summary>
    /// Localisation key passed to Language.Get to produce the title.
    /// </summary>
    public string title = string.Empty;

    protected override void InitModule()
    {
        base.InitModule();
        VirtualCurrencySystem virtualCurrencySystem = GlobalGameObjects.VirtualCurrencySystem;
        if(virtualCurrencySystem != null)
        {
            virtualCurrencySystem.OnOfferwallClosedAction += new Action(OnOfferwallClosed);
            ModifyButtonScale();
        }
    }

    private void ModifyButtonScale()
    {
        // The border margin grows with grid width: 0.075 for width 1 and 0.15 for width 2 or more,
        // shrinking the label's fit box by twice that.
        float scaleFactor = 0.075f * Mathf.Clamp((float)GridWidth, 1f, 2f);
        mPriceLabel.transform.localScale = GetTextScale(mPriceLabel, buttonSize.x - scaleFactor * 2f, buttonSize.y - scaleFactor * 2f);        
    }

    private void OnDestroy()
    {
        VirtualCurrencySystem virtualCurrencySystem = GlobalGameObjects.VirtualCurrencySystem;
        if(virtualCurrencySystem != null)
        {
            // A new delegate for the same instance method compares equal, so this removes the one
            // added in InitModule.
            virtualCurrencySystem.OnOfferwallClosedAction -= new Action(OnOfferwallClosed);
        }
    }

    private void OnOfferwallClosed()
    {
        Saturate();
        HideSpinner(); 
        isWaitingForOfferwall = false;
    }

    protected override void OnClicked()
    {        
        if(!(mParent.popup.CanProcessInputs() && !isWaitingForOfferwall))
        {
            return;
        }
        GlobalGameObjects.VirtualCurrencySystem.RequestOfferwall();
        Desaturate();
        ShowSpinner();
        isWaitingForOfferwall = true;
    }

    protected override string GetTitle()
    {
        return galrerel.Language.Get(title);
    }

    private void Desaturate()
    {
        // Each recoloured material is a new copy, leaving the shared asset materials untouched;
        // Saturate puts fresh, uncoloured copies back.
        Material material = new Material(PopupConfiguration.SaturationMaterial());
        material.SetFloat("_Saturation", 0f);
        mBackground.GetComponent<SpriteRenderer>().material = material;
        mPriceStretchbox.SetColor(buttonColor.Grayscale());
        material = new Material(buttonMaterial);
        material.SetColor("_MainColor", material.GetColor("_MainColor").Grayscale());
        mPriceLabel.GetComponent<Renderer>().sharedMaterial = material;
        material = new Material(textMaterial);
        material.SetColor("_MainColor", material.GetColor("_MainColor").Grayscale());
        mTitleLabel.GetComponent<Renderer>().sharedMaterial = material;
    }

    private void Saturate()
    {
        mBackground.GetComponent<SpriteRenderer>().material = PopupConfiguration.PopupBackgroundMaterial();
        mPriceStretchbox.SetColor(buttonColor);
        mPriceLabel.GetComponent<Renderer>().sharedMaterial = new Material(buttonMaterial);
        mTitleLabel.GetComponent<Renderer>().sharedMaterial = new Material(textMaterial);
    }
}
