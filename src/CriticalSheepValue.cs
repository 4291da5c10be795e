/*
 * Tracks one critical sheep need, where positive values slowly heal and satisfy the sheep and
 * negative values cost mood, wool and health in bands from Low down to Lethal. Each write through
 * setValue recomputes the change rates and the state, then clamps the value to -100..100.
 * IsImportant flags values below -25.
 */
using System;
using UnityEngine;

[Serializable]
public class CriticalSheepValue : SheepValue
{
    public SheepValue.State state = SheepValue.State.Normal;
    private const float MAX_MOOD_CHANGE = -3f;
    private const float MAX_HEALTH_CHANGE = -1f;
    private const float MAX_WOOL_CHANGE = -3f;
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
        if (newValue > 0f)
        {
            // Healing scales with the new value, e.g. 80 gives 0.25 * 80 / 100 = 0.2.
            this.healthChange = 0.25f * newValue / 100f;
            if (newValue > LIMIT_SATISFIED)
            {
                state = SheepValue.State.Satisfied;
                this.moodChange = 1f;
                this.woolChange = 0.05f;
            }
        }
        else
        {
            // The negative bands are chosen from the value stored before this write, not from
            // newValue, so a drop from -40 to -90 still uses the -40 band (Normal) on this write.
            if (this._value < LIMIT_LETHAL)
            {
                state = SheepValue.State.Lethal;
                this.moodChange = MAX_MOOD_CHANGE;
                this.healthChange = MAX_HEALTH_CHANGE;
                this.woolChange = MAX_WOOL_CHANGE;
            }
            else
            {
                if (this._value < LIMIT_VERY_LOW)
                {
                    state = SheepValue.State.VeryLow;
                    // Maps -60..-80 onto 0..1, e.g. -70 gives 0.5, mood -2.25, health -0.5, wool -2.
                    float time = (this._value - LIMIT_VERY_LOW) / -20f;
                    this.moodChange = Mathf.Lerp(-1.5f, MAX_MOOD_CHANGE, time);
                    this.healthChange = MAX_HEALTH_CHANGE * time;
                    this.woolChange = Mathf.Lerp(-1f, MAX_WOOL_CHANGE, time);
                }
                else
                {
                    if (this._value < LIMIT_LOW)
                    {
                        state = SheepValue.State.Low;
                        this.moodChange = -1.5f;
                        this.woolChange = -1f;
                    }
                }
            }
        }
        // Mathf.Sign returns 1 for zero, so an unchanged value counts as rising. A rising value
        // cancels any health loss but keeps the mood and wool penalties.
        float changeDirection = Mathf.Sign(newValue - this._value);
        if (changeDirection != Mathf.Sign(this.valueChangeOverTime))
        {
            this.valueChangeOverTime = 0f;
        }
        if (changeDirection > 0f && this.healthChange < 0f)
        {
            this.healthChange = 0f;
        }
        this._value = Mathf.Clamp(newValue, LIMIT_MIN, LIMIT_MAX);
        this.state = state;
        // Under constrainValue the value floors at -49 and the state reads Normal, but the rates
        // computed above are kept.
        if (this.constrainValue && this._value <= -49f)
        {
            this._value = -49f;
            this.state = SheepValue.State.Normal;
        }
    }
    public override void Reset()
    {
        base.Reset();
        this.state = SheepValue.State.Normal;
    }
}
