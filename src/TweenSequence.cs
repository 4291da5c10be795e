using System.Collections;
using UnityEngine;

/// <summary>
/// Runs tweens in order, then removes itself; starting a new run cancels the one already running
/// here.
/// </summary>
public class TweenSequence : MonoBehaviour
{
	public IEnumerator Run(params Tween[] tweens)
	{
		StopAllCoroutines();

		foreach(Tween tween in tweens)
		{
			yield return StartCoroutine(tween.Run());
		}

		Destroy(this);
		yield return null;
	}
}
