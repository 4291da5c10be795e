/*
 * Holds the configuration and unlock progress of one environment and moves it through a small
 * state machine: locked, then buyable or available, then active and back to available. CheckUnlock
 * looks up the level requirement once and unlocks when there is none or it is fulfilled. Buy makes
 * a buyable environment available, then asks the shop item holder for further unlocks and shows
 * their icons. Display names come from a shared map of localization keys that is built on first
 * use.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using galrerel;

[Serializable]
public class EnvironmentData : IIconSupplier
{ 
	/// <summary>
	/// Unlock, Buy, Activate and Deactivate each act only from one specific state, so calls in any
	/// other state change nothing; only SetState can jump to an arbitrary state.
	/// </summary>
	public enum State
	{
		kStateLocked,
		kStateBuyable,
		kStateAvailable,
		kStateActive
	};
	public Environments environmentType;
	/// <summary>
	/// Excluded from Unity serialization, so every instance starts locked until SetState restores a
	/// saved state.
	/// </summary>
	[NonSerialized]
	private State mState = State.kStateLocked;
	
	
	[SerializeField]
	private string mEnumIdentifier= string.Empty;
	private string mName = string.Empty;
	public Sprite icon;
	public Sprite iconSmall;
	
	public string materialName = string.Empty;
	public Color grassColor = Color.white;
	public Color stoneColor = Color.white;
	public Color menuGroundColor = Color.white;
	public string resourceName = string.Empty;
	
	public List<string> environmentSpecificObjects = new List<string>();
	
	public int priceToBuy = 0;
	
	public Color iconBackgroundColor = Color.white;
	
	public EnvironmentData(string enumIdentifier)
	{
		mEnumIdentifier = enumIdentifier;
	}

	private static Dictionary<Environments, string> sNameMap = null;
	
	public string GetEnumIdentifier()
	{
		return mEnumIdentifier; 
	}
	
	public State GetState()
	{
		return mState;
	}

	public void SetState(State state)
	{
		mState = state;
	}
	
	private LevelRequirement levelRequirement;
	private bool mIsLevelRequirementInitialized = false;
	
	public bool CheckUnlock()
	{
		InitializeLevelRequirements();
		
		if(levelRequirement == null || levelRequirement.IsFulfilled())
		{
			return Unlock();
		}
		return false;
	}
	
	/// <summary>
	/// Returns true only for a move out of kStateLocked: priceToBuy 50 gives kStateBuyable, 0 gives
	/// kStateAvailable, and a second call returns false.
	/// </summary>
	public bool Unlock()
	{
		if(mState == State.kStateLocked)
		{
			if(priceToBuy > 0)
			{
				mState = State.kStateBuyable;
			}
			else
			{
				mState = State.kStateAvailable;
			}
			return true;
		}
		return false;
	}

	public void Buy()
	{
		if(mState == State.kStateBuyable)
		{
			mState = State.kStateAvailable;
			GoogleAnalyticsHandler.LogEvent("ENVIRONMENT_PURCHASED",mName,priceToBuy);
			List<IIconSupplier> unlockedItems = new List<IIconSupplier>();
			unlockedItems.AddRange(GlobalGameObjects.ShopItemHolder.CheckUnlocks());
			if(unlockedItems.Count > 0)
			{
				List<GameObject> icons = new List<GameObject>();
				for(int i = 0; i < unlockedItems.Count;++i)
				{
					icons.Add(unlockedItems[i].SupplyIcon());
				}
				MessageSystem.ShowMessage<ItemUnlockMessage>(icons);
			}
		}
	}

	public void Activate()
	{
		if(mState == State.kStateAvailable)
		{
			mState = State.kStateActive;
		}
	}
	
	public void Deactivate()
	{
		if(mState == State.kStateActive)
		{
			mState = State.kStateAvailable;
		}
	}
	
	/// <summary>
	/// The flag is set even when the lookup returns null, so the lookup is never repeated and
	/// CheckUnlock then unlocks unconditionally.
	/// </summary>
	public void InitializeLevelRequirements()
	{
		if(!mIsLevelRequirementInitialized)
		{
			mIsLevelRequirementInitialized = true;
			levelRequirement = LevelRequirement.GetLevelRequirement(environmentType);
		}
	}
	
	/// <summary>
	/// Reads the cached requirement without loading it, so this returns empty until
	/// InitializeLevelRequirements has run.
	/// </summary>
	public string GetUnlockText()
	{
		if(levelRequirement != null)
		{
			return levelRequirement.GetEnvironmentUnlockMessage();
		}
		return string.Empty;
	}
	
	public GameObject SupplyIcon()
	{
		int uiLayer = LayerMask.NameToLayer("UI");
		GameObject icon = new GameObject("icon");
		icon.AddComponent<SpriteRenderer>().sprite = iconSmall;
		icon.layer = uiLayer;
		return icon;
	}
	
	public static string GetName(Environments environment)
	{
		string result = string.Empty;
		if(sNameMap == null)
		{
			sNameMap = new Dictionary<Environments, string>();
			sNameMap.Add(Environments.kFarm,"T_SCENARIO_FARM");
			sNameMap.Add(Environments.kPirate,"T_SCENARIO_PIRATE");
			sNameMap.Add(Environments.kWildWest,"T_SCENARIO_COWBOY");
		}
		sNameMap.TryGetValue(environment,out result);
		return galrerel.Language.Get(result);
	}

	public string GetName()
	{
		if (string.IsNullOrEmpty(mName))
		{
			mName = GetName(environmentType);
		}
		return mName;
	}
}
