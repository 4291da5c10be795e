using UnityEngine;

/// <summary>
/// The exclamation mark over a sheep that has a challenge to give. ChallengeController picks the
/// sheep and adds the mark; a tap on the sheep opens the challenge. While a tutorial runs on the
/// sheep, the mark is hidden but the sheep keeps its challenge.
/// </summary>
public class SheepChallengeHandler : MonoBehaviour, IPoolable, ISavegameSerializeable
{
	public Sprite exclamationMarkSprite;

	private static readonly Vector3 EXCLAMATION_MARK_OFFSET = new Vector3(0f, 0.6f, 0f);

	private GameObject mExclamationMark;
	private SheepPartHead mHead;
	private SheepEventController mSheepEventController;

	/// <summary>
	/// Saved, so a sheep loaded with a challenge shows its mark again.
	/// </summary>
	[SaveGameValue]
	public bool hasChallenge { get; set; }

	/// <summary>
	/// Set by TutorialElementArrow while a tutorial points at this sheep.
	/// </summary>
	public bool hasTutorial { get; set; }

	public bool hasExclamationMark
	{
		get
		{
			return mExclamationMark != null && mExclamationMark.activeSelf;
		}
	}

	void Start()
	{
		mHead = GetComponentInChildren<SheepPartHead>();
		mSheepEventController = GetComponent<SheepEventController>();
		mSheepEventController.OnSheepTapped += OnSheepTapped;
	}

	void OnDestroy()
	{
		if (mSheepEventController != null)
		{
			mSheepEventController.OnSheepTapped -= OnSheepTapped;
		}
		if (mExclamationMark != null)
		{
			Destroy(mExclamationMark);
		}
	}

	void LateUpdate()
	{
		bool show = hasChallenge && !hasTutorial;
		if (show != hasExclamationMark)
		{
			ShowExclamationMark(show);
		}
		if (show)
		{
			Vector3 position = mHead != null ? mHead.transform.position : transform.position;
			mExclamationMark.transform.position = position + EXCLAMATION_MARK_OFFSET;
		}
	}

	/// <summary>
	/// Gives the sheep a challenge. A sheep that has one already, is in a tutorial or is no longer on
	/// the pasture takes none, and false is returned.
	/// </summary>
	public bool AddExclamationMark()
	{
		if (hasChallenge || hasTutorial || !gameObject.activeInHierarchy)
		{
			return false;
		}
		hasChallenge = true;
		ShowExclamationMark(true);
		return true;
	}

	/// <summary>
	/// Takes the challenge away, e.g. from a dying sheep, so ChallengeController picks another sheep.
	/// </summary>
	public void RemoveExclamationMark()
	{
		if (hasChallenge)
		{
			hasChallenge = false;
			ShowExclamationMark(false);
			GlobalGameObjects.ChallengeController.RemoveExclamationMarkFromSheep(this);
		}
	}

	/// <summary>
	/// The sheep talks while the challenge popup is open; ChallengeController ends the state when
	/// the popup closes.
	/// </summary>
	private void OnSheepTapped()
	{
		if (!hasExclamationMark)
		{
			return;
		}
		hasChallenge = false;
		ShowExclamationMark(false);

		SheepStateMachine stateMachine = GetComponent<SheepStateMachine>();
		if (stateMachine != null)
		{
			stateMachine.ForceState(gameObject.AddComponent<StateTutorialTalk>());
		}
		GlobalGameObjects.ChallengeController.ActivateChallengeForSheep(gameObject);
	}

	private void ShowExclamationMark(bool show)
	{
		if (mExclamationMark == null)
		{
			if (!show)
			{
				return;
			}
			mExclamationMark = new GameObject("ExclamationMark");
			// This layer keeps the mark out of screenshots.
			mExclamationMark.layer = LayerMask.NameToLayer("ExcludeFromScreenshot");
			mExclamationMark.transform.rotation = Quaternion.Euler(12f, 0f, 0f);
			mExclamationMark.AddComponent<SpriteRenderer>().sprite = exclamationMarkSprite;
		}
		mExclamationMark.SetActive(show);
	}

	#region ISavegameSerializeable implementation
	public void OnLoad()
	{
		if (hasChallenge)
		{
			GlobalGameObjects.ChallengeController.OnSheepLoadedWithExclamationMark(this);
		}
	}
	#endregion

	#region IPoolable implementation
	public void OnActivated()
	{
		GlobalGameObjects.ChallengeController.AddSheepChallengeHandler(this);
	}

	public void OnDeactivated()
	{
		hasChallenge = false;
		hasTutorial = false;
		ShowExclamationMark(false);
		// Also clears the controller's mark if this sheep had it.
		GlobalGameObjects.ChallengeController.RemoveSheepChallengeHandler(this);
	}

	public void OnCreated()
	{
	}

	public int GetPoolPriority()
	{
		return 1;
	}
	#endregion
}
