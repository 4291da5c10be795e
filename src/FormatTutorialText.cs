/*
 * Horizontally centres a tutorial layout once at start-up. It localizes each text, takes the span
 * from lowestSprite's left edge to the furthest right text edge, and shifts this object's local x
 * by that span's midpoint. With no lowestSprite, both ends stay 0 and nothing moves.
 */
using UnityEngine;

public class FormatTutorialText : MonoBehaviour
{
    public LocalizeText[] tutorialTexts;
    public SpriteRenderer lowestSprite;

    void Start()
    {
        float minX = 0.0f;
        float maxX = 0.0f;

        if (lowestSprite != null)
        {
            // The sprite's left edge in parent-local space. Unlike the text width, the sprite
            // bounds are not multiplied by scale.
            minX = lowestSprite.transform.localPosition.x + lowestSprite.sprite.bounds.min.x;

            for (int i = 0; i < tutorialTexts.Length; ++i)
            {
                LocalizeText tutorialText = tutorialTexts[i];
                if (tutorialText != null)
                {
                    // Localized before measuring, so the mesh bounds reflect the displayed text.
                    tutorialText.Localize();
                    float xPos = tutorialText.transform.localPosition.x + tutorialText.ccText.mesh.bounds.max.x * tutorialText.transform.localScale.x;

                    // maxX starts at 0, so texts ending left of 0 never lower it.
                    if (xPos > maxX)
                    {
                        maxX = xPos;
                    }
                }
            }
        }

        // For example, minX −2 and maxX 6 shift the object by 2 to the left, making the span run
        // from −4 to 4.
        transform.localPosition -= new Vector3((maxX + minX) / 2.0f, 0.0f, 0.0f);
    }
}
