/*
 * Each use lowers decayValue by the scaled per-use durability and shows the decay bar.
 */
using UnityEngine;

public class ToyDecayHandler : DefaultDecayHandler
{
	public virtual void OnObjectUse(float percentage)
	{
        decayValue -= durabilityUsePerActivation * percentage;
		ShowDecayBar(5.0f);
	}
}
