/*
 * A shop item that does nothing when activated and sets no highlight bits.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlaceHolder : ShopItem
{
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
	}

	public override int GetHighlightBitMask()
	{
		return 0;
	}
}
