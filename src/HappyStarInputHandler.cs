/*
 * Happy star resource. On Start and on each pool reuse it records its position and rises 0.75 to
 * 1.25 units with an ease-out, its x kept one unit inside the world bounds. When collected it
 * plays a destroy animation and spawns a default resource star just below itself, already marked
 * collected. It keeps the resource display showing for the length of the animation, then pools or
 * destroys itself. Its save position is its spawn point, not a mid-flight point.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/CollectableObjects/HappyStarInputHandler")]
public class HappyStarInputHandler : ResourceInputHandler, IResetable
{
    private Vector3 mStartPosition = Vector3.zero;

    /// <summary>
    /// Undoes the collection visuals: the material returns to full opacity and the animator to the
    /// idle state.
    /// </summary>
    void IResetable.Reset()
    {
        Color ownColor = GetComponent<Renderer>().material.color;
        ownColor.a = 1f;

        GetComponent<Renderer>().material.color = ownColor;

        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.Play("happyStarIdle");
        }
    }

    protected override void Start()
    {
        base.Start();

        mStartPosition = transform.position;
        resourceType = Resource.HappyStars;
        StartCoroutine(FlyUpwards(mStartPosition.y + Random.Range(0.75f,1.25f)));
    }

    private IEnumerator DestoryOnAnimationEnd()
    {
        // Waits one frame so the animator has entered the destroy state before its length is read.
        yield return null;
        Animator animator = GetComponent<Animator>();
        float duration = animator.GetCurrentAnimatorStateInfo(0).length;
        float timer = 0.0f;

        GameObject instance = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceStar);
        // Places the spawned star half its collider height below this star's position.
        instance.transform.position = transform.position - Vector3.up * instance.GetComponentInChildren<Collider>().bounds.size.y * 0.5f;

        ResourceInputHandler rih = instance.GetComponent<ResourceInputHandler>();

        if (rih != null)
        {
            rih.autoCollectTimer = 0;
            // Setting isCollected to true runs the spawned star's PlayOnHitAnimation, so it flies
            // to the display without adding another resource.
            rih.isCollected = true;
        }

        while (timer < duration)
        {
            timer += Time.deltaTime;
            GlobalGameObjects.ResourceDisplay.ShowResource(resourceType);
            yield return null;
        }

        SaveGameObjectPool sgop = GetComponent<SaveGameObjectPool>();
        // The object is pooled only when a non-default pool type is set; otherwise it is
        // destroyed.
        if (sgop != null && sgop.type != default(ObjectPool.ObjectType))
        {
            ObjectPool.GetInstance().PoolObject(gameObject, sgop.type, sgop.variation);
        }
        else
        {
            Destroy(gameObject);
        }

        yield return null;
    }

    protected override void PlayOnHitAnimation()
    {
        Animator animator = GetComponent<Animator>();
        animator.Play("happyStarDestroy");

        MasterAudio.PlaySound3DAtVector3AndForget("HappyStarCollect", transform.position);

        StartCoroutine(DestoryOnAnimationEnd());
    }

    private IEnumerator FlyUpwards(float targetHeight)
    {
        Vector2 min = GlobalGameObjects.WorldConstraints.worldMin;
        Vector2 max = GlobalGameObjects.WorldConstraints.worldMax;

        Vector3 startPosition = transform.position;
        Vector3 endPosition = startPosition;
        endPosition.y = targetHeight;

        float offset = 1f;
        endPosition.x = Mathf.Clamp(endPosition.x, min.x + offset, max.x - offset);

        float t = 0;
        // The flight takes about one second, since t advances one per second, and it stops early
        // once the star is collected.
        while (t < 1f && isCollected == false)
        {
            t += Time.deltaTime;

            transform.position = Vector3.Lerp(startPosition, endPosition, Mathf.Sin(t * Mathf.PI * 0.5f));

            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }

    public override int GetHighlightMask()
    {
        return mIsCollected ? HighlightProperties.HIGHLIGHT_RESOURCE_COLLECTED : HighlightProperties.HIGHLIGHT_HAPPY_STAR;
    }

    public override void OnActivated()
    {
        base.OnActivated();
        mStartPosition = transform.position;
        StartCoroutine(FlyUpwards(mStartPosition.y + Random.Range(0.75f, 1.25f)));
    }

    protected override Vector3 GetPositionForSaveGame()
    {
        // Vector3.zero counts as "no start recorded".
        if (mStartPosition != Vector3.zero)
        {
            return mStartPosition;
        }
        return transform.position;
    }
}
