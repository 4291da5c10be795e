/*
 * Builds a gems tile tied to a DialogManager dialog: while that dialog may still be shown it
 * builds the full tile, otherwise only the clicked background and a collider. A click reports the
 * press, then swaps to the clicked background, hides title and price, and adds 5 to the dialog
 * system's pending reward.
 */
using galrerel;
using UnityEngine;

public class GemsFacebookModule : GemsModul {
    [Header("Alternative Background")] public Sprite backgroundClicked;

    protected override void InitModule()
    {
        if (DialogManager.Instance.CheckShowDialog(DialogManager.RequestType.DIALOG_REQUEST_TYPE_DEFAULT, "FacebookDialog"))
        {
            base.InitModule();
        }
        else
        {
            CreateRoot();
            background = backgroundClicked;
            CreateBackground();
            InitializeInput();
        }
    }

    protected override void OnClicked()
    {
        // Read before the input check; when the dialog can no longer be shown only the press is
        // reported, which also keeps away from title and price objects the reduced layout never
        // built.
        bool wasInit = !DialogManager.Instance.CheckShowDialog(DialogManager.RequestType.DIALOG_REQUEST_TYPE_DEFAULT, "FacebookDialog");
        if(!mParent.popup.CanProcessInputs())
        {
            return;
        }
        DialogManager.Instance.SendDialogButtonPressed(0, "FacebookDialog");
        if(wasInit)
        {
            return;
        }

        mBackground.GetComponent<SpriteRenderer>().sprite = backgroundClicked;
        mTitle.SetActive(false);
        mTitleBackground.SetActive(false);
        mTitleShadow.SetActive(false);
        mPriceBox.SetActive(false);
        GlobalGameObjects.DialogSystem.pendingFacebookReward += 5;
    }

    protected override string GetTitle()
    {
        return 5.ToString();
    }
}
