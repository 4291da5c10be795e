/*
 * Destroys a GameObject as a sequence step; a null or already destroyed target is left alone.
 */
using System.Collections;
using UnityEngine;

public class TweenDestroy : Tween
{
	private GameObject mTarget;

	public TweenDestroy(GameObject target)
	{
		mTarget = target;
	}

	public override IEnumerator Run()
	{
		if (mTarget != null)
		{
			Object.Destroy(mTarget);
		}

		yield return null;
	}

	public override void Skip()
	{
	}
}
