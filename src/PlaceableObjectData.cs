using UnityEngine;

/// <summary>
/// How an object bought in the shop, or moved later, is placed in the pasture. Objects without it
/// are placed with the same defaults.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/PlaceableObjectData")]
public class PlaceableObjectData : MonoBehaviour
{
	/// <summary>
	/// Offset of the footprint from the object's position.
	/// </summary>
	public Vector3 offset = Vector3.zero;

	/// <summary>
	/// Half extents of the footprint on x and z.
	/// </summary>
	public Vector2 size = Vector2.one;

	/// <summary>
	/// Extra height of the placement buttons and the decay bar above the object.
	/// </summary>
	public float buttonOffset = 0f;

	public bool checkCollisions = true;
	public bool clampHeight = false;
	public bool clampInPastureBounds = true;
	public bool renderOnTop = false;

	/// <summary>
	/// Placed as soon as it is released, without accept and cancel buttons.
	/// </summary>
	public bool activateOnRelease = false;

	public bool startAtPasutreFront = true;

	/// <summary>
	/// The shop item that places this object: the one with the object's pool type and variation,
	/// else the one of its pool type (one item stands for every look of a tombstone).
	/// </summary>
	public ShopItem GetShopItem()
	{
		SaveGameObjectPool poolObject = GetComponent<SaveGameObjectPool>();
		if (poolObject == null)
		{
			return null;
		}

		ShopItem ofType = null;
		ShopItem[] items = ShopItemHolder.GetInstance().GetAllShopItems();
		for (int i = 0; i < items.Length; ++i)
		{
			if (items[i].poolType == poolObject.type && items[i].poolVariation == poolObject.variation)
			{
				return items[i];
			}
			if (items[i].poolType == poolObject.type && ofType == null)
			{
				ofType = items[i];
			}
		}

		return ofType;
	}
}
