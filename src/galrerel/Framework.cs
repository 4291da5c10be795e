using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using UnityEngine;

namespace galrerel
{
	/// <summary>
	/// The framework's side of the device: locale, storage, links, permissions, the picture gallery
	/// and local notifications. On this machine the device is the desktop the game runs on: files go
	/// to the game's data folder, every permission is granted, and what needs a phone (opening a
	/// link, the share sheet, showing a notification) is logged or kept in a list instead.
	/// </summary>
	public class Framework
	{
		public class Locale
		{
			public Locale(string languageCode)
			{
				LanguageCode = languageCode;
			}

			/// <summary>
			/// One of the codes of the global Language class, e.g. "de", or "zh_TW" for traditional
			/// Chinese.
			/// </summary>
			public string LanguageCode { get; private set; }
		}

		/// <summary>
		/// A local notification as the device would show it, secondsFromNow after it was scheduled.
		/// </summary>
		public class Notification
		{
			public Notification(string title, string text, int secondsFromNow)
			{
				Title = title;
				Text = text;
				SecondsFromNow = secondsFromNow;
			}

			public string Title { get; private set; }
			public string Text { get; private set; }
			public int SecondsFromNow { get; private set; }
		}

		private static bool sNotificationsPermitted = false;
		private static List<Notification> sNotifications = new List<Notification>();

		/// <summary>
		/// The notifications scheduled and not removed since.
		/// </summary>
		public static List<Notification> ScheduledNotifications
		{
			get { return sNotifications; }
		}

		public static Locale GetCurrentLocale()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			if (culture.Name == "zh-TW" || culture.Name.StartsWith("zh-Hant"))
			{
				return new Locale(global::Language.TRAIDIONAL_CHINESE);
			}
			return new Locale(culture.TwoLetterISOLanguageName);
		}

		/// <summary>
		/// The framework's info lines (app name, vendor, copyright, support address) with the game's
		/// own info text after them.
		/// </summary>
		public static string GetDefaultInfoText(string gameInfoText)
		{
			return Language.Get("T_APPNAME") + "\n" + Language.Get("T_INFO_VENDOR") + "\n" + Language.Get("T_INFO_COPYRIGHT") + "\n" + Language.Get("T_INFO_SUPPORT_EMAIL") + "\n\n" + gameInfoText;
		}

		/// <summary>
		/// The game's data folder, so runs kept apart by their data folder keep their files apart too.
		/// </summary>
		public static string GetExternalStorageDirectory()
		{
			return Application.persistentDataPath;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Open URL " + url);
		}

		public static void Share(string title, string text, Texture2D image)
		{
			Debug.Log("Share " + title + ": " + text);
		}

		/// <summary>
		/// A desktop grants every permission without asking.
		/// </summary>
		public static void RequestPermission(string permission, string reason, Action<string, bool> callback)
		{
			callback(permission, true);
		}

		public static void RequestNotificationPermission()
		{
			sNotificationsPermitted = true;
		}

		/// <summary>
		/// Without the player's permission no notification is scheduled.
		/// </summary>
		public static void ScheduleNotification(string title, string text, string tag, string iconName, bool autoCancel, int secondsFromNow)
		{
			if (sNotificationsPermitted)
			{
				sNotifications.Add(new Notification(title, text, secondsFromNow));
			}
		}

		public static void RemoveAllNotifications()
		{
			sNotifications.Clear();
		}

		/// <summary>
		/// Writes the picture as a PNG into the gallery folder and reports the file's path.
		/// </summary>
		public static void SaveToGallery(Texture2D picture, string galleryName, string fileName, Action<bool, string> callback)
		{
			string folder = Path.Combine(GetExternalStorageDirectory(), galleryName);
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, fileName + ".png");
			File.WriteAllBytes(path, picture.EncodeToPNG());
			UpdateDeviceGallery(path);
			callback(true, path);
		}

		/// <summary>
		/// On a phone the gallery learns of the new file here; on the desktop the gallery is the
		/// folder itself, so the file is only logged.
		/// </summary>
		public static void UpdateDeviceGallery(string path)
		{
			Debug.Log("Picture saved to " + path);
		}
	}
}
