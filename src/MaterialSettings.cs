/*
 * Asset holding named fade presets and per-material settings that refer to them by name.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MaterialSettings : ScriptableObject
{
	public List<MaterialSettingsPreset> presets = new List<MaterialSettingsPreset>();
	public List<MaterialSetting> settings = new List<MaterialSetting>();
}
