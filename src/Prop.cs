using UnityEngine;

/// <summary>
/// A pooled object placed in the pasture, such as a toy, a well or a decoration, that sheep can
/// head for and roll into.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/Prop")]
public class Prop : Item
{
}
