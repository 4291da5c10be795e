using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using UnityEngine;

using galrerel;

namespace miberen
{
	/// <summary>
	/// The framework's rate-me logic. The backend data names the timeouts in days,
	/// "rateme.timeout.0", "rateme.timeout.1" and so on. The dialog is due once the current timeout
	/// has passed, counted from the first start; each "later" (button 1) moves on to the next
	/// timeout, counted from that answer. After "rate" (button 0), or after the last timeout's
	/// "later", it is not asked again. Like the native library, the backend keeps this in its own
	/// small file in the game's data folder, apart from the save game.
	/// </summary>
	[Plugin]
	public class DialogBackendRateMe : DialogConnector
	{
		private List<int> mTimeouts = new List<int>();

		public DialogBackendRateMe(string moduleIdentifier, string moduleType) : base(moduleIdentifier, moduleType, string.Empty) {}

		/// <summary>
		/// Registers "rateme", the module that asks for a rating after its timeouts.
		/// </summary>
		public static void RegisterPlugin()
		{
			PluginRegistry.RegisterModuleType(new ModuleDescriptor("rateme", CreateBackend), typeof(DialogManager));
			PluginRegistry.RegisterPlugin(new PluginDescriptor("DialogBackend-RateMe", "2.0.0"));
		}

		public static DialogConnector CreateBackend(string moduleIdentifier, string moduleType)
		{
			return new DialogBackendRateMe(moduleIdentifier, moduleType);
		}

		/// <summary>
		/// Reads the timeouts up to the first missing one. Returns false without any, and the module
		/// gets the dummy.
		/// </summary>
		public override bool Create()
		{
			Dictionary<string, string> backendData = DialogManager.Instance.GetBackendData(ModuleIdentifier);
			for (int i = 0; backendData.ContainsKey("rateme.timeout." + i); ++i)
			{
				mTimeouts.Add(Utility.GetIntegerProperty("rateme.timeout." + i, backendData, 0));
			}
			return mTimeouts.Count > 0;
		}

		/// <summary>
		/// On the first start this writes the state, so the first timeout counts from here.
		/// </summary>
		public override void Init()
		{
			DateTime since;
			int timeoutIndex;
			ReadState(out since, out timeoutIndex);
		}

		public override void Dispose()
		{
		}

		public override bool CheckShowDialog(DialogManager.RequestType requestType)
		{
			DateTime since;
			int timeoutIndex;
			ReadState(out since, out timeoutIndex);
			return timeoutIndex < mTimeouts.Count && DateTime.UtcNow >= since.AddDays(mTimeouts[timeoutIndex]);
		}

		public override void SendDialogButtonPressed(int buttonIndex)
		{
			DateTime since;
			int timeoutIndex;
			ReadState(out since, out timeoutIndex);
			timeoutIndex = buttonIndex == 0 ? mTimeouts.Count : timeoutIndex + 1;
			WriteState(DateTime.UtcNow, timeoutIndex);
		}

		/// <summary>
		/// Two lines: the time the current timeout counts from, and the number of the timeout. Without
		/// the file the first timeout counts from now.
		/// </summary>
		private void ReadState(out DateTime since, out int timeoutIndex)
		{
			string path = GetStatePath();
			if (File.Exists(path))
			{
				string[] lines = File.ReadAllLines(path);
				since = DateTime.Parse(lines[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				timeoutIndex = int.Parse(lines[1]);
			}
			else
			{
				since = DateTime.UtcNow;
				timeoutIndex = 0;
				WriteState(since, timeoutIndex);
			}
		}

		private void WriteState(DateTime since, int timeoutIndex)
		{
			File.WriteAllText(GetStatePath(), since.ToString("o", CultureInfo.InvariantCulture) + "\n" + timeoutIndex + "\n");
		}

		private string GetStatePath()
		{
			return Path.Combine(Application.persistentDataPath, ModuleIdentifier + ".txt");
		}
	}
}
