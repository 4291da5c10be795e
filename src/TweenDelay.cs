/*
 * Pauses a sequence for a fixed time using WaitForSeconds, which follows scaled game time;
 * skipping it does nothing.
 */
using System.Collections;
using UnityEngine;

public class TweenDelay : Tween
{
	private float mDelay;

	public TweenDelay(float delay)
	{
		mDelay = delay;
	}

	public override IEnumerator Run()
	{
		yield return new WaitForSeconds(mDelay);
	}

	public override void Skip()
	{
	}
}
