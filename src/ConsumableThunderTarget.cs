/*
 * Removes the Consumable on the same object when lightning hits it. HitByThunder uses the
 * reference that Start caches.
 */
using UnityEngine;

public class ConsumableThunderTarget : ThunderTarget
{
    protected Consumable mConsumable;

    protected override void HitByThunder(int identifier)
    {
        mConsumable.Remove();
    }

    public override void Start()
    {
        base.Start();
        mConsumable = GetComponent<Consumable>();
    }
}
