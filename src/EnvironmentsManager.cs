/*
 * Owns the environments, kept in a dictionary keyed by type that is built on first use, and
 * switches between them through one coroutine at a time. SetEnvironment starts
 * EnvironmentChangeAnimation. A normal change saves, blocks input, flies the sheep off and fades
 * to white, then swaps the active data, the environment-specific components, the ground material
 * and the background, reloads pooled objects and fades back. A forced change, used by OnLoad,
 * skips the save, animation and pooling steps. While the coroutine runs, AllowSaveGame reports
 * false; states, current type, minutes and change count are persisted as save values.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EnvironmentsManager : MonoBehaviour, ISaveGameAuthorizer, ISavegameSerializeable
{
	private Environments mCurrentEnvironment;
	/// <summary>
	/// Reset at each non-forced change; MinutesInEnvironment adds the time elapsed since this
	/// moment to the stored minutes.
	/// </summary>
	private DateTime mEnvironmentStartTime = DateTime.Now;
	private int _minutesInEnvironment;
	private int mTimesEnvironmentWasChanged = 0;
	public Environments startEnvironment;
	public EnvironmentData[] environments;
	private Dictionary<Environments, EnvironmentData> mDict;
	public EnvironmentManagerCallback OnEnvironmentChanged;
	public EnvironmentManagerCallback OnEnvironmentUnlocked;
	/// <summary>
	/// Non-null while a change coroutine runs; SetEnvironment drops requests until the coroutine
	/// clears it at its end.
	/// </summary>
	private IEnumerator mEnvironmentChangeAction;
	private GameObject mBackground;
	private Material mGroundMaterial;
	/// <summary>
	/// Multicast delegates filled with each sheep's state callbacks: FadeInFinished runs once the
	/// screen has faded to white, FadeOutFinished after it fades back, and both are cleared
	/// afterwards.
	/// </summary>
	private AnimationDelegate FadeInFinished;
	private AnimationDelegate FadeOutFinished;
	
	[SaveGameValue]
	public Environments CurrentEnvironment
	{
		get { return mCurrentEnvironment; }
		set { mCurrentEnvironment = value; }
	}
	
	[SaveGameValue]
	public string EnvironmentStates
	{
		get			
		{
			// Writes one line per environment as type name, comma, state name, e.g.
			// "kFarm,kStateActive\n", in dictionary enumeration order.
			InitDictionary();
			string result = string.Empty;
			foreach(KeyValuePair<Environments,EnvironmentData> envKeyVal in mDict)
			{
				result += envKeyVal.Key + "," + envKeyVal.Value.GetState() + "\n"; 
			}
			return result;
		}
		set			
		{
			InitDictionary();
			// Empty lines are dropped; Enum.Parse throws on a name that does not parse, while a
			// valid type missing from the dictionary is skipped.
			string[] environments = value.Split(new string[]{"\n"},System.StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < environments.Length;++i)
			{
				string[] envInfo = environments[i].Split(new string[]{","},System.StringSplitOptions.RemoveEmptyEntries);
				Environments environment = (Environments)System.Enum.Parse(typeof(Environments),envInfo[0]);
				if(mDict.ContainsKey(environment))
				{
					EnvironmentData.State state = (EnvironmentData.State)System.Enum.Parse(typeof(EnvironmentData.State),envInfo[1]);
					mDict[environment].SetState(state);
				}
			}
		}
	}
	
	[SaveGameValue]
	public int MinutesInEnvironment
	{
		// Convert.ToInt32 rounds elapsed minutes to the nearest integer (ties to even): stored 10
		// with 2.6 minutes elapsed gives 13.
		get { return _minutesInEnvironment + Convert.ToInt32((DateTime.Now - mEnvironmentStartTime).TotalMinutes); }
		set { _minutesInEnvironment = value; }
	}

	[SaveGameValue]
	public int TimesEnvironmentWasChanged
	{
		get { return mTimesEnvironmentWasChanged; }
		set { mTimesEnvironmentWasChanged = value; }
	}
	
	private void InitDictionary()
	{
		// Built once from the inspector array; Dictionary.Add throws if two entries share an
		// environmentType.
		if(mDict == null)
		{
			mDict = new Dictionary<Environments, EnvironmentData>();
			for(int i = 0;i < environments.Length;++i)
			{
				mDict.Add(environments[i].environmentType,environments[i]);
			}
		}
	}
	
	public EnvironmentData GetEnvironmentData(Environments environment)
	{
		InitDictionary();
		// The indexer throws KeyNotFoundException for a type not present in the array.
		return mDict[environment];
	}
	
	public EnvironmentData GetCurrentEnvironmentData()
	{
		InitDictionary();
		return mDict[CurrentEnvironment];
	}
	
	private void Start()
	{
		SaveGameManager saveGameManager = GlobalGameObjects.SaveGameManager;
		if(saveGameManager != null)
		{
			saveGameManager.AddAuthorizer(this);
		}
	}
	
	private void OnDestroy()
	{
		SaveGameManager saveGameManager = GlobalGameObjects.SaveGameManager;
		if(saveGameManager != null)
		{
			saveGameManager.RemoveAuthorizer(this);
		}
	}
	
	public void SetEnvironment(Environments environment,bool forced = false)
	{
		if(mEnvironmentChangeAction == null)
		{
			// A forced call re-applies even the current environment; otherwise the same or an
			// undefined target is ignored.
			if(forced || (CurrentEnvironment != environment && environment != Environments.kUndefined))
			{
				InitDictionary();
				mEnvironmentChangeAction = EnvironmentChangeAnimation(environment,forced);
				StartCoroutine(mEnvironmentChangeAction);
			}
		}
	}
	
	private IEnumerator EnvironmentChangeAnimation (Environments environment, bool forced = false)
	{
		Environments previous = CurrentEnvironment;
		float fadeDuration = 1.5f;
		
		// Saving happens before allowSaveGame is cleared, so the save manager is not refused while
		// the old environment is still in place.
		if(!forced && GlobalGameObjects.SaveGameManager != null)
		{
			GlobalGameObjects.SaveGameManager.Save(SaveGameManager.SaveEventType.kEnvironmentChange,
			                                       true);
		}
		allowSaveGame = false;
		
		if(!forced)
		{
			//Change state
			GlobalGameObjects.StateHandler.SetState(StateHandler.State.EnvironmentChange);
			GlobalGameObjects.MessageSystem.Pause();
			GlobalGameObjects.ShopHud.MoveShopIntoScreen(false);
			
			//Analytics
			TimesEnvironmentWasChanged++;
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeChangeEnvironment>(1);
			// Logs the minutes spent in the environment being left, before the start time is reset
			// below.
			GoogleAnalyticsHandler.LogEvent("ENVIRONMENT",string.Empty + environment,MinutesInEnvironment);
			mEnvironmentStartTime = DateTime.Now;
			// Set before any animation runs; a forced change leaves it unchanged, so the steps
			// below act on the current environment.
			CurrentEnvironment = environment;
			
			//disable input
			GlobalGameObjects.InputMaster.BlockAllInputs(true);

			yield return StartCoroutine(Helper.WaitForRealSeconds(0.5f));

			//Sheep flying animation
			yield return StartCoroutine(AnimateSheepOnEnvironmentChange());
	
			//Fade out
			GlobalGameObjects.UICamera.GetComponent<CameraEffect>().FadeToColor(Color.white,fadeDuration,250,true,true);
			GlobalGameObjects.CameraController.ZoomFieldOfView(fadeDuration+0.2f,true);
			yield return StartCoroutine(Helper.WaitForRealSeconds(fadeDuration));
		}
		
		//Invoke animation callbacks
		if(FadeInFinished != null)
		{
			FadeInFinished();
		}

		//Deactive old background
		if(previous != Environments.kUndefined)
		{
			// Returns the previous data to available and destroys its background immediately
			// instead of at frame end.
			mDict[previous].Deactivate();
			if(mBackground != null)
			{
				DestroyImmediate(mBackground);
			}
		}

		//Activate background
		mDict[CurrentEnvironment].Activate();

		//Remove other stuff
		for(int i = 0; i < mDict[previous].environmentSpecificObjects.Count; ++i)
		{
			EnvironmentSpecificObject obj = GetComponent(mDict[previous].environmentSpecificObjects[i]) as EnvironmentSpecificObject;
			if(obj)
			{
				obj.OnChanged();
				Destroy(obj);
			}
		}
		if(!forced)
		{
			GlobalGameObjects.ShopHud.ResetItemSelection();
			// Pooling and reloading run between removing and adding components, and
			// OnEnvironmentChanged fires only once the pool has been reloaded.
			ObjectPool.GetInstance().PoolAllObjects<SaveGameObjectPoolSpecific>();
			yield return StartCoroutine(ObjectPool.GetInstance().RemovedUnusedObjects());
			yield return StartCoroutine(ObjectPool.GetInstance().ReloadObjectPool());
			
			//game specific channges
			if(OnEnvironmentChanged != null)
			{
				OnEnvironmentChanged();
			}
			if(GlobalGameObjects.SaveGameManager != null)
			{
				GlobalGameObjects.SaveGameManager.ReloadSpecificObjectsForEnvironment(previous,CurrentEnvironment);
			}
		}
		
		//Add new stuff
		for(int i = 0; i < mDict[CurrentEnvironment].environmentSpecificObjects.Count; ++i)
		{
			// Type.GetType resolves the stored string, AddComponent attaches that type here, and
			// Initialze receives the forced flag.
			Type type = Type.GetType(mDict[CurrentEnvironment].environmentSpecificObjects[i]);
			EnvironmentSpecificObject newObject = gameObject.AddComponent(type) as EnvironmentSpecificObject;
			newObject.Initialze(forced);
		}
		
		//update colorize objects
		ColorizableObject[] colorizableObjects = FindObjectsOfType<ColorizableObject>();
		for(int i = 0; i < colorizableObjects.Length; ++i)
		{
			colorizableObjects[i].UpdateColorTypes();
		}
		
		//change ground material
		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
		if(worldGenerator != null)
		{
			string materialPath = "Prefabs/Backgrounds/Materials/" + mDict[CurrentEnvironment].materialName;
			mGroundMaterial = Resources.Load(materialPath) as Material;
			worldGenerator.SetGroundMaterial(mGroundMaterial);
		}
		
		//clean up unused resources
		Resources.UnloadUnusedAssets();
		
		// If the prefab is missing, this only logs a warning and no new background is created.
		GameObject prefab = Resources.Load("Prefabs/Backgrounds/"+mDict[environment].resourceName,typeof(GameObject)) as GameObject;
		if(prefab != null)
		{
			mBackground = Instantiate(prefab,
		                          Vector3.zero,Quaternion.identity) as GameObject;
		}
		else
		{
			Debug.LogWarning("Couldn't load environment background at path: Prefabs/Backgrounds/"+mDict[environment].resourceName);
		}
		
		if(!forced)
		{
			yield return StartCoroutine(Helper.WaitForRealSeconds(0.4f));
			//Popup notification
			if(TimesEnvironmentWasChanged == 1)
			{
				PopupQueue.CreatePopup<PopupOKText>(
					new PopupQueue.PopupOKTextParameters()
				{
					Title = galrerel.Language.Get("T_ENVIRONMENT_CHANGED_TITLE"),
					Text = galrerel.Language.Get("T_ENVIRONMENT_CHANGED_TEXT"),
					ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
					ShopVisibility = PopupQueue.Visibility.kHide,
					XpBarVisibility = PopupQueue.Visibility.kHide,
					TextBoxHeight = 0.8f,
					size = new Vector2(2.5f,1),
					align = CCText.AlignmentMode.Center
				}
				);
			}

			//Show stuff
			GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game);
			GlobalGameObjects.UICamera.GetComponent<CameraEffect>().FadeToNormal(fadeDuration,250,true,true);
			GlobalGameObjects.CameraController.ZoomFieldOfView(fadeDuration+0.2f,false);
			GlobalGameObjects.MessageSystem.Unpause();
			GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
			yield return StartCoroutine(Helper.WaitForRealSeconds(0.5f));

			if(FadeOutFinished != null)
			{
				FadeOutFinished();
			}

			//Continue input
			GlobalGameObjects.InputMaster.BlockAllInputs(false);
		}

		// Cleared last so that a later SetEnvironment can start and saving is allowed again.
		FadeInFinished = null;
		FadeOutFinished = null;
		mEnvironmentChangeAction = null;
		allowSaveGame = true;
	}

	private IEnumerator AnimateSheepOnEnvironmentChange()
	{
		List<FlockSheep> sheep = GlobalGameObjects.FlockManager.mSheeps;
		// The spacing shrinks with flock size and is capped at 0.125 s: 4 sheep give min(0.2,
		// 0.125) = 0.125, 16 sheep give 0.05; an empty flock divides to infinity, Min caps it, and
		// the wait is zero.
		float defaultDelay = Mathf.Min(0.8f / sheep.Count, 0.125f);
		float delay = 0f;
		
		for (int i = 0; i < sheep.Count; ++i)
		{
			// Delays accumulate with small jitter, so sheep rise one after another, and the final
			// wait equals the last sheep's delay.
			delay += defaultDelay + UnityEngine.Random.Range(-0.05f, 0.05f);

			StateChangeEnvironment state = sheep[i].gameObject.AddComponent<StateChangeEnvironment>();
			state.timeUntilFalling = i * UnityEngine.Random.Range(0.25f, 0.5f);
			state.timeToMoveUp = delay;
			FadeInFinished += state.SetWaitingState;
			FadeOutFinished += state.SetFallingState;

			SheepStateMachine stateMachine = sheep[i].GetComponent<SheepStateMachine>();
			stateMachine.ForceState(state);
		}

		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));
	}
	
	private void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			GoogleAnalyticsHandler.LogEvent("ENVIRONMENT",string.Empty + CurrentEnvironment,MinutesInEnvironment);
		}
	}
	
	/// <summary>
	/// Each environment leaving the locked state is returned as an icon supplier and fires
	/// OnEnvironmentUnlocked once.
	/// </summary>
	public List<IIconSupplier> CheckUnlocks()
	{
		List<IIconSupplier> result = new List<IIconSupplier>();
		for(int i = 0; i < environments.Length;++i)
		{
			if(environments[i].CheckUnlock())
			{
				result.Add(environments[i]);
				if(OnEnvironmentUnlocked != null)
				{
					OnEnvironmentUnlocked();
				}
			}
		}
		return result;
	}
	
	public void OnLoad()
	{
		//test states
		for(int i = 0; i < environments.Length; ++i)
		{
			// Calls CheckUnlock directly rather than through CheckUnlocks, so no unlock callback
			// fires during loading.
			if(environments[i].GetState() == EnvironmentData.State.kStateLocked)
			{
				environments[i].CheckUnlock();
			}
		}
		// Forced, so the saved environment is applied without saving, animation or input blocking.
		SetEnvironment(CurrentEnvironment,true);
		Resources.UnloadUnusedAssets();
	}

	public delegate void EnvironmentManagerCallback();
	private delegate void AnimationDelegate();

	/// <summary>
	/// Read by the save manager through ISaveGameAuthorizer; false while an environment change is
	/// in progress.
	/// </summary>
	bool allowSaveGame = true;
	public bool AllowSaveGame()
	{
		return allowSaveGame;
	}
}
