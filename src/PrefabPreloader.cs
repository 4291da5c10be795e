/*
 * Caches prefabs loaded from Resources by path. The configured list is loaded at Start, or once
 * the save game manager reports it has finished loading when one exists. GetPrefab loads any
 * missing path on demand, so it also works before the preload; a path that fails to load is cached
 * as null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Preload prefabs with Resources.Load<GameObject>() at the start of the level
/// </summary>
public class PrefabPreloader : MonoBehaviour
{
	public string[] prefabPaths;
	
	private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();


    private void Start()
    {
        if (GlobalGameObjects.SaveGameManager != null)
        {
            GlobalGameObjects.SaveGameManager.OnFinishedLoading += LoadPrefabs;
        }
        else
        {
            LoadPrefabs();
        }
    }

    private void LoadPrefabs()
    {
        for (int i = 0; i < prefabPaths.Length; ++i)
        {
            if (!prefabs.ContainsKey(prefabPaths[i]))
            {
                prefabs.Add(prefabPaths[i], Resources.Load<GameObject>(prefabPaths[i]));
            }
        }
    }
	
	public GameObject GetPrefab(string path)
	{
		if (!prefabs.ContainsKey(path))
		{
			prefabs.Add(path, Resources.Load<GameObject>(path));
		}
		
		return prefabs[path];
	}
}
