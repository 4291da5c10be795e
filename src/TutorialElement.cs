using UnityEngine;

public abstract class TutorialElement
{
	public Vector3 mOffset;

	// Can be used to clean up the tutorial element from the tutorial queue.
	public delegate void Callback();
	private Callback mFinishCallback;

	public abstract void Show();
	public abstract void Hide();

	public void SetCallback( Callback callback )
	{
		// Callbacks accumulate, so calling this twice makes both run when the element is hidden.
		mFinishCallback += callback;
	}

	protected void UseCallback()
	{
		if( mFinishCallback != null )
		{
			mFinishCallback();
		}
	}
}
