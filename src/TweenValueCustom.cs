/// <summary>
/// Passes the eased progress straight to a caller-supplied action, which replaces rather than adds
/// to UpdateValue, with no start/end interpolation.
/// </summary>
public class TweenValueCustom : TweenValue
{
	public TweenValueCustom(ProgressAction action, float duration, Tween.TweenType type) : base(duration, type)
	{
		UpdateValue = action;
	}
}
