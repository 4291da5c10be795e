/*
 * Handles decay for trees. Lightning hits lower durability, items spawned by the resource spawner
 * are passed to OnObjectUse, and decay resets the item spawner. Rebuilding costs the seedling
 * item's price. If that item is a seedling, the tree is replaced by a growing object that ends as
 * this tree's variation. Otherwise the base rebuild runs and fruits are re-created.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TreeDecayHandler : DecayHandler
{
    public float durabilityLossPerLightning;
    public ItemEnum seedlingItem = ItemEnum.PlaceHolder;
    
    protected override void Init()
    {
        base.Init();

        // Both components must be present, since the GetComponent results are used here without
        // null checks.
        GetComponent<ResourceSpawner>().OnItemSpawned += new ItemSpawner.ItemSpawnedCallback(OnObjectUse);
        GetComponent<ThunderTarget>().lightningHitCallback += OnHitByLightning;
    }

    protected override void RequestRebuild(Vector3 screenPosition)
    {
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        var itemSpawner = GetComponent<ResourceSpawner>();
        if (itemSpawner != null)
            itemSpawner.OnItemSpawned -= new ItemSpawner.ItemSpawnedCallback(OnObjectUse);

        var target = GetComponent<ThunderTarget>();
        if (target != null)
            target.lightningHitCallback -= OnObjectUse;
    }

    protected override List<ShopItem.CurrencyPrices> GetObjectPrice()
    {
        // Keeps only price entries with a positive amount. Returns null when no seedling is set or
        // the shop has no such item.
        if (seedlingItem != ItemEnum.PlaceHolder)
        {
	        List<ShopItem.CurrencyPrices> prices = null;
	        var item = ShopItemHolder.GetInstance().GetItem(seedlingItem);
	        if (item != null)
	        {
		        prices = item.itemPrice.Where(x => x.amount > 0).ToList();
	        }
	        return prices;
        }
        return null;
        
    }

    protected override string GetPopupDescription()
    {
        return galrerel.Language.Get("T_POPUP_PLANT_MORE");
    }

    protected override void OnRebuild()
    {
        // Nothing happens when no seedling item is set.
        if (seedlingItem != ItemEnum.PlaceHolder)
        {
            SaveGameObjectPool saveGameObject = GetComponent<SaveGameObjectPool>();
            var item = ShopItemHolder.GetInstance().GetItem(seedlingItem) as ItemSeedling;
            if (item != null)
            {
	            // Random.Range with ints excludes the upper bound, so any variation from 0 to
	            // count-1 can be picked.
	            var obj = ObjectPool.GetInstance().GetObject(item.targetType, Random.Range(0, ObjectPool.GetInstance().GetVariationCount(item.targetType)), false, true, transform.position);
                // The sapling is told to grow into this tree's saved variation before the tree
                // itself returns to the pool.
                obj.GetComponent<GrowingObject>().SetFinalObjectIndex(saveGameObject.variation);
                ObjectPool.GetInstance().PoolObject(gameObject, saveGameObject.type, saveGameObject.variation);

	            item.UpdateChallenges(1,gameObject);
            }
            else
            {
	            base.OnRebuild();

		        var fruitTree = GetComponent<FruitTree>();
		        if (fruitTree != null)
		        {
			        fruitTree.InitFruits();
		        }
            }
        }
    }

    protected void OnHitByLightning()
    {
        ObjectLostDurability(durabilityLossPerLightning);
    }

    protected override void OnObjectDecayed()
    {
        ItemSpawner spawner = GetComponent<ItemSpawner>();
        if (spawner != null)
        {
            spawner.Reset();
        }
    }

    protected override void OnWillBeRemoved()
    {
    }
}
