/*
 * Per-language preset choices for one material.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MaterialSetting
{
	public Material material;
	public List<MaterialLanguageSetting> settings = new List<MaterialLanguageSetting>();
}
