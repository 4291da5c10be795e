/*
 * Shared base that holds the target transform and the vector endpoints; each subclass must
 * implement ChangeValue and subscribe it to UpdateValue itself.
 */
using UnityEngine;

public abstract class TweenValueTransform : TweenValue
{
	public TweenValueTransform(Transform value, Vector3 start, Vector3 end, float duration, TweenType type) : base(duration, type)
	{
		mValue = value;
		mStart = start;
		mEnd = end;
	}

	public abstract override void ChangeValue(float progress);
	
	protected Transform mValue;
	
	protected Vector3 mStart;
	protected Vector3 mEnd;
}
