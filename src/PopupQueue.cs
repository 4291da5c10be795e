/*
 * Runs game popups one at a time through one static queue. CreatePopup<T> stamps a request with
 * its popup type and provider, adds it to the queue and calls CheckCurrentPopupQueue. That method
 * opens the head entry only when no popup is open, or when the head has a strictly higher priority
 * than the open popup. It then applies the entry's visibility settings to the shop, XP bar,
 * resource and flock size displays, and builds the popup through the type's public static Create
 * method. When the queue is empty it clears the open entry and restores pausing and the HUD, so
 * calling it after a close either opens the next entry or ends the chain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;


public static class PopupQueue
{
	/// <summary>
	/// Created lazily by CreatePopup or CheckCurrentPopupQueue. Entries are always taken from index
	/// 0, so PopupPriority never reorders the list.
	/// </summary>
	private static List<PopupParameters> mPopupQueue = null;
	/// <summary>
	/// Entry that was open when the current one replaced it; null means the current popup started a
	/// chain from an empty screen.
	/// </summary>
	private static PopupParameters mLastPopupParameters;
	/// <summary>
	/// Whether the resource display was visible when the chain started; read and cleared once the
	/// queue drains.
	/// </summary>
	private static bool mReenableResourceDisplay;
	/// <summary>
	/// Instance returned by the last Create call; stays null if the type has no such method or it
	/// returned null.
	/// </summary>
	private static Popup mCurrentPopup;
	/// <summary>
	/// Set whenever an entry is opened, even if its Create failed, and reset to null only when the
	/// queue drains.
	/// </summary>
	public static PopupParameters currentlyOpenPopupParameters { get; private set; }
	
	/// <summary>
	/// Base for all request types. PopupType and Provider are overwritten by CreatePopup, so
	/// callers do not set them.
	/// </summary>
	public abstract class PopupParameters
	{
		public Visibility ShopVisibility = Visibility.kKeepState;
		public Visibility ResourceDisplayVisibility = Visibility.kKeepState;
		public bool ShouldPause = true;
		public Visibility XpBarVisibility = Visibility.kHide;
		public Visibility FlockSizeVisibility = Visibility.kHide;
		
		public PopupProvider Provider;
		public Action Callback;
		public Type PopupType;
		public bool AddBackgroundPlane;
		/// <summary>
		/// Follows PopupPriorities and defaults to 0; only a strictly higher value at the queue
		/// head closes the open popup.
		/// </summary>
		public int PopupPriority;
		
		protected PopupParameters()
		{
		}
	}

	public class PopupYesNoTextParameters : PopupYesNoParameters
	{
		public string Text = string.Empty;
	}

	public class PopupVideoBalloonParameters : PopupYesNoTextParameters
	{
		public Sprite Spinner;
	}

	public class PopupOKParameters : PopupParameters
	{
		public Action CallbackConfirm;
		public string Title = string.Empty;
	}

	public class PopupOKTextParameters : PopupOKParameters
	{
		public CCText.HorizontalAnchorMode anchorHorizontal;
		public string Text = string.Empty;
		public float TextBoxHeight = 0.3F;
		public Vector2 size = Popup.DEFAULT_SIZE;
		public CCText.AlignmentMode align = CCText.AlignmentMode.Justify;
	}

	public class PopupYesNoParameters : PopupOKParameters
	{
		public Action CallbackCancel;
	}

	public class PopupYesNoPriceParameters : PopupYesNoParameters
	{
		public ShopItem.CurrencyPrices[] Prices;
	}

	public class PopupYesNoPriceTextParameters : PopupYesNoPriceParameters
	{
		public string Text = string.Empty;
	}

	public class PopupMissingResourcesParameters : PopupYesNoPriceTextParameters
	{
		public ShopItem.CurrencyPrices[] MissingResources;
	}
    
	public class PopupStorageIncreaseParameters : PopupParameters
	{
		public ResourceInputHandler resourceInputHandler;
		public Resource resourceType = Resource.Gem;
	}
    
	public class PopupIncreasePastureParameters : PopupYesNoPriceParameters
	{
		public int FlockSizeIncrease;
	}
    
	public class PopupPastureTooSmallParameters : PopupIncreasePastureParameters
	{
		public Transform FollowedTransform;
	}

	public class PopupResourceShopParameters : PopupParameters
	{
		public Resource Resource = global::Resource.Gem;
		/// <summary>
		/// Passed through PopupResourceShop to its ResourceShopInputHandler; may stay null.
		/// </summary>
		public Dictionary<int, Vector2> cursorScreenPositions;
		public int cursorPosX = -1;
		public int cursorPosY = -1;
	}

	public class PopupGemsParameters : PopupParameters
	{
		public Action CallbackCancel;
		public Action CallbackSuccess;
	}
    
	public class PopupSpeechbubbleParameters : PopupParameters
	{
		public GameObject Target;
		public string Description = string.Empty;
		public Action CallbackCancel;
		public Action CallbackConfirm;
		public bool faceLeft = true;
	}
    
	public class PopupTutorialBoardParameters : PopupParameters
	{
		public string Description = string.Empty;
		public string AnimationName = string.Empty;
		public Action CallbackConfirm;
	}
    
	public class PopupHelpBoardParameters : PopupParameters
	{
		public bool isMainMenu = false;
		public Action CallbackConfirm;
	}

	public class PopupGemChallengeParametersCommon : PopupParameters
	{
		public Sprite TargetIcon;
		public Sprite OverlayIcon;
		public string Headline = "T_CHALLENGE_HEADLINE_NEW";
		public string Description = string.Empty;
		public int TargetAmount;
		public Color OverlayColor = Color.white;
		public int SolvedResourceAmount;
		public int SolvedExpAmount;
		public Action CallbackConfirm;
		public Resource ResourceType;
	}

	public class PopupGemChallengeParameters : PopupGemChallengeParametersCommon
	{
		public int secondsLeft;
	}

	public class PopupChallengeParameters : PopupGemChallengeParametersCommon
	{
		public Action CallbackRemove;
	}

	public class PopupEnvironmentSelectionParameters : PopupParameters
	{
		public Sprite CategoryIcon;
		public Sprite BackButton;
		public Sprite ButtonBackground;
	}
    
	public class PopupSettingsParameters : PopupParameters
	{
		public GameObject Target;
		public bool isMainmenu = false;
		public string Headline = string.Empty;
		public bool faceLeft = true;
		public Action CallbackClose;
	}
    
	public class PopupNotificationsParameters : PopupParameters
	{
		public GameObject Target;
		public string Headline = string.Empty;
		public bool faceLeft = true;
		public Action CallbackClose;
	}

	public class PopupStatisticsParameters : PopupParameters
	{
		public GameObject Target;
		public string Headline = string.Empty;
		public bool faceLeft = true;
		public Action CallbackClose;
	}

	public class PopupInfoParameters : PopupParameters
	{
		public GameObject Target;
		public string Headline = string.Empty;
		public string Text = string.Empty;
		public bool faceLeft = true;
		public Action CallbackClose;
	}

	public class PopupDailyRewardParameters : PopupParameters
	{
		public int maxDays = 0;
		public int consecutiveDay = 0;
		public int gemAmount = 0;
		public bool doubledReward = false;
	}

	public class PopupScreenshotParameters : PopupParameters
	{
		public Texture2D screenShot = null;
	}

	public class PopupGoogleAnalyticsParameters : PopupYesNoTextParameters
	{
	}

	public class PoupupPressToContinueParameters : PopupParameters
	{
		public bool pauseSoundAndMusic = true;
	}
	
	/// <summary>
	/// kDefault equals the field default of 0, so a kHigh entry (1) preempts a default popup, while
	/// kLow (-1) never preempts one.
	/// </summary>
	public enum PopupPriorities
	{
		kLow = -1,
		kDefault = 0,
		kHigh = 1
	}
	
	/// <summary>
	/// Each display reads these differently in CheckCurrentPopupQueue: kOpen opens the shop or
	/// shows all resources but hides the XP bar. kKeepState leaves the XP bar, resources and flock
	/// size alone, yet sends the shop to MoveShopIntoScreen(false).
	/// </summary>
	public enum Visibility
	{
		kShow,
		kOpen,
		kHide,
		kKeepState
	}

	/// <summary>
	/// Matches on the runtime class of the parameter objects, not on PopupType, so two requests
	/// sharing a parameters class count as duplicates. Scans the whole list, logging each match,
	/// and returns false when the queue was never created.
	/// </summary>
	public static bool PopupAlreadyInQueue(PopupParameters param)
	{
	    bool alreadyInQueue = false;
	    if (mPopupQueue == null)
	    {
	        return false;
	    }
		for (int i = 0; i < mPopupQueue.Count; i++)
		{
		    if (mPopupQueue[i].GetType() == param.GetType())
		    {
		        Debug.Log(mPopupQueue[i].GetType() + " | " + param.GetType());
		        alreadyInQueue = true;
		    }
		}
	    return alreadyInQueue;
	}
	
	public static void CreatePopup<T>(PopupParameters parameters) where T : Popup
	{
		if (mPopupQueue == null)
		{
			mPopupQueue = new List<PopupParameters>();
		}
		// True means the open resource shop already shows this resource, so the request is dropped
		// without queueing.
		if (HandleResourceShopPopups(parameters))
		{
			return;
		}

		parameters.PopupType = typeof(T);
		parameters.Provider = GlobalGameObjects.PopupProvider;
		mPopupQueue.Add(parameters);
		// Opens the new entry at once only if nothing is open or it outranks the open popup;
		// otherwise it waits for a later call.
		CheckCurrentPopupQueue();
	}

	/// <summary>
	/// Acts only on resource shop requests. Returns true only when an open shop already shows the
	/// same resource. Otherwise, queued shop entries are removed as the loop meets them. With an
	/// empty queue, an open shop for another resource is closed through its back button, so a gem
	/// shop gives way to a wool request. Returns false so the caller queues the request.
	/// </summary>
	private static bool HandleResourceShopPopups(PopupParameters param)
	{
		var resParam = param as PopupResourceShopParameters;
		if (resParam != null)
		{
			var presentParam = currentlyOpenPopupParameters as PopupResourceShopParameters;
			if (presentParam != null && presentParam.Resource == resParam.Resource)
			{
				return true;
			}
			if (mPopupQueue.Count > 0)
			{
				for (int i = 0; i < mPopupQueue.Count; i++)
				{
					if (mPopupQueue[i].PopupType == typeof(PopupResourceShop))
					{
						mPopupQueue.RemoveAt(i);
					}
				}
			}
			else if (presentParam != null && GlobalGameObjects.PopupManager.IsPopupOpen())
			{
				// Relies on a PopupResourceShop being in the scene whenever presentParam is set
				// and a popup is open.
				GameObject.FindObjectOfType<PopupResourceShop>().OnBackButtonPressed(); 
			}
		}
		return false;
	}
	
	public static bool PopupCurrentlyActive<T>() where T : Popup
	{
		if (currentlyOpenPopupParameters == null)
		{
			return false;
		}
		// Exact type comparison; a subclass of T does not count.
		return currentlyOpenPopupParameters.PopupType == typeof(T);
	}
	
	public static void CheckCurrentPopupQueue()
	{
		if (mPopupQueue == null)
		{
			mPopupQueue = new List<PopupParameters>();
		}
		// With a popup open, stop unless the head outranks it. In that case the open popup has
		// just been asked to close, and the head opens next without waiting.
		if (GlobalGameObjects.PopupManager.IsPopupOpen() && !ClosePopupWithLowerPriority())
		{
			return;
		}
		// Drained queue ends the chain: messages unpause and the HUD is restored.
		if (mPopupQueue.Count < 1)
		{
			currentlyOpenPopupParameters = null;
			GlobalGameObjects.MessageSystem.Unpause();
			GlobalGameObjects.FlockSizeDisplay.EnableFlocksizeDisplay();
			if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
			{
				// Restores the state recorded when the chain began: all resources if the display
				// was visible then, otherwise ShowFullResources.
				if (mReenableResourceDisplay)
				{
					GlobalGameObjects.ResourceDisplay.ShowAllResources(false);
					mReenableResourceDisplay = false;
				}
				else
				{
					GlobalGameObjects.ResourceDisplay.ShowFullResources();
				}
			}

			GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
		}
		else
		{
			// The oldest entry opens regardless of its priority.
			PopupParameters popupParameters = mPopupQueue[0];
			mPopupQueue.Remove(popupParameters);
			mCurrentPopup = null;
			// Keeps the outgoing entry so its flock size hiding can be undone and
			// GetLastPopupParameters can report it.
			mLastPopupParameters = currentlyOpenPopupParameters;
			ShopHud shopHud = GlobalGameObjects.ShopHud;
			ResourceDisplay resourceDisplay = GlobalGameObjects.ResourceDisplay;
			// Only the first popup of a chain records the resource display and pauses messages;
			// later popups inherit that state.
			if (mLastPopupParameters == null)
			{
				mReenableResourceDisplay = resourceDisplay.IsVisible();
				GlobalGameObjects.MessageSystem.Pause();
			}
			// kOpen opens the shop only while it is hidden. kOpen on a visible shop, kHide and
			// kKeepState all fall through to MoveShopIntoScreen(false).
			if (popupParameters.ShopVisibility == Visibility.kOpen && !shopHud.shopVisible)
			{
				shopHud.OpenShop(null);
			}
			else if (popupParameters.ShopVisibility == Visibility.kShow)
			{
				shopHud.MoveShopIntoScreen(true);
			}
			else
			{
				shopHud.MoveShopIntoScreen(false);
			}
			// kShow brings the bar in, kKeepState leaves it, and kOpen and kHide push it out.
			if (popupParameters.XpBarVisibility == Visibility.kShow)
			{
				GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(false);
			}
			else if (popupParameters.XpBarVisibility != Visibility.kKeepState)
			{
				GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(true);
			}
			// Only kOpen and kHide change the resource display; kShow and kKeepState leave it as
			// it is.
			if (popupParameters.ResourceDisplayVisibility == Visibility.kOpen)
			{
				resourceDisplay.ShowAllResources(true);
			}
			else if (popupParameters.ResourceDisplayVisibility == Visibility.kHide)
			{
				resourceDisplay.HideAllResources();
			}
			// Undoes the previous popup's hiding first, so a new entry with kKeepState or kOpen
			// ends with the display enabled.
			if (mLastPopupParameters != null && mLastPopupParameters.FlockSizeVisibility == Visibility.kHide)
			{
				GlobalGameObjects.FlockSizeDisplay.EnableFlocksizeDisplay();
			}
			if (popupParameters.FlockSizeVisibility == Visibility.kShow)
			{
				GlobalGameObjects.FlockSizeDisplay.EnableFlocksizeDisplay();
			}
			else if (popupParameters.FlockSizeVisibility == Visibility.kHide)
			{
				GlobalGameObjects.FlockSizeDisplay.DisableFlocksizeDisplay();
			}
			// Without FlattenHierarchy only a public static Create declared on the popup type
			// itself is found. It is invoked with the parameters object as its one argument.
			MethodInfo methodCreate = popupParameters.PopupType.GetMethod("Create", BindingFlags.Static | BindingFlags.Public);
			if (methodCreate != null)
			{
				mCurrentPopup = (Popup)methodCreate.Invoke(null, new object[]
				{
					popupParameters
				});
			}


			if (mCurrentPopup != null)
			{
				if (popupParameters.AddBackgroundPlane)
				{
					mCurrentPopup.AddBackgroundPlane();
				}
				// Checked after the visibility steps above, so a display shown by kOpen is also
				// kept.
				if (resourceDisplay.IsVisible())
				{
					mCurrentPopup.KeepResourceDisplay();
				}
			}
			else
			{
				Debug.LogWarning("Tried to create popup \"" + popupParameters + "\", but the popup was not returned by the create function.");
			}
			// Recorded and reported to PopupManager even when Create produced nothing.
			currentlyOpenPopupParameters = popupParameters;
			GlobalGameObjects.PopupManager.PopupOpened();
		}
	}

	/// <summary>
	/// Peeks at the head without removing it; null when empty.
	/// </summary>
	public static PopupParameters GetNextPopupParameters()
	{
		if (mPopupQueue.Count > 0)
		{
			return mPopupQueue[0];
		}
		return null;
	}

	public static PopupParameters GetLastPopupParameters()
	{
		return mLastPopupParameters;
	}

	/// <summary>
	/// Compares the head with the open entry, using 0 when none is recorded. Returns true when the
	/// head is strictly higher, after asking any current instance to close. Example: open kDefault
	/// (0), head kHigh (1) gives true; equal priorities give false.
	/// </summary>
	private static bool ClosePopupWithLowerPriority()
	{
		PopupManager popupManager = GlobalGameObjects.PopupManager;
		int popupPriority = (currentlyOpenPopupParameters != null) ? currentlyOpenPopupParameters.PopupPriority : 0;
		if (popupManager.IsPopupOpen() && mPopupQueue.Count > 0 && mPopupQueue[0].PopupPriority > popupPriority)
		{
			if (mCurrentPopup != null)
			{
				mCurrentPopup.ClosePopup();
			}
			return true;
		}
		return false;
	}

	public static Popup GetCurrentPopup() {
		return mCurrentPopup;
	}

	/// <summary>
	/// Does nothing when no instance exists.
	/// </summary>
	public static void CloseCurrentPopup() {
		if (mCurrentPopup != null) {
			mCurrentPopup.ClosePopup();
		}
	}
}
