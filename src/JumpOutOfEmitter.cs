/*
 * When taken from the pool, tosses the object in an arc to a random nearby landing point.
 * ThrowAway blocks collection and puts physics to sleep during the jump, then restores both and
 * disables this component.
 */
using UnityEngine;
using System.Collections;

public class JumpOutOfEmitter : MonoBehaviour, IPoolable
{
    private ShadowMeshGenerator mShadow;
    /// <summary>
    /// x and z bound the ground offset and y bounds the arc height; SetDeltas replaces both
    /// vectors.
    /// </summary>
    Vector3 mMinDelta = new Vector3(-1f, 0.5f, 0.5f);
    Vector3 mMaxDelta = new Vector3(1f, 1f, 1f);
    // Use this for initialization
    void Start()
    {
        mShadow = GetComponent<ShadowMeshGenerator>();
    }

    IEnumerator ThrowAway()
    {
        yield return new WaitForEndOfFrame();

        var wg = GlobalGameObjects.WorldGenerator;
        var rih = GetComponent<ResourceInputHandler>();
        if (rih != null)
        {
            rih.DoNotCollect = true;
        }
        var po = GetComponent<PhysicObject>();
        if (po != null)
        {
            po.Sleep();
        }

        var startPosition = transform.position;
        var endPosition = startPosition;
        endPosition.x += mMinDelta.x + (mMaxDelta.x - mMinDelta.x) * Random.value;
        // The z offset is negated, so with the defaults the object lands 0.5 to 1 unit toward
        // negative z.
        endPosition.z += (mMinDelta.z + (mMaxDelta.z - mMinDelta.z) * Random.value) * -1f;
        endPosition = GlobalGameObjects.WorldConstraints.ClampToBounds(endPosition);
       
        var hit = new RaycastHit();
        // Ground height comes from a downward ray starting 10 units above the point, falling back
        // to the world generator when nothing on CollisionObject3D is hit within 20 units.
        if (Physics.Raycast(endPosition + Vector3.up * 10, Vector3.down, out hit, 20f, LayerMask.GetMask("CollisionObject3D")))
        {
            endPosition.y = hit.point.y;
        }
        else
        {
            endPosition.y = wg.GetGroundHeight(endPosition);
        }
  
       
        var deltaY = mMinDelta.y + (mMaxDelta.y - mMinDelta.y) * Random.value;
        var timer = 0f;
        var duration = 0.5f;
        // The arc ends early if the item is collected; sin(factor·π) lifts it by up to deltaY at
        // the midpoint.
        while (timer < duration && (rih == null || !rih.isCollected))
        {
            yield return new WaitForEndOfFrame();
            var factor = timer / duration;
            var newPosition = Vector3.Lerp(startPosition, endPosition, factor);
            newPosition.y += deltaY * Mathf.Sin(factor * Mathf.PI);

            transform.position = newPosition;

            timer += Time.deltaTime;

            if (mShadow != null)
            {
                mShadow.SetDirty();
            }
        }

        // Snapping to endPosition covers the last partial step and an early stop.
        transform.position = endPosition;
        enabled = false;
        if (rih != null)
        {
            rih.DoNotCollect = false;
        }
        if (po != null)
        {
            po.WakeUp();
        }
    }

    public void SetDeltas(Vector3 minDelta, Vector3 maxDelta)
    {
        mMinDelta = minDelta;
        mMaxDelta = maxDelta;
    }

    public void OnActivated()
    {
        StartCoroutine(ThrowAway());
    }

    public void OnDeactivated()
    {

    }

    public void OnCreated()
    {
       
    }

    public int GetPoolPriority()
    {
        return 1;
    }
}
