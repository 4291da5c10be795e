/*
 * Tracks play, clamped to -60..100 and flagged as important below zero.
 */
using System;
using UnityEngine;

[Serializable]
public class PlaySheepValue : SheepValue
{
    public static float MAX_MOOD_CHANGE = 3f;

    public override bool IsImportant()
    {
        return this.value < 0f;
    }

    public override void setValue(float newValue)
    {
        this._value = Mathf.Clamp(newValue, -60f, 100f);
        if (this.constrainValue && this._value <= -49f)
        {
            this._value = -49f;
        }
        this.moodChange = 0f;
        // Mood rises by 3 only when the write was clamped up below -50, e.g. newValue -70 stores
        // -60. Under constrainValue the stored -49 never qualifies.
        if (this._value > newValue && this._value < LIMIT_LOW)
        {
            this.moodChange = PlaySheepValue.MAX_MOOD_CHANGE;
        }
    }
}
