using UnityEngine;

/// <summary>
/// Shows the checkmarks that confirm progress of challenges and tutorials.
/// </summary>
public class CheckmarkController : MonoBehaviour
{
	public void ShowCheckmark(Vector3 position)
	{
		GameObject checkmarkObject = new GameObject("Checkmark");
		checkmarkObject.transform.position = position;
		SpriteRenderer spriteRenderer = checkmarkObject.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = PopupConfiguration.Checkmark();
		checkmarkObject.AddComponent<Checkmark>();
	}
}
