/*
 * Wraps one GameObject's SpriteRenderer. Init must run first, because the other methods do nothing
 * while the renderer is null.
 */
using UnityEngine;

[System.Serializable]
public class SpriteAnimationData {

	protected GameObject gameObject;
	protected SpriteRenderer renderer;

	public SpriteAnimationData() {}

	public Transform parent {
		get { return gameObject.transform.parent; }
	}

	public void Init(GameObject g, Material m) {
		gameObject = g;
		renderer = gameObject.GetComponent<SpriteRenderer>();

		// Any existing SpriteRenderer is removed at once, so the added one starts fresh with the
		// material set as shared.
		GameObject.DestroyImmediate(renderer);

		renderer = gameObject.AddComponent<SpriteRenderer>();
		renderer.sharedMaterial = m;
	}

	public void SetMaterial(Material newMaterial) {
		if (renderer != null) {
			renderer.material = newMaterial;
		}
	}

	public void SetActive(bool active) {
		if (renderer != null) {
			renderer.enabled = active;
		}
	}
}
