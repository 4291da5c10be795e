using System.Collections.Generic;
using System.IO;

using UnityEngine;

namespace galrerel
{
	/// <summary>
	/// The game's texts. Each language has a table in Resources under the folder given to Load,
	/// named by its language code (the codes of the global Language class), with one KEY=text line
	/// per key. A key with no text reads as the key itself, so a text that is already localised
	/// passes through Get unchanged.
	/// </summary>
	public class Language
	{
		private static Dictionary<string, string> sTexts = new Dictionary<string, string>();

		/// <summary>
		/// Loads the table of the device's language, or the English one when there is none for it.
		/// </summary>
		public static void Load(string folder)
		{
			TextAsset table = Resources.Load(folder + "/" + Framework.GetCurrentLocale().LanguageCode) as TextAsset;
			if (table == null)
			{
				table = (TextAsset)Resources.Load(folder + "/" + global::Language.ENGLISH);
			}

			sTexts = new Dictionary<string, string>();
			using (StringReader reader = new StringReader(table.text))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int separator = line.IndexOf('=');
					if (separator > 0)
					{
						sTexts[line.Substring(0, separator)] = line.Substring(separator + 1);
					}
				}
			}
		}

		public static string Get(string key)
		{
			string text;
			if (sTexts.TryGetValue(key, out text))
			{
				return text;
			}
			return key;
		}

		/// <summary>
		/// The text of the key with each {name} replaced by its value, e.g. "number" -> "5" turns
		/// "{number} Gems" into "5 Gems".
		/// </summary>
		public static string GetStringWithParams(string key, Dictionary<string, string> parameters)
		{
			string text = Get(key);
			foreach (KeyValuePair<string, string> parameter in parameters)
			{
				text = text.Replace("{" + parameter.Key + "}", parameter.Value);
			}
			return text;
		}

		/// <summary>
		/// The key first, then names and values by turns: (key, "max", "10", "number", "12").
		/// </summary>
		public static string GetStringWithParams(params string[] keyAndParameters)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			for (int i = 1; i + 1 < keyAndParameters.Length; i += 2)
			{
				parameters[keyAndParameters[i]] = keyAndParameters[i + 1];
			}
			return GetStringWithParams(keyAndParameters[0], parameters);
		}
	}
}
