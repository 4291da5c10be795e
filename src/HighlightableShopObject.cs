/*
 * Gives a shop object one of two highlights, chosen by whether any gamepad is active. With a
 * gamepad, a cursor prefab is parented to the object and its sprite children are placed at the
 * object's corners. Without one, the object's own scale pulses between its default scale and 1.1
 * times that. Requests made while the GameObject is inactive are either applied once directly or,
 * for the pulse, stored as a coroutine name that Update starts later. The default scale is
 * captured in Start or lazily by the bounce methods; every scale animation starts from it, and
 * RemoveHighlight and OnEnable restore it.
 */
using UnityEngine;
using System.Collections;

public abstract class HighlightableShopObject : MonoBehaviour
{

    /// <summary>
    /// Multiplier of mDefaultScale that gives the enlarged scale, shared by the pulse and every
    /// bounce routine.
    /// </summary>
    private const float BOUNCE_FACTOR = 1.1f;
    protected GameObject mHighlightEffect;
    protected IEnumerator mRunningCoroutine;
    protected Vector3 mDefaultScale;
    /// <summary>
    /// Name of a coroutine for Update to start; set when the pulse is requested while the object is
    /// inactive, and emptied once started.
    /// </summary>
    private string mShouldStartCoroutine;
    /// <summary>
    /// Handle of the cursor sprites' wobble coroutine, kept so RemoveHighlight can stop it.
    /// </summary>
    private Coroutine mHighlightCoroutine;
    /// <summary>
    /// Set by BounceUp and cleared by BounceDown at the moment they are called, so IsScaledUp
    /// reports the requested state even while the animation is still running.
    /// </summary>
    private bool mIsScaledUp;

    /// <summary>
    /// Size the cursor corners are placed around; each corner goes half of its x and half of its y
    /// away from the cursor's origin.
    /// </summary>
    public abstract Vector3 GetAbsoluteSize();

    public virtual void Start()
    {
        mDefaultScale = transform.localScale;
    }

    public void AddHighlight()
    {
        bool gamepadActive = GamePadController.GetActiveGamePads().Count > 0;
        if (gamepadActive)
        {
            // An existing cursor is not recreated; only the corner layout is run again.
            if (mHighlightEffect != null)
            {
                if (gameObject.activeInHierarchy && gameObject.activeSelf)
                {
                    StartCoroutine("UpdateHighlightScale");
                }
            }
            else
            {
                GameObject go = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/GamepadCursor");
                mHighlightEffect = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
                mHighlightEffect.transform.parent = transform;
                mHighlightEffect.layer = LayerMask.NameToLayer("UI");
                mHighlightEffect.transform.localPosition = new Vector3(0, 0, -0.00002f);
                mHighlightEffect.transform.localScale = Vector3.one;
                mHighlightEffect.transform.localRotation = Quaternion.identity;
                if (isActiveAndEnabled)
                {
                    mHighlightCoroutine = StartCoroutine(CursorInputHandler.Wobble(mHighlightEffect.GetComponentsInChildren<SpriteRenderer>(true), false));
                }
                // Coroutines cannot run on an inactive object, so in that case the corners are
                // laid out once immediately, using the same child list that UpdateHighlightScale
                // would build.
                if (gameObject.activeInHierarchy && gameObject.activeSelf)
                {
                    StartCoroutine("UpdateHighlightScale");
                }
                else
                {
                    SpriteRenderer[] sr = mHighlightEffect.GetComponentsInChildren<SpriteRenderer>(true);
                    Transform[] children = new Transform[sr.Length];
                    for (int i = 0; i < sr.Length; i++)
                    {
                        children[i] = sr[i].transform;
                    }
                    ScaleHighlightChildren(children);
                }
            }

        }
        else
        {
            if (gameObject.activeInHierarchy && gameObject.activeSelf)
            {
                StartCoroutine("ContinuallyBounce");
            }
            else
            {
                // Update does not run while the object is inactive, so the pulse starts on the
                // first frame after it becomes active again.
                mShouldStartCoroutine = "ContinuallyBounce";
            }
        }
    }

    protected virtual void Update()
    {
        if (!string.IsNullOrEmpty(mShouldStartCoroutine))
        {
            // Started by name so that RemoveHighlight can stop it with
            // StopCoroutine("ContinuallyBounce").
            StartCoroutine(mShouldStartCoroutine);
            mShouldStartCoroutine = string.Empty;
        }
    }

    protected virtual void OnEnable()
    {
        // Every coroutine of this component is stopped first. If a cursor exists, its layout and
        // wobble are then restarted, and the scale is reset so that an interrupted bounce or pulse
        // does not leave the object enlarged.
        StopAllCoroutines();
        if (mHighlightEffect != null)
        {
            StartCoroutine("UpdateHighlightScale");
            mHighlightCoroutine = StartCoroutine(CursorInputHandler.Wobble(mHighlightEffect.GetComponentsInChildren<SpriteRenderer>(true), false));
        }

        // A zero default scale means none has been captured yet, so the current scale is left
        // untouched.
        if (mDefaultScale.sqrMagnitude > 0.0f)
        {
            transform.localScale = mDefaultScale;
        }
    }

    /// <summary>
    /// Repeats the corner layout every frame for half a second, so the corners follow changes in
    /// GetAbsoluteSize and in the lossy scale during that time, such as a bounce.
    /// </summary>
    protected IEnumerator UpdateHighlightScale()
    {
        float timer = 0.0f;
        float duration = 0.5f;
        SpriteRenderer[] sr = mHighlightEffect.GetComponentsInChildren<SpriteRenderer>(true);
        Transform[] children = new Transform[sr.Length];
        for (int i = 0; i < sr.Length; i++)
        {
            children[i] = sr[i].transform;
        }
        while (timer < duration)
        {
            ScaleHighlightChildren(children);

            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Places child 0 top-right, 1 bottom-left, 2 bottom-right and 3 top-left, and hides any
    /// further children. For example, a size of (2, 1) puts child 0 at (1, 0.5) before the division
    /// below.
    /// </summary>
    private void ScaleHighlightChildren(Transform[] children)
    {
        for (int i = 0; i < children.Length; i++)
        {
            Transform t = children[i];
            Vector3 extents = GetAbsoluteSize();
            switch (i)
            {
                case 0:
                    {
                        t.localPosition = (Vector3.up * extents.y * 0.5f) + (Vector3.right * extents.x * 0.5f);
                    }
                    break;
                case 1:
                    {
                        t.localPosition = (Vector3.down * extents.y * 0.5f) + (Vector3.left * extents.x * 0.5f);
                    }
                    break;
                case 2:
                    {
                        t.localPosition = (Vector3.down * extents.y * 0.5f) + (Vector3.right * extents.x * 0.5f);
                    }
                    break;
                case 3:
                    {
                        t.localPosition = (Vector3.up * extents.y * 0.5f) + (Vector3.left * extents.x * 0.5f);
                    }
                    break;
                default:
                    {
                        t.gameObject.SetActive(false);
                    }
                    break;
            }
            // Divides by the cursor's own x scale. With the scale of one set at creation the
            // position is unchanged; a scale of 2 would turn (1, 0.5) into (0.5, 0.25).
            t.localPosition = t.localPosition / mHighlightEffect.transform.localScale.x;
            
            // compensate scaling of objects (item attachment points are not affected by this scale changes)
            if (transform.lossyScale.x > 0)
            {
                // Example: an object with a lossy y scale of 0.5 gives each corner a local scale
                // of 0.5, which keeps their on-screen size constant.
                t.localScale = (Vector3.one * 0.25f / transform.lossyScale.y);
            }
        }
    }

    /// <summary>
    /// Destroys the cursor and stops its layout and wobble coroutines. It then stops the pulse by
    /// name and restores the default scale, so it works for both highlight kinds.
    /// </summary>
    public void RemoveHighlight()
    {
        if (mHighlightEffect != null)
        {
            StopCoroutine("UpdateHighlightScale");
            if (mHighlightCoroutine != null)
            {
                StopCoroutine(mHighlightCoroutine);
            }
            Destroy(mHighlightEffect);
            mHighlightEffect = null;
        }

        StopCoroutine ("ContinuallyBounce");
        if (mDefaultScale.sqrMagnitude > 0.0f)
        {
            transform.localScale = mDefaultScale;
        }
    }

    /// <summary>
    /// The lerp factor 0.5 + 0.5·sin(π·t/0.5) repeats every second: 0.5 at t=0 (1.05×), 1 at t=0.25
    /// (1.1×), 0 at t=0.75 (1×). The routine loops until stopped.
    /// </summary>
    private IEnumerator ContinuallyBounce()
    {
        // backup
        if (mDefaultScale.sqrMagnitude <= 0.0f)
        {
            mDefaultScale = transform.localScale;
        }
        float time = 0.0f;
        float duration = 0.5f; // s
        Vector3 targetScale = mDefaultScale * BOUNCE_FACTOR;
        while (true)
        {
            time += Time.deltaTime;
            transform.localScale = Vector3.Lerp(mDefaultScale, targetScale, 0.5f + 0.5f * Mathf.Sin((time / duration) * Mathf.PI));
            yield return null;
        }
    }

    public void BounceUp()
    {
        mIsScaledUp = true;
        // backup
        if (mDefaultScale.sqrMagnitude <= 0.0f)
        {
            mDefaultScale = transform.localScale;
        }
        // stop potential bounce routine
        if (mRunningCoroutine != null)
        {
            StopCoroutine(mRunningCoroutine);
        }
        // When the object is active the scale is animated; otherwise it snaps straight to the end
        // value.
        if (gameObject.activeInHierarchy && gameObject.activeSelf)
        {
            mRunningCoroutine = BounceRoutine(true);
            StartCoroutine(mRunningCoroutine);
        }
        else
        {
            transform.localScale = mDefaultScale * BOUNCE_FACTOR;
        }
    }

    public void BounceDown()
    {
        mIsScaledUp = false;
        // backup
        if (mDefaultScale.sqrMagnitude <= 0.0f)
        {
            mDefaultScale = transform.localScale;
        }
        // stop potential bounce routine
        if (mRunningCoroutine != null)
        {
            StopCoroutine(mRunningCoroutine);
        }
        if (gameObject.activeInHierarchy && gameObject.activeSelf)
        {
            mRunningCoroutine = BounceRoutine(false);
            StartCoroutine(mRunningCoroutine);
        }
        else
        {
            transform.localScale = mDefaultScale;
        }
    }

    public bool IsScaledUp()
    {
        return mIsScaledUp;
    }

    /// <summary>
    /// Plays an up-then-down bounce of 0.1 s each, and does nothing while the object is inactive.
    /// </summary>
    public void Bounce()
    {
        if (mRunningCoroutine != null)
        {
            StopCoroutine(mRunningCoroutine);
        }
        if (gameObject.activeInHierarchy && gameObject.activeSelf)
        {
            StartCoroutine(BounceUpAndDown());
        }
    }

    private IEnumerator BounceUpAndDown()
    {
        if (mRunningCoroutine != null)
        {
            StopCoroutine(mRunningCoroutine);
        }

        mRunningCoroutine = BounceRoutine(true);
        // Yielding on the started coroutine waits for the grow half to finish before the shrink
        // half begins.
        yield return StartCoroutine(mRunningCoroutine);
        mRunningCoroutine = BounceRoutine(false);
        yield return StartCoroutine(mRunningCoroutine);
    }

    /// <summary>
    /// Moves linearly between the default and enlarged scale over dur seconds. Lerp clamps its
    /// factor, so the last frame's overshoot (for example 0.12/0.1) stays at the endpoint.
    /// </summary>
    private IEnumerator BounceRoutine(bool up, float dur = 0.1f, bool useSine = false)
    {
        float time = 0.0f;
        float duration = dur;

        // Both ends come from mDefaultScale rather than the current scale, so a bounce interrupted
        // midway jumps back to its start value when the next one begins.
        Vector3 targetScale = mDefaultScale * BOUNCE_FACTOR;
        if (up)
        {
            while (time < duration)
            {
                time += Time.deltaTime;
                transform.localScale = Vector3.Lerp(mDefaultScale, targetScale, time / duration);
                yield return null;
            }
        }
        else
        {
            while (time < duration)
            {
                time += Time.deltaTime;
                transform.localScale = Vector3.Lerp(targetScale, mDefaultScale, time / duration);
                yield return null;
            }
        }

        // Snaps to the exact endpoint once the loop ends.
        transform.localScale = up ? targetScale : mDefaultScale;
    }
}
