/*
 * String names of character maps; they are compared with values in the language mapping and used
 * to build resource paths for distance maps and fonts.
 */
using UnityEngine;

public class CMap
{
	public const string CHINESE_SIMPL = "chinese_simpl";
	public const string CHINESE_TRAD = "chinese_trad";
	public const string CYRILLIC = "cyrillic";
	public const string FRENCH = "french";
	public const string LATIN = "latin";
	public const string THAI = "thai";
	public const string TURKISH = "turkish";
    public const string JAPANESE = "japanese";
    public const string KOREAN = "korean";
}
