/*
 * Shows one hat sprite chosen by orientation. SetSprites and SetOrientation each store their value
 * and then reapply the matching sprite to the renderer that the base class Init assigns.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HatSpriteAnimationData : SpriteAnimationData {

	public enum HatOrientation { kDown, kUp, kFront };

	HatOrientation spriteOrientation;
	Dictionary<HatOrientation, Sprite> sprites = new Dictionary<HatOrientation, Sprite>();

	public HatSpriteAnimationData() {
	}

	public void SetSprites(Dictionary<HatOrientation, Sprite> newSprites) {
		sprites = newSprites;
		SetSpriteByCurrentOrientation();
	}

	public void SetOrientation(HatOrientation newOrientation) {
		spriteOrientation = newOrientation;
		SetSpriteByCurrentOrientation();
	}

	void SetSpriteByCurrentOrientation() {
		if (renderer != null) {
			// A missing orientation clears the sprite so the previous one is not left showing.
			// Before Init there is no renderer, and nothing changes.
			if (sprites.ContainsKey(spriteOrientation)) {
				renderer.sprite = sprites[spriteOrientation];
			} else {
				renderer.sprite = null;
			}
		}
	}
}
