// Stand-in for the Unity engine's colliders (Collider, BoxCollider, SphereCollider, CapsuleCollider,
// MeshCollider), Rigidbody, RigidbodyConstraints and Collision. A collider is a shape placed by its
// transform, which the physics queries test as the engine does; a rigidbody keeps its settings, as
// nothing is simulated.
using System;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger = false;

		/// <summary>
		/// The world-space box around the shape.
		/// </summary>
		public abstract Bounds bounds { get; }

		/// <summary>
		/// This collider alone, whatever its layer.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return enabled && gameObject.activeInHierarchy && RaycastShape(ray, maxDistance, out hitInfo);
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			return bounds.ClosestPoint(position);
		}

		/// <summary>
		/// Where the ray first enters the shape, within maxDistance; nothing when it starts inside.
		/// </summary>
		internal abstract bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit);

		/// <summary>
		/// The point of the shape nearest to the position (the position itself when inside).
		/// </summary>
		internal abstract Vector3 ClosestPointOnShape(Vector3 position);

		// --- shapes shared by the colliders, in world space ---

		/// <summary>
		/// A box turned by the transform's rotation: its centre, three unit axes and the half sizes
		/// along them.
		/// </summary>
		internal struct Box
		{
			public Vector3 center;
			public Vector3[] axes;
			public Vector3 halfSize;

			public Box(Transform transform, Vector3 localCenter, Vector3 localSize)
			{
				Quaternion rotation = transform.rotation;
				Vector3 scale = transform.lossyScale;
				center = transform.TransformPoint(localCenter);
				axes = new Vector3[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
				halfSize = new Vector3(Math.Abs(scale.x * localSize.x), Math.Abs(scale.y * localSize.y), Math.Abs(scale.z * localSize.z)) * 0.5f;
			}

			public Bounds WorldBounds()
			{
				Vector3 extents = Vector3.zero;
				for (int i = 0; i < 3; i++)
				{
					Vector3 axis = axes[i] * Axis(halfSize, i);
					extents += new Vector3(Math.Abs(axis.x), Math.Abs(axis.y), Math.Abs(axis.z));
				}
				return new Bounds(center, extents * 2f);
			}

			public bool Raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
			{
				distance = 0f;
				normal = Vector3.zero;
				float enter = float.NegativeInfinity;
				float exit = float.PositiveInfinity;
				Vector3 toCenter = center - ray.origin;
				for (int i = 0; i < 3; i++)
				{
					float e = Vector3.Dot(axes[i], toCenter);
					float f = Vector3.Dot(axes[i], ray.direction);
					if (Math.Abs(f) > 1e-7f)
					{
						float near = (e - Axis(halfSize, i)) / f;
						float far = (e + Axis(halfSize, i)) / f;
						if (near > far)
						{
							float swap = near;
							near = far;
							far = swap;
						}
						if (near > enter)
						{
							enter = near;
							normal = (f > 0f) ? -axes[i] : axes[i];
						}
						exit = Math.Min(exit, far);
						if (enter > exit || exit < 0f)
						{
							return false;
						}
					}
					else if (Math.Abs(e) > Axis(halfSize, i))
					{
						return false;
					}
				}
				if (enter < 0f || enter > maxDistance)
				{
					return false;
				}
				distance = enter;
				return true;
			}

			public Vector3 ClosestPoint(Vector3 position)
			{
				Vector3 offset = position - center;
				Vector3 closest = center;
				for (int i = 0; i < 3; i++)
				{
					float along = Mathf.Clamp(Vector3.Dot(offset, axes[i]), -Axis(halfSize, i), Axis(halfSize, i));
					closest += axes[i] * along;
				}
				return closest;
			}
		}

		/// <summary>
		/// Where the ray enters the sphere; nothing when it starts inside.
		/// </summary>
		internal static bool RaycastSphere(Ray ray, Vector3 center, float radius, float maxDistance, out float distance)
		{
			distance = 0f;
			Vector3 offset = ray.origin - center;
			float b = Vector3.Dot(offset, ray.direction);
			float c = Vector3.Dot(offset, offset) - radius * radius;
			if (c <= 0f || b > 0f)
			{
				return false;
			}
			float discriminant = b * b - c;
			if (discriminant < 0f)
			{
				return false;
			}
			distance = -b - (float)Math.Sqrt(discriminant);
			return distance <= maxDistance;
		}

		// Component i (0 x, 1 y, 2 z) of a vector.
		internal static float Axis(Vector3 v, int i)
		{
			return (i == 0) ? v.x : (i == 1) ? v.y : v.z;
		}

		internal static Vector3 ClosestPointOnSegment(Vector3 position, Vector3 start, Vector3 end)
		{
			Vector3 segment = end - start;
			float lengthSquared = Vector3.Dot(segment, segment);
			if (lengthSquared <= 0f)
			{
				return start;
			}
			float along = Mathf.Clamp01(Vector3.Dot(position - start, segment) / lengthSquared);
			return start + segment * along;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get { return Shape().WorldBounds(); }
		}

		/// <summary>
		/// A box added to an object takes the size of the object's mesh or sprite, as in the engine.
		/// </summary>
		internal void FitToRenderer()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (filter != null && filter.sharedMesh != null)
			{
				center = filter.sharedMesh.bounds.center;
				size = filter.sharedMesh.bounds.size;
			}
			else if (spriteRenderer != null && spriteRenderer.sprite != null)
			{
				center = spriteRenderer.sprite.bounds.center;
				size = spriteRenderer.sprite.bounds.size;
			}
		}

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
		{
			float distance;
			Vector3 normal;
			if (Shape().Raycast(ray, maxDistance, out distance, out normal))
			{
				hit = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
				return true;
			}
			hit = new RaycastHit();
			return false;
		}

		internal override Vector3 ClosestPointOnShape(Vector3 position)
		{
			return Shape().ClosestPoint(position);
		}

		private Box Shape()
		{
			return new Box(transform, center, size);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				float worldRadius = WorldRadius();
				return new Bounds(transform.TransformPoint(center), Vector3.one * worldRadius * 2f);
			}
		}

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
		{
			Vector3 worldCenter = transform.TransformPoint(center);
			float worldRadius = WorldRadius();
			float distance;
			if (RaycastSphere(ray, worldCenter, worldRadius, maxDistance, out distance))
			{
				Vector3 point = ray.GetPoint(distance);
				hit = new RaycastHit(this, point, (point - worldCenter).normalized, distance);
				return true;
			}
			hit = new RaycastHit();
			return false;
		}

		internal override Vector3 ClosestPointOnShape(Vector3 position)
		{
			Vector3 worldCenter = transform.TransformPoint(center);
			float worldRadius = WorldRadius();
			Vector3 offset = position - worldCenter;
			return (offset.magnitude <= worldRadius) ? position : worldCenter + offset.normalized * worldRadius;
		}

		// The radius grows with the largest scale of the transform.
		private float WorldRadius()
		{
			Vector3 scale = transform.lossyScale;
			return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		// The axis of the capsule: 0 x, 1 y, 2 z.
		public int direction = 1;

		public override Bounds bounds
		{
			get
			{
				Vector3 start;
				Vector3 end;
				float worldRadius = Segment(out start, out end);
				Bounds box = new Bounds(start, Vector3.one * worldRadius * 2f);
				box.Encapsulate(new Bounds(end, Vector3.one * worldRadius * 2f));
				return box;
			}
		}

		/// <summary>
		/// The nearest of where the ray enters the round side and the two end caps.
		/// </summary>
		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 start;
			Vector3 end;
			float worldRadius = Segment(out start, out end);
			if ((ClosestPointOnSegment(ray.origin, start, end) - ray.origin).sqrMagnitude <= worldRadius * worldRadius)
			{
				return false;
			}

			float best = float.PositiveInfinity;
			Vector3 axis = end - start;
			Vector3 fromStart = ray.origin - start;
			float axisAxis = Vector3.Dot(axis, axis);
			float axisDirection = Vector3.Dot(axis, ray.direction);
			float axisFromStart = Vector3.Dot(axis, fromStart);
			float a = axisAxis - axisDirection * axisDirection;
			if (a > 1e-7f)
			{
				float b = axisAxis * Vector3.Dot(fromStart, ray.direction) - axisFromStart * axisDirection;
				float c = axisAxis * Vector3.Dot(fromStart, fromStart) - axisFromStart * axisFromStart - worldRadius * worldRadius * axisAxis;
				float discriminant = b * b - a * c;
				if (discriminant >= 0f)
				{
					float t = (-b - (float)Math.Sqrt(discriminant)) / a;
					float along = axisFromStart + t * axisDirection;
					if (t >= 0f && along > 0f && along < axisAxis)
					{
						best = t;
					}
				}
			}
			float capDistance;
			if (RaycastSphere(ray, start, worldRadius, maxDistance, out capDistance) && capDistance < best)
			{
				best = capDistance;
			}
			if (RaycastSphere(ray, end, worldRadius, maxDistance, out capDistance) && capDistance < best)
			{
				best = capDistance;
			}
			if (best > maxDistance)
			{
				return false;
			}
			Vector3 point = ray.GetPoint(best);
			Vector3 normal = (point - ClosestPointOnSegment(point, start, end)).normalized;
			hit = new RaycastHit(this, point, normal, best);
			return true;
		}

		internal override Vector3 ClosestPointOnShape(Vector3 position)
		{
			Vector3 start;
			Vector3 end;
			float worldRadius = Segment(out start, out end);
			Vector3 onAxis = ClosestPointOnSegment(position, start, end);
			Vector3 offset = position - onAxis;
			return (offset.magnitude <= worldRadius) ? position : onAxis + offset.normalized * worldRadius;
		}

		// The world-space line between the centres of the end caps; returns the world radius, which
		// grows with the larger scale across the axis, as the length grows with the scale along it.
		private float Segment(out Vector3 start, out Vector3 end)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 absScale = new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z));
			Vector3 localAxis = (direction == 0) ? Vector3.right : (direction == 2) ? Vector3.forward : Vector3.up;
			float alongScale = Axis(absScale, direction);
			float acrossScale = (direction == 0) ? Math.Max(absScale.y, absScale.z) : (direction == 2) ? Math.Max(absScale.x, absScale.y) : Math.Max(absScale.x, absScale.z);
			float worldRadius = radius * acrossScale;
			float halfLine = Math.Max(height * alongScale * 0.5f - worldRadius, 0f);
			Vector3 worldCenter = transform.TransformPoint(center);
			Vector3 worldAxis = transform.rotation * localAxis;
			start = worldCenter - worldAxis * halfLine;
			end = worldCenter + worldAxis * halfLine;
			return worldRadius;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh = null;
		public bool convex = false;

		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				return Shape().WorldBounds();
			}
		}

		/// <summary>
		/// A convex collider is taken as the box of its mesh. Otherwise the ray is tested against the
		/// mesh's triangles, from their front side only, as in the engine.
		/// </summary>
		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if (sharedMesh == null)
			{
				return false;
			}
			float distance;
			Vector3 normal;
			if (convex)
			{
				if (!Shape().Raycast(ray, maxDistance, out distance, out normal))
				{
					return false;
				}
				hit = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
				return true;
			}

			// In the mesh's space the ray runs origin + t * direction for the same t as in the world.
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
			Bounds meshBounds = new Bounds(sharedMesh.bounds.center, sharedMesh.bounds.size + Vector3.one * 2e-4f);
			if (!meshBounds.Contains(origin) && !RayEntersBox(origin, direction, meshBounds, maxDistance))
			{
				return false;
			}

			Vector3 scale = transform.lossyScale;
			float facing = (scale.x * scale.y * scale.z < 0f) ? -1f : 1f;
			Vector3[] vertices = sharedMesh.SharedVertices;
			int[] triangles = sharedMesh.SharedTriangles;
			float best = float.PositiveInfinity;
			Vector3 bestNormal = Vector3.zero;
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = vertices[triangles[i]];
				Vector3 edge1 = vertices[triangles[i + 1]] - a;
				Vector3 edge2 = vertices[triangles[i + 2]] - a;
				Vector3 face = Vector3.Cross(edge1, edge2);
				if (Vector3.Dot(face, direction) * facing >= 0f)
				{
					continue;
				}
				Vector3 p = Vector3.Cross(direction, edge2);
				float determinant = Vector3.Dot(edge1, p);
				if (Math.Abs(determinant) < 1e-12f)
				{
					continue;
				}
				Vector3 fromA = origin - a;
				float u = Vector3.Dot(fromA, p) / determinant;
				if (u < 0f || u > 1f)
				{
					continue;
				}
				Vector3 q = Vector3.Cross(fromA, edge1);
				float v = Vector3.Dot(direction, q) / determinant;
				if (v < 0f || u + v > 1f)
				{
					continue;
				}
				float t = Vector3.Dot(edge2, q) / determinant;
				if (t >= 0f && t <= maxDistance && t < best)
				{
					best = t;
					bestNormal = face;
				}
			}
			if (float.IsPositiveInfinity(best))
			{
				return false;
			}
			// A normal goes to the world by the inverse transpose of the transform.
			Matrix4x4 m = transform.worldToLocalMatrix;
			Vector3 worldNormal = new Vector3(
				m.m00 * bestNormal.x + m.m10 * bestNormal.y + m.m20 * bestNormal.z,
				m.m01 * bestNormal.x + m.m11 * bestNormal.y + m.m21 * bestNormal.z,
				m.m02 * bestNormal.x + m.m12 * bestNormal.y + m.m22 * bestNormal.z);
			hit = new RaycastHit(this, ray.GetPoint(best), (worldNormal * facing).normalized, best);
			return true;
		}

		internal override Vector3 ClosestPointOnShape(Vector3 position)
		{
			if (sharedMesh == null)
			{
				return new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			}
			return Shape().ClosestPoint(position);
		}

		private Box Shape()
		{
			return new Box(transform, sharedMesh.bounds.center, sharedMesh.bounds.size);
		}

		private static bool RayEntersBox(Vector3 origin, Vector3 direction, Bounds box, float maxDistance)
		{
			float enter = 0f;
			float exit = maxDistance;
			Vector3 min = box.min;
			Vector3 max = box.max;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(Axis(direction, i)) < 1e-12f)
				{
					if (Axis(origin, i) < Axis(min, i) || Axis(origin, i) > Axis(max, i))
					{
						return false;
					}
					continue;
				}
				float near = (Axis(min, i) - Axis(origin, i)) / Axis(direction, i);
				float far = (Axis(max, i) - Axis(origin, i)) / Axis(direction, i);
				if (near > far)
				{
					float swap = near;
					near = far;
					far = swap;
				}
				enter = Math.Max(enter, near);
				exit = Math.Min(exit, far);
				if (enter > exit)
				{
					return false;
				}
			}
			return true;
		}
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public RigidbodyConstraints constraints = RigidbodyConstraints.None;
		public bool isKinematic = false;
		public bool useGravity = true;
		public Vector3 velocity = Vector3.zero;
	}

	/// <summary>
	/// What a collision message tells; no such message is sent, as nothing is simulated.
	/// </summary>
	public class Collision
	{
		private Collider mCollider;

		public Collider collider
		{
			get { return mCollider; }
		}

		public GameObject gameObject
		{
			get { return (mCollider != null) ? mCollider.gameObject : null; }
		}
	}
}
