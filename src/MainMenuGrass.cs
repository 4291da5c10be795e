/*
 * Picks a random grass sprite and raises the child renderer by 90% of the sprite's half-height, so
 * its base sits slightly below this object's origin. Activation and deactivation do nothing.
 */
using UnityEngine;

public class MainMenuGrass : MonoBehaviour, IMenuBackgroundObject
{
	public Sprite[] sprites;
	
	public void CreatedBackgroundObject()
	{
        SpriteRenderer grassRenderer = GetComponentInChildren<SpriteRenderer>();
        grassRenderer.sprite = sprites[Random.Range(0, sprites.Length)];
        grassRenderer.transform.localPosition = new Vector3(0, grassRenderer.bounds.extents.y * 0.9f, 0);
	}

    public void ActivateBackgroundObject()
    {

    }

	public void DeactivateBackgroundObject()
	{

    }
}
