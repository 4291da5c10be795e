using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something in the pasture a sheep can head for: food, water, toys, props and zones. A user such as
/// a sheep's PlanController stands beside it, on its own side, at the item's offset.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/Item")]
public class Item : PlanTarget
{
	/// <summary>
	/// The pool type the object pool gave this object; kNone for objects that were not pooled.
	/// </summary>
	public ObjectPool.ObjectType poolType
	{
		get
		{
			SaveGameObjectPool poolObject = GetComponent<SaveGameObjectPool>();
			return poolObject != null ? poolObject.type : ObjectPool.ObjectType.kNone;
		}
	}

	/// <summary>
	/// Writes the spot the user should walk to and returns true, or returns false if both sides of
	/// the item are blocked. The offset's x is the distance beside the item, its y the depth.
	/// </summary>
	public virtual bool GetTargetPosition(IItemUser itemUser, ref Vector3 targetPosition)
	{
		if (itemUser == null)
		{
			return false;
		}

		Vector3 userPosition = itemUser.GetPosition();
		Vector3 offset = itemUser.GetOffset(this);
		Vector3 position = new Vector3(offset.x, 0f, offset.y);

		// The near side on x and z comes first.
		if (userPosition.x < transform.position.x)
			position.x *= -1;
		if (userPosition.z < transform.position.z)
			position.z *= -1;

		// A spot is blocked when a 3D collision object lies within half the user's width; the other
		// side on x is tried once.
		float radius = itemUser.GetSize().x * 0.5f;
		int layerMask = LayerMask.GetMask("CollisionObject3D");
		if (Physics.CheckSphere(transform.position + position, radius, layerMask))
		{
			position.x *= -1;
			if (Physics.CheckSphere(transform.position + position, radius, layerMask))
			{
				return false;
			}
		}

		targetPosition = transform.position + position;
		return true;
	}

	/// <summary>
	/// All enabled items of type T whose colliders lie within radius of startingPoint and that the
	/// user can reach, each with its target position. A collider counts for the item on it or for
	/// the item its ItemCollider names.
	/// </summary>
	public static TargetedItem<T>[] Find<T>(float radius, Vector3 startingPoint, IItemUser itemUser, int layerMask = ~0) where T : Item
	{
		List<TargetedItem<T>> found = new List<TargetedItem<T>>();
		List<T> checkedItems = new List<T>();

		Collider[] colliders = Physics.OverlapSphere(startingPoint, radius, layerMask);
		for (int i = 0; i < colliders.Length; ++i)
		{
			T item = colliders[i].GetComponent<T>();
			if (item == null)
			{
				ItemCollider itemCollider = colliders[i].GetComponent<ItemCollider>();
				if (itemCollider != null)
				{
					item = itemCollider.item as T;
				}
			}

			// An item with several colliders is taken once.
			if (item == null || !item.enabled || checkedItems.Contains(item))
			{
				continue;
			}
			checkedItems.Add(item);

			Vector3 targetPosition = Vector3.zero;
			if (item.GetTargetPosition(itemUser, ref targetPosition))
			{
				found.Add(new TargetedItem<T>(item, targetPosition));
			}
		}

		return found.ToArray();
	}

	/// <summary>
	/// The found item nearest to startingPoint, or null if there is none.
	/// </summary>
	public static TargetedItem<T> FindClosest<T>(float radius, Vector3 startingPoint, IItemUser itemUser, int layerMask = ~0) where T : Item
	{
		TargetedItem<T>[] found = Find<T>(radius, startingPoint, itemUser, layerMask);

		TargetedItem<T> closest = null;
		float closestSqrDistance = float.MaxValue;
		for (int i = 0; i < found.Length; ++i)
		{
			float sqrDistance = (found[i].targetObject.transform.position - startingPoint).sqrMagnitude;
			if (sqrDistance < closestSqrDistance)
			{
				closestSqrDistance = sqrDistance;
				closest = found[i];
			}
		}

		return closest;
	}
}
