/*
 * Scales a transform locally between two vectors by eased progress, subscribing ChangeValue like
 * the other transform tweens. The formula is unclamped, so eased values outside 0 to 1 extend past
 * the endpoints.
 */
using UnityEngine;


public class TweenValueScale : TweenValueTransform
{
	public TweenValueScale(Transform value, Vector3 start, Vector3 end, float duration, TweenType type) : base(value, start, end, duration, type)
	{
		UpdateValue += new ProgressAction(ChangeValue);
	}

	public override void ChangeValue(float progress)
	{
		mValue.localScale = new Vector3(mStart.x + (mEnd.x - mStart.x) * progress,
		                                mStart.y + (mEnd.y - mStart.y) * progress,
		                                mStart.z + (mEnd.z - mStart.z) * progress);
	}
}
