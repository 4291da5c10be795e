// Stand-in for the Unity engine's Renderer, MeshRenderer and SpriteRenderer. Nothing is drawn: a
// renderer keeps its materials, sorting and colour; its bounds come from its mesh or sprite placed
// by the transform, and it is visible when those bounds lie in the view of an enabled camera that
// renders its layer.

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material mMaterial = null;

		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder = 0;

		/// <summary>
		/// The world-space box around what is drawn (a point at the position when nothing is).
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (!LocalBounds(out local))
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Vector3 min = local.min;
				Vector3 max = local.max;
				Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
				}
				return world;
			}
		}

		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy)
				{
					return false;
				}
				Bounds worldBounds = bounds;
				Object[] cameras = FindObjectsOfType(typeof(Camera));
				for (int i = 0; i < cameras.Length; i++)
				{
					Camera camera = (Camera)cameras[i];
					if (camera.isActiveAndEnabled && ((1 << gameObject.layer) & camera.cullingMask) != 0 && camera.SeesBounds(worldBounds))
					{
						return true;
					}
				}
				return false;
			}
		}

		public Material sharedMaterial
		{
			get { return mMaterial; }
			set { mMaterial = value; }
		}

		/// <summary>
		/// This renderer's own material: a material not yet copied for it (also one just set) is
		/// copied on the first read, so changing it changes no other object, as in the engine.
		/// </summary>
		public Material material
		{
			get
			{
				if (mMaterial != null && (object)mMaterial.mInstanceOwner != this)
				{
					Material instance = new Material(mMaterial);
					instance.name = mMaterial.name + " (Instance)";
					instance.mInstanceOwner = this;
					mMaterial = instance;
				}
				return mMaterial;
			}
			set { mMaterial = value; }
		}

		/// <summary>
		/// What is drawn, in the object's own space.
		/// </summary>
		internal virtual bool LocalBounds(out Bounds local)
		{
			local = new Bounds(Vector3.zero, Vector3.zero);
			return false;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override bool LocalBounds(out Bounds local)
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null || filter.sharedMesh == null)
			{
				local = new Bounds(Vector3.zero, Vector3.zero);
				return false;
			}
			local = filter.sharedMesh.bounds;
			return true;
		}
	}

	public class SpriteRenderer : Renderer
	{
		private static Material mDefaultMaterial = null;

		public Sprite sprite = null;
		public Color color = Color.white;

		/// <summary>
		/// A sprite renderer starts with the engine's default sprite material, shared by all.
		/// </summary>
		public SpriteRenderer()
		{
			if (mDefaultMaterial == null)
			{
				mDefaultMaterial = new Material(Shader.Find("Sprites/Default"));
				mDefaultMaterial.name = "Sprites-Default";
			}
			sharedMaterial = mDefaultMaterial;
		}

		internal override bool LocalBounds(out Bounds local)
		{
			if (sprite == null)
			{
				local = new Bounds(Vector3.zero, Vector3.zero);
				return false;
			}
			local = sprite.bounds;
			return true;
		}
	}
}
