   /*
    * Holds scene-wide X and Y offsets and hands out the first instance found, caching it once a
    * lookup succeeds.
    */
   using UnityEngine;	
    
   public class GlobalOffsetMaster : MonoBehaviour
   {
     public float GlobalOffsetX = 0;	
     public float GlobalOffsetY = 0;
   
    private static GlobalOffsetMaster instance = null;
     public static GlobalOffsetMaster GetInstance()
     {
         if (instance == null)
         {
             instance = FindObjectOfType<GlobalOffsetMaster>();
         }
         return instance;
     }
   }
