/*
 * Base for resource pickups counted by the ResourceManager. Taps, auto-collect and the gamepad all
 * lead to CollectResource, whose mIsCollected guard means each object is counted once. It adds one
 * temporary unit, starts the fly-to-display effect and reports challenge progress. While storage
 * is full the object stays in the world instead: it can be collected again later, destroys itself
 * after 60 s, and on input shows a tutorial and possibly a storage popup. Live instances are
 * listed in GamePadController.mCollectableObjects.
 */
using UnityEngine;
using System.Collections;

public class ResourceInputHandler : CollectableInputHandler, Highlightable, ISavegameSerializeable
{
    /// <summary>
    /// Saved through GetPositionForSaveGame, which by default snaps y to the ground. Loading moves
    /// the object directly.
    /// </summary>
    [SaveGameValue]
    public Vector3 position
    {
        get { return GetPositionForSaveGame(); }
        set { transform.position = value; }
    }

    [SaveGameValue]
    public bool isCollected
    {
        get
        {
            return mIsCollected;
        }
        // Setting true, for example on load or for a spawned star, plays the fly-to-display effect
        // but does not add the resource or count challenge progress.
        set
        {
            mIsCollected = value;
            if (mIsCollected)
            {
                PlayOnHitAnimation();
            }
        }
    }

    public Resource resourceType;
    protected bool mIsCollected = false;
    public bool DoNotCollect = false;

    protected override void Start()
    {
        base.Start();

        GamePadController.mCollectableObjects.Add(this);

        GetComponent<InputHandler>().SetPriority(1000); // Top priority for resource handlers (wood, petals, ...)
    }

    protected override void OnDestroy()
    {
        GamePadController.mCollectableObjects.Remove(this);

        base.OnDestroy();
    }

    /// <summary>
    /// A collected resource stops claiming input.
    /// </summary>
    public override bool WantsToClaim()
    {
        return !mIsCollected;
    }

    protected override void OnHit(bool isInput)
    {
        ResourceManager resMgr = GlobalGameObjects.ResourceManager;

        if (resMgr.IsAtResourceLimit(resourceType))
        {
            // At the limit, clearing the flag lets the object be collected again later and lets
            // Translate move it again.
            mWasTapped = false;
            //Self-Destruct after some time if you do not touch me
            if (DestroyCoroutine == null)
            {
                DestroyCoroutine = DestroyLater();
                StartCoroutine(DestroyCoroutine);
            }

            //Show Tutorial
            if (isInput == true)
            {
                GlobalGameObjects.ResourceDisplay.ShowTutorial(resourceType);

                //Spawn the Popup allowing you to unlock the shop
                if (TutorialSystem.GetInstance().GetTutorialState<TutorialIncreaseStorage>() !=
                    Tutorial.TutorialState.kStateAvailable)
                {
                    GlobalGameObjects.ResourceDisplay.PlayResourceAnimation(resourceType,
                        ResourceDisplay.ResourceAnimation.kFull);
                    var parameters = new PopupQueue.PopupStorageIncreaseParameters();
                    parameters.ShouldPause = false;
                    parameters.resourceType = resourceType;
                    parameters.resourceInputHandler = this;
                    parameters.ShopVisibility = PopupQueue.Visibility.kShow;
                    parameters.PopupPriority = -1;

                    // Only spawn a popup if it is not queued already
                    if (PopupQueue.PopupAlreadyInQueue(parameters) == false)
                    {
                        // Delete the popup if we already collected it while it is about to spawn
                        if (PopupQueue.currentlyOpenPopupParameters == null ||
                            PopupQueue.currentlyOpenPopupParameters.GetType() != parameters.GetType())
                        {
                            if (mIsCollected == false)
                            {
                                PopupQueue.CreatePopup<PopupStorageIncrease>(parameters);
                            }
                        }
                    }
                }
            }

            return;
        }

        CollectResource();
    }

    /// <summary>
    /// Unlike the base class, this collects at once whenever storage has room, whether or not
    /// WasTapped holds. The UseObject that follows then reaches OnHit, where CollectResource
    /// returns early. When storage is full, WasTapped decides whether OnHit shows the tutorial and
    /// popup.
    /// </summary>
    public override void CollectWithGamepad(GamePad gamePad)
    {
        if (GlobalGameObjects.ResourceManager.IsAtResourceLimit(resourceType) == false)
        {
            ActivateOnTap aot = GetComponent<ActivateOnTap>();
            if (aot != null)
            {
                aot.InvokeActivation(gamePad.GetCursorScreenPosition(), ActivateOnTap.ActivatedByInputMethod.kGamePad);
            }
            // Collected before UseObject so OnHit and the popup check see it.
            CollectResource();
        }
        UseObject(WasTapped(gamePad));
    }

    private void CollectResource()
    {
        if (mIsCollected == false)
        {
            mIsCollected = true;

            // Releases any inputs still held by the dispatching InputHandler.
            InputHandler inputHandler = mModuleDispatcher as InputHandler;
            if (inputHandler != null)
            {
                inputHandler.ReleaseAllInputs(false);
            }

            // Actually receive the resource
            GlobalGameObjects.ResourceManager.AddTemporary(resourceType, 1);
            PlayOnHitAnimation();

            // Update challenges
            switch (resourceType)
            {
                case Resource.HappyStars:
                    {
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectHappystars>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectHappystars>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectHappystarSingle>(5, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                    }
                    break;
                case Resource.Petal:
                    {
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectPetals>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectPetals>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                    }
                    break;
                case Resource.Wood:
                    {
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectWood>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectWood>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                    }
                    break;
                case Resource.Wool:
                    {
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectWool>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectWool>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                    }
                    break;
            }
        }
    }

    protected virtual void PlayOnHitAnimation()
    {
        // Stops any pending DestroyLater so it cannot pool the object while it is flying to the
        // display.
        if (DestroyCoroutine != null)
        {
            StopCoroutine(DestroyCoroutine);
        }

        //Start the fly to ressource display
        FlyTowardsRessourceDisplay flyDisplay = gameObject.AddComponent<FlyTowardsRessourceDisplay>();
        flyDisplay.Init(resourceType);
    }

    /// <summary>
    /// Skips the base bounce and the collider disabling. OnHit runs as soon as StartCoroutine is
    /// called, before the first yield.
    /// </summary>
    protected override IEnumerator BounceAndActivate(bool isInput)
    {
        OnHit(isInput);
        yield break;
    }

    public override bool CanBeAttracted()
    {
        // Attraction, and with it the MoveTowardsCoroutine loop, ends once storage for this
        // resource is full.
        return !GlobalGameObjects.ResourceManager.IsAtResourceLimit(resourceType);
    }

    #region Highlightable

    public virtual int GetHighlightMask()
    {
        return mIsCollected ? HighlightProperties.HIGHLIGHT_RESOURCE_COLLECTED : HighlightProperties.HIGHLIGHT_RESOURCE;
    }

    #endregion

    #region ISavegameSerializeable

    public void OnLoad()
    {

    }

    public override void OnActivated()
    {
        base.OnActivated();
        mIsCollected = false;
        // Pooled resources come back at 0.8 scale, whatever scale they had before.
        transform.localScale = Vector3.one*0.8f;

        // Make sure the shadow is smaller and fits the resource size
        ShadowMeshGenerator shadow = GetComponent<ShadowMeshGenerator>();
        if (shadow != null)
        {
            shadow.shadowSize = new Vector2(0.5f, 0.5f);
            shadow.SetDirty();
        }
    }

    /// <summary>
    /// Saves the resource on the ground at its current x and z.
    /// </summary>
    protected virtual Vector3 GetPositionForSaveGame()
    {
        Vector3 save = transform.position;
        save.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(save);
        return save;
    }

    #endregion
}
