using System.Collections.Generic;

namespace miberen
{
	/// <summary>
	/// Reads typed values out of a module's backend data.
	/// </summary>
	public static class Utility
	{
		public static string GetStringProperty(string key, Dictionary<string, string> backendData, string defaultValue)
		{
			string value;
			if (backendData.TryGetValue(key, out value))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// A missing value, or one that is not a whole number, gives the default.
		/// </summary>
		public static int GetIntegerProperty(string key, Dictionary<string, string> backendData, int defaultValue)
		{
			int value;
			if (int.TryParse(GetStringProperty(key, backendData, null), out value))
			{
				return value;
			}
			return defaultValue;
		}
	}
}
