/*
 * Asset listing materials with their distance-map size.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MaterialMap : ScriptableObject
{
	public List<MaterialInformation> Infos = new List<MaterialInformation>();
}
