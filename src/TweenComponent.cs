/*
 * Plays tweens one after another as nested coroutines on this component, optionally looping, and
 * by default removes the component at the end. Skip applies the end state of the current and
 * remaining tweens, then stops both coroutines.
 */
using UnityEngine;
using System.Collections;

public class TweenComponent : MonoBehaviour
{
	public bool repeatForever;
	public bool destroyOnFinish = true;
	private IEnumerator mainCoroutine;
	private IEnumerator currentCoroutine;
	private Tween[] mTweens;
	private int mIndex;

	public void Skip()
	{
		// Starts at the current index, so tweens already played are not skipped again; the one in
		// progress is included.
		for(int i = mIndex; i < mTweens.Length; ++i)
		{
			mTweens[i].Skip();
		}

		if (mainCoroutine != null) { StopCoroutine(mainCoroutine); }
		if (currentCoroutine != null) { StopCoroutine(currentCoroutine); }
	}

	public void RunInternally(params Tween[] tweens)
	{
		mainCoroutine = Run(tweens);
		StartCoroutine(mainCoroutine);
	}

	public IEnumerator Run(params Tween[] tweens)
	{
		mTweens = tweens;
		do
		{
			for(mIndex = 0; mIndex < tweens.Length; ++mIndex)
			{
				currentCoroutine = tweens[mIndex].Run();
				// Waits for each nested coroutine to end before starting the next one.
				yield return StartCoroutine(currentCoroutine);
			}
		} while (repeatForever);

		if (destroyOnFinish)
		{
			Destroy(this);
		}
		
		yield return null;
	}
}
