/*
 * Wraps a callback as a step that fires once, whether it is played or skipped.
 */
using System.Collections;

public class TweenAction : Tween
{
	public delegate void Action();

	private Action RunAction;
	private bool mActionPerformed = false;

	public TweenAction(Action action)
	{
		RunAction = action;
	}

	public override IEnumerator Run()
	{
		RunAction();
		// Set so that a Skip after Run does not fire the callback a second time.
		mActionPerformed = true;

		yield return null;
	}

	public override void Skip()
	{
		if (!mActionPerformed)
		{
			RunAction();
			mActionPerformed = true;
		}
	}
}
