// Stand-in for the Unity engine's GameObject: a named node of the scene holding a Transform and
// components, with its active flag, tag and layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal bool mActiveSelf = true;
		// A template (a prefab loaded from Resources) is not in the scene and gets no lifecycle.
		internal bool mTemplate;
		internal string mTag = "Untagged";
		internal int mLayer;
		internal List<Component> mComponents = new List<Component>();
		internal Transform mTransform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool template)
		{
			mName = name;
			mTemplate = template;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (!template)
			{
				EngineLoop.AddSceneObject(this);
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get { return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy); }
		}

		// Active in the running scene: the lifecycle runs for its components.
		internal bool IsLive
		{
			get { return !mTemplate && !mDestroyed && activeInHierarchy; }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
			{
				return;
			}
			bool wasLive = IsLive;
			mActiveSelf = value;
			if (IsLive != wasLive)
			{
				EngineLoop.ActivationChanged(this, !wasLive);
			}
		}

		public string tag
		{
			get { return mTag; }
			// Any string is taken here; Unity throws a UnityException when the tag is not defined
			// in the project.
			set { mTag = value; }
		}

		public int layer
		{
			get { return mLayer; }
			set { mLayer = value; }
		}

		public bool CompareTag(string tag)
		{
			return mTag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Components named by [RequireComponent] come first, then Awake and OnEnable if the object is
		// active in the scene.
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required != null && !required.IsAbstract && GetComponent(required) == null)
					{
						AddComponent(required);
					}
				}
			}
			// A type marked DisallowMultipleComponent is added again here even if already present;
			// Unity refuses the second one.
			Component component = (Component)NewInstance(componentType);
			component.mGameObject = this;
			mComponents.Add(component);
			EngineLoop.ComponentAdded(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in mComponents)
			{
				if (type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component component in mComponents)
			{
				if (component.GetType().Name == type)
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in mComponents)
			{
				if (component is T)
				{
					found.Add((T)(object)component);
				}
			}
			return found.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return mComponents.FindAll(c => type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			Collect(this, type, includeInactive, found, true);
			return found.Count > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			Collect(this, typeof(T), includeInactive, found, false);
			return found.ConvertAll(c => (T)(object)c).ToArray();
		}

		static bool Collect(GameObject go, Type type, bool includeInactive, List<Component> found, bool first)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return false;
			}
			foreach (Component component in go.mComponents)
			{
				if (type.IsInstanceOfType(component))
				{
					found.Add(component);
					if (first)
					{
						return true;
					}
				}
			}
			foreach (Transform child in go.mTransform.mChildren)
			{
				if (Collect(child.mGameObject, type, includeInactive, found, first) && first)
				{
					return true;
				}
			}
			return false;
		}

		public T GetComponentInParent<T>()
		{
			T[] found = GetComponentsInParent<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			for (Transform t = mTransform; t != null; t = t.mParent)
			{
				if (includeInactive || t.mGameObject.activeInHierarchy)
				{
					found.AddRange(t.mGameObject.GetComponents<T>());
				}
			}
			return found.ToArray();
		}

		// By name among the active objects of the scene; a name with '/' is a path down the hierarchy
		// (a leading '/' starts at a root).
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = (rooted ? name.Substring(1) : name).Split('/');
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (go.mName != parts[0] || !go.activeInHierarchy || (rooted && go.mTransform.mParent != null))
				{
					continue;
				}
				Transform t = go.mTransform;
				for (int i = 1; i < parts.Length && t != null; i++)
				{
					t = t.Find(parts[i]);
				}
				if (t != null && t.mGameObject.activeInHierarchy)
				{
					return t.mGameObject;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined gives null here; Unity throws a UnityException.
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (go.mTag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		// An object with the primitive's mesh, the default material and a collider: a box for the
		// cube, the mesh itself for the quad.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			Mesh mesh = Mesh.Primitive(type);
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			go.AddComponent<MeshRenderer>().sharedMaterial = Material.DefaultMaterial();
			if (type == PrimitiveType.Cube)
			{
				go.AddComponent<BoxCollider>();
			}
			else
			{
				// Sphere, capsule, cylinder and plane all get a MeshCollider here; Unity gives the
				// sphere a SphereCollider and the capsule and cylinder a CapsuleCollider.
				go.AddComponent<MeshCollider>().sharedMesh = mesh;
			}
			return go;
		}
	}
}
