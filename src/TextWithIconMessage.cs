using UnityEngine;

/// <summary>
/// A queued message with an icon at the left of its text. MessageText and sprite must be set before
/// the message is shown.
/// </summary>
public class TextWithIconMessage : TextOnlyMessage {

	public Sprite sprite;

	protected override void CreateContent(){
		Vector3 size = mBackgroundRenderer.bounds.size;
		float iconSize = size.y * 0.8f;

		GameObject iconObject = new GameObject("Icon");
		iconObject.layer = gameObject.layer;
		iconObject.transform.parent = transform;
		SpriteRenderer iconRenderer = iconObject.AddComponent<SpriteRenderer>();
		iconRenderer.sprite = sprite;
		// The icon fills a square at the left end; the text takes the rest of the width.
		Vector3 spriteSize = sprite.bounds.size;
		iconObject.transform.localScale = Vector3.one * (iconSize / Mathf.Max(spriteSize.x, spriteSize.y));
		iconObject.transform.localPosition = new Vector3(-size.x * 0.5f + size.y * 0.5f, 0f, -0.05f);

		float textWidth = size.x - size.y * 1.2f;
		CreateText(new Vector2(textWidth, size.y * 0.6f), size.x * 0.5f - size.y * 0.1f - textWidth * 0.5f);
	}
}
