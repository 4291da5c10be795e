/*
 * Item whose target is its own position. A null user gets false, and the target is left unchanged.
 */
using UnityEngine ;

[AddComponentMenu("CloudsAndSheep/Items/ZoneItem")]
public class ZoneItem : Item
{
	public override bool GetTargetPosition (IItemUser itemUser, ref Vector3 targetPosition)
	{
        if (itemUser == null)
        {
            return false;
        }
		targetPosition = transform.position ;
		return true ;
	}
}
