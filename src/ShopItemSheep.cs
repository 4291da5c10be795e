/*
 * Sheep shop items highlight both adult and baby sheep as their targets.
 */
using UnityEngine;

public abstract class ShopItemSheep : ShopItem
{
    protected ShopItemSheep()
    {
    }

    public override int GetHighlightBitMask()
    {
        return HighlightProperties.HIGHLIGHT_SHEEP_ADULT | HighlightProperties.HIGHLIGHT_SHEEP_BABY;
    }
}
