/*
 * Names the preset a material uses for one language entry.
 */
using UnityEngine;

[System.Serializable]
public class MaterialLanguageSetting
{
	public string preset;
	public string language = "en";
}
