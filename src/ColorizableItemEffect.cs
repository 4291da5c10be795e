using UnityEngine;

public class ColorizableItemEffect : ColorizableObject
{
    /// <summary>
    /// Custom values which may be set if ShowOutlineEffect is triggered.
    /// </summary>
    private Color mSecondaryColor = Color.white;

    public override void UpdateColor(bool forceUpdate)
    {
        if (this != null)
        {
            // Shadow multiplies the base color and light adds on top; alpha carries light
            // intensity, not the base alpha.
            Color defaultColor = mDefaultColor * mShadowColor + mLightColor;
            Color secondaryColor = mSecondaryColor * mShadowColor + mLightColor;
            defaultColor.a = mLightIntensity;
            secondaryColor.a = mLightIntensity;

            // update renderer colors
            if (mRenderer != null)
            {
                for (int i = 0; i < mRenderer.Length; i++)
                {
                    // Renderers tagged AnimatedObject get the secondary color; tags are set by
                    // SetSecondaryColor.
                    if (mRenderer[i].CompareTag("AnimatedObject"))
                    {
                        mRenderer[i].color = secondaryColor;
                    }
                    else
                    {
                        mRenderer[i].color = defaultColor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Callback function to SavedGame.
    /// </summary>
    /// <param name="color">Color to use for colorization.</param>
    /// <param name="parts">Name of the renderer to change the color of.</param>
    public void SetSecondaryColor(Color color, string[] parts)
    {
        // May run before Start, so Init guarantees mRenderer is filled.
        Init();
        mSecondaryColor = color;

        // apply a color to the renderer object with matching name
        for (int i = 0; i < mRenderer.Length; i++)
        {
            // Matching renderers are tagged and all others untagged, so an earlier selection is
            // fully replaced.
            if (System.Array.Exists(parts, x => x == mRenderer[i].name))
            {
                mRenderer[i].tag = "AnimatedObject";
            }
            else
            {
                mRenderer[i].tag = "Untagged";
            }
        }

        UpdateColor(true);
    }

    /// <summary>
    /// Callback function to SavedGame.
    /// Resets SecondaryColor and all renderer tags.
    /// </summary>
    public void ResetColors()
    {
        // May run before Start, so Init guarantees mRenderer is filled.
        Init();
        mSecondaryColor = Color.white;

        for (int i = 0; i < mRenderer.Length; i++)
        {
            mRenderer[i].tag = "Untagged";
        }

        // Apply color to remove active outlines
        UpdateColor(true);
    }
}
