using UnityEngine;

/// <summary>
/// Manages all names of grass sprites
/// </summary>
public class ColorizeManager : MonoBehaviour
{
    /// <summary>
    /// String values to determine if a sprite is grass.
    /// </summary>
    public string[] grassNames;
    public string[] stoneNames;

    public bool IsGrass(Sprite sprite)
    {
        for (int i = 0; i < grassNames.Length; i++)
        {
            // Exact, case-sensitive name match; grassNames must be set and have no null entry,
            // else this throws.
            if (grassNames[i].Equals(sprite.name))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsStone(Sprite sprite)
    {
        for (int i = 0; i < stoneNames.Length; i++)
        {
            if (stoneNames[i].Equals(sprite.name))
            {
                return true;
            }
        }

        return false;
    }
}
