/*
 * Builds a challenge popup that adds a round countdown badge to the base challenge popup. Create
 * stores the remaining seconds before running the instance Create, because the override reads
 * mSecondsLeft to draw the badge. The badge shows a background sprite, a partial-circle foreground
 * filled by the fraction of time left, and a short text label. Closing removes the popup and then
 * runs the cancel callback.
 */
using System;
using UnityEngine;

public class PopupGemChallenge : PopupChallengeBase
{
    public PopupGemChallenge()
    {
    }

    public static Popup Create(PopupQueue.PopupGemChallengeParameters param)
    {
        GameObject popupBubble = new GameObject("Popup_Challenge");
        PopupGemChallenge popup = popupBubble.AddComponent<PopupGemChallenge>();
        // This must be set before the instance Create below, which passes it to GetTimeIndicator.
        popup.mSecondsLeft = param.secondsLeft;
        popup.Create(popupBubble, param, "SPECIAL_QUEST_POPUP");
        return popup;
    }

    protected override void Create(GameObject obj, PopupQueue.PopupGemChallengeParametersCommon param, string analyticsHandler, Action callbackRemove = null)
    {
        base.Create(obj, param, analyticsHandler, callbackRemove);

        // The base layout is built first; the badge is then placed in mOffset units, for example
        // 3.5 and 3 offsets right and up, and one unit nearer the camera.
        var timeIndicator = GetTimeIndicator(mSecondsLeft, GlobalGameObjects.ChallengeController.GetGemChallengeDuration(), FONT_SIZE_TEXT);
        timeIndicator.transform.parent = transform;
        timeIndicator.transform.localPosition = new Vector3(3.5f * mOffset, 3f * mOffset, -1f);
    }

    int mSecondsLeft;

    GameObject GetTimeIndicator(int secondsLeft, int totalSeconds, float radius)
    {
        var go = new GameObject("timeIndicator");
        go.layer = mLayer;

        var bg = new GameObject("meshBackground");
        bg.layer = mLayer;
        bg.transform.parent = go.transform;
        bg.AddComponent<SpriteRenderer>().sprite = GlobalGameObjects.ShopHud.cooldownBackground;
        bg.transform.localPosition = Vector3.zero + Vector3.forward * 0.01f;
        // Scales the sprite so its width becomes 2.3 times the radius, slightly wider than the
        // foreground circle's diameter.
        bg.transform.localScale = Vector3.one * ((radius * 1.15f * 2f) / bg.GetComponent<SpriteRenderer>().bounds.size.x);
        bg.layer = gameObject.layer;

        var meshgo = new GameObject("meshForeground");
        meshgo.layer = mLayer;
        var mesh = meshgo.AddComponent<CooldownMeshGenerator>();

        mesh.sprite = GlobalGameObjects.ShopHud.cooldownSprite;
        mesh.radius = radius;
        mesh.Init();
        // Both values are cast to float so a partial fraction is not cut to 0 by integer division;
        // 900 of 3600 seconds gives 0.25.
        mesh.UpdateMesh((float)secondsLeft / (float)totalSeconds, 1);
        meshgo.transform.parent = go.transform;
        meshgo.transform.localPosition = Vector3.zero;

        // Integer division truncates, for example 9000 s is 150 min and 2 h, giving "2h"; 4000 s
        // gives ">1h"; 1500 s gives "25m"; 45 s gives "45s".
        int minutes = secondsLeft / 60;
        int hours = minutes / 60;
        string text = string.Empty;
        if (hours > 1)
        {
            text = hours.ToString() + "h";
        }
        else if (hours == 1)
        {
            text = ">" + hours.ToString() + "h";
        }
        else
        {
            if (minutes > 0)
            {
                text = minutes.ToString() + "m";
            }
            else
            {
                text = secondsLeft.ToString() + "s";
            }
        }

        GameObject textcarrier = new GameObject("textCarrier");
        textcarrier.layer = mLayer;
        CCText ct = Helper.CreateText(textcarrier, GlobalGameObjects.PopupProvider.materialChallengeReward, text);
        // The label is a child of the foreground, so it moves with it and sits one unit in front.
        textcarrier.transform.parent = meshgo.transform;
        textcarrier.transform.localPosition = new Vector3(0, 0, -1f);
        Popup.FitTextBoxInSpace(ct, radius * DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON, radius, 1f);
        ct.Font = GlobalGameObjects.PopupProvider.fontChallengeReward;

        return go;
    }

    public override void ClosePopup()
    {
        Popup.RemovePopup(gameObject);
        if (mCancelCallback != null)
        {
            mCancelCallback();
        }
    }
}
