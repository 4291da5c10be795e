/*
 * Plays tweens in order; the caller starts the returned enumerator as a coroutine. Each call takes
 * a new run id and stops the child coroutine of the previous run, so older runs exit at their next
 * id check. A run that finishes removes the component.
 */
using System.Collections;
using UnityEngine;

public class TweenSequence : MonoBehaviour
{
	private Coroutine mCurrent;
	private int mRunId;

	public IEnumerator Run(params Tween[] tweens)
	{
		int id = ++mRunId;
		if (mCurrent != null) StopCoroutine(mCurrent);

		foreach(Tween tween in tweens)
		{
			if (id != mRunId) yield break;
			mCurrent = StartCoroutine(tween.Run());
			yield return mCurrent;
		}

		if (id != mRunId) yield break;
		Destroy(this);
		yield return null;
	}
}
