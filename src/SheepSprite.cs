/*
 * Marks a sheep sprite as default or wool and fetches its SpriteRenderer on first access, caching
 * it.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepSprite")]
public class SheepSprite : MonoBehaviour
{
	public enum SheepSpriteType
	{
		kDefault,
		kWool
	}

	public SheepSpriteType spriteType;

	private SpriteRenderer _spriteRenderer;

	public SpriteRenderer spriteRenderer
	{
		get
		{
			if (_spriteRenderer == null)
			{
				_spriteRenderer = base.gameObject.GetComponent<SpriteRenderer>();
			}
			return _spriteRenderer;
		}
	}
}
