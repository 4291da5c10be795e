/*
 * Tags a sprite with its hat type, draw layout and usage, which controllers read to sort hat
 * sprites.
 */
using UnityEngine;

[AddComponentMenu( "CloudsAndSheep/Animation/AnimatedSprite" )]
public class AnimatedSprite : MonoBehaviour
{
	public enum HatType
	{
		kNone = 0,
		kHat,
		kHelmet,
	}
	
	public enum HatLayout
	{
		kFront = 0,
		kMiddle,
		kBack,
	}

	public enum HatUsage
	{
		kDefault = 0,
		kFlying,
	}

	public HatType type;
	public HatLayout layout;
	public HatUsage usage;
}
