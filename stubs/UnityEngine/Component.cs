// Stand-in for the Unity engine's Component: something attached to a GameObject. Its lookups go to
// its GameObject.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Hands every lookup and tag access to its GameObject; unlike Unity's Component, it has no
	/// SendMessage or BroadcastMessage.
	/// </summary>
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject
		{
			get { return mGameObject; }
		}

		public Transform transform
		{
			get { return mGameObject.mTransform; }
		}

		public string tag
		{
			get { return mGameObject.tag; }
			set { mGameObject.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return mGameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return mGameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return mGameObject.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return mGameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return mGameObject.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return mGameObject.GetComponents(type);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return mGameObject.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return mGameObject.GetComponentInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return mGameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return mGameObject.GetComponentInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			return mGameObject.GetComponentsInParent<T>(includeInactive);
		}
	}
}
