/*
 * Holds the front and back sprite renderers for one wool size.
 */
using UnityEngine;

[System.Serializable]
public class WoolRenderer
{

	public SpriteRenderer mFront;
	public SpriteRenderer mBack;
	
	public WoolRenderer()
	{

	}
}
