/*
 * Keeps the player's resource amounts and per-resource storage caps, both saved through the
 * savegame attributes. Other code spends and grants resources through UseResource and AddResource.
 * These methods clamp amounts to the caps, notify OnResourceChanged listeners and animate the
 * resource display. Caps rise step by step through ResourceHoldingTiers, and Gem is unlimited. The
 * static helpers turn missing resources into gem prices and open the popups for paying with gems.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using galrerel;

public class ResourceManager : MonoBehaviour, ISavegameSerializeable
{
	public delegate void ResourceChanged(Resource resourceType);
	public event ResourceChanged OnResourceChanged;

	/// <summary>
	/// This is in seconds. ShouldRequestUpgrade compares it against Time.time.
	/// </summary>
	public const float TIME_BETWEEN_AUTOMATED_INCREASE_REQUESTS = 60;

	/// <summary>
	/// Storage caps in ascending order. Limited resources start at the first entry, and a cap equal
	/// to the last entry counts as maxed.
	/// </summary>
	private int[] ResourceHoldingTiers = new[]{ 15, 20, 30, 40, 50, 60,  70,  80,  90,  100 };
	
	/// <summary>
	/// Resources bought per gem. Gem costs divide missing amounts by this value.
	/// </summary>
	public static float GEMS_TO_RESOURCES = 1f;
	public static float GEMS_TO_SKIP_COOLDOWN_PER_MINUTE = 5.0f;

	[SaveGameValue]
	public Dictionary<Resource, int> ResourceAmounts
	{
		// Built lazily with every Resource enum value at 0, so lookups for any enum value find a
		// key.
		get{
			if(_resourceAmounts == null)
			{
				_resourceAmounts = new Dictionary<Resource, int>();
				foreach(Resource r in Enum.GetValues(typeof(Resource))){
					_resourceAmounts.Add(r, 0);
				}	
			}

			return _resourceAmounts;
		}

		set{
			// Only the keys in the incoming dictionary are overwritten, and listeners are notified
			// once per key. Keys that are not supplied keep their current amounts.
			foreach(var pair in value){
				_resourceAmounts[pair.Key] = pair.Value;

				if(this.OnResourceChanged != null)
				{
					this.OnResourceChanged(pair.Key);
				}	
			}		
		}
	}
	
		[SaveGameValue]
	public Dictionary<Resource, int> ResourceMax
	{
		get{
			if(_resourceMax == null)
			{
				// Limited resources start at the lowest tier (15). Unlimited ones get
				// int.MaxValue, so they never reach their limit or a tier. This getter relies on
				// Awake having filled mUnlimitedresources before the first read.
				_resourceMax = new Dictionary<Resource, int>();
				foreach(Resource r in Enum.GetValues(typeof(Resource))){
					if(IsResourceUnlimited(r))
					{
						_resourceMax.Add(r, int.MaxValue);
					}
					else
					{
						_resourceMax.Add(r, ResourceHoldingTiers[0]);
					}

				}
				
			}

			return _resourceMax;
		}

		set{
			// Replaces the whole cap table with the loaded values.
			_resourceMax.Clear();
			foreach(var pair in value){
				_resourceMax.Add(pair.Key, pair.Value);					
			}
		}
	}
	/// <summary>
	/// Maps each resource to the currency it is priced in. Every entry here maps to Gem.
	/// </summary>
	private Dictionary<Resource, Resource> mRelation= new Dictionary<Resource, Resource>{
			{Resource.Gem, Resource.Gem},
			{Resource.HappyStars, Resource.Gem},
			{Resource.Petal, Resource.Gem},
			{Resource.Wood, Resource.Gem},
			{Resource.Wool, Resource.Gem},
	};

	private ResourceDisplay mResourceDisplay;
	private bool ignoreResources = false;

	protected Dictionary<Resource, float> mTimeOfLastIncreaseRequest;
	/// <summary>
	/// Counts per resource that are treated as already held when checking the limit. AddResource
	/// creates the entry, and AddTemporary and RemoveTemporary adjust it.
	/// </summary>
	private Dictionary<Resource, int> mTemporaryAmount = new Dictionary<Resource, int>();

	protected Dictionary<Resource, int> _resourceMax;
	protected Dictionary<Resource, int> _resourceAmounts;
	[HideInInspector][SerializeField]
	public Sprite[] resourceIcons;
	[HideInInspector][SerializeField]
	public Sprite[] resourceIconsShop;

	private List<Resource> mUnlimitedresources;

	private void Awake()
	{
		mUnlimitedresources = new List<Resource>();
		// Gem is the only unlimited resource.
		mUnlimitedresources.Add(Resource.Gem);


		mResourceDisplay = GlobalGameObjects.ResourceDisplay;
		mTimeOfLastIncreaseRequest = new Dictionary<Resource, float>();
		// Seeding each time at minus the interval lets ShouldRequestUpgrade pass as soon as
		// Time.time is above zero. For example, 0.5 - (-60) = 60.5 > 60. Only these four resources
		// have entries.
		mTimeOfLastIncreaseRequest.Add(Resource.HappyStars, -TIME_BETWEEN_AUTOMATED_INCREASE_REQUESTS);
		mTimeOfLastIncreaseRequest.Add(Resource.Wood, -TIME_BETWEEN_AUTOMATED_INCREASE_REQUESTS);
		mTimeOfLastIncreaseRequest.Add(Resource.Wool, -TIME_BETWEEN_AUTOMATED_INCREASE_REQUESTS);
		mTimeOfLastIncreaseRequest.Add(Resource.Petal, -TIME_BETWEEN_AUTOMATED_INCREASE_REQUESTS);


	}
	void Start()
	{
		// While this flag is set, the starting grants below are not reported to the statistics
		// manager.
		ignoreResources = true;

		AddResource(Resource.Gem, 82170000);
		AddResource(Resource.HappyStars, 5);
		AddResource(Resource.Wool, 5);
		AddResource(Resource.Wood, 5);
		AddResource(Resource.Petal, 5);
		
		ignoreResources = false;
	}
	
	public Sprite GetResourceIcon(Resource resourceType)
	{
		// Icons are indexed by the enum's integer value. A value past the end of the array yields
		// null.
		if(resourceIcons.Length > (int)resourceType)
		{
			return resourceIcons[(int)resourceType];
		}

		return null;
	}

	public Sprite GetShopResourceIcon(Resource resourceType)
	{
			if(resourceIconsShop.Length > (int)resourceType)
		{
			return resourceIconsShop[(int)resourceType];
		}

		return null;
	}
	
	public void SetResourceIcon(Resource resourceType, Sprite icon)
	{
		resourceIcons[(int)resourceType] = icon;
	}

	public bool HasResource(Resource resourceType, int amount)
	{
		if(!ResourceAmounts.ContainsKey(resourceType))
		{
			return false;
		}
		
		// Returns true for an amount of zero or less once the key exists.
		return ResourceAmounts[resourceType] >= amount;
	}

	public bool IsResourceStorageMaxed(Resource r)
	{
			if(
					ResourceMax.ContainsKey(r) &&
					ResourceMax[r] == ResourceHoldingTiers.Max()
				)
			{
				return true;
			}
			
			return false;
	}
	
	public bool UseResource(Resource resourceType, int amount)
	{
		if(HasResource(resourceType, amount))
		{
			// Subtraction happens only after HasResource succeeded, so the amount never goes below
			// zero.
			ResourceAmounts[resourceType] -= amount;
			
			if(this.OnResourceChanged != null)
			{
				this.OnResourceChanged(resourceType);
			}
			
			// The surprise animation plays only for a real spend while the resource is below its
			// limit.
			if(amount > 0 && !IsAtResourceLimit(resourceType))
			{
				mResourceDisplay.PlayResourceAnimation(resourceType, ResourceDisplay.ResourceAnimation.kSurprise);	
			}
			
			return true;
		}
		
		// On failure, the sad animation is skipped when the resource is at its limit.
		if(!IsAtResourceLimit(resourceType))
		{
			mResourceDisplay.PlayResourceAnimation(resourceType, ResourceDisplay.ResourceAnimation.kSad);
		}
		
		return false;
	}
	
	public void AddResource(Resource resourceType, int amount)
	{
		if(!ResourceAmounts.ContainsKey(resourceType))
		{
			// A key that was missing is stored as given, with no cap check and no statistics. The
			// prefilled ResourceAmounts normally makes this branch unused.
			ResourceAmounts.Add(resourceType, amount);
		}
		else
		{
			ResourceAmounts[resourceType] += amount;

			if(!ignoreResources)
				GlobalGameObjects.StatisticsManager.UpdateCollectedResources(resourceType, amount);
			
			if(ResourceMax.ContainsKey(resourceType) && ResourceMax[resourceType] <  ResourceAmounts[resourceType])
			{
				// This value is negative and cancels the overflow in the statistics. For example,
				// with cap 15 and amount 14, adding 5 gives 19; the amount is clamped to 15 and
				// the statistics get +5 then -4, a net gain of 1.
				int addedButRemovedRessources = (ResourceMax[resourceType] - ResourceAmounts[resourceType]);
				ResourceAmounts[resourceType] = ResourceMax[resourceType];

				if(!ignoreResources)
					GlobalGameObjects.StatisticsManager.UpdateCollectedResources(resourceType, addedButRemovedRessources );
				
				
			}
		}
		
		if(this.OnResourceChanged != null)
		{
			this.OnResourceChanged(resourceType);
		}

		// This guarantees the temporary entry exists before IsAtResourceLimit reads it.
		if(!mTemporaryAmount.ContainsKey(resourceType))
		{
			mTemporaryAmount.Add(resourceType, 0);
		}
		
		if(!IsAtResourceLimit(resourceType))
		{
			mResourceDisplay.PlayResourceAnimation(resourceType, ResourceDisplay.ResourceAnimation.kBigSmile);	
		}
	}

	public int GetPriceForStorageUpgrade(Resource resourceType)
	{
		if(IsResourceStorageMaxed(resourceType))
			return 0;

		// The price is four fifths of the current cap. For example, a cap of 15 costs 12 and a cap
		// of 20 costs 16; a maxed storage costs 0.
		int currentMax = Mathf.CeilToInt((ResourceMax[resourceType] * 4 / 5));
		// The gem conversion factor applies only to resources not priced directly in gems.
		if(GetRelatedResource(resourceType) != Resource.Gem)
		{
			currentMax *= Mathf.CeilToInt(GEMS_TO_RESOURCES);	
		}

		return currentMax;
	}


	public Resource GetRelatedResource(Resource resourceType)
	{
		return mRelation[resourceType];
	}

	public int GetPreviousStorageSize(Resource resourceType)
	{
		if(ResourceMax.ContainsKey(resourceType))
		{
			for( int i = 0; i < ResourceHoldingTiers.Length; i++)
			{
				// Returns the tier below the current cap. The result is 0 at the lowest tier or
				// when the cap is not one of the tiers.
				if(ResourceMax[resourceType] == ResourceHoldingTiers[i] && i-1 >= 0)
				{
					return ResourceHoldingTiers[i-1];
				}
			}
		}
		
		return 0;
	}
	
	public int GetNextStorageSize(Resource resourceType)
	{
		if(ResourceMax.ContainsKey(resourceType))
		{
			for( int i = 0; i < ResourceHoldingTiers.Length; i++)
			{
				// Returns the next tier, for example 30 to 40. At the top tier, or for a cap
				// outside the tiers such as Gem's, the current cap is returned.
				if(ResourceMax[resourceType] == ResourceHoldingTiers[i] && i+1 < ResourceHoldingTiers.Length)
				{
					return ResourceHoldingTiers[i+1];
				}
			}
		}
		
		return ResourceMax[resourceType];
	}

	public void RequestStorageIncrease(Resource resourceType, bool automated = true)
	{
		// Only automated requests restart the ShouldRequestUpgrade cooldown. Requests made by the
		// player leave it untouched.
		if(automated)
			mTimeOfLastIncreaseRequest[resourceType] = Time.time;

		PopupQueue.CreatePopup<PopupResourceShop>(new PopupQueue.PopupResourceShopParameters(){
            Resource = resourceType,
            AddBackgroundPlane = true,
            ShopVisibility = PopupQueue.Visibility.kHide,
            ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
        });
	
	}
	
	public void IncreaseLimit(Resource resourceType)
	{
		if(ResourceMax.ContainsKey(resourceType))
		{
			for(int i = 0; i < ResourceHoldingTiers.Length; i++)
			{
                // Raises the cap one tier and returns at once. Nothing changes at the top tier or
                // when the cap is not a tier value.
                if(ResourceMax[resourceType] == ResourceHoldingTiers[i] && i+1 < ResourceHoldingTiers.Length)
				{
					GoogleAnalyticsHandler.LogEvent("STORAGE_INCREASE", "increase storage" + resourceType.ToString() + " " + i + " to " + (i+1), 0);
					DarkTonic.MasterAudio.MasterAudio.PlaySound("ShopItemBuy");
					ResourceMax[resourceType] = ResourceHoldingTiers[i+1];
					GlobalGameObjects.ResourceDisplay.UpdateResourceDisplay();
					
					GlobalGameObjects.ResourceDisplay.PlayResourceAnimation(resourceType, ResourceDisplay.ResourceAnimation.kBigSmile);
					if(this.OnResourceChanged != null)
					{
						this.OnResourceChanged(resourceType);
					}
										
					TutorialSystem.GetInstance().FinishTutorial<TutorialIncreaseStorage>();
											
										return;
				}
			}
		}
	}

	public void AddTemporary(Resource resource, int amount = 1)
	{
		mTemporaryAmount[resource] += amount;
	}

	public void RemoveTemporary(Resource resource, int amount = 1)
	{
		// Decrements only while the count is positive.
		if(mTemporaryAmount[resource] > 0)
		mTemporaryAmount[resource] -= amount;
	}
	
	public bool IsAtResourceLimit(Resource res)
	{
		if(ResourceMax.ContainsKey(res) && ResourceAmounts.ContainsKey(res))
		{
			// Temporary amounts count as held. For example, with cap 20, amount 18 and 2
			// temporary, the resource is at its limit. A resource missing from either table counts
			// as at its limit.
			return ResourceMax[res] <= ResourceAmounts[res] + mTemporaryAmount[res];
		}
		
		return true;
	}

	public bool ShouldRequestUpgrade(Resource res)
	{
		// Asks again only after 60 seconds have passed since the last automated request, and only
		// while storage can still grow.
		return (Time.time - mTimeOfLastIncreaseRequest[res]) > TIME_BETWEEN_AUTOMATED_INCREASE_REQUESTS && !IsResourceStorageMaxed(res);
	}

	public bool IsResourceUnlimited (Resource resourceType) 
	{
		return mUnlimitedresources.Contains(resourceType);
	}

	/// <summary>
	/// Creates a pop up where you can buy materials with gem
	/// </summary>
	/// <param name="confirmCallback"></param>
	/// <param name="cancelCallback"></param>
	/// <param name="gemCosts"></param>
	/// <param name="missingResources"></param>
	public static void CreatePayWithGemsPopup(Action confirmCallback, Action cancelCallback, int gemCosts, ShopItem.CurrencyPrices[] missingResources)
	{
                // The confirm handler spends the gems and runs confirmCallback if the player can
                // pay. Otherwise it opens the gem shop, and a successful purchase there calls this
                // method again with the same arguments to show the offer anew.
                Action callbackConfirm = () => 
		{
			if (GlobalGameObjects.ResourceManager.HasResource(Resource.Gem, gemCosts))
			{
				GlobalGameObjects.ResourceManager.UseResource(Resource.Gem, gemCosts);
				
				if(confirmCallback != null)
				{
					confirmCallback();
				}
			}
			else
			{
				PopupQueue.CreatePopup<PopupGems>(new PopupQueue.PopupGemsParameters(){
                    CallbackSuccess = () => 
                    { CreatePayWithGemsPopup(confirmCallback, cancelCallback, gemCosts, missingResources); 
                    },
                    CallbackCancel = cancelCallback,
                    ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
		                            AddBackgroundPlane = true
                });
			}
		};
		
		string titleMissingResources = galrerel.Language.Get("T_POPUP_NOT_ENOUGH_RESOURCES_TITLE");
		string msgMissingResources = galrerel.Language.Get("T_POPUP_NOT_ENOUGH_RESOURCES_TEXT");

                // The popup shows the whole purchase as a single gem price.
                ShopItem.CurrencyPrices[] price = new[] { new ShopItem.CurrencyPrices(Resource.Gem, gemCosts) };
		
		PopupQueue.CreatePopup<PopupMissingResources>(new PopupQueue.PopupMissingResourcesParameters(){
                    Title = titleMissingResources,
                    Text = msgMissingResources,
                    MissingResources = missingResources,
                    Prices = price,
                    CallbackCancel = cancelCallback,
                    CallbackConfirm = callbackConfirm,
                    ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
                    AddBackgroundPlane = true
                });
	}

	/// <summary>
	/// Returns the amount of gem a list of missing resources would be worth
	/// </summary>
	/// <param name="price"></param>
	/// <returns></returns>
	public static int GetGemCostForMissingResources(List<ShopItem.CurrencyPrices> price)
	{
		ResourceManager s = GlobalGameObjects.ResourceManager;
		
		int sum = 0;
		
		for(int i = 0; i < price.Count; ++i)
		{
			// Each shortfall is the price minus the amount held, floored at 0. The shortfalls are
			// summed, divided by GEMS_TO_RESOURCES and rounded up. For example, needing 10 wood
			// with 7 held and 5 wool with 8 held costs 3 gems at a rate of 1.
			int missing = Mathf.Max(price[i].amount - s.ResourceAmounts[price[i].resource], 0);
			sum	+= missing;
		}
		
		return Mathf.CeilToInt(sum / ResourceManager.GEMS_TO_RESOURCES);
	}

	/// <summary>
	/// Returns the gem value for a single resource. 
	/// </summary>
	/// <param name="resource"></param>
	/// <param name="amount"></param>
	/// <returns></returns>
	public static int GetGemCostForMissingResource(Resource resource, int amount)
	{
		ResourceManager s = GlobalGameObjects.ResourceManager;
		
		int sum = 0;
		
		int missing = Mathf.Max(amount - s.ResourceAmounts[resource], 0);
		sum += missing;
		
		return Mathf.CeilToInt(sum / ResourceManager.GEMS_TO_RESOURCES);
	}

	public static int GetMissingResourcesAsGemCosts(List<ShopItem.CurrencyPrices> prices)
	{
		int missingResources = 0;
		
		for(int i = 0; i < prices.Count;i++)
		{
			ShopItem.CurrencyPrices res = prices[i];
			// Each resource is rounded up separately before summing, unlike
			// GetGemCostForMissingResources, which rounds the total once.
			int missingAmount = res.amount - GlobalGameObjects.ResourceManager.ResourceAmounts[res.resource];
			if(missingAmount > 0)
			{
				missingResources += GetGemCostForMissingResource(res.resource ,res.amount);
			}
		}
		
		return missingResources;
		
	}

	/// <summary>
	/// Returns a list of missing resources
	/// </summary>
	/// <param name="prices"></param>
	/// <returns></returns>
	public static ShopItem.CurrencyPrices[] GetMissingResources(List<ShopItem.CurrencyPrices> prices)
	{
		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
		
		List<ShopItem.CurrencyPrices> missingResources = new List<ShopItem.CurrencyPrices>();
		
		for(int i = 0; i < prices.Count;i++)
		{
			int missingAmount = prices[i].amount - resourceManager.ResourceAmounts[prices[i].resource];
			if(missingAmount > 0)
			{
				// Each entry holds only the shortfall, for example 3 when 10 are priced and 7 are
				// held. An empty array means everything is affordable.
				missingResources.Add(new ShopItem.CurrencyPrices(prices[i].resource, missingAmount));
			}
		}
		
		return missingResources.ToArray();
	}

	public void OnLoad()
	{
		// Refreshes the display after the saved amounts and caps have been loaded.
		mResourceDisplay.UpdateResourceDisplay();
	}

	public int GetHighestResourceTier()
	{
		return ResourceHoldingTiers[ResourceHoldingTiers.Length - 1];
	}

    public static GameObject[] SpawnResources(Resource r, int amount, Vector3 position, float autoCollectDelay = .1f)
    {
        // This is the excess over Config.MaxResourceInstancesAtOnce, and it is dropped. For
        // example, with a cap of 20, a request for 35 spawns 20 objects.
        int clampedAmount = Mathf.Max(0, amount - Config.MaxResourceInstancesAtOnce);
        amount -= clampedAmount;

        // Gem is the fallback type for any value the switch does not list.
        var type = ObjectPool.ObjectType.kDefaultResourceGem;

        int childIndex = 0;
        switch(r)
        {
        case Resource.HappyStars:
            type =  ObjectPool.ObjectType.kDefaultResourceStar;
            // Stars take pooled child variant 1; the others use 0.
            childIndex = 1;
            break;
        case Resource.Gem:
            type =  ObjectPool.ObjectType.kDefaultResourceGem;
            break;
        case Resource.Petal:
            type =  ObjectPool.ObjectType.kDefaultResourcePetal;
            break;
        case Resource.Wood:
            type =  ObjectPool.ObjectType.kDefaultResourceWood;
            break;
        case Resource.Wool:
            type =  ObjectPool.ObjectType.kDefaultResourceWool;
            break;
        }

        GameObject[] objects = new GameObject[amount];
        for (int i = 0; i < amount; i++)
        {
            GameObject obj = ObjectPool.GetInstance().GetObject(type, childIndex, position:position);
            objects[i] = obj;
            var resInpHandler = obj.GetComponent<ResourceInputHandler>();
            if(resInpHandler != null)
                resInpHandler.autoCollectTimer = autoCollectDelay;
        }

        return objects;
    }
}
