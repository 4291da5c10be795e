/*
 * Tracks a sheep's warmth, clamped to -100..25 rather than 100. Cold penalties are chosen from the
 * value stored before each write. isFreezing is true whenever the last write left a health loss,
 * and IsImportant flags values below -25.
 */
using System;
using UnityEngine;

[Serializable]
public class HeatSheepValue : SheepValue
{
    public SheepValue.State state = SheepValue.State.Normal;
    private bool _isFreezing;
    public static readonly float[] heatByWoolsize = new float[]
    {
        0f,
        0.75f,
        1.5f,
        1.75f,
        2f,
        2.25f
    };
    private const float MAX_MOOD_CHANGE = -3f;
    private const float MAX_HEALTH_CHANGE = -1f;
    private const float MAX_WOOL_CHANGE = -1f;
    private const float MAX_HEAT = 25f;
    public bool isFreezing
    {
        get
        {
            // isFreezing depends only on healthChange, so it reflects the last setValue call
            // rather than the current value.
            if (this.healthChange < 0f)
            {
                _isFreezing = true;
            }
            else
            {
                _isFreezing = false;
            }
            return _isFreezing;
        }
    }
    public override bool IsImportant()
    {
        return this.value < -25f;
    }

    public override void setValue(float newValue)
    {
        SheepValue.State state = SheepValue.State.Normal;
        this.moodChange = 0f;
        this.healthChange = 0f;
        this.woolChange = 0f;
        if (this._value < LIMIT_LETHAL)
        {
            state = SheepValue.State.Lethal;
            this.moodChange = MAX_MOOD_CHANGE;
            this.healthChange = MAX_HEALTH_CHANGE;
            this.woolChange = MAX_WOOL_CHANGE;
        }
        else
        {
            if (this._value < LIMIT_LOW)
            {
                state = SheepValue.State.Low;
                // Scales from 0 at -50 to 1 at -80, where it meets the Lethal values. For example,
                // a stored -65 gives 0.5, so mood -1.5, health -0.5 and wool -0.5.
                float severity = (this._value - LIMIT_LOW) / -30f;
                this.moodChange = MAX_MOOD_CHANGE * severity;
                this.healthChange = MAX_HEALTH_CHANGE * severity;
                this.woolChange = MAX_WOOL_CHANGE * severity;
            }
            else
            {
                if (Mathf.Sign(newValue - this._value) != Mathf.Sign(this.valueChangeOverTime))
                {
                    this.valueChangeOverTime = 0f;
                }
            }
        }
        // Only a strictly rising value cancels the health loss, so an unchanged value keeps
        // freezing the sheep.
        if (newValue - this._value > 0f && this.healthChange < 0f)
        {
            this.healthChange = 0f;
        }
        this._value = Mathf.Clamp(newValue, LIMIT_MIN, MAX_HEAT);
        this.state = state;
        if (this.constrainValue && this._value <= -49f)
        {
            this._value = -49f;
            this.state = SheepValue.State.Normal;
        }
    }
}
