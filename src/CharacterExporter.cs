/*
 * Collects the distinct characters of texts passed to AddText and writes them to a per-language
 * text file, sorted by character code. The list is static and shared by both AddText overloads. It
 * therefore grows across calls, and ExportCharacter does not clear it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class CharacterExporter
{
	private static List<CharacterData> mCharacter = new List<CharacterData>();

	/// <summary>
	/// Index is the UTF-16 code of the character, so 'A' gives 65, and CompareTo orders entries by
	/// that index.
	/// </summary>
	private class CharacterData : System.IComparable<CharacterData>
	{
		public char character { get; private set; }
		public int index { get; private set; }
		public CharacterData(char _character)
		{
			character = _character;
			index = _character;
		}

		public override string ToString()
		{
			return character + "\t\t=>\t" + index;
		}
		#region IComparable implementation
		public int CompareTo(CharacterData other)
		{
			if (other.index == this.index)
				return 0;
			return index > other.index ? 1 : -1;
		}
		#endregion
	}

	private class FontCharacterData : CharacterData
	{
		public float width { get; private set; }
		public float height { get; private set; }
		public float xOffset { get; private set; }
		public float yOffset { get; private set; } 

		/// <summary>
		/// Copies the glyph metrics from the font's entry for this character when the entry is
		/// created.
		/// </summary>
		public FontCharacterData(char _character, CCFont _font) : base(_character)
		{
			var character = _font[_character];
			width = character.width;
			height = character.height;
			xOffset = character.xOffset;
			yOffset = character.yOffset;
		}

		public override string ToString()
		{
			return base.ToString() + "\t\t(w: " + width + ", h: " + height + ", xOff: " + xOffset + ", yOff: " + yOffset + ")";
		}
	}

	public static void AddText(string text)
	{
		for (int i = 0; i < text.Length; i++)
		{
			var single = text[i];
			if (!mCharacter.Exists(x => x.character == single))
			{
				mCharacter.Add(new CharacterData(single));
			}
		}
	}

	/// <summary>
	/// A character already stored, with or without metrics, is not added again, so its metrics come
	/// only from the first font-aware call that meets it.
	/// </summary>
	public static void AddText(string text, CCFont font)
	{
		for (int i = 0; i < text.Length; i++)
		{
			var single = text[i];
			if (!mCharacter.Exists(x => x.character == single))
			{
				mCharacter.Add(new FontCharacterData(single, font));
			}
		}
	}

	/// <summary>
	/// Writes to a CharacterIDs folder two levels above the data path. For "/a/b/Project/Assets"
	/// the two cuts give "/a/b", so the file is "/a/b/CharacterIDs/Characters_&lt;code&gt;.txt".
	/// File.CreateText replaces any earlier file at that path.
	/// </summary>
	public static void ExportCharacter()
	{
		string fileName = "Characters_" + galrerel.Framework.GetCurrentLocale().LanguageCode;
		string path = Application.dataPath;
		path = path.Substring(0, path.LastIndexOf("/"));
		path = path.Substring(0, path.LastIndexOf("/"));
		path += "/CharacterIDs";
		string filePath = path + "/" + fileName + ".txt";

		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		

		mCharacter.Sort();

		StreamWriter sw = File.CreateText(filePath);
		for (int i = 0; i < mCharacter.Count; i++)
		{
			sw.WriteLine(mCharacter[i].ToString());
		}
		sw.Close();

		Debug.Log("Save character id file to: " + filePath);
	}
}
