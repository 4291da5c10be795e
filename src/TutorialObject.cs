/*
 * Registers the object with TutorialSystem under its saved tutorial name when the pool loads it,
 * and removes it when the object is deactivated after a registration or destroyed.
 */
using UnityEngine;

public class TutorialObject : MonoBehaviour, IPoolable, ISavegameSerializeable
{
	[SerializeField]
	private string _tutorialName = string.Empty;

	private bool mLoaded;

	[SaveGameValue]
	public string tutorialName
	{ 
		get 
		{
			return _tutorialName;
		}
		set
		{
			_tutorialName = value;
		}
	}

	void OnDestroy()
	{
		RemoveTutorialObject();
	}

	/// <summary>
	/// Checks for the system first, since it may be gone during destruction, and blanks the name so
	/// a later OnLoad skips registration until a name is set again.
	/// </summary>
	private void RemoveTutorialObject()
	{
		if (TutorialSystem.GetInstance() != null)
		{
			TutorialSystem.GetInstance().RemoveTutorialObject(this);
		}

		tutorialName = string.Empty;
	}

	#region IPoolable implementation

	public void OnLoad()
	{
		// Objects without a name never register, so OnDeactivated skips removal for them.
		if (!string.IsNullOrEmpty(tutorialName))
		{
			TutorialSystem.GetInstance().AddTutorialObject(this);
			mLoaded = true;
		}
	}

	public void OnActivated()
	{
		// Do nothing
	}

	public void OnDeactivated()
	{
		if (mLoaded)
		{
			RemoveTutorialObject();
			mLoaded = false;
		}
	}

	public void OnCreated()
	{
		// Do nothing
	}

	public int GetPoolPriority()
	{
		return 1;
	}

	#endregion
}
