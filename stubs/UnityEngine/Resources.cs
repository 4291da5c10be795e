// Stand-in for the Unity engine's Resources: assets loaded by path from the Resources folder beside
// the build (the build copies src/Resources there). A path names a file without its extension,
// '/'-separated, in any letter case. What each kind of file loads as is written in AssetLoader. The
// same path gives the same object each time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string file in AssetLoader.Files(path))
			{
				Object asset = AssetLoader.Load(file, systemTypeInstance);
				if (systemTypeInstance.IsInstanceOfType(asset))
				{
					return asset;
				}
			}
			return AssetLoader.Placeholder(path, systemTypeInstance);
		}

		// Every asset of the type in the folder at path and the folders below it (or the asset at
		// path, if it names a file).
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			foreach (string file in AssetLoader.FilesBelow(path))
			{
				T asset = AssetLoader.Load(file, typeof(T)) as T;
				if (asset != null)
				{
					found.Add(asset);
				}
			}
			return found.ToArray();
		}

		// Loaded assets stay with their paths, so there is nothing to unload.
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.mDone = true;
			return operation;
		}
	}
}
