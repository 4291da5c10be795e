using UnityEngine;

/// <summary>
/// Puddle consumable whose mesh size follows how much water is left.
/// </summary>
public class WaterConsumable : Consumable {
    PuddleMeshGenerator mPmg;
    protected void Start() {
        mPmg = GetComponent<PuddleMeshGenerator>();
    }

    public override void UpdateVisual() {
        if (mPmg != null) {
            // A ratio from 0 to 1, for example 30 of 100 gives 0.3.
            mPmg.SetSize(consumeValue / maxConsumeValue);
        }
    }

    public override void Reset() {
        // A reset puddle starts at a tenth of its capacity rather than empty.
        consumeValue = maxConsumeValue * 0.1f;
        forceInvestigate = false;
    }
}
