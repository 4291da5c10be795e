/*
 * Tracks a sheep's energy, whose only effect is a mood penalty when the stored value was below
 * -60. isSleepy reports values below -50. The bands use the value from before the write, and the
 * drift rate is reset only in the normal band.
 */
using System;
using UnityEngine;

[Serializable]
public class EnergySheepValue : SheepValue
{
    public SheepValue.State state = SheepValue.State.Normal;
    private bool _isSleepy;
    private const float MAX_MOOD_CHANGE = -3f;
    /// <summary>
    /// Reading isSleepy also stores the result in _isSleepy.
    /// </summary>
    public bool isSleepy
    {
        get
        {
            if (this._value < LIMIT_LOW)
            {
                _isSleepy = true;
            }
            else
            {
                _isSleepy = false;
            }
            return _isSleepy;
        }
    }
    public override void setValue(float newValue)
    {
        SheepValue.State state = SheepValue.State.Normal;
        this.moodChange = 0f;
        this.healthChange = 0f;
        this.woolChange = 0f;
        if (this._value < LIMIT_VERY_LOW)
        {
            state = SheepValue.State.Lethal;
            // Scales from 0 at -60 to 1 at -100, e.g. a stored -80 gives 0.5 and mood -1.5.
            float time = (this._value - LIMIT_VERY_LOW) / -40f;
            this.moodChange = MAX_MOOD_CHANGE * time;
        }
        else
        {
            if (this._value < LIMIT_LOW)
            {
                state = SheepValue.State.Low;
            }
            else
            {
                if (Mathf.Sign(newValue - this._value) != Mathf.Sign(this.valueChangeOverTime))
                {
                    this.valueChangeOverTime = 0f;
                }
            }
        }
        this._value = Mathf.Clamp(newValue, LIMIT_MIN, LIMIT_MAX);
        this.state = state;
        if (this.constrainValue && this._value <= -49f)
        {
            this._value = -49f;
            this.state = SheepValue.State.Normal;
        }
    }
}
