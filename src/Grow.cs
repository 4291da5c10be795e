/*
 * Pop-in scale animation that starts on Start and removes itself once done. It grows from
 * startScale, with y squashed by shrinkFactor, to 1.3 times the object's scale at start, using a
 * sine ease over factor times duration. It then settles back to that scale with a uniform cosine
 * ease. Finish can end it early and snap the scale into place.
 */
using UnityEngine;
using System.Collections;

public class Grow : MonoBehaviour
{
	private Vector3 targetScale;


	[HideInInspector]
	public Vector3 startScale = Vector3.zero;
	[HideInInspector]
	public float duration = 0.5f;
	[HideInInspector]
	public float factor = 0.75f;
	[HideInInspector]
	public float shrinkFactor = 0.4f;

	public void Start()
	{
		StartCoroutine(GrowAction());
	}

	public void Finish()
	{
		// targetScale is zero until the coroutine has captured it; in that case the current scale
		// is kept.
		transform.localScale = targetScale.sqrMagnitude == 0.0f ? transform.localScale : targetScale;
		Destroy(this);
	}

	private IEnumerator GrowAction()
	{
		targetScale = transform.localScale;
		
		startScale.y *= 1.0f - shrinkFactor;
		// Overshoot target; with duration 0.5 and factor 0.75, the growth phase lasts 0.375
		// seconds and the settle phase lasts 0.125 seconds.
		Vector3 temporaryTargetScale = targetScale * 1.3f;
		
		float time = 0.0f;
	
		while(time < duration)
		{
			if(time < factor * duration)
			{				
				float percentage = time / (duration * factor);
				float sin = Mathf.Sin(percentage * Mathf.PI * 0.5f);
				transform.localScale = Vector3.Lerp(startScale, temporaryTargetScale, sin);
			}
			else 
			{
				float percentage = (time - duration * factor) / (duration * (1.0f - factor));
				float cos = (1.0f + Mathf.Cos(percentage * Mathf.PI)) / 2.0f;
				// The settle phase uses only the x components, so the result is uniform even when
				// the original scale was not.
				float scale = targetScale.x + cos * (temporaryTargetScale.x - targetScale.x);
				transform.localScale = new Vector3(scale, scale, scale);
			}
			
			time += Time.deltaTime;
			
			yield return null;
		}

		// Snaps to the exact scale at start, since the last frame can stop short of the end of the
		// ease.
		transform.localScale = targetScale;
		Destroy(this);
		yield return null;
	}
}
