/*
 * Asset of character IDs used for line breaking. It holds one global list, plus per-language lists
 * that are added when their language equals the current map name.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LineBreakCharacter : ScriptableObject
{
    public List<LineBreakCharacterInformation> characterInformation = new List<LineBreakCharacterInformation>();
    public List<int> globalCharacterInformation = new List<int>();
}

[System.Serializable]
public class LineBreakCharacterInformation
{
    public string language;
    public List<int> characterIds = new List<int>();
    public LineBreakCharacterInformation(string _language)
    {
        language = _language;
    }
}
