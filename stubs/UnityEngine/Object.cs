// Stand-in for the Unity engine's Object: the base of every engine object and asset. A destroyed
// Object compares equal to null; Destroy takes effect at the end of the frame; Instantiate clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int sNextInstanceId = 1;

		internal string mName = string.Empty;
		internal bool mDestroyed;
		readonly int mInstanceId = sNextInstanceId++;

		public string name
		{
			get
			{
				Component component = this as Component;
				return component != null && component.mGameObject != null ? component.mGameObject.mName : mName;
			}
			set
			{
				Component component = this as Component;
				if (component != null && component.mGameObject != null)
				{
					component.mGameObject.mName = value;
				}
				else
				{
					mName = value;
				}
			}
		}

		public int GetInstanceID()
		{
			return mInstanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return (other == null || other is Object) && this == other as Object;
		}

		public override int GetHashCode()
		{
			return mInstanceId;
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.mDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		// Takes effect at the end of the frame (or after t seconds of game time).
		public static void Destroy(Object obj, float t = 0f)
		{
			if (!IsNull(obj))
			{
				EngineLoop.ScheduleDestroy(obj, t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
			{
				EngineLoop.DestroyNow(obj);
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (go.activeInHierarchy)
				{
					Component component = go.GetComponent(type);
					if (component != null)
					{
						return component;
					}
				}
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in FindObjectsOfType(typeof(T)))
			{
				found.Add((T)o);
			}
			return found.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (type == typeof(GameObject) && go.activeInHierarchy)
				{
					found.Add(go);
				}
				else if (go.activeInHierarchy)
				{
					foreach (Component component in go.mComponents)
					{
						if (type.IsInstanceOfType(component))
						{
							found.Add(component);
						}
					}
				}
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		// Clones a GameObject tree (or the tree of a component's GameObject) into the scene: fields are
		// copied and references to objects of the source tree point at the clone's own objects. The
		// clone gets Awake/OnEnable once it is whole, as a loaded object does.
		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null)
			{
				source = sourceComponent.gameObject;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			if (source == null)
			{
				Object copy = (Object)NewInstance(original.GetType());
				CopyFields(original, copy, map);
				copy.mName = original.mName + "(Clone)";
				return copy;
			}
			List<Component[]> pairs = new List<Component[]>();
			GameObject clone = CloneObject(source, null, map, pairs);
			clone.mName = source.mName + "(Clone)";
			if (place)
			{
				clone.transform.mLocalPosition = position;
				clone.transform.mLocalRotation = rotation;
			}
			foreach (Component[] pair in pairs)
			{
				CopyFields(pair[0], pair[1], map);
			}
			EngineLoop.ActivateTree(clone);
			return sourceComponent != null ? (Object)map[sourceComponent] : clone;
		}

		static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map, List<Component[]> pairs)
		{
			GameObject clone = new GameObject(source.mName, false);
			clone.mActiveSelf = source.mActiveSelf;
			clone.mTag = source.mTag;
			clone.mLayer = source.mLayer;
			Transform t = clone.transform;
			t.mLocalPosition = source.transform.mLocalPosition;
			t.mLocalRotation = source.transform.mLocalRotation;
			t.mLocalScale = source.transform.mLocalScale;
			if (parent != null)
			{
				t.mParent = parent;
				parent.mChildren.Add(t);
			}
			map[source] = clone;
			map[source.transform] = t;
			foreach (Component component in source.mComponents)
			{
				if (component is Transform)
				{
					continue;
				}
				Component copy = (Component)NewInstance(component.GetType());
				copy.mGameObject = clone;
				clone.mComponents.Add(copy);
				map[component] = copy;
				pairs.Add(new Component[] { component, copy });
			}
			foreach (Transform child in source.transform.mChildren)
			{
				CloneObject(child.gameObject, t, map, pairs);
			}
			return clone;
		}

		// A new instance through its parameterless constructor (so its field initialisers run), or a
		// blank one where it has none.
		internal static object NewInstance(Type type)
		{
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		// The engine's own bookkeeping fields (declared on Object, Component, Behaviour, MonoBehaviour)
		// are not copied, except the enabled flag.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type type = from.GetType(); type != typeof(Object) && type != typeof(Component) && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				if (type == typeof(Behaviour))
				{
					((Behaviour)to).mEnabled = ((Behaviour)from).mEnabled;
					continue;
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value;
					if (CopyValue(field.GetValue(from), map, 0, out value))
					{
						field.SetValue(to, value);
					}
				}
			}
		}

		// Copies a value the way the engine's serializer would: plain values as they are, references to
		// objects of the cloned tree remapped, arrays and lists as new ones, [Serializable] classes as
		// new instances. Anything else (dictionaries, delegates...) is not serialised: the clone keeps
		// what its own constructor gave it (false is returned).
		static bool CopyValue(object value, Dictionary<object, object> map, int depth, out object copy)
		{
			copy = value;
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return true;
			}
			if (value is Object)
			{
				object mapped;
				if (map.TryGetValue(value, out mapped))
				{
					copy = mapped;
				}
				return true;
			}
			if (depth > 7)
			{
				return false;
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array source = (Array)value;
				if (source.Rank != 1)
				{
					copy = source.Clone();
					return true;
				}
				Array array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object element;
					CopyValue(source.GetValue(i), map, depth + 1, out element);
					array.SetValue(element, i);
				}
				copy = array;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object element;
					CopyValue(item, map, depth + 1, out element);
					list.Add(element);
				}
				copy = list;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !(value is IEnumerable))
			{
				object instance = NewInstance(type);
				for (Type t = type; t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object fieldValue;
						if (CopyValue(field.GetValue(value), map, depth + 1, out fieldValue))
						{
							field.SetValue(instance, fieldValue);
						}
					}
				}
				copy = instance;
				return true;
			}
			return false;
		}
	}
}
