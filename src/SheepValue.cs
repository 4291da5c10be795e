/*
 * Holds one sheep need as a float between -100 and 100, along with that need's effects on mood,
 * wool and health. Writing value goes through the virtual setValue, so each subclass clamps the
 * value and recomputes its rates and state, and the + and - operators do the same. Update drifts
 * the value by valueChangeOverTime each frame and eases that rate toward
 * valueChangeOverTimeTarget. Reset restores the configured defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class SheepValue
{
    /// <summary>
    /// When set, every class here stops the value at -49, so the need never drops into the Low band
    /// or below.
    /// </summary>
    public bool constrainValue;
    public const float LIMIT_MIN = -100f;
    public const float LIMIT_LETHAL = -80f;
    public const float LIMIT_VERY_LOW = -60f;
    public const float LIMIT_LOW = -50f;
    public const float LIMIT_SATISFIED = 50f;
    public const float LIMIT_MAX = 100f;
    [HideInInspector]
    public float defaultMoodChange;
    [HideInInspector]
    public float defaultWoolChange;
    [HideInInspector]
    public float defaultHealthChange;
    [HideInInspector]
    public float defaultValueChangeOverTime;
    [HideInInspector]
    public float defaultValueChangeOverTimeTarget;
    [HideInInspector]
    public float defaultSpeed;
    public float defaultValue;
    public float speed = 1f;
    private const float VALUE_CHANGE_OVER_TIME_TARGET_DELAY = 5f;
    private const float VALUE_CHANGE_OVER_TIME_MIN = -100f;
    private const float VALUE_CHANGE_OVER_TIME_MAX = 0f;
    public Sprite ThoughtBubbleSprite;
    [SerializeField]
    protected float _value;
    public float valueInLastFrame;
    public float moodChange;
    public float woolChange;
    public float healthChange;
    public float valueChangeOverTime;
    public float valueChangeOverTimeTarget;
    public bool hasAttentionSlot;
    public FlockSheep.Needs need;
    private Type _tutorialType;
    public float value
    {
        get
        {
            return this._value;
        }
        set
        {
            // Goes through the virtual setValue, so assignments, Update and Reset all run the
            // subclass's clamping and rate logic.
            this.setValue(value);
        }
    }
    public virtual Type tutorialType
    {
        get
        {
            return this._tutorialType;
        }
    }
    
    public virtual bool IsImportant()
    {
        return this.value < LIMIT_LOW;
    }
    
    public virtual void setValue(float newValue)
    {
		// The base class keeps no rates. It only clamps to -100..100 and, under constrainValue,
		// floors the value at -49.
		_value = Mathf.Clamp(newValue, LIMIT_MIN, LIMIT_MAX);
        if (this.constrainValue && this._value <= LIMIT_LOW + 1f)
        {
            _value = LIMIT_LOW + 1f;
		}
	}
    public void Update(float dt, bool decreaseValues = true)
    {
        // A positive rate only recovers a negative value and stops at 0, e.g. -10 with rate 4 and
        // dt 0.5 becomes -8. A negative rate lowers the value toward -100 and is skipped when
        // decreaseValues is false.
        if (this.valueChangeOverTime > 0f && this.value < 0f)
        {
            this.value = Mathf.Min(this.value + this.valueChangeOverTime * dt, 0f);
        }
        else
        {
            if (this.valueChangeOverTime < 0f && this.value > LIMIT_MIN && decreaseValues)
            {
                this.value = Mathf.Max(this.value + this.valueChangeOverTime * dt, LIMIT_MIN);
            }
        }
        // The rate eases toward its target by target/5 per second, so it settles within about 5
        // seconds. The step always moves the rate toward the target, and the Min or Max stops it
        // at the target.
        if (this.valueChangeOverTime < this.valueChangeOverTimeTarget)
        {
            this.valueChangeOverTime = Mathf.Min(this.valueChangeOverTime + dt * Mathf.Abs(this.valueChangeOverTimeTarget) / VALUE_CHANGE_OVER_TIME_TARGET_DELAY, this.valueChangeOverTimeTarget);
        }
        else
        {
            if (this.valueChangeOverTime > this.valueChangeOverTimeTarget)
            {
                this.valueChangeOverTime = Mathf.Max(this.valueChangeOverTime - dt * Mathf.Abs(this.valueChangeOverTimeTarget) / VALUE_CHANGE_OVER_TIME_TARGET_DELAY, this.valueChangeOverTimeTarget);
            }
        }
    }
    public override string ToString()
    {
        return string.Format("[SheepValue: value={0}]", this.value);
    }
    public virtual void Reset()
    {
        // The value is written first because subclass setValue overwrites moodChange, woolChange
        // and healthChange, so the defaults assigned after it win.
        this.value = this.defaultValue;
        this.moodChange = this.defaultMoodChange;
        this.woolChange = this.defaultWoolChange;
        this.healthChange = this.defaultHealthChange;
        this.valueChangeOverTime = this.defaultValueChangeOverTime;
        this.valueChangeOverTimeTarget = this.defaultValueChangeOverTimeTarget;
        this.speed = this.defaultSpeed;
        this.hasAttentionSlot = false;
    }
    /// <summary>
    /// Returns the unclamped sum, not the stored value: a value of 90 plus 20 stores 100 but
    /// returns 110.
    /// </summary>
    public static float operator +(SheepValue a, float b)
    {
        float oldValue = a.value;
        float newValue = oldValue + b;
        a.setValue(newValue);
        return newValue;
    }
    public static float operator -(SheepValue a, float b)
    {
        float oldValue = a.value;
        float newValue = oldValue - b;
        a.setValue(newValue);
        return newValue;
    }
    public enum State
    {
        Satisfied,
        Normal,
        Low,
        VeryLow,
        Lethal
    }
}
