/*
 * Decides whether a screen position is acceptable for a long press.
 */
using UnityEngine;

public interface ILongPressFilter
{
	bool IsValidLongpressLocation(Vector3 screenPosition);
}
