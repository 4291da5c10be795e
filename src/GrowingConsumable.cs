using UnityEngine;

public class GrowingConsumable : Consumable
{
	/// <summary>
	/// Left empty on purpose so the growing object's scale is controlled elsewhere.
	/// </summary>
	public override void UpdateVisual()
	{
		// Do not update any visuals, e.g. don't change the scale
	}
}
