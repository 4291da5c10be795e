using UnityEngine;

/** A scriptable component for easier animation of sheep wool */
[AddComponentMenu("CloudsAndSheep/Sheep/SheepWoolSprite")]
public class SheepWoolSprite : SheepSprite
{
    /** An identifier to help us getting current wool sprites 
     *  CREATED FOR ANIMATION !!!! */
    public WoolSizeController.WoolSize woolSize;

    /** An identifier to help us getting current wool sprites 
     *  CREATED FOR ANIMATION !!!! */
    public WoolSizeController.WoolLayout woolLayout;
}
