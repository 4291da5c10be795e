using UnityEngine;

/// <summary>
/// Put on a child collider to make it count as part of an item elsewhere in the hierarchy, e.g.
/// the jumping sheet of a trampoline.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/ItemCollider")]
public class ItemCollider : MonoBehaviour
{
	public Item item;

	private void Awake()
	{
		// Without an item set, the collider belongs to the item it sits under.
		if (item == null)
		{
			item = GetComponentInParent<Item>();
		}
	}
}
