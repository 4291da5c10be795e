/*
 * Schedules local notifications from every registered provider when the app pauses or quits,
 * sorted by time, and clears them on resume. It also keeps a saved histogram of game starts in 144
 * ten-minute slots of the day. Its own provider uses that histogram to find the busiest time of
 * day in the window 12 to 24 hours ahead, and schedules a daily-reward reminder 30 minutes before
 * it, pushed out to at least 12 hours away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using galrerel;
using System;

public class NotificationController : MonoBehaviour, INotificationProvider, ISavegameSerializeable
{
	public struct Notification
	{
		public string title;
		public string message;
		public int time;

		public Notification (string title, string message, int time)
		{
			this.title = title;
			this.message = message;
			this.time = time;
		}
	}

	/// <summary>
	/// Width of each histogram slot; 24 × (60 / 10) gives 144 slots.
	/// </summary>
	const int PRECISION_IN_MINUTES = 10;
	const int MINUTES_EARLIER = 30; // Default: 30
	const int MINIMUM_TIME_BETWEEN_NOTIFICATIONS = 43200; // Default: 12 hours

	const int NOTIFICATION_DAYS = 1;

	int[] _numberOfGameStarts;

	List<INotificationProvider> mNotificationProviders = new List<INotificationProvider>();

	DateTime _lastGameEnd = System.DateTime.Now;

	#region INotificationProvider implementation

	public void RegisterNotificationProvider(INotificationProvider notificationProvider)
	{
		if (!mNotificationProviders.Contains(notificationProvider) && notificationProvider != null)
		{
			mNotificationProviders.Add(notificationProvider);
		}
	}

	#endregion

	#region ISavegameSerializeable implementation

	[SaveGameValue]
	public DateTime SAVEGAME_ONLY_lastGameEnd
	{
		// The getter returns the current time, so a save records when it was made, and loading
		// writes that value into _lastGameEnd.
		get { return System.DateTime.Now; }
		set	{ _lastGameEnd = value; }
	}

	[SaveGameValue]
	public int[] numberOfGameStarts
	{
		get 
		{
			if (_numberOfGameStarts == null)
			{
				_numberOfGameStarts = new int[24 * (60 / PRECISION_IN_MINUTES)];
				for (int i = 0; i < _numberOfGameStarts.Length; ++i)
				{
					_numberOfGameStarts[i] = 0;
				}
			}
			return _numberOfGameStarts;
		} 
		set
	   	{
			_numberOfGameStarts = value;
		}
	}

	#endregion

	public DateTime GetLastGameEnd()
	{
		return _lastGameEnd;
	}

	public void Start()
	{
		Framework.RequestNotificationPermission();
		Framework.RemoveAllNotifications();

		StartCoroutine(LogStartingTime());
		RegisterNotificationProvider(this);
	}
	
	IEnumerator LogStartingTime()
	{
		yield return new WaitForSeconds(2.0f);

		DateTime now = System.DateTime.Now;
		// The slot index is minutes since midnight divided by 10; a start at 13:47 counts in slot
		// 827 / 10 = 82.
		numberOfGameStarts[Mathf.FloorToInt(((now.Hour * 60) + now.Minute) / PRECISION_IN_MINUTES)]++;
	}

	#region Save & Load

	public void OnLoad()
	{
	}

	#endregion


	void OnApplicationQuit()
	{
		OnApplicationPause(true);
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			if (Config.AllowNotifications)
			{
				LinkedList<Notification> sortedList = new LinkedList<Notification>();

				for (int i = 0; i < mNotificationProviders.Count; ++i)
				{
					List<Notification> notifications = mNotificationProviders[i].CreateNotifications();

					for (int j = 0; j < notifications.Count; ++j)
					{
						Notification notification = notifications[j];

						// Insertion sort: scans back from the tail and inserts after the first
						// node with an earlier time, or at the head if there is none. Equal times
						// go before existing ones; for example, [100, 300] plus 200 gives [100,
						// 200, 300].
						LinkedListNode<Notification> current = sortedList.Last;
						for (; current != null; current = current.Previous)
						{
							if (notification.time > current.Value.time)
							{
								sortedList.AddAfter(current, notification);
								break;
							}
						}

						if (current == null)
						{
							sortedList.AddFirst(notification);
						}
					}
				}

				for (LinkedListNode<Notification> i = sortedList.First; i != null; i = i.Next)
				{
					Notification notification = i.Value;

					// Title and message are language keys, translated only here; this class's own
					// provider supplies times as seconds from now.
					Framework.ScheduleNotification(galrerel.Language.Get(notification.title), galrerel.Language.Get(notification.message), "notification", "notification_icon", true, notification.time);
				}
			}
		}
		else
		{
			Framework.RemoveAllNotifications();
		}
	}

	int CalculateBestTimeForNotification()
	{
		int numberOfHours = 2; // numberOfHours has to be >= 1

		int maxGetDownloads = 0;
		int maxGetDownloadsIndex = -1;
		float pastDownloadAverageFactor = 1;

		int nowTimestamp = (	System.DateTime.Now.Hour * 60 + System.DateTime.Now.Minute) / PRECISION_IN_MINUTES;
		// The scan starts 72 slots (12 hours) ahead and runs forward, wrapping at 144, until it
		// reaches the current slot. At 20:00 (slot 120) it starts at 48 and covers slots 48 to
		// 119.
		int countToTimestamp = nowTimestamp + 12 * (60 / PRECISION_IN_MINUTES);
		if (countToTimestamp > numberOfGameStarts.Length) 
			countToTimestamp -= numberOfGameStarts.Length;

		for (int t = countToTimestamp; t != nowTimestamp; ++t)
		{
			if (t >= numberOfGameStarts.Length)
			{
				t = 0;
				if (t == nowTimestamp)
					break;
			}

			float downloads = numberOfGameStarts[t] * pastDownloadAverageFactor;
			// i counts slots, so with 2 each candidate also adds the two slots on either side,
			// five in all, wrapping at both ends of the array.
			for (int i = numberOfHours; i > 0; --i)
			{
				int indexTogether = i;
				if (indexTogether + t >= numberOfGameStarts.Length) 
					indexTogether -= numberOfGameStarts.Length;
				downloads += numberOfGameStarts[indexTogether + t];
				int indexBelow = i;
				if (t - indexBelow < 0) 
					indexBelow -= numberOfGameStarts.Length;
				downloads += numberOfGameStarts[t - indexBelow];
			}

			// Strict comparison keeps the earliest slot on ties; a history with no starts leaves
			// the index at -1.
			if (downloads > maxGetDownloads) 
			{
				maxGetDownloads = Mathf.RoundToInt(downloads);
				maxGetDownloadsIndex = t;
			}
		}



		int secondsFromNow;
		if (maxGetDownloadsIndex < 0) 
		{
			secondsFromNow = 3600 * 24;
		}
		else
		{
			// Seconds from now until the slot begins, moved to the next day if negative: slot 48
			// (08:00) at 20:00 gives 28800 − 72000 = −43200, then 43200.
			secondsFromNow = maxGetDownloadsIndex * PRECISION_IN_MINUTES * 60 - (DateTime.Now.Hour * 60 + DateTime.Now.Minute) * 60;
			if (secondsFromNow < 0)
			{
				secondsFromNow += 3600 * 24;
			}
		}

		secondsFromNow -= MINUTES_EARLIER * 60;

		// Continuing the example: 43200 − 1800 = 41400 is below 43200, so 43200 is added, giving
		// 84600.
		if (secondsFromNow < MINIMUM_TIME_BETWEEN_NOTIFICATIONS)
		{
			secondsFromNow += MINIMUM_TIME_BETWEEN_NOTIFICATIONS;
		}

		return secondsFromNow;
	}

	#region INotificationProvider implementation

	/// <summary>
	/// Builds NOTIFICATION_DAYS reminders spaced a day apart, each with one of three message keys
	/// chosen at roughly equal odds.
	/// </summary>
	public List<NotificationController.Notification> CreateNotifications()
	{
		List<Notification> notifications = new List<Notification>(NOTIFICATION_DAYS);

		int time = CalculateBestTimeForNotification();

		// Spawn N Notifications
		for (int i = 0; i < NOTIFICATION_DAYS; ++i)
		{
			string textKey = string.Empty;

			float t = UnityEngine.Random.value;
			if (t < 0.33f)
			{
				textKey = "T_NOTIFICATION_DAILY_REWARD_01";
			}
			else if (t < 0.66f)
			{
				textKey = "T_NOTIFICATION_DAILY_REWARD_02";
			}
			else
			{
				textKey = "T_NOTIFICATION_DAILY_REWARD_03";
			}

            notifications.Add(new Notification("T_DAILY_REWARD", textKey, time + 86400 * i));
		}

		return notifications;
	}

	#endregion
}
