/*
 * Drives a floating balloon. While the game runs and nobody holds it, the balloon bobs at its
 * highest point, is pushed apart from overlapping balloons, and drifts back inward when it lingers
 * near a screen or world edge. Dragging tilts it about a pivot moved under the finger, and the
 * tilt eases back to a 12-degree lean afterwards. A tap arrives through ActivateOnTap and either
 * fires OnBalloonTapped or opens the subclass popup. OnCreated caches the animator, input handler
 * and rotation anchor that the other methods use, so it must run first. DestroyBallon starts the
 * destroy animation, and Update removes the object when that animation ends.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class BalloonModule : FlyingObjectModule, IActivatableOnTap, IPoolable, ISavegameSerializeable 
{
	public delegate void BalloonTapped();

	public BalloonTapped OnBalloonTapped;

	/// <summary>
	/// Scales how fast the tilt eases back toward the resting lean in Update.
	/// </summary>
	private const float   ROTATION_DAMPING_FACTOR = 4f;
	private const float   ROTATION_STRENGTH_ON_DRAG = 1000f;

	/// <summary>
	/// Upper bound on sideways drift speed, in world units per second, in either direction.
	/// </summary>
	private const float MAX_SPEED = 3.0f;

    /// <summary>
    /// Minimum and maximum, in seconds, for the random delay before a balloon near an edge starts
    /// moving inward.
    /// </summary>
    protected Vector2 moveCountdownValues = new Vector2(55.0f, 65.0f);
	/// <summary>
	/// Seconds without input until the read-balloon tutorial is shown. Once this reaches zero it is
	/// no longer decremented, so the tutorial is requested only once per balloon.
	/// </summary>
	protected float mTutorialCountdown = 60.0f;
    private float mMoveCountdown = 60.0f;

    /// <summary>
    /// Clock for the bobbing motion at the highest point; InputEnd resets it to zero so the bob
    /// restarts.
    /// </summary>
    private float mTimer;
    private float mSpeedX;

    private bool mMoveTowardsScreen;
    private bool mUpdatePosition = true;

    private List<GameObject> mOtherBalloons = new List<GameObject>();

    private Animator mAnimator;
    private bool mShouldBeDestroyed = false;

    private ModularInputHandler mInputHandler;

	protected abstract void ShowPopup(Vector3 screenPosition);

    [SaveGameValue]
    public string mIdentifier {get; set;}

    /// <summary>
    /// Weight on the tilt easing. A sideways drag drops it to 0, and Update raises it back to 1
    /// over 0.5 seconds.
    /// </summary>
    private float factor = 1f;


    private Transform mRotationAnchor;
    /// <summary>
    /// Ranges from -1 when grabbed at the collider bottom to 1 at the top, and sets both the
    /// direction and strength of the drag tilt.
    /// </summary>
    private float mRotationStrength;

	/// <summary>
	/// Time the last popup was opened, used to ignore taps within 0.3 seconds of it.
	/// </summary>
	private float mInputTime = 0f;

    protected override void Start()
    {
        base.Start();

        mMoveCountdown = UnityEngine.Random.Range(moveCountdownValues.x, moveCountdownValues.y);
    }

	protected void SetMovementCountdownValues(Vector2 values, bool moveInstant = false)
	{
        moveCountdownValues = values;
        mMoveCountdown = UnityEngine.Random.Range(values.x, values.y);
        mMoveTowardsScreen = moveInstant;
	}

    /// <summary>
    /// Intersects the press ray with the plane z = anchor z, where d is the distance along the ray.
    /// A tap three quarters up the collider gives (0.75 - 0.5) * 2 = 0.5. The anchor then moves to
    /// the tap point and its children move back by the same offset, so the pivot jumps under the
    /// finger.
    /// </summary>
    protected override void InputBegin(Vector3 screenPos, bool isGamePad = false)
    {
        base.InputBegin(screenPos, isGamePad);

        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        float d = (this.mRotationAnchor.position.z - ray.origin.z) / ray.direction.z;
        Vector3 posOnBalloonPlane = ray.origin + ray.direction * d;

        var bounds = this.GetComponentInChildren<Collider>().bounds;
        this.mRotationStrength = ((posOnBalloonPlane.y - bounds.min.y) / bounds.size.y - 0.5f) * 2f;
        Vector3 localOffset = this.mRotationAnchor.parent.InverseTransformPoint(posOnBalloonPlane) - this.mRotationAnchor.localPosition;

        this.mRotationAnchor.localPosition += localOffset;
        for (int i = 0; i < this.mRotationAnchor.childCount; ++i)
            this.mRotationAnchor.GetChild(i).localPosition -= localOffset;
    }

    /// <summary>
    /// Rotates about z against the horizontal drag. Grabs above and below the centre turn the
    /// balloon opposite ways because mRotationStrength changes sign.
    /// </summary>
    protected override void InputUpdate(Vector3 screenPosition, Vector3 delta)
    {
        base.InputUpdate(screenPosition, delta);

        this.mRotationAnchor.Rotate(new Vector3(0f, 0f, -this.mDelta.x * Time.deltaTime * this.mRotationStrength * ROTATION_STRENGTH_ON_DRAG), Space.Self);
        if (Mathf.Abs(this.mDelta.x) > 0.05f)
        {
            this.factor = 0f;
        }
    }

    protected override void InputEnd()
    {
        base.InputEnd();

        mTimer = 0.0f;
    }



    protected override void Update()
    {
        if (mUpdatePosition && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
        {
            //Update Position;
            base.Update();

            if (!mHasInput)
            {
				if (mTutorialCountdown > 0f)
				{
					mTutorialCountdown -= Time.deltaTime;
					if (mTutorialCountdown <= 0f)
					{
						TutorialSystem.GetInstance().ShowTutorial<TutorialReadBalloon>(this.gameObject);
					}
				}

				Vector3 screenPosition = Camera.main.WorldToScreenPoint(this.transform.position);
				// Pixels per centimetre, so the edge margin is one centimetre. The left edge also
				// adds the shop HUD's current width.
				float borderSize = ScreenData.dpi / 2.54f;
				bool tooCloseToLeft = screenPosition.x < GlobalGameObjects.ShopHud.GetCurrentWidth() + borderSize;
				bool tooCloseToRight = screenPosition.x > Screen.width - borderSize;

                const float borderOffset = 0.25f;
                // The countdown only reaches zero while the balloon stays near an edge, because
                // the check below re-rolls it on every frame the balloon is clear of both edges.
                if (mMoveCountdown > 0.0f)
                {
                    mMoveCountdown -= Time.deltaTime;
                    if (mMoveCountdown <= 0.0f && !mMoveTowardsScreen)
                    {
                        if (tooCloseToLeft || tooCloseToRight)
                        {
                            mMoveTowardsScreen = true;
                        }
                    }
                }

                Vector3 position = this.transform.position;
                // Bobs with height sin(t * pi) * 0.05, a two-second cycle, and shifts z by sin(12
                // degrees) times that height. At t = 0.5 the height is 0.05 and z moves by about
                // 0.0104.
                if (mAtHighestPoint)
                {
                    mTimer += Time.deltaTime;
                    float height = Mathf.Sin(mTimer * Mathf.PI) * 0.05f;
                    float x = Mathf.Sin(12f * Mathf.Deg2Rad) * height;
                    position.y = mMinPosY + height;
                    position.z = mPositionZ + x;
                }

				if (!tooCloseToLeft && !tooCloseToRight)
					{
					mMoveCountdown = UnityEngine.Random.Range(moveCountdownValues.x, moveCountdownValues.y);
                    mMoveTowardsScreen = false;
					}

                // apply repelling force by other balloons
                for (int i = mOtherBalloons.Count - 1; i >= 0; i--)
                {
                    // An entry becomes null once the other balloon object is destroyed, so it is
                    // dropped here while walking backward.
                    if (mOtherBalloons[i] == null)
                    {
                        mOtherBalloons.RemoveAt(i);
                        continue;
                    }

                    float diameter = 0.75f;
                    float distance = this.transform.position.x - mOtherBalloons[i].transform.position.x;
                    // Pushes apart by the overlap within a 0.75 diameter. A distance of 0.25 adds
                    // 0.5 * deltaTime toward positive x, -0.25 adds the negative, and 0.75 adds
                    // nothing. Mathf.Sign(0) is 1, so a balloon at the same x is pushed toward
                    // positive x.
                    mSpeedX += Mathf.Clamp(Mathf.Sign(distance) * diameter - distance, -diameter, diameter) * Time.deltaTime;
                }

                // Speed grows by one unit per second squared, capped at MAX_SPEED, away from the
                // crowded edge. Past the world bounds less 0.25 the same push applies. Otherwise
                // speed decays toward zero and snaps to 0 below 0.001.
                if (mMoveTowardsScreen)
                {
                    if (tooCloseToLeft)
                    {
                        mSpeedX = Mathf.Min(mSpeedX + Time.deltaTime, MAX_SPEED);
                        position.x += mSpeedX * Time.deltaTime;
                    }
                    else if (tooCloseToRight)
                    {
                        mSpeedX = Mathf.Max(mSpeedX - Time.deltaTime, -MAX_SPEED);
                        position.x += mSpeedX * Time.deltaTime;
                    }
                }
                else if(position.x < GlobalGameObjects.WorldConstraints.worldMin.x + borderOffset)
                {
                    mSpeedX = Mathf.Min(mSpeedX + Time.deltaTime, MAX_SPEED);
                    position.x += mSpeedX * Time.deltaTime;
                }
                else if(position.x > GlobalGameObjects.WorldConstraints.worldMax.x - borderOffset)
                {
                    mSpeedX = Mathf.Max(mSpeedX - Time.deltaTime, -MAX_SPEED);
                    position.x += mSpeedX * Time.deltaTime;
                }
                else if(mSpeedX != 0.0f)
                {
                    mSpeedX = Mathf.Lerp(mSpeedX, 0.0f, Time.deltaTime);
                    mSpeedX = Mathf.Abs(mSpeedX) < 0.001f ? 0.0f : mSpeedX;
                    position.x += mSpeedX * Time.deltaTime;
                }

                this.transform.position = position;
                mShadow.SetDirty();
            }
        }

        this.factor = Mathf.Min(this.factor + Time.deltaTime / 0.5f, 1f);
        if (Mathf.Abs(this.mDelta.x) < 0.05f)
        {
            this.mRotationAnchor.rotation = Quaternion.Slerp(this.mRotationAnchor.rotation, Quaternion.Euler(12f, 0f, 0f), Time.deltaTime * this.factor * ROTATION_DAMPING_FACTOR);
        }

        // Avoid that the balloon turns over. Earlier problems befored on slower
        // devices. So in case this is too unsmooth on certain devices feel free
        // to increase the highest values but keep in mind, that the animation
        // should still look good.
        Vector3 balloonRotation = this.mRotationAnchor.rotation.eulerAngles;
        // eulerAngles.z lies between 0 and 360, so these two tests keep the lean between -45 and
        // 45 degrees.
        if (balloonRotation.z < 315f && balloonRotation.z > 180f)
        {
            this.mRotationAnchor.rotation = Quaternion.Euler(balloonRotation.x, balloonRotation.y, 315f);
        }
        else if (balloonRotation.z > 45f && balloonRotation.z < 180)
        {
            this.mRotationAnchor.rotation = Quaternion.Euler(balloonRotation.x, balloonRotation.y, 45f);
        }

        // Set by DestroyBallon. The object is destroyed only after the Destroy state has played to
        // its end.
        if (this.mShouldBeDestroyed)
        {
            AnimatorStateInfo stateInfo = this.mAnimator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.IsName("Destroy") && stateInfo.normalizedTime >= 1.0f)
            {
                Object.Destroy(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Collects balloon-tagged colliders that overlap this one; the Contains check keeps each
    /// object only once.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Balloon"))
        {
            if (!mOtherBalloons.Contains(other.gameObject))
            {
                mOtherBalloons.Add(other.gameObject);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Balloon"))
        {
            if (mOtherBalloons.Contains(other.gameObject))
            {
                mOtherBalloons.Remove(other.gameObject);
            }
        }
    }

  

    /// <summary>
    /// Without an Animator the object is destroyed at once; otherwise Update finishes it after the
    /// animation. Saving is switched off, the tutorial is finished, and inputs are released and
    /// blocked. Position updates continue only if UpdatePositionOnDestroy returns true.
    /// </summary>
    public virtual void DestroyBallon(bool success)
    {
        //Play Destroy Animation;
        if(this.mAnimator == null)
            this.mAnimator = this.GetComponent<Animator>();

        if (this.mAnimator == null)
        {
            Object.Destroy(this.gameObject);
        }
        else
        {
            this.mAnimator.Play("Destroy");
        }

        // fade out shadow without waiting for the destroy animation
        this.GetComponent<ShadowMeshGenerator>().StartCoroutine("FadeShadow", new MeshGenerator.FadingInfo() { destroyAfterFadeout = true, duration = 0.5f });

        //Prevent Saving;
        SaveGameObjectPool pool = this.GetComponent<SaveGameObjectPool>();
        if (pool != null)
        {
            pool.save = false;
        }
        this.mShouldBeDestroyed = true;
        
        Helper.PlaySoundWhenUnpaused(this, "BalloonDestroy", this.transform.position);

        TutorialSystem.GetInstance().FinishTutorial<TutorialReadBalloon>();

        this.mUpdatePosition = this.UpdatePositionOnDestroy();
        this.mInputHandler.ReleaseAllInputs();
        this.mInputHandler.BlockInput(true);
    }

    /// <summary>
    /// Subclasses return true to keep the balloon drifting during the destroy animation.
    /// </summary>
    protected virtual bool UpdatePositionOnDestroy()
    {
        return false;
    }
    
    #region Pop-up related:
    /// <summary>
    /// Opens at most one popup per 0.3 seconds. If a popup opened at 10.0, a tap at 10.2 is ignored
    /// and one at 10.31 opens it.
    /// </summary>
    private void OpenPopup(Vector3 screenPosition)
    {
		if (mInputTime + 0.3f < Time.timeSinceLevelLoad)
		{
			mInputTime = Time.timeSinceLevelLoad;
			ShowPopup(screenPosition);
		}
    }
    
    #endregion

    //Activateable:
    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod) { return false; }
	
    /// <summary>
    /// Does nothing on clean-up passes. Otherwise the tap callback, when set, replaces the popup.
    /// The method always returns false, so it never asks lower-priority activatables to clean up.
    /// </summary>
    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (!justCleanUp)
        {
            if (this.OnBalloonTapped != null)
            {
                this.OnBalloonTapped();
            }
            else
            {
                this.OpenPopup(screenPosition);
            }
        }
        return false;
    }
	
    public int GetPriority() { return 0; }
	
	public bool ReceiveHitEvents()
	{
		return true;
	}

    //Poolable:
    public void StopUpdate()
    {
        this.mUpdatePosition = false;
        this.mInputHandler.BlockInput(true);
    }

	/// <summary>
	/// ChallengeBalloon overrides this and calls it only at the end of a delayed load.
	/// </summary>
	public virtual void OnLoad()
	{
        GlobalGameObjects.ChallengeController.AddBalloon(mIdentifier, this.gameObject);
	}

    /// <summary>
    /// Undoes StopUpdate and registers with ActivateOnTap again, which ignores the repeat if the
    /// balloon is still registered.
    /// </summary>
    public void OnActivated()
    {

        mUpdatePosition = true;
        mInputHandler.BlockInput(false);

        ActivateOnTap activator = this.GetComponent<ActivateOnTap>();
        if (activator != null)
        {
            activator.RegisterActivatable(this);
        }
    }

    /// <summary>
    /// Clears tracked neighbours so a reused balloon carries no stale repulsion.
    /// </summary>
    public void OnDeactivated()
    {
        mHandler.ReleaseAllInputs(false);
        mOtherBalloons.Clear();

        ActivateOnTap activator = this.GetComponent<ActivateOnTap>();
        if (activator != null)
        {
            activator.UnregisterActivatable(this);
        }
    }

    /// <summary>
    /// Caches the components the rest of the class depends on; the anchor is the child tagged
    /// AnimatedObject. Every renderer, including inactive ones, is put on the cloud sorting layer
    /// and order.
    /// </summary>
    public void OnCreated()
    {
        mAnimator = this.GetComponent<Animator>();
        mInputHandler = this.GetComponent<ModularInputHandler>();
        mRotationAnchor = this.transform.GetChildWithTag("AnimatedObject");

        ActivateOnTap activator = this.GetComponent<ActivateOnTap>();
        if (activator != null)
        {
            activator.RegisterActivatable(this);
        }
        Renderer[] renderer = this.GetComponentsInChildren<Renderer>(true);
        foreach(Renderer render in renderer)
        {
            render.sortingLayerName = Cloud.CloudMaster.SORTING_LAYER_CLOUD_NAME;
            render.sortingOrder = Cloud.CloudMaster.SORTING_LAYER_CLOUD_ORDER;
        }
    }

    public int GetPoolPriority()
    {
        return 1;
    }
}
