using UnityEngine;

/// <summary>
/// Switches a game object on or off for a while and puts it back the way it was, e.g. to measure
/// the colliders of a pooled object that is still inactive.
/// </summary>
public class GameObjectActivator
{
	private GameObject mGameObject;
	private bool mWasActive;

	public GameObjectActivator(GameObject gameObject)
	{
		mGameObject = gameObject;
		mWasActive = gameObject.activeSelf;
	}

	public void SetState(bool active)
	{
		mGameObject.SetActive(active);
	}

	/// <summary>
	/// Restores the active flag the object had when this activator was made.
	/// </summary>
	public void RevertState()
	{
		mGameObject.SetActive(mWasActive);
	}
}
