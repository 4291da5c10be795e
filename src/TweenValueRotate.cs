/*
 * Rotates a transform's local Euler angles by eased progress. Mathf.LerpAngle takes the shorter
 * way round on each axis, e.g. 350 to 10 degrees passes through 0 and spans 20 degrees.
 */
using UnityEngine;


public class TweenValueRotate : TweenValueTransform
{

	public TweenValueRotate(Transform value, Vector3 start, Vector3 end, float duration, TweenType type) : base(value, start, end, duration, type)
	{
		UpdateValue += new ProgressAction(ChangeValue);
	}

	public override void ChangeValue(float progress)
	{
		mValue.localEulerAngles = new Vector3(Mathf.LerpAngle(mStart.x, mEnd.x, progress),
			Mathf.LerpAngle(mStart.y, mEnd.y, progress),
			Mathf.LerpAngle(mStart.z, mEnd.z, progress));
	}
}
