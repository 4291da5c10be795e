using UnityEngine;

[AddComponentMenu( "CloudsAndSheep/Animation/AnimatedBabySprite" )]
public class AnimatedBabySprite : AnimatedSprite
{
	/// <summary>
	/// Down orientation fills the default renderers and front orientation fills the camera
	/// renderers.
	/// </summary>
	public HatSpriteAnimationData.HatOrientation orientation;
}
