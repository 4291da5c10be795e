/*
 * Picks a character map name for the current locale and loads the matching assets from Resources.
 * These are the distance-map textures, material map, material settings, line-break character IDs
 * and small and big fonts, which it then wires together. Load must run before GetFont or
 * GetLineBreakCharacter, because both read the static fields it fills. The material map sends each
 * material to the small or big distance texture. The settings give each material per-language fade
 * values taken from a named preset. Asset paths are built from the map name, so "latin" gives
 * "Localization/CCFonts/latin_small".
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public static class BitmapManager
{
	private static MaterialMap mMatMap = null;
	private static MaterialSettings mSettings = null;

    private static List<int> mLineBreakCharacter;

	public static CCFont smallFont { get; private set; }
	public static CCFont bigFont { get; private set; }

	public static CCFont GetFont(Material mat)
	{
		// A material not listed in the map falls back to the small font. A listed one gets the
		// small font only when its Size value is zero.
		var information = mMatMap.Infos.FirstOrDefault(i => i.Material == mat);
		if (information == null)
		{
			return smallFont;
		}
		return information.Size == 0 ? smallFont : bigFont;
	}

    public static List<int> GetLineBreakCharacter()
    {
        return mLineBreakCharacter;
    }

	public static void Load()
	{
		string cMap = GetCMap();

		Texture smallDistanceMap = null;
		Texture bigDistanceMap = null;
		GetDistanceMaps(cMap, out smallDistanceMap, out bigDistanceMap);

		// Without a material map the method stops here, so the settings, line-break list and fonts
		// are left unset.
		mMatMap = GetMatMap();
		if (mMatMap == null)
		{
			return;
		}
		mSettings = GetSettings();
        mLineBreakCharacter = LoadLineBreakCharacter(cMap);

		// Line-break IDs are still loaded when the settings asset is missing; only the material
		// assignment and the fonts are skipped then.
		if (mSettings == null)
		{
			return;
		}

		AssignMatMap(mMatMap, smallDistanceMap, bigDistanceMap);
		AssignSettings(cMap);

		GetFonts(cMap);
	}

    /// <summary>
    /// Starts with the global IDs, then appends the IDs of every entry whose language equals the
    /// map name; duplicates are kept.
    /// </summary>
    private static List<int> LoadLineBreakCharacter(string cMap)
    {
        LineBreakCharacter breakCharacter = (LineBreakCharacter)Resources.Load("Localization/Mapping/LineBreakCharacter");
        List<int> charIDs = new List<int>();

        charIDs.AddRange(breakCharacter.globalCharacterInformation);
        for (int i = 0; i < breakCharacter.characterInformation.Count; i++)
        {
            if (breakCharacter.characterInformation[i].language == cMap)
            {
                charIDs.AddRange(breakCharacter.characterInformation[i].characterIds);
            }
        }
        return charIDs;
    }

	/// <summary>
	/// Reads lines of the form key=value and compares each key with the locale's language code; the
	/// first matching key wins. The result stays CMap.LATIN when the asset is missing or no key
	/// matches. It also stays CMap.LATIN when a line without exactly one '=' comes before a match,
	/// since scanning stops there.
	/// </summary>
	private static string GetCMap()
	{
		string langCode = galrerel.Framework.GetCurrentLocale().LanguageCode;
		string cMap = CMap.LATIN;

		TextAsset mapping = (TextAsset)Resources.Load("Localization/Mapping/languagemapping");
		if (mapping == null)
		{
			return cMap;
		}

		using (StringReader reader = new StringReader(mapping.text))
		{
			while (reader.Peek() > -1)
			{
				string line = reader.ReadLine();
				string[] info = line.Split('=');

				if (info.Length != 2)
				{
					return cMap;
				}

				if (info[0].Equals(langCode))
				{
					cMap = info[1];
					break;
				}
			}
		}

		return cMap;
	}

	private static void GetDistanceMaps(string cmap, out Texture smallDistanceMap, out Texture bigDistanceMap)
	{
		smallDistanceMap = (Texture)Resources.Load("Localization/DistanceMaps/" + cmap + "_small");
		bigDistanceMap = (Texture)Resources.Load("Localization/DistanceMaps/" + cmap + "_big");
	}

	private static void GetFonts(string cmap)
	{
		smallFont = (CCFont)Resources.Load("Localization/CCFonts/" + cmap + "_small");
		bigFont = (CCFont)Resources.Load("Localization/CCFonts/" + cmap + "_big");
	}

	private static MaterialMap GetMatMap()
	{
		var matMap = (MaterialMap)Resources.Load("Localization/Mapping/MaterialMap");
		return matMap;
	}

	private static MaterialSettings GetSettings()
	{
		var settings = (MaterialSettings)Resources.Load("Localization/Mapping/MaterialSettings");
		return settings;
	}

	/// <summary>
	/// Gives every listed material the small texture when its Size is T_SMALL, and the big texture
	/// for any other size.
	/// </summary>
	private static void AssignMatMap(MaterialMap matMap, Texture smallDistanceMap, Texture bigDistanceMap)
	{
		var informations = matMap.Infos;
		
		if (informations == null)
		{
			return;
		}

		for (int i = 0; i < informations.Count; i++)
		{
			var information = informations[i];
			var size = information.Size;
			if (size == DistanceMapSize.T_SMALL)
			{
				information.Material.mainTexture = smallDistanceMap;
			}
			else
			{
				information.Material.mainTexture = bigDistanceMap;
			}
		}
	}

	/// <summary>
	/// For each material, the setting whose language equals the map name picks a preset by name,
	/// and that preset's four fade values are written to the shader. A material with no matching
	/// language, a null preset name or an unknown preset is left unchanged.
	/// </summary>
	private static void AssignSettings(string cmap)
	{
		foreach (var set in mSettings.settings)
		{
			var mat = set.material;

			var languageSetting = set.settings.FirstOrDefault(s => s.language.Equals(cmap));
			if (languageSetting == null)
			{
				continue;
			}
			string preset = languageSetting.preset;
			if (preset == null)
			{
				continue;
			}
			var presetSetting = mSettings.presets.FirstOrDefault(p => p.name.Equals(preset));
			if (presetSetting == null)
			{
				continue;
			}

			mat.SetFloat("_OutlineMin", presetSetting.outlineFadeStart);
			mat.SetFloat("_OutlineMax", presetSetting.outlineFadeEnd);
			mat.SetFloat("_MainMin", presetSetting.mainFadeStart);
			mat.SetFloat("_MainMax", presetSetting.mainFadeEnd);
		}
	}
}
