/*
 * Shared base for sheep states that ride a toy. It doubles the flock energy factor, blocks crashes
 * and trampoline bounces while riding, adds 50 to the sheep's play value when the state ends, and
 * offers subclasses an empty Tapped to override.
 */
using UnityEngine;

/// Base for ToyState.
public abstract class StateUseToy : TargetState
{
	private const float PLAY_VALUE_CHANGE = 50.0f;

    protected StateUseToy()
    {

    }

    protected override void SetEnergyFactor()
    {
        mFlockSheep.energyFactor = 2.0f;
    }

    protected override void EndState(ISheepState nextState)
    {
		base.EndState(nextState);
        GetComponent<FlockSheep>().playValue.value += PLAY_VALUE_CHANGE;
    }

    public virtual void Tapped(Vector3 screenPos, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
    
    }

    public override bool CanBeCrashed()
    {
        return false;
    }

    public override bool BounceOffTrampoline()
    {
        return false;
    }
}
