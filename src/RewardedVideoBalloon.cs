/*
 * Balloon that carries gem sprites and, when tapped, opens a popup offering a rewarded video; the
 * popup's confirm and cancel go straight to the interstitial manager. InitData must run first: it
 * stores the amount, resource type and callback, builds the gem sprites, and arms a one-time spawn
 * sound that Update plays once the balloon is visible. InterstitialFinished runs the stored
 * callback. DestroyBallon spawns the resources on a successful pop, hides the gems and then hands
 * over to the base class.
 */
using UnityEngine;
using System.Linq;
using galrerel;
using System.Collections.Generic;
using System;
using DarkTonic.MasterAudio;

/// <summary>
/// Balloon carrying gems that are granted in exchange for watching a rewarded video.
/// </summary>
public class RewardedVideoBalloon :  BalloonModule
{
    private int mAmount;
    private Resource mResourceType;
    private Action mCallbackConfirm;
    [SerializeField]
    private SpriteRenderer mSpinner;
    [SerializeField]
    private SpriteRenderer mIcon;
    private SpriteRenderer mBalloonRenderer;
    public Sprite gemSprite;
    private bool firstEntry = false;
    private GameObject mCarrier;

    public PopupVideoBalloon videoPopup {get; private set;}

    public void InitData(int amount, Resource resourceType, Action callback) {
        
        mResourceType = resourceType;
        mCallbackConfirm = callback;
        mAmount = amount;
        mIcon.enabled = true;
        mTutorialCountdown = -1;
        GetComponent<SaveGameObjectPool>().save = false;
        ShowGems(amount);
        SetMovementCountdownValues(new Vector2(5, 10),true);
        firstEntry = true;
    }

    protected override void ShowPopup(Vector3 screenPosition) {
        var parameters = new PopupQueue.PopupVideoBalloonParameters();
        // Exactly one gem uses the singular texts; any other amount uses the plural text, with the
        // amount filled into its "number" parameter.
        if(mAmount == 1) {
            parameters.Title = galrerel.Language.Get("T_REWARDED_VIDEO_TITLE_GEM");
            parameters.Text = galrerel.Language.Get("T_REWARDED_VIDEO_TEXT_GEM");
        }
        else{
            parameters.Title = galrerel.Language.Get("T_REWARDED_VIDEO_TITLE_GEMS");
            parameters.Text = galrerel.Language.GetStringWithParams("T_REWARDED_VIDEO_TEXT_GEMS",
                                                                "number", mAmount.ToString());
        }

        parameters.ShopVisibility = PopupQueue.Visibility.kHide;
        parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
        parameters.AddBackgroundPlane = true;
        parameters.Spinner = mSpinner.sprite;
        parameters.CallbackConfirm = GlobalGameObjects.InterstitialManager.ShowRewardedInterstitial;
        parameters.CallbackCancel = GlobalGameObjects.InterstitialManager.AbortRewardedInterstitial;

        PopupQueue.CreatePopup<PopupVideoBalloon>(parameters);
    }

    private void ShowGems(int amount) {

        // Takes the first child named "BalloonSprite"; ToArray()[0] throws if there is no such
        // child.
        GameObject mBalloon = gameObject.GetComponentsInChildren<Transform>().Where(x => x.name == "BalloonSprite").ToArray()[0].gameObject;
        mBalloonRenderer = mBalloon.GetComponent<SpriteRenderer> ();

        mCarrier = new GameObject("gemCarrier");
        mCarrier.transform.parent = mBalloon.transform;
        mCarrier.transform.localPosition = new Vector3(0.05f, 0.075f, 0.001f);
        mCarrier.transform.localRotation = Quaternion.identity;

        var bounds = mBalloonRenderer.bounds;
        // A random start angle rotates the gem ring differently on each balloon.
        float offsetAngle = UnityEngine.Random.value * 2 * Mathf.PI;

        int excludeFromScreenshotIndex = LayerMask.NameToLayer("ExcludeFromScreenshot");
        Material gemMaterial = GetComponentInChildren<SpriteRenderer>().sharedMaterial;

        // Each gem removes a random entry from this list, so every gem gets a distinct depth index
        // from 0 to amount - 1, spaced 0.001 apart in Z, in random order.
        var indexList = new List<int>(Enumerable.Range(0, amount));

        var gemDist = new Vector2(bounds.size.x * 0.25f, bounds.size.y * 0.25f);

        for (int i = 0; i < amount; i++) {
            var gem = new GameObject("gem" + 0);

            gem.layer = excludeFromScreenshotIndex;
            gem.transform.parent = mCarrier.transform;
            gem.transform.localScale = Vector3.one * 0.45f * 1.5f;

            var renderer = gem.AddComponent<SpriteRenderer>();
            renderer.sortingOrder = mBalloonRenderer.sortingOrder;
            renderer.sprite = gemSprite;
            renderer.sharedMaterial = gemMaterial;

            // Gems are spread evenly around the ring: 4 gems sit 90 degrees apart, starting at
            // offsetAngle.
            float curAngle = 2 * Mathf.PI / amount * i + offsetAngle;

            // A single gem sits in the centre; otherwise each gem lies at a random 50 to 100
            // percent of the ellipse radius, which is a quarter of the balloon's bounds on each
            // axis.
            float intensity = amount == 1 ? 0 : UnityEngine.Random.Range(0.5f, 1);

            int currentIndex = indexList[UnityEngine.Random.Range(0, indexList.Count)];
            indexList.Remove(currentIndex);
            gem.transform.localPosition = new Vector3(intensity * gemDist.x * Mathf.Sin(curAngle), intensity * gemDist.y * Mathf.Cos(curAngle), currentIndex * 0.001f);
            gem.transform.localRotation = Quaternion.identity;

            StartCoroutine(PopupDailyReward.AnimateGem(gem, i));
        }
    }

    /// <summary>
    /// What happens when the balloon is destroyed.
    /// </summary>
    /// <param name="success">Was the balloon popped by user?</param>

    public override void DestroyBallon(bool success)
    {

        var pos = base.transform.position;

        // A balloon less than 3 units beyond worldMin.y in Z is pushed forward to that line and
        // lowered by tan(12 degrees) per unit moved. For example, 2 units short gives z + 2 and y
        // - 0.425.
        var tiltDelta = Mathf.Max(0.0f, GlobalGameObjects.WorldConstraints.worldMin.y + 3f - pos.z);
        if (tiltDelta > 0.0f)
        {
            pos.z += tiltDelta;
            pos.y -= Mathf.Tan(12 * Mathf.Deg2Rad) * tiltDelta;
        }

        if (success) {
            // Resources spawn only when the pop succeeded; the gems are hidden either way.
            ResourceManager.SpawnResources(mResourceType, mAmount, pos, 0);
        }
        RemoveGems();
        base.DestroyBallon(success);
    }

    public void InterstitialFinished() {
        mCallbackConfirm();
    }
    
    #region Update
    
    protected override void Update()
    {
        base.Update();
        // firstEntry is set in InitData, so the spawn sound plays once, on the first frame the
        // balloon sprite is visible to any camera.
        if(firstEntry && mBalloonRenderer.isVisible) {
            MasterAudio.PlaySound3DAtVector3AndForget("BalloonSpawn", transform.position);
            firstEntry = false;
        }
    }

    #endregion
    #region Gems
    protected void RemoveGems()
    {
        // Gems are only hidden; their GameObjects stay under the carrier.
        var renderers = mCarrier.GetComponentsInChildren<SpriteRenderer>();
        for(var i = 0; i < renderers.Length; i++) {
            renderers[i].enabled = false;
        }
    }
    #endregion

}
