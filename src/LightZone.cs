using UnityEngine;

/// <summary>
/// World light zone colorzation
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/LightZone")]
public class LightZone : ColorZone
{
    /// <summary>
    /// Color of this light source.
    /// </summary>
    public Color lightColor = Color.white;

    protected override void SetColor(ColorizableObject obj, float value)
    {
        // Light adds at most a tenth of lightColor at the zone center; intensity drops to 0 there,
        // so alpha fades.
        Color goal = Color.Lerp(Color.black, lightColor, value * 0.1f);
        obj.SetLight(goal, 1 - value);
    }
}
