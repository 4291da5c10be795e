/*
 * InputArea defines a touchable polygon in local XY on a GameObject. Awake ensures the object has
 * a kinematic rigidbody without gravity and, if it has no collider, adds a box collider built from
 * the stored bounds. RecalculateBounds must therefore have filled those serialized bounds before
 * Awake runs. IsAreaHit then refines a collider hit with an even-odd point-in-polygon test.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputArea : MonoBehaviour 
{
	public List<Vector2> points = new List<Vector2>();
	public bool enableGizmos = true;
	
	[SerializeField]
	private Vector3 mCenter = Vector3.zero;
	[SerializeField]
	private Vector3 mSize = Vector3.zero;
	
	void Awake()
	{
		if (gameObject.GetComponent<Rigidbody>() == null)
		{
			Rigidbody body = gameObject.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.isKinematic = true;
		}
		if (gameObject.GetComponent<Collider>() == null)
		{
			BoxCollider col = gameObject.AddComponent<BoxCollider>();
			col.center = mCenter;
			col.size = mSize;
		}
	}
	
	public bool IsAreaHit(Vector3 worldPoint)
	{
		if (points.Count > 2)
		{
			Vector3 localPoint = transform.InverseTransformPoint(worldPoint);
			
			int i;
			int j;
			int nvert = points.Count;
			int c = 0;
			// j trails i, so every edge (j, i) is visited, including the closing edge from the
			// last point to the first. Each edge that a ray running toward +x from the point
			// crosses adds one to the count.
			for (i = 0, j = nvert-1; i < nvert; j = i++) {
		    if ( ((points[i].y > localPoint.y) != (points[j].y>localPoint.y)) &&
		     (localPoint.x < (points[j].x - points[i].x) * (localPoint.y - points[i].y) / (points[j].y - points[i].y) + points[i].x) ) {
		       c++;
		   	}
			}
			// An odd number of crossings means the point is inside. For example, a point inside a
			// square crosses exactly one edge.
			return c%2 != 0;
		}
		// With fewer than three points there is no polygon to test, so every point counts as a
		// hit.
		return true;
	}

	public void RecalculateBounds()
	{
		float minX = float.MaxValue;
		float maxX = float.MinValue;
		float minY = float.MaxValue;
		float maxY = float.MinValue;
		
		for (int i = 0; i < points.Count; i++)
		{
			minX = Mathf.Min(minX, points[i].x);
			maxX = Mathf.Max(maxX, points[i].x);
			minY = Mathf.Min(minY, points[i].y);
			maxY = Mathf.Max(maxY, points[i].y);
		}
		
		float width = maxX - minX;
		float height = maxY - minY;
		// The collider is a thin slab, 0.025 deep, centred at z = 0.
		float depth = 0.025f;
		
		mSize = new Vector3(width, height, depth);
		mCenter = new Vector3(minX + width * 0.5f, minY + height * 0.5f, 0);
	}
	
	void OnDrawGizmosSelected()
	{
		if (enableGizmos)
		{
			if (points != null && points.Count > 0)
			{
				for (int i = 0; i < points.Count; i++)
				{
					int nextPoint = i == points.Count - 1 ? 0 : i + 1;
					Vector3 point0 = transform.TransformPoint(points[i]);
					Vector3 point1 = transform.TransformPoint(points[nextPoint]);
					Gizmos.DrawLine(point0, point1);
				}
				
				Gizmos.color = new Color(0.88f, 0.78f, 0.5f, 1);
				Vector3 pos = transform.TransformPoint(mCenter);
				Vector3 size = transform.TransformVector(mSize);
				Gizmos.DrawWireCube(pos, size);
				Gizmos.color = Color.white;
			}
		}
	}
	
	public Vector3 GetSize()
	{
		// TransformVector applies scale and rotation, so a negative scale can flip a component's
		// sign, which Abs removes.
		Vector3 absoluteSize = transform.TransformVector(mSize);
		return new Vector3(
			Mathf.Abs(absoluteSize.x),
			Mathf.Abs(absoluteSize.y),
			Mathf.Abs(absoluteSize.z));
	}
	
	public Vector3 GetCenter()
	{
		return transform.TransformPoint(mCenter);
	}
}
