/*
 * Looks up a wool sprite by size in one of three inspector-filled arrays, for normal, rolling and
 * sleeping sheep.
 */
using System;
using System.Linq;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/WoolSpriteProvider")]
public class WoolSpriteProvider : MonoBehaviour
{
	[Serializable]
	public class WoolSprite
	{
		public WoolSizeController.WoolSize woolSize;
		public Sprite sprite;
		
		public WoolSprite (WoolSizeController.WoolSize _woolSize, Sprite _sprite)
		{
			this.woolSize = _woolSize;
			this.sprite = _sprite;
		}
	}
	
	public WoolSprite[] woolSprites;
	public WoolSprite[] woolSpritesRoll;
	public WoolSprite[] woolSpritesSleeping;

	public Sprite GetSpriteForWoolSize(WoolSizeController.WoolSize woolSize)
	{
		// Single throws InvalidOperationException unless exactly one entry has the size, so each
		// array needs exactly one entry per size requested.
		return this.woolSprites.Where(x => x.woolSize == woolSize).Single().sprite;
	}

	public Sprite GetRollSpriteForWoolSize(WoolSizeController.WoolSize woolSize)
	{
		return this.woolSpritesRoll.Where(x => x.woolSize == woolSize).Single().sprite;
	}

	public Sprite GetSleepingSpriteForWoolSize(WoolSizeController.WoolSize woolSize)
	{
		return this.woolSpritesSleeping.Where(x => x.woolSize == woolSize).Single().sprite;
	}
}
