/*
 * Builds a static lookup of hat sprites when the component wakes, so any code can fetch a hat's
 * sprites without a reference to this component. Awake turns each inspector entry into five keyed
 * maps: front, middle and back layers for adult sheep, and front and back for babies. Each map
 * links a facing direction to its sprite. GetHatSprites and GetBabyHatSprites read the maps back
 * through the same keys. The lookups work only after Awake has run, and the Awake of another
 * instance replaces the whole table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/HatSpriteProvider")]
public class HatSpriteProvider : MonoBehaviour
{
	[Serializable]
	public class HatData
	{
		public Sprite spriteFront;

		public Sprite spriteMiddle;

		public Sprite spriteBack;
	}

	[Serializable]
	public class HatSpriteData
	{
		public HatSpriteProvider.Hat hat;

		public HatSpriteProvider.HatData orientationDown;

		public HatSpriteProvider.HatData orientationUp;

		public HatSpriteProvider.HatData orientationCamera;

		public HatSpriteProvider.HatData orientationDownBaby;

		public HatSpriteProvider.HatData orientationCameraBaby;
	}

	public enum Hat
	{
		kHatNone,
		kHatCowboy,
		kHatZylinder,
		kHatBasecap,
		kHatBeret,
		kHatChinese,
		kHatSombrero,
		kHatViking,
		kHatFootball,
		kHatScarf,
		kHatPirate,
		kHatFloppy,
		kHatShepherd,
		kHatFeather,
		kHatSoldier,
		kHatFemale01,
		kHatFemale02,
		kHatFemale03,
		kHatFemale04,
		kHatFemale05,
		kHatFemale06
	}

	private enum HatLayout
	{
		kLayoutFront = 1,
		kLayoutMiddle,
		kLayoutBack
	}

	public HatSpriteProvider.HatSpriteData[] hatData;

	/// <summary>
	/// Keys come from GetIndex. Each value maps kDown, kUp and kFront to sprites, and any of these
	/// sprites may be null.
	/// </summary>
	private static Dictionary<int, Dictionary<HatSpriteAnimationData.HatOrientation, Sprite>> sHats;

	private void Awake()
	{
		// Dictionary.Add throws on a repeated key, so each hat may appear only once in hatData.
		HatSpriteProvider.sHats = new Dictionary<int, Dictionary<HatSpriteAnimationData.HatOrientation, Sprite>>();
		HatSpriteProvider.HatSpriteData[] array = this.hatData;
		for (int i = 0; i < array.Length; i++)
		{
			HatSpriteProvider.HatSpriteData hatSpriteData = array[i];
			this.AddEntry(HatSpriteProvider.GetIndex(hatSpriteData.hat, HatSpriteProvider.HatLayout.kLayoutFront, false), hatSpriteData.orientationDown.spriteFront, hatSpriteData.orientationUp.spriteFront, hatSpriteData.orientationCamera.spriteFront);
			this.AddEntry(HatSpriteProvider.GetIndex(hatSpriteData.hat, HatSpriteProvider.HatLayout.kLayoutMiddle, false), hatSpriteData.orientationDown.spriteMiddle, hatSpriteData.orientationUp.spriteMiddle, hatSpriteData.orientationCamera.spriteMiddle);
			this.AddEntry(HatSpriteProvider.GetIndex(hatSpriteData.hat, HatSpriteProvider.HatLayout.kLayoutBack, false), hatSpriteData.orientationDown.spriteBack, hatSpriteData.orientationUp.spriteBack, hatSpriteData.orientationCamera.spriteBack);
			// Baby hats have no middle layer and no up-facing sprite, so kUp is stored as null.
			this.AddEntry(HatSpriteProvider.GetIndex(hatSpriteData.hat, HatSpriteProvider.HatLayout.kLayoutFront, true), hatSpriteData.orientationDownBaby.spriteFront, null, hatSpriteData.orientationCameraBaby.spriteFront);
			this.AddEntry(HatSpriteProvider.GetIndex(hatSpriteData.hat, HatSpriteProvider.HatLayout.kLayoutBack, true), hatSpriteData.orientationDownBaby.spriteBack, null, hatSpriteData.orientationCameraBaby.spriteBack);
		}
	}

	private void AddEntry(int id, Sprite down, Sprite up, Sprite front)
	{
		HatSpriteProvider.sHats.Add(id, new Dictionary<HatSpriteAnimationData.HatOrientation, Sprite>());
		HatSpriteProvider.sHats[id].Add(HatSpriteAnimationData.HatOrientation.kDown, down);
		HatSpriteProvider.sHats[id].Add(HatSpriteAnimationData.HatOrientation.kUp, up);
		HatSpriteProvider.sHats[id].Add(HatSpriteAnimationData.HatOrientation.kFront, front);
	}

	/// <summary>
	/// Packs hat, layer and age into one int: hat * 100 plus the layer (1 to 3), plus 50 when
	/// isBaby is false. For kHatCowboy (1) the adult front key is 151 and the baby front key is
	/// 101, so keys never collide while layers stay below 50.
	/// </summary>
	private static int GetIndex(HatSpriteProvider.Hat hat, HatSpriteProvider.HatLayout hatLayout, bool isBaby)
	{
		if (isBaby)
		{
			return (int)hat * 100 + (int)hatLayout;
		}
		return (int)hat * 100 + 50 + (int)hatLayout;
	}

	public static void GetHatSprites(HatSpriteProvider.Hat hat, out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> frontSprites, out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> middleSprites, out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> backSprites)
	{
		// The indexer throws KeyNotFoundException for a hat that has no hatData entry.
		frontSprites = HatSpriteProvider.sHats[HatSpriteProvider.GetIndex(hat, HatSpriteProvider.HatLayout.kLayoutFront, false)];
		middleSprites = HatSpriteProvider.sHats[HatSpriteProvider.GetIndex(hat, HatSpriteProvider.HatLayout.kLayoutMiddle, false)];
		backSprites = HatSpriteProvider.sHats[HatSpriteProvider.GetIndex(hat, HatSpriteProvider.HatLayout.kLayoutBack, false)];
	}

	public static void GetBabyHatSprites(HatSpriteProvider.Hat hat, out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> fronSprites, out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> backSprites)
	{
		fronSprites = HatSpriteProvider.sHats[HatSpriteProvider.GetIndex(hat, HatSpriteProvider.HatLayout.kLayoutFront, true)];
		backSprites = HatSpriteProvider.sHats[HatSpriteProvider.GetIndex(hat, HatSpriteProvider.HatLayout.kLayoutBack, true)];
	}
}
