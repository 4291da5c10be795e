/*
 * Picks a consumable's sprite and matching collider mesh from ranges keyed by how full it is, in
 * percent. UpdateVisual first resolves components through GetRequiredComponents. If any matching
 * range still holds the current pair, it keeps that pair. Otherwise it picks a random matching
 * range and a random sprite from it, applies both to the renderer and collider, bounces the object
 * when BounceOnTap is present, and remembers the pair.
 */
using System.Linq;
using UnityEngine;

public class SpriteConsumable : SaveableConsumable
{
	public SpriteRange[] range;

	private SpriteRenderer mRenderer;

	private MeshCollider mCollider;

	private BounceOnTap mBounceOnTap;

	private Sprite currentSprite;

	private Mesh currentMesh;

	protected void Start()
	{
		GetRequiredComponents();
	}

	public override void UpdateVisual()
	{
		if (!GetRequiredComponents())
		{
			return;
		}
		if (range != null && range.Length > 0)
		{
			// Both range bounds are inclusive: 40 of 40 gives 100, which matches every range whose
			// maxValue reaches 100.
			float percentage = consumeValue / maxConsumeValue * 100f;
			SpriteRange[] array = range.Where((SpriteRange x) => x.minValue <= percentage && x.maxValue >= percentage).ToArray();
			// Keeping a pair that is still valid stops repeated calls within the same band from
			// reshuffling the sprite or bouncing again.
			if (array.Any((SpriteRange x) => x.availiableSprites.Any((SpriteWithColliderMesh a) => a.sprite == currentSprite && a.mesh == currentMesh)))
			{
				return;
			}
			SpriteRange spriteRange;
			if (array.Length == 1)
			{
				spriteRange = array[0];
			}
			else
			{
				// Only an empty match set gets here, since exactly one match is handled above.
				if (array.Length <= 1)
				{
					this.Log(true, "Sprites missing for : " + consumeValue);
					return;
				}
				spriteRange = array[Random.Range(0, array.Length)];
			}
			SpriteWithColliderMesh spriteWithColliderMesh = spriteRange.availiableSprites[Random.Range(0, spriteRange.availiableSprites.Length)];
			Sprite sprite = spriteWithColliderMesh.sprite;
			Mesh mesh = spriteWithColliderMesh.mesh;
			mRenderer.sprite = sprite;
			mCollider.sharedMesh = mesh;
			if (mBounceOnTap != null)
			{
				mBounceOnTap.TriggerBounce(false, 0.25f, 1.1f);
			}
			currentSprite = sprite;
			currentMesh = mesh;
		}
		else
		{
			this.Log(true, "Can not update Sprites for \"{0}\"", consumableTypeName);
		}
	}

	/// <summary>
	/// Caches components lazily. BounceOnTap may stay null, but a missing tagged SpriteRenderer or
	/// child MeshCollider logs a message and returns false.
	/// </summary>
	private bool GetRequiredComponents()
	{
		if (mBounceOnTap == null)
		{
			mBounceOnTap = GetComponent<BounceOnTap>();
		}
		if (mRenderer == null)
		{
			Transform childWithTag = transform.GetChildWithTag("SpriteConsumableMain");
			if (childWithTag != null)
			{
				mRenderer = childWithTag.GetComponent<SpriteRenderer>();
				if (mRenderer == null)
				{
					this.Log(true, "No SpriteRenderer found, that is tagged with \"SpriteConsumableMain\".");
					return false;
				}
			}
			else
			{
				this.Log(true, "No SpriteRenderer found, that is tagged with \"SpriteConsumableMain\".");
				return false;
			}
		}
		if (mCollider == null)
		{
			mCollider = GetComponentInChildren<MeshCollider>();
			if (mCollider == null)
			{
				this.Log(true, "No MeshCollider found.");
				return false;
			}
		}
		return true;
	}
}
