/// <summary>
/// Callback contract for objects that are told the name of a changed animation.
/// </summary>
public interface IAnimationListener
{
	void OnAnimationChanged(string animation);
}
