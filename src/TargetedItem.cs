using UnityEngine;

/// <summary>
/// An item together with the position a sheep heads for to use it.
/// </summary>
public class TargetedItem<T> where T : Item
{
	public T targetObject;
	public Vector3 targetPosition;

	/// <summary>
	/// Without a given position the sheep heads for the item itself.
	/// </summary>
	public TargetedItem(T item) : this(item, item.transform.position)
	{
	}

	public TargetedItem(T item, Vector3 position)
	{
		targetObject = item;
		targetPosition = position;
	}

	/// <summary>
	/// The same item and position typed as a plain Item, as plans keep them.
	/// </summary>
	public static TargetedItem<Item> Convert(TargetedItem<T> item)
	{
		return new TargetedItem<Item>(item.targetObject, item.targetPosition);
	}
}
