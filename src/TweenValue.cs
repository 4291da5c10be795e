/*
 * Drives progress from 0 to 1 over a duration of real time, passes it through an easing curve, and
 * broadcasts it through the UpdateValue delegate. The public constructor hooks ValueUpdate, which
 * maps progress onto start/end for the callback; the protected one leaves the handlers to
 * subclasses. Run restores the full duration at the end, so the same tween can be played again.
 */
using System.Collections;
using System;
using UnityEngine;

public class TweenValue : Tween
{
	public delegate void ProgressAction(float progress);
	
	protected TweenValue(float duration, TweenType type)
	{
		mDuration = duration;
		mCurrentDuration = duration;
		mType = type;
	}

	public TweenValue(float start, float end, float duration, TweenType type, Action<float> callback = null)
	{
		mCallback = callback;
		mStart = start;
		mEnd = end;
		UpdateValue += new ProgressAction(ValueUpdate);

		mDuration = duration;
		mCurrentDuration = duration;
		mType = type;
	}

	public override void Skip()
	{
		float progress = CalculateProgress(1.0f);

		UpdateValue(progress);
	}

	/// <summary>
	/// SineIn at 0.5 gives 1 - cos(pi/4), about 0.293; SineOut at 0.5 gives about 0.707. The
	/// elastic polynomial's coefficients sum to 1 (2.3025 - 2.4575 - 0.69 - 1.205 + 3.05), so it
	/// ends exactly at 1; ElasticIn mirrors it as 1 - f(1 - p).
	/// </summary>
	float CalculateProgress(float progress)
	{
		switch(mType)
	    {
		case TweenType.kTweenSineIn:
			progress = 1 - Mathf.Cos(progress * Mathf.PI/2);
			break;
		case TweenType.kTweenSineOut:
			progress = Mathf.Sin(progress * Mathf.PI/2);
			break;
		case TweenType.kTweenSineInOut:
			progress = (1 - Mathf.Cos(progress * Mathf.PI))/2;
			break;
		case TweenType.kTweenLinear:
			// do nothing
			break;
		case TweenType.kTweenElasticOut:
			if(progress == 0 || progress == 1) break;
			
			var elasticOutS = progress * progress;
			var elasticOutB = elasticOutS * progress;
			progress = (2.3025f * (elasticOutB) * (elasticOutS) + -2.4575f * (elasticOutS) * (elasticOutS) + -0.69f * (elasticOutB) + -1.205f * (elasticOutS) + 3.05f * progress);
			break;
		case TweenType.kTweenElasticIn:
			if(progress == 0 || progress == 1) break;

			progress = 1-progress;
			var elasticInS = progress * progress;
			var elasticInB = elasticInS * progress;
			progress = (2.3025f * (elasticInB) * (elasticInS) + -2.4575f * (elasticInS) * (elasticInS) + -0.69f * (elasticInB) + -1.205f * (elasticInS) + 3.05f * progress);
			progress = 1-progress;
			break;
		case TweenType.kTweenQuartic:
			// Quartic goes out and back: 24p² gives 2/3 at p = 1/6, the middle piece peaks at 1
			// when p = 0.5 and is 2/3 again at 5/6, and the last piece falls to 0 at p = 1.
			if (progress < 1/6.0f)
			{
				progress = 24*progress*progress;
			}
			else if (progress < 5/6.0f)
			{
				progress = (3-Mathf.Pow(3*progress-1.5f,4))/3.0f;
			}
			else
			{
				progress = 8 *Mathf.Pow(3*progress-3,2)/3;
			}
			break;
		}

		return progress;
	}
	
	public override IEnumerator Run()
	{
		bool keepRunning = true;
		while (keepRunning)
		{
			// For example, with a duration of 2, after 0.5 s the remaining time is 1.5, giving
			// progress 0.25.
			mCurrentDuration -= RealTimesystem.RealDeltaTime;
			float progress = 1-(mCurrentDuration/mDuration);
			
			// Clamping makes the last frame deliver exactly the eased value of 1 before the loop
			// stops.
			if (progress > 1)
			{
				progress = 1;
				keepRunning = false;
			}

			progress = CalculateProgress(progress);

			UpdateValue(progress);

			yield return null;
		}

		mCurrentDuration = mDuration;

		yield return null;
	}

	/// <summary>
	/// Hooked up only by the public constructor; subclasses built through the protected one never
	/// reach the callback path.
	/// </summary>
	private void ValueUpdate(float progress)
	{
		if (mCallback != null)
		{
			mCallback(Mathf.Lerp(mStart, mEnd, progress));
		}
		ChangeValue(progress);
	}

	public virtual void ChangeValue(float progress)
	{
	}

	public ProgressAction UpdateValue;
	private Action<float> mCallback;

	private float mStart;
	private float mEnd;

	private float mDuration;
	private float mCurrentDuration;
	private TweenType mType;
}
