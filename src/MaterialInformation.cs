/*
 * Pairs a material with the distance-map size it should get. Instances order by material name, and
 * null or other types compare as -1.
 */
using UnityEngine;
using System;

[Serializable]
public class MaterialInformation : IComparable
{
	public Material Material;
	public DistanceMapSize Size;

	#region IComparable implementation

	public int CompareTo(object obj)
	{
		if (obj == null)
		{
			return -1;	
		}
		if (obj == this)
		{
			return 0;
		}
		if (!(obj is MaterialInformation))
		{
			return -1;
		}

		MaterialInformation information = (MaterialInformation)obj;
		return Material.name.CompareTo(information.Material.name);
		
	}
	#endregion
}
