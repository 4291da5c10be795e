/*
 * Keeps health between -100 and 0, floored at -49 under constrainValue, and sets no mood, wool or
 * health rates.
 */
using System;
using UnityEngine;

[Serializable]
public class HealthSheepValue : SheepValue
{
    public override void setValue(float newValue)
    {
        this._value = Mathf.Clamp(newValue, -100f, 0f);
        if (this.constrainValue && this._value <= -49f)
        {
            this._value = -49f;
        }
    }
}
