using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Marks an object as an icon supplier.
/// </summary>
public interface IIconSupplier {
	#region INTERFACE

	GameObject SupplyIcon();
	#endregion
} // end of public interface IIconSupplier
