using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>Manages the spawning of placeable objects based on the file path of their prefab.</summary>
public class PlaceableObjectManager : MonoBehaviour
{
	[System.Serializable]
	public struct PrefabToFileName{
		public string FilePath;
		public GameObject Prefab;
	}

	public List<PrefabToFileName> prefabs;

    public GameObject currentlyPlaced;

	void Start ()
	{
		if(prefabs == null)
		{
			prefabs = new List<PrefabToFileName> ();
		}
	}

	/// <summary>Spawns a placeable object</summary>
	/// <returns>The placeable object.</returns>
	/// <param name="prefabFilepath">Prefab file path.</param>
	/// <param name="position">Position.</param>
	public GameObject SpawnPlaceableObject (string prefabFilepath, Vector3 position)
	{
		GameObject prefab;
		// Registered prefabs win; the first entry with a matching path is used.
		if(prefabs.Any(x => x.FilePath == prefabFilepath))
		{
			prefab = prefabs.Where(x => x.FilePath == prefabFilepath).ToArray()[0].Prefab;
		}
		else
		{
			// Unregistered paths fall back to Resources and are cached on success, so later calls
			// skip the load.
			prefab = Resources.Load<GameObject>(prefabFilepath);
			if(prefab != null)
			{
				prefabs.Add(new PrefabToFileName{ FilePath = prefabFilepath, Prefab = prefab});
			}
		}

		// Throws for paths that neither the list nor Resources can resolve.
		if (prefab == null) {
			throw new UnityException ("Unable to load Prefab for Placeable object");
		}

		GameObject placeable = (GameObject)Instantiate (prefab);
		placeable.name = "PlaceableObject";
		placeable.transform.parent = GlobalGameObjects.PropsParent.transform;

		PlaceableObject placeableObject = placeable.GetComponent<PlaceableObject> ();

		// Ensures every spawned instance has a PlaceableObject even if the prefab lacks one.
		if (placeableObject == null) {
			placeable.AddComponent<PlaceableObject> ();
		}

		// Snaps the spawn height to the terrain; the caller's y value is ignored.
		position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight (position);
		placeable.transform.position = position;
						
		return placeable;
	}

	/// <summary>Returns a placeable prefab registered for the given file path</summary>
	/// <returns>The prefab.</returns>
	/// <param name="prefabFilepath">Prefab file path.</param>
	public GameObject GetPrefab (string prefabFilepath)
	{
		if (prefabs != null) 
		{
			if(prefabs.Any(x => x.FilePath == prefabFilepath))
			{
				return prefabs.Where(x => x.FilePath == prefabFilepath).ToArray()[0].Prefab;
			}
			return null;
		}

		return null;
	}

}
