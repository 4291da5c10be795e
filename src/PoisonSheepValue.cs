/*
 * Tracks poisoning, where lower values mean a stronger poison that costs mood, health and wool.
 * The isPoisoned getter keeps a hysteresis flag that setValue reads for the band between -50 and
 * -40. The same value can therefore hurt or not, depending on whether the sheep went below -50
 * since it last recovered.
 */
using System;
using UnityEngine;

[Serializable]
public class PoisonSheepValue : SheepValue
{
    public SheepValue.State state = SheepValue.State.Normal;
    private bool _isPoisoned;
    private const float MAX_MOOD_CHANGE = -3f;
    private const float MAX_HEALTH_CHANGE = -1f;
    private const float MAX_WOOL_CHANGE = -1f;
    public const float LIMIT_LITTLE = -40f;
    public override Type tutorialType
    {
        get
        {
            return typeof (TutorialPoison);
        }
    }
    public bool isPoisoned
    {
        get
        {
            // The flag turns on below -50 and turns off only above -40, so a value of -45 keeps
            // whatever state it had. Reading the property is what updates the flag.
            if (this._isPoisoned && this._value > LIMIT_LITTLE)
            {
                _isPoisoned = false;
            }
            else
            {
                if (!this._isPoisoned && this._value < LIMIT_LOW)
                {
                    _isPoisoned = true;
                }
            }
            return _isPoisoned;
        }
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
                // Scales from 0 at -40 to 1 at -80, where it meets the Lethal values. For example,
                // a stored -60 gives 0.5, so mood -1.5, health -0.5 and wool -0.5.
                float time = (this._value - LIMIT_LITTLE) / LIMIT_LITTLE;
                this.moodChange = Mathf.Lerp(0f, MAX_MOOD_CHANGE, time);
                this.healthChange = Mathf.Lerp(0f, MAX_HEALTH_CHANGE, time);
                this.woolChange = Mathf.Lerp(0f, MAX_WOOL_CHANGE, time);
            }
            else
            {
                if (this._value < LIMIT_LITTLE)
                {
                    // Between -50 and -40, only a sheep that already went below -50 keeps
                    // suffering. For example, -45 gives 0.125, so mood -0.375.
                    if (this.isPoisoned)
                    {
                        float time = (this._value - LIMIT_LITTLE) / LIMIT_LITTLE;
                        this.moodChange = Mathf.Lerp(0f, MAX_MOOD_CHANGE, time);
                        this.healthChange = Mathf.Lerp(0f, MAX_HEALTH_CHANGE, time);
                        this.woolChange = Mathf.Lerp(0f, MAX_WOOL_CHANGE, time);
                    }
                }
                else
                {
                    if (Mathf.Sign(newValue - this._value) != Mathf.Sign(this.valueChangeOverTime))
                    {
                        this.valueChangeOverTime = 0f;
                    }
                }
            }
        }
        if (newValue - this._value > 0f && this.healthChange < 0f)
        {
            this.healthChange = 0f;
        }
        this._value = Mathf.Clamp(newValue, LIMIT_MIN, LIMIT_MAX);
        this.state = state;
        if (this.constrainValue && this._value <= -49f)
        {
            this._value = -49f;
            this.state = SheepValue.State.Normal;
        }
    }
    public override void Reset()
    {
        base.Reset();
        // Clears the flag so that a reset sheep does not start out poisoned.
        this._isPoisoned = false;
    }
}
