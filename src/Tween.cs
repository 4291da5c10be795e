/*
 * Base for steps that play over frames as coroutines through Run and can jump to their final
 * effect through Skip; TweenType selects the easing curve that TweenValue uses.
 */
using System.Collections;

public abstract class Tween
{
	public enum TweenType {
		kTweenLinear,
		kTweenSineIn,
		kTweenSineOut,
		kTweenSineInOut,
		kTweenElasticOut,
		kTweenElasticIn,
		kTweenQuartic
	};
	public abstract IEnumerator Run();
	public abstract void Skip();
}
