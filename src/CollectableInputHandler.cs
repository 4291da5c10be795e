/*
 * Abstract base for pickups that can be collected by a tap, by a gamepad, or automatically after
 * lying still for a while. Every collection path ends in UseObject, which sets mWasTapped and
 * starts the BounceAndActivate coroutine, and that coroutine finishes in the subclass's OnHit.
 * Update counts autoCollectTimer down only on frames where the object has not moved. MoveTowards
 * pulls the object toward the gamepad cursor through Translate, which stops moving it once it is
 * tapped. Pool hooks record the configured timer in OnCreated and restore it, with all flags, in
 * OnActivated.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("")]
public abstract class CollectableInputHandler : IInputModule, IActivatableOnTap, IPoolable
{
    /// <summary>
    /// Set by UseObject. It blocks Translate and repeated non-input use until something clears it
    /// again: OnActivated, or a subclass's OnHit.
    /// </summary>
    protected bool mWasTapped = false;
    public bool autoCollect = true;
    /// <summary>
    /// Decremented in place by Update, so OnCreated copies the configured value into
    /// mDefaultCollectTimer for OnActivated to restore.
    /// </summary>
    public float autoCollectTimer = 5f;

    /// <summary>
    /// Compared for exact equality with the current position, so any movement at all pauses the
    /// auto-collect countdown.
    /// </summary>
    private Vector3 mLastTickPosition = Vector3.zero;
    private WorldGenerator mWorldGen;
    private bool mAttracted;
    protected float mDefaultCollectTimer;
    /// <summary>
    /// Kept so a pending DestroyLater can be stopped, and so a null check can prevent a second one
    /// from starting.
    /// </summary>
    protected IEnumerator DestroyCoroutine;

    private PauseHandler mPauseHandler;
    /// <summary>
    /// Registering with ActivateOnTap lets taps reach OnTapSuccess. The cached world generator and
    /// pause handler are used later by Translate and Update.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        ActivateOnTap aot = GetComponent<ActivateOnTap>();
        if (aot != null)
        {
            aot.RegisterActivatable(this);
        }

        mWorldGen = GlobalGameObjects.WorldGenerator;
        mPauseHandler = GlobalGameObjects.PauseHandler;
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    /// <summary>
    /// Mirrors the registration done in Start and OnActivated.
    /// </summary>
    protected virtual void OnDestroy()
    {
        ActivateOnTap aot = GetComponent<ActivateOnTap>();
        if (aot != null)
        {
            aot.UnregisterActivatable(this);
        }
    }

    protected abstract void OnHit(bool isInput);

    private void OnTapped(Vector3 screenPosition)
    {
        UseObject(true);
    }

    /// <summary>
    /// After this the handler stays unregistered from ActivateOnTap until OnActivated runs on pool
    /// reuse. UseObject gets isInput true only when WasTapped holds.
    /// </summary>
    public virtual void CollectWithGamepad(GamePad gamePad)
    {
        ActivateOnTap aot = GetComponent<ActivateOnTap>();
        if (aot != null)
        {
            aot.UnregisterActivatable(this);
            aot.InvokeActivation(gamePad.GetCursorScreenPosition(), ActivateOnTap.ActivatedByInputMethod.kGamePad);
        }
        UseObject(WasTapped(gamePad));
    }

    /// <summary>
    /// All three must hold: the squared distance between the cursor and the object's screen point
    /// is under 500 (a radius of about 22.4), A was pressed this frame, and nothing is highlighted
    /// under this cursor.
    /// </summary>
    protected bool WasTapped(GamePad gamePad)
    {
        Vector3 distance = gamePad.GetCursorScreenPosition() -
            Camera.main.WorldToScreenPoint(transform.position);
        bool wasTapped = distance.sqrMagnitude < 500;
        wasTapped &= gamePad.GetButtonDown(GamePadButton.kButtonA);
        wasTapped &= GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(gamePad.GetCursorInputHandler()) == null;

        return wasTapped;
    }

    /// <summary>
    /// Input calls always go through, but non-input calls are ignored once tapped. For example,
    /// once the timer reaches zero, Update calls UseObject(false) every frame: the first call sets
    /// mWasTapped and the later ones return here.
    /// </summary>
    protected void UseObject(bool isInput = false)
    {
        if (mWasTapped && isInput == false)
            return;

        mWasTapped = true;

        StartCoroutine(BounceAndActivate(isInput));
    }

    public void Translate(Vector3 movement)
    {
        if (mWasTapped)
            return;

        Vector3 newPosition = transform.position + movement;

        Collider selfCollider = GetComponent<Collider>();

        float heightOffset = 0;
        if (selfCollider)
        {
            heightOffset = selfCollider.bounds.extents.y;
        }

        // An upward move is always accepted. Any other move, horizontal ones included, needs the
        // bottom of the collider to stay above the ground. With extents.y 0.5 and a new y of 1.2,
        // ground at 0.6 allows the move but ground at 0.8 rejects it.
        bool mayClimb = movement.y > 0;
        bool hitsGround = mWorldGen.GetGroundHeight(newPosition.x, newPosition.z) < newPosition.y - heightOffset;
        if (mayClimb || hitsGround)
        {
            transform.position += movement;
        }
    }

    protected virtual IEnumerator BounceAndActivate(bool isInput)
    {
        float timer = 0;
        float duration = 0.3f;

        Vector3 startScale = transform.localScale;

        // The collider is turned off before the bounce and is not turned back on here.
        if (GetComponent<Collider>() != null)
            GetComponent<Collider>().enabled = false;

        while (timer < 1f)
        {
            timer = Mathf.Min(timer + Time.deltaTime / duration, 1f);

            // timer runs from 0 to 1 over 0.3 s, so the scale grows to 1.25× at the midpoint and
            // returns to 1× at the end, just before OnHit.
            float t = 1f + Mathf.Sin(timer * Mathf.PI) * 0.25f;

            transform.localScale = startScale * t;

            yield return new WaitForEndOfFrame();
        }

        OnHit(isInput);

        yield return null;
    }

    /// <summary>
    /// If you leave this object on the ground too long, it gets collected automatically
    /// </summary>
    private void Update()
    {
        if (autoCollect && mLastTickPosition == transform.position)
        {
            // The countdown is paused while the object moves, but it is not reset.
            autoCollectTimer -= Time.deltaTime;

        }
        // The pause state guards only the trigger, not the countdown above it.
        if (!mPauseHandler.IsPaused() && autoCollect && autoCollectTimer <= 0)
        {
            UseObject(false);
        }
        mLastTickPosition = transform.position;
    }

    protected IEnumerator DestroyLater()
    {
        float seconds = 60f;

        // After 60 s the reference is cleared and the object is offered back to the pool.
        yield return new WaitForSeconds(seconds);
        DestroyCoroutine = null;
        ObjectPool.GetInstance().TryToPoolObject(gameObject);
    }

    /// <summary>
    /// Only the first call starts the coroutine; mAttracted is reset only in OnActivated, so later
    /// calls before the object is reused do nothing.
    /// </summary>
    public void MoveTowards(GamePad gamePad, float attractDistance)
    {
        if (!mAttracted)
        {
            mAttracted = true;
            StartCoroutine(MoveTowardsCoroutine(gamePad, attractDistance));
        }
    }

    protected IEnumerator MoveTowardsCoroutine(GamePad gamePad, float attractDistance)
    {
        // The multiplier grows by 1 per second and is squared to give the speed: 6.25 units/s at
        // first and 12.25 after one second.
        float speedMultiplier = 2.5f;
        while (CanBeAttracted())
        {
            speedMultiplier += Time.deltaTime;
            Ray screenRay = Camera.main.ScreenPointToRay(gamePad.GetCursorScreenPosition());
            // Intersects the cursor ray with the plane at the object's z, so the object is pulled
            // within its own depth.
            float valZ = (transform.position.z - screenRay.origin.z) / screenRay.direction.z;
            Vector3 gamePadWorldPosition = screenRay.origin + valZ * screenRay.direction;

            //Get the direction of the Input and the object
            Vector3 direction = gamePadWorldPosition - transform.position;
            Translate(direction.normalized * Time.deltaTime * Mathf.Clamp(speedMultiplier*speedMultiplier, 4f, float.MaxValue));
            yield return new WaitForEndOfFrame();
        }
    }

    public virtual bool CanBeAttracted()
    {
        return true;
    }

    #region IActivatableOnTap

    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        return false;
    }

    /// <summary>
    /// Every successful tap counts as input, whatever justCleanUp says.
    /// </summary>
    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        OnTapped(screenPosition);
        return false;
    }

    public int GetPriority()
    {
        return 0;
    }
    #endregion

    #region IInputMouseEvents

    public bool ReceiveHitEvents()
    {
        return true;
    }

    #endregion

    #region IPoolable

    /// <summary>
    /// Resets the object for pool reuse and registers it again, since CollectWithGamepad may have
    /// unregistered it.
    /// </summary>
    public virtual void OnActivated()
    {
        autoCollect = true;
        autoCollectTimer = mDefaultCollectTimer;
        mWasTapped = false;
        mAttracted = false;
        ActivateOnTap aot = GetComponent<ActivateOnTap>();
        if (aot != null)
        {
            aot.RegisterActivatable(this);
        }
    }

    public void OnDeactivated()
    {
        FlyTowardsRessourceDisplay flyScript = GetComponent<FlyTowardsRessourceDisplay>();
        if (flyScript != null)
        {
            flyScript.Arrive(false);
        }
    }

    public void OnCreated()
    {
        // Must run before any countdown; otherwise the stored default would be a partly elapsed
        // timer.
        mDefaultCollectTimer = autoCollectTimer;
    }

    public int GetPoolPriority()
    {
        return 1;
    }

    #endregion
}
