// Stand-in for the Unity engine's physics queries: Physics (Raycast, RaycastAll, Linecast,
// OverlapSphere, CheckSphere, gravity), RaycastHit and LayerMask. The queries test the shapes of the
// enabled colliders of the active objects in the scene, as the engine does: a ray finds the nearest
// hit first and does not find a collider it starts inside; triggers are found too. The physics
// engine itself is not rebuilt: nothing moves by it (the trigger and collision messages are in
// PhysicsMessages).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		private Collider mCollider;
		private Vector3 mPoint;
		private Vector3 mNormal;
		private float mDistance;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			mCollider = collider;
			mPoint = point;
			mNormal = normal;
			mDistance = distance;
		}

		public Collider collider
		{
			get { return mCollider; }
		}

		public Vector3 point
		{
			get { return mPoint; }
		}

		public Vector3 normal
		{
			get { return mNormal; }
		}

		public float distance
		{
			get { return mDistance; }
		}

		public Transform transform
		{
			get { return (mCollider != null) ? mCollider.transform : null; }
		}
	}

	public struct LayerMask
	{
		// The engine's own layers and, from 8 on, the layers the game names, each with a fixed number.
		private static readonly string[] kLayerNames = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Terrain", "CollisionObject3D", "CollideWithSheep", "Items", "RaycastOnly", "ColorZone", "Clouds", "DekoGrass",
			"ExcludeFromScreenshot"
		};

		private int mMask;

		public int value
		{
			get { return mMask; }
			set { mMask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.mMask;
		}

		public static implicit operator LayerMask(int mask)
		{
			LayerMask layerMask = new LayerMask();
			layerMask.mMask = mask;
			return layerMask;
		}

		/// <summary>
		/// -1 for a name that is no layer.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < kLayerNames.Length; i++)
			{
				if (kLayerNames[i].Length > 0 && kLayerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The mask of the named layers; names that are no layer add nothing.
		/// </summary>
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			for (int i = 0; i < layerNames.Length; i++)
			{
				int layer = NameToLayer(layerNames[i]);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		/// <summary>
		/// The nearest hit along the ray within maxDistance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider collider in Colliders(layerMask))
			{
				RaycastHit hit;
				if (collider.RaycastShape(ray, maxDistance, out hit) && (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		/// <summary>
		/// Every collider the ray passes into within maxDistance, nearest first.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider collider in Colliders(layerMask))
			{
				RaycastHit hit;
				if (collider.RaycastShape(ray, maxDistance, out hit))
				{
					hits.Add(hit);
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		/// <summary>
		/// Whether something lies on the line from start to end.
		/// </summary>
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			Vector3 line = end - start;
			RaycastHit hit;
			return Raycast(new Ray(start, line), out hit, line.magnitude, layerMask);
		}

		/// <summary>
		/// Every collider touching or inside the sphere.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider collider in Colliders(layerMask))
			{
				if ((collider.ClosestPointOnShape(position) - position).sqrMagnitude <= radius * radius)
				{
					found.Add(collider);
				}
			}
			return found.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider collider in Colliders(layerMask))
			{
				if ((collider.ClosestPointOnShape(position) - position).sqrMagnitude <= radius * radius)
				{
					return true;
				}
			}
			return false;
		}

		// The enabled colliders of the active objects on the layers of the mask.
		private static IEnumerable<Collider> Colliders(int layerMask)
		{
			Object[] colliders = Object.FindObjectsOfType(typeof(Collider));
			for (int i = 0; i < colliders.Length; i++)
			{
				Collider collider = (Collider)colliders[i];
				if (collider.enabled && ((1 << collider.gameObject.layer) & layerMask) != 0)
				{
					yield return collider;
				}
			}
		}
	}
}
