/*
 * Turns a balloon into a challenge offer. InitData stores the texts, icons, rewards and the
 * confirm and remove callbacks. Tapping shows them in a challenge popup unless the check mark is
 * already visible. OnProgress shows progress as a percentage, or the check mark at completion, and
 * a successful destroy spawns the experience and resource rewards. On load, once the save game has
 * finished loading, the data is rebuilt from the challenge whose type name is the saved
 * identifier.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ChallengeBalloon : BalloonModule
{
    protected string mDescription = string.Empty;
    protected Sprite mIcon;
    protected Sprite mOverlayIcon;
    protected Color mOverlayColor = Color.white;
    protected Resource mResourceType;
    protected int mTargetAmount;
    protected int mResourceAmount;
    protected int mExpAmount;

    public GameObject checkMark;

    protected System.Action mCallbackConfirm = null;
    protected System.Action mCallbackRemove = null;
    protected CCText mProgress;

    public virtual void InitData(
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

        // The progress label is the first child CCText. OnProgress uses it, so InitData must run
        // before OnProgress.
        mProgress = this.GetComponentInChildren<CCText>();
    }


    protected override void ShowPopup(Vector3 screenPosition)
    {
        // A visible check mark means the challenge is complete, so taps no longer open the popup.
        if(this.checkMark != null && this.checkMark.activeSelf)
        {
            return;
        }

        PopupQueue.CreatePopup<PopupChallenge>(new PopupQueue.PopupChallengeParameters()
        {
            Headline = "T_CHALLENGE_HEADLINE",
            Description = this.mDescription,
            TargetIcon = this.mIcon,
            OverlayIcon = this.mOverlayIcon,
            OverlayColor = this.mOverlayColor,
            TargetAmount = this.mTargetAmount,
            SolvedExpAmount = this.mExpAmount,
            SolvedResourceAmount = this.mResourceAmount,
            ResourceType = this.mResourceType,
            CallbackConfirm = this.mCallbackConfirm,
            CallbackRemove = this.mCallbackRemove,
            ShopVisibility = PopupQueue.Visibility.kHide,
            ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
            AddBackgroundPlane = true,
        });
    }

    /// <summary>
    /// Maps the balloon's reward resource to its pool object type; a resource without a case gives
    /// kNone.
    /// </summary>
    ObjectPool.ObjectType GetPoolTypeForResource(Resource resource)
    {
        switch (this.mResourceType)
        {
            case Resource.Gem:
                return ObjectPool.ObjectType.kDefaultResourceGem;
            case Resource.HappyStars:
                return ObjectPool.ObjectType.kDefaultResourceStar;
            case Resource.Petal:
                return ObjectPool.ObjectType.kDefaultResourcePetal;
            case Resource.Wood:
                return ObjectPool.ObjectType.kDefaultResourceWood;
            case Resource.Wool:
                return ObjectPool.ObjectType.kDefaultResourceWool;
        }
        return ObjectPool.ObjectType.kNone;
    }

    public void OnProgress(float absoluteProgress)
    {
        // Takes a fraction. 0.456 shows as "46 %" because {0:0} rounds to whole numbers. A value
        // of 1 or more hides the label and shows the check mark instead.
        if (absoluteProgress >= 1.0f)
        {
            checkMark.SetActive(true);
            mProgress.gameObject.SetActive(false);
        }
        else
        {
            mProgress.Text = string.Format("{0:0} %", absoluteProgress * 100);
        }
    }

    public void GetRewards(out Resource resourceType, out int resourceAmount, out int expAmount)
    {
        resourceType = mResourceType;
        resourceAmount = mResourceAmount;
        expAmount = mExpAmount;
    }


	public override void DestroyBallon(bool success)
	{
        Vector3 spawnPos = transform.position;
        // If the balloon's z is below worldMin.y + 3, rewards spawn that much further back and
        // lower by tan(12 degrees), about 0.213, per unit. With worldMin.y = -2 and z = 0, z
        // becomes 1 and y drops by about 0.213.
        float backShift = Mathf.Max(0, GlobalGameObjects.WorldConstraints.worldMin.y+3 - spawnPos.z);
        if (backShift > 0)
        {
            spawnPos.z += backShift;
            spawnPos.y -= Mathf.Tan(12f * Mathf.Deg2Rad) * backShift;
        }

		// Rewards spawn only on success, and before the base destroy blocks input and starts the
		// animation.
		if (success)
		{
			ExpBubbles.Spawn(mExpAmount, spawnPos);
			ResourceManager.SpawnResources(mResourceType, mResourceAmount, spawnPos);
		}
		base.DestroyBallon(success);
	}

    public override void OnLoad()
    {
        // Replaces the immediate base registration with a coroutine that registers only after the
        // data is restored.
        StartCoroutine(LoadDelayed());
    }

    private IEnumerator LoadDelayed()
    {
        // Waits one frame at a time until the save game manager reports that loading has finished.
        while(!GlobalGameObjects.SaveGameManager.FinishedLoading())
        {
            yield return null;
        }

        // The saved identifier is a type name. If no challenge is found, the balloon is destroyed
        // without ever registering.
        Type challengeType = Type.GetType(mIdentifier);
        Challenge challenge = GlobalGameObjects.ChallengeController.GetChallenge(challengeType);

        if(challenge == null)
        {
			// This may happen and should not destroy the game!
            Destroy(gameObject);
            yield break;
        }

        Resource resource = GlobalGameObjects.ChallengeController.GetRewardType(challenge);
        Action accept = GlobalGameObjects.ChallengeController.GetChallengeAcceptedCallback(challenge, null, false);
        Action refuse = GlobalGameObjects.ChallengeController.GetChallengeRefusedCallback(challenge, null);

        InitData(
            mIdentifier,
            challenge.GetChallengeDescription(),
            challenge.GetChallengeIcon().Icon,
            challenge.GetChallengeIcon().OverlayIcon,
            challenge.GetChallengeIcon().OverlayColor,
            resource,
            challenge.targetAmount,
            challenge.rewardAmount,
            challenge.experience,
            accept,
            refuse
            );

        OnProgress(challenge.GetProgress());
        transform.position = challenge.balloonPosition;

        // Registers with the challenge controller only now, with the data in place.
        base.OnLoad();
    }
}
