using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bitmap font: for each character, where its glyph lies in the character map's distance map
/// and how it is placed on a line. Sizes are in units of the text's local space, where a line of
/// LineHeight 1 is lineHeight high. BitmapManager loads a small and a big font per character map.
/// </summary>
[System.Serializable]
public class CCFont : ScriptableObject
{
	[System.Serializable]
	public class Glyph
	{
		/// <summary>
		/// The character's UTF-16 code.
		/// </summary>
		public int id;
		/// <summary>
		/// The glyph's rectangle in the distance map, in texture coordinates from 0 to 1.
		/// </summary>
		public Rect uv;
		/// <summary>
		/// From the pen position to the quad's left edge, and from the line's top down to the
		/// quad's top edge.
		/// </summary>
		public float xOffset;
		public float yOffset;
		public float width;
		public float height;
		/// <summary>
		/// How far the pen moves on after this character.
		/// </summary>
		public float advance;
	}

	/// <summary>
	/// Distance from one line's top to the next at LineHeight 1.
	/// </summary>
	public float lineHeight = 1f;
	public List<Glyph> glyphs = new List<Glyph>();

	private Dictionary<int, Glyph> mGlyphsById = null;

	// Characters the font has no glyph for take no space.
	private static readonly Glyph mMissingGlyph = new Glyph();

	public Glyph this[char character]
	{
		get
		{
			if (mGlyphsById == null)
			{
				mGlyphsById = new Dictionary<int, Glyph>();
				for (int i = 0; i < glyphs.Count; i++)
				{
					mGlyphsById[glyphs[i].id] = glyphs[i];
				}
			}
			Glyph glyph;
			if (mGlyphsById.TryGetValue(character, out glyph))
			{
				return glyph;
			}
			return mMissingGlyph;
		}
	}
}
