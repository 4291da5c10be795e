using UnityEngine;

/// <summary>
/// World shadow zone colorization
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/ShadowZone")]
public class ShadowZone : ColorZone
{
    /// <summary>
    /// Color of this shadow source.
    /// </summary>
    public Color shadowColor = Color.white;

    protected override void SetColor(ColorizableObject obj, float value)
    {
        // get brightness between [0.2, 1.0] because there's never a full shadow
        float darkness = ((1 - DayController.dayTimeValue) * 0.8f);
        float range = 1 - shadowColor.r;
        float goal = Mathf.Lerp(1, shadowColor.r + (range * darkness), value);
        // The zone itself is the shadow source key, so each zone keeps one entry per object.
        obj.SetShadow(gameObject, goal);
    }
}
