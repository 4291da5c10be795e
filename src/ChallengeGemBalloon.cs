/*
 * A challenge balloon whose reward is gems, drawn as a ring of gem sprites on the balloon.
 * InitData stores the same fields as the base version and then builds the gems through ShowGems.
 * The popup always names gems as the resource and passes the remaining time of the gem challenge.
 * Destroying the balloon runs the base destroy and then hides the gems.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public class ChallengeGemBalloon : ChallengeBalloon
{
    GameObject mCarrier;

    public Sprite gemSprite;

    public override void InitData(
        string identifier,
        string description,
        Sprite icon,
        Sprite overlayIcon,
        Color overlayColor,
        Resource resourceType,
        int targetAmount,
        int resourceAmount,
        int expAmount,
        System.Action callbackConfirm,
        System.Action callbackRemove)
    {
        this.mIdentifier = identifier;
        this.mDescription = description;
        this.mIcon = icon;
        this.mOverlayIcon = overlayIcon;
        this.mOverlayColor = overlayColor;
        this.mResourceType = resourceType;
        this.mTargetAmount = targetAmount;
        this.mResourceAmount = resourceAmount;
        this.mExpAmount = expAmount;
        this.mCallbackConfirm = callbackConfirm;
        this.mCallbackRemove = callbackRemove;

        mProgress = this.GetComponentInChildren<CCText>();

        // Builds one gem sprite per rewarded gem, so a reward of 0 builds none while the carrier
        // is still created.
        this.ShowGems(resourceAmount);
    }

    protected override void ShowPopup(Vector3 screenPosition)
    {
        // Unlike the base popup, this one has no check-mark test and passes no remove callback.
        PopupQueue.CreatePopup<PopupGemChallenge>(new PopupQueue.PopupGemChallengeParameters()
        {
            Headline = "T_GEM_POPUP_HEADLINE",
            Description = this.mDescription,
            TargetIcon = this.mIcon,
            OverlayIcon = this.mOverlayIcon,
            OverlayColor = this.mOverlayColor,
            TargetAmount = this.mTargetAmount,
            SolvedExpAmount = this.mExpAmount,
            SolvedResourceAmount = this.mResourceAmount,
            ResourceType = Resource.Gem,
            CallbackConfirm = this.mCallbackConfirm,
            ShopVisibility = PopupQueue.Visibility.kHide,
            ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
            AddBackgroundPlane = true,
            secondsLeft = GlobalGameObjects.ChallengeController.GetRemainingDurationGemChallenge()
        });
    }

    private void ShowGems(int amount)
    {
        // Takes the first child named BalloonSprite; ToArray()[0] throws if there is none.
        GameObject target = this.gameObject.GetComponentsInChildren<Transform>()
            .Where(x => x.name == "BalloonSprite").ToArray()[0].gameObject;
        SpriteRenderer renderer = target.GetComponent<SpriteRenderer>();

        mCarrier = new GameObject("gemCarrier");
        mCarrier.transform.parent = target.transform;
        mCarrier.transform.localPosition = new Vector3(0.05f, 0.075f, 0.001f);
        mCarrier.transform.localRotation = Quaternion.identity;

        Bounds bounds = renderer.bounds;
        // A random phase makes the gem rings differ between balloons.
        float offset = UnityEngine.Random.value * Mathf.PI * 2f;

        int layerIndex = LayerMask.NameToLayer("ExcludeFromScreenshot");
        Material globalGemMaterial = this.GetComponentInChildren<SpriteRenderer>().sharedMaterial;
        // A pool of depth slots 0 to amount-1. Each gem takes a random slot and removes it, so
        // every gem gets its own z step of 0.001.
        List<int> layerOffsets = new List<int>(Enumerable.Range(0, amount));

        Vector2 scaleBounds = new Vector2(bounds.size.x * 0.25f, bounds.size.y * 0.25f);
        for (int i = 0; i < amount; ++i)
        {
            GameObject instance = new GameObject("gem" + 0);
            instance.layer = layerIndex;
            instance.transform.parent = mCarrier.transform;
            instance.transform.localScale = Vector3.one * 0.45f * 1.5f;

            SpriteRenderer spriteRenderer = instance.AddComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = renderer.sortingOrder;
            spriteRenderer.sprite = gemSprite;
            spriteRenderer.sharedMaterial = globalGemMaterial;

            // Gems are spread evenly around an ellipse a quarter of the sprite's size, at a random
            // 0.5 to 1 of that radius. With amount 4 the angles are the offset plus 0, pi/2, pi
            // and 3pi/2. A single gem sits at the centre because its scale is 0.
            float angle = (2f * Mathf.PI) / amount * i + offset;
            float scale = amount == 1 ? 0 : UnityEngine.Random.Range(0.5f, 1f);
            int layerIndexOffset = layerOffsets[UnityEngine.Random.Range(0, layerOffsets.Count)];
            layerOffsets.Remove(layerIndexOffset);

            instance.transform.localPosition = new Vector3(
                scale * scaleBounds.x * Mathf.Sin(angle),
                scale * scaleBounds.y * Mathf.Cos(angle),
                0.001f * layerIndexOffset
            );
            instance.transform.localRotation = Quaternion.identity;

            // Each gem runs its own animation coroutine, which is given the gem's index.
            this.StartCoroutine(PopupDailyReward.AnimateGem(instance, i));
        }
    }

    /// <summary>
    /// Gems are hidden after the base destroy has spawned the rewards and started the animation.
    /// </summary>
    public override void DestroyBallon(bool success)
    {
        base.DestroyBallon(success);
        this.RemoveGems();
    }

    /// <summary>
    /// Disables the gem renderers instead of destroying them. This relies on mCarrier having been
    /// created by ShowGems.
    /// </summary>
    public void RemoveGems()
    {
        SpriteRenderer[] renderers = mCarrier.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; ++i)
            renderers[i].enabled = false;
    }
}
