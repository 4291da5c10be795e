/*
 * Spends a placeable item to plant amount objects of targetType around the target. The planting
 * lambda is built first and then wrapped, so the caller's success callback runs after it and the
 * planted count is returned to BuyItem. A single seedling goes at the exact target spot. More
 * seedlings are scattered by up to 25 random tries within a radius taken from the target's
 * footprint, and any spot that overlaps the three listed layers is skipped.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ItemSeedling : ItemPlaceable
{
	public ObjectPool.ObjectType targetType;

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
				int plantedAmount = 0;
				// When targetType is kNone nothing is planted, no challenge progress is reported,
				// and 0 is returned.
				if (targetType != ObjectPool.ObjectType.kNone)
				{
					PlaceableObjectData component = target.GetComponent<PlaceableObjectData>();
					// The radius is the larger footprint side, or 1 without PlaceableObjectData;
					// for a size of 2 by 3 it is 3.
					float radius = component == null ? 1f : Mathf.Max(component.size.x, component.size.y);
					WorldGenerator generator = GlobalGameObjects.WorldGenerator;
					if (amount == 1)
					{
						position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
						ObjectPool.GetInstance().GetObject(targetType, UnityEngine.Random.Range(
							0, ObjectPool.GetInstance().GetVariationCount(targetType)), false, true, position);
						// In the single-spot branch the count is set to 1 without checking what
						// the pool returned.
						plantedAmount = 1;
					}
					else
					{
						int maxAttempts = 0;
						int mask = LayerMask.GetMask(new string[]
						{
							"CollideWithSheep",
							"Items",
							"CollisionObject3D"
						});
						// The cap of 25 counts failed tries as well, so in a crowded area fewer
						// than amount may be planted, and the loop always ends.
						while (plantedAmount < amount && maxAttempts < 25)
						{
							// A random x-z direction is normalized and scaled by radius times a
							// random factor, so each spot lies within radius of the centre before
							// it is clamped to the world bounds.
							Vector3 vector = new Vector3(UnityEngine.Random.value - 0.5f, 0f, UnityEngine.Random.value - 0.5f);
							vector.Normalize();
							Vector3 plantPosition = position + vector * radius * UnityEngine.Random.value;
							plantPosition = GlobalGameObjects.WorldConstraints.ClampToBounds(plantPosition);
							plantPosition.y = generator.GetGroundHeight(plantPosition);
							if (!Physics.CheckSphere(plantPosition, 0.5f, mask))
							{
								GameObject gameObject = ObjectPool.GetInstance().GetObject(targetType,
									UnityEngine.Random.Range(0, ObjectPool.GetInstance().GetVariationCount(targetType)), false, true, plantPosition);
								if (gameObject != null)
								{
									plantedAmount++;
									if (targetType == ObjectPool.ObjectType.kConsumableFlowerSeedling)
									{
										TutorialSystem.GetInstance().FinishTutorial<TutorialPlantFlowers>(
											0, false, gameObject.transform.position + Checkmark.OFFSET_PLANT);
									}
								}
							}
							maxAttempts++;
						}
					}
				}
				// Challenge progress adds 1 per use, however many objects were planted.
				if (plantedAmount > 0)
				{
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePlantRandom>(1, true,
						ItemEnum.PlaceHolder, target.transform.position + Checkmark.OFFSET_PLANT);
				}
				return plantedAmount;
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
