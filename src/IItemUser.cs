/*
 * Supplies a position, a size and a per-item offset for an item user.
 */
using UnityEngine;

public interface IItemUser
{
	Vector3 GetPosition();

	Vector3 GetOffset(Item item);

	Vector3 GetSize();
}
