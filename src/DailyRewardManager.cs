using System;
using UnityEngine;

/// <summary>
/// Offers the daily reward once per calendar day while the player is in the game. A claim on the
/// day after the last one extends the streak of consecutive days, up to MAX_DAYS; after a missed
/// day the streak starts again at day one. Day n of the streak gives n gems, twice as many after
/// the double reward video. Streak and day of the last claim are kept in the save game.
/// </summary>
public class DailyRewardManager : MonoBehaviour, ISavegameSerializeable
{
	public const int MAX_DAYS = 5;

	private int mConsecutiveDays = 0;
	private DateTime mLastRewardDay = DateTime.MinValue;
	/// <summary>
	/// Set from queueing the popup until its gems are claimed, so it is offered once at a time.
	/// </summary>
	private bool mRewardOffered = false;

	#region ISavegameSerializeable implementation

	[SaveGameValue]
	public int ConsecutiveDays
	{
		get { return mConsecutiveDays; }
		set { mConsecutiveDays = value; }
	}

	[SaveGameValue]
	public DateTime LastRewardDay
	{
		get { return mLastRewardDay; }
		set { mLastRewardDay = value; }
	}

	public void OnLoad()
	{
	}

	#endregion

	private void Update()
	{
		if (!mRewardOffered && IsRewardAvailable()
		    && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game
		    && !GlobalGameObjects.PopupManager.IsPopupOpen())
		{
			OfferReward(false);
		}
	}

	public bool IsRewardAvailable()
	{
		return mLastRewardDay.Date < DateTime.Today;
	}

	/// <summary>
	/// The day of the streak that a claim made today counts as.
	/// </summary>
	public int GetNextConsecutiveDay()
	{
		if ((DateTime.Today - mLastRewardDay.Date).Days == 1)
		{
			return Mathf.Min(mConsecutiveDays + 1, MAX_DAYS);
		}
		return 1;
	}

	private void OfferReward(bool doubled)
	{
		mRewardOffered = true;
		int day = GetNextConsecutiveDay();
		PopupQueue.CreatePopup<PopupDailyReward>(new PopupQueue.PopupDailyRewardParameters() {
			maxDays = MAX_DAYS,
			consecutiveDay = day,
			gemAmount = doubled ? day * 2 : day,
			doubledReward = doubled
		});
	}

	/// <summary>
	/// Called when the player claims the reward: today becomes the day of the last claim.
	/// </summary>
	public void UpdateConsecutiveDays()
	{
		mConsecutiveDays = GetNextConsecutiveDay();
		mLastRewardDay = DateTime.Today;
		mRewardOffered = false;
	}

	/// <summary>
	/// The video runs over the open popup; its offer is taken away, the plain reward stays.
	/// </summary>
	public void DoubleDailyRewardStarted()
	{
		PopupDailyReward popup = PopupQueue.GetCurrentPopup() as PopupDailyReward;
		if (popup != null)
		{
			popup.HideMessage(true);
		}
	}

	/// <summary>
	/// The video was watched: the plain reward is replaced by the doubled one.
	/// </summary>
	public void OnDoubleDailySucceeded()
	{
		PopupDailyReward popup = PopupQueue.GetCurrentPopup() as PopupDailyReward;
		if (popup != null)
		{
			popup.ClosePopupWithoutReward();
			OfferReward(true);
		}
	}

	/// <summary>
	/// The video could not be shown to its end; the plain reward stays in the popup.
	/// </summary>
	public void OnDoubleDailyFailed()
	{
		MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(false, 0, galrerel.Language.Get("T_REWARDED_VIDEO_TEXT_FAILED"), galrerel.Language.Get("T_REWARDED_VIDEO_TITLE_FAILED"), null);
	}
}
