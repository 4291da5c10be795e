/*
 * On Start, gives the text the small or big font that BitmapManager maps to its renderer's shared
 * material.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[RequireComponent(typeof(CCText))]
public class LocalizedCCText : MonoBehaviour
{
	protected void Start()
	{
		CCFont font = BitmapManager.GetFont(GetComponent<Renderer>().sharedMaterial);
		GetComponent<CCText>().Font = font;
	}
}
