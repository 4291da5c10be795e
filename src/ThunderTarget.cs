using UnityEngine;
using System.Collections;

/// <summary>
/// Thunder target.
/// </summary>
[AddComponentMenu("")]
public abstract class ThunderTarget : MonoBehaviour
{
    /// <summary>
    /// Chained strikes reach colliders within this radius (1.5 units) of the struck object's
    /// position.
    /// </summary>
    protected const float CHAIN_LIGHTNING_RADIUS = 1.5f;
    protected const float CHAIN_LIGHTNING_DELAY = 0.2f;

    // Identifier of the last lightning that hit this object.
    protected int mLastLightningIdentifier = -1;

    public delegate void LightningHitCallback();
    public LightningHitCallback lightningHitCallback;

    /// <summary>
    /// When true, a hit also strikes valid targets nearby after CHAIN_LIGHTNING_DELAY.
    /// </summary>
    public bool startChainLightning = false;

    public virtual void Start()
    {
    }

    /// <summary>
    /// Raises the hit by thunder event.
    /// </summary>
    public virtual void OnHitByThunder(int identifier)
    {
        // One strike identifier is handled at most once per target, so chains that reach an object
        // again stop there instead of looping.
        if (mLastLightningIdentifier != identifier)
        {
            mLastLightningIdentifier = identifier;
            // The identifier is stored before HitByThunder runs, so a chain that leads back here
            // during this call is ignored.
            HitByThunder(identifier);

            if (startChainLightning)
            {
                StartCoroutine(InvokeChainLightning(identifier));
            }
            if (lightningHitCallback != null)
            {
                lightningHitCallback.Invoke();
            }
        }
    }

    protected abstract void HitByThunder(int identifier);

    /// <summary>
    /// Is valid Thunder target for `identifier`.
    /// </summary>
    public bool IsValidTargetForThunder(int identifier)
    {
        // False once this target has handled a strike with this identifier.
        return mLastLightningIdentifier != identifier;
    }

    public virtual bool HasAnimation()
    {
        return false;
    }

    /// <summary>
    /// A valid collider may have a ThunderTarget belonging to it.
    /// If that's the case, return the ThunderTarget, otherwise
    /// return null.
    /// </summary>
    public static ThunderTarget GetThunderTargetFromCollider(Collider hit)
    {
        ThunderTarget target = null;
        ThunderTargetCollider thunderTargetCollider = hit.GetComponent<ThunderTargetCollider>();
        // Returns null when the collider has no ThunderTargetCollider, its target is unset, or
        // that target component is disabled.
        if (thunderTargetCollider != null && thunderTargetCollider.target != null && thunderTargetCollider.target.enabled)
        {
            target = thunderTargetCollider.target;
        }

        return target;
    }

    /// <summary>
    /// Invokes the chain lightning.
    /// </summary>
    private IEnumerator InvokeChainLightning(int identifier)
    {
        // The delay spreads a chain over time, 0.2 s per hop, so a run of three hops ends 0.6 s
        // after the first strike.
        yield return new WaitForSeconds(CHAIN_LIGHTNING_DELAY);

        Collider[] hits = Physics.OverlapSphere(transform.position, CHAIN_LIGHTNING_RADIUS,
            LayerMask.GetMask("CollideWithSheep", "Default"));
        for (int i = 0; i < hits.Length; i++)
        {
            var collider = hits[i];
            var tt = collider.gameObject.GetComponent<ThunderTarget>();

            // A collider without its own ThunderTarget can point to one through a
            // ThunderTargetCollider.
            if (tt == null)
            {
                tt = GetThunderTargetFromCollider(collider);
            }

            // Excludes this object and targets already hit by this identifier. OnHitByThunder
            // would ignore a repeat anyway.
            if (tt != null && tt != this && tt.IsValidTargetForThunder(identifier))
            {
                tt.OnHitByThunder(identifier);
            }
        }
    }
}


/// <summary>
/// Thunder target collider.
/// </summary>
public class ThunderTargetCollider : MonoBehaviour
{
    public ThunderTarget target;
}
