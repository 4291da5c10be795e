/*
 * Serializable pair of vectors holding a collider's local size and center offset.
 */
using UnityEngine;
using System;

[System.Serializable]
public struct ColliderData
{
	// local position / scale
	public Vector3 size;
	public Vector3 center;
	
	private ColliderData(Vector3 size, Vector3 center)
	{
		this.size = size;
		this.center = center;
	}
}
