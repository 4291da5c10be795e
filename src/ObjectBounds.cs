/*
 * Holds a rectangle on the X and Z axes, with a readable text form.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectBounds
{
	public float minX, maxX, minZ, maxZ;

	public override string ToString()
	{
		return String.Format("MinX: {0} MaxX: {1} MinZ: {2} MaxZ: {3}", minX, maxX, minZ, maxZ);
	}
}
