using UnityEngine;

/**
 * A scriptable component for easier animation of sheep wool parts
 */
[AddComponentMenu("CloudsAndSheep/Sheep/SheepWoolPart")]
public class SheepWoolPart : SheepSprite 
{
    /** An identifier to help us getting the current wool sprites 
     *  CREATED FOR ANIMATION !!!! */
    public WoolSizeController.WoolPart woolPart;
}
