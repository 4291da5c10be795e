/*
 * Turns a resource display into a button. When its input ends, it closes any open popup, opens the
 * shop for the gem resource, and requests a storage increase for any resource that isn't
 * unlimited.
 */
using UnityEngine;

public class ResourceDisplayInputHandler : ButtonInputHandler {
    public Resource resource;
    private PopupQueue.PopupParameters currentPopup;

    protected override void Start() {
        base.Start();
        // 12000 is one above the 11999 that ModalPlaneInputHandler uses.
        mHandler.SetPriority(12000);
        OnInputEnd += OnTapped;
    }

    protected void OnDestroy() {
        OnInputEnd -= OnTapped;
    }

    public override bool WantsToClaim() {
        return IsAvailable();
    }

    private bool IsAvailable() {
        // Records the popup open at this moment and always reports available, so the check in
        // OnTapped never returns early.
        currentPopup = PopupQueue.currentlyOpenPopupParameters;
        return true;
    }

    private void OnTapped() {
        if (!IsAvailable()) {
            return;
        }
        if (currentPopup != null) {
            PopupQueue.CloseCurrentPopup();
        }
        ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
        if(resource == Resource.Gem){
            PopupQueue.CreatePopup<PopupResourceShop>(new PopupQueue.PopupResourceShopParameters{
                Resource = resource,
                AddBackgroundPlane = true,
                ShopVisibility = PopupQueue.Visibility.kHide,
                ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
            });
        }
        // This applies to gems as well, after their shop popup is created.
        if(!resourceManager.IsResourceUnlimited(resource))
        {
            resourceManager.RequestStorageIncrease(resource, false);
        }
    }
}
