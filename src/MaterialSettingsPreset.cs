/*
 * A named set of outline and main fade start and end values.
 */
using UnityEngine;

[System.Serializable]
public class MaterialSettingsPreset
{
	public string name;
    public float outlineFadeStart;
    public float outlineFadeEnd;
    public float mainFadeStart;
    public float mainFadeEnd;
}
