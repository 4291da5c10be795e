/*
 * Makes a pasture object tappable. It registers with an ActivateOnTap on the same GameObject in
 * Start and unregisters in OnDestroy. A finished tap that is not a cleanup asks the
 * PastureLimitter to open the increase popup for the configured side, unless the pasture is
 * already being updated.
 */
using UnityEngine;

public class PastureIncreaseHandler : IInputModule, Highlightable, IActivatableOnTap
{
    private PastureLimitter mLimitter;
    public PastureLimitter.PastureSide side;

    protected override void Start()
    {
        base.Start();
        mLimitter = GlobalGameObjects.PastureLimitter;

        ActivateOnTap activator = GetComponent<ActivateOnTap>();
        if (activator != null)
        {
            activator.RegisterActivatable(this);
        }
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    void OnDestroy()
    {
        ActivateOnTap activator = GetComponent<ActivateOnTap>();
        if (activator != null)
        {
            activator.UnregisterActivatable(this);
        }
    }

    void OnClicked(Vector3 screenPosition)
    {
        if (!mLimitter.PastureGetsUpdated())
            GlobalGameObjects.PastureLimitter.OpenPastureIncreasePopup(side, null);
    }

    public int GetHighlightMask()
    {
        return HighlightProperties.HIGHLIGHT_PROPS;
    }

    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        return false;
    }

    /// <summary>
    /// Cleanup calls skip the popup. Both tap callbacks return false in every case.
    /// </summary>
    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (!justCleanUp)
        {
            OnClicked(screenPosition);
        }
        return false;
    }


    public int GetPriority()
    {
        return 0;
    }

    public bool ReceiveHitEvents()
    {
        return true;
    }
}
