/*
 * At start, shifts this object's position by the GlobalOffsetMaster's X and Y offsets, keeping z;
 * without a master it stays where it is.
 */
using UnityEngine;	


public class GlobalOffset : MonoBehaviour {
  void Start() {
    GlobalOffsetMaster globalOffsetMaster = GlobalOffsetMaster.GetInstance();
    
    if (globalOffsetMaster != null) {
      transform.position = new Vector3(transform.position.x + globalOffsetMaster.GlobalOffsetX, transform.position.y + globalOffsetMaster.GlobalOffsetY, transform.position.z);
    }
  }
}
