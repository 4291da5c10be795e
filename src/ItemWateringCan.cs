/*
 * Buys a watering-can use: a pooled watering-can object is spawned at the target, and its
 * WateringCan component animates with amount and a radius from the target's footprint. As in the
 * seedling item, the action is wrapped so the caller's success callback runs after it and its
 * result reaches BuyItem.
 */
using UnityEngine;

public class ItemWateringCan : ItemPlaceable
{
	public GameObject itemFXPrefab;

	public int amount = 2;

	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		ActivateItem(target, null, null);
	}

	public override void ActivateItem(InputHandler target, System.Action successCallback, System.Action failCallback)
	{
		if (itemType == ShopItemType.kTypePlaceableItem)
		{
			Vector3 position = target.transform.position;
			ShopItemSuccess OnSuccess = new ShopItemSuccess(() =>
			{
				PlaceableObjectData component = target.GetComponent<PlaceableObjectData>();
				// The radius is the larger footprint side, or 1 when the target has no
				// PlaceableObjectData.
				float radius = component == null ? 1f : Mathf.Max(component.size.x, component.size.y);
				GameObject @object = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableWateringCan, 0, false, true, position);
				@object.GetComponent<WateringCan>().PlayAnimation(amount, position, radius);
				// Returns amount as the result, whatever the animation goes on to do.
				return amount;
			});

			BuyItem(new ShopItemSuccess(() =>
			{
				int result = OnSuccess.Invoke();
				if (successCallback != null)
				{
					successCallback();
				}
				return result;
			}), delegate ()
			{
				if (failCallback != null)
				{
					failCallback();
				}
			}, false, target.gameObject);
		}
	}
}
